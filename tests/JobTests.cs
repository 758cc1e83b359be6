// One short test for each part of the game, driven through the scene as a player drives it.
using System.Linq;
using EngineHost;
using UnityEngine;
using Xunit;
using State = Constants.EnemyState;
using Type = Constants.EnemyType;

/// <summary>
/// Each test starts the scene and drives it with text commands given to Do: timed waits, joystick
/// axes and releases, keys, and method calls named by object, as in "press Object Method argument".
/// </summary>
public class JobTests : Play
{
	[Fact]
	public void StartLoadsPausesAndShowsTheHint ()
	{
		// Load starts the scene without unpausing: after 0.6 s the time scale is 0 and the
		// joystick is hidden. PauseGame false unpauses it, and 5.5 s later the HUD, camera follow
		// and looser constraints are in place. 5.1 s after that, the hint and arrow are gone.
		Load ();
		Do ("wait 0.6");
		Assert.Equal (0, Time.timeScale);
		Assert.Equal ("Level 1", Text ("LevelText"));
		Assert.False (Shown ("Joystick"));
		Do ("press GameController PauseGame false", "wait 5.5");
		Assert.True (Shown ("Joystick") && Shown ("MiniMap") && Shown ("Arrow"));
		Assert.True (Camera.main.GetComponent<KTCamera> ().enabled);
		Assert.Equal (RigidbodyConstraints.FreezeRotation, Player.GetComponent<Rigidbody> ().constraints);
		Assert.Equal ("Find your clan members - M", Text ("MessageText"));
		Assert.True (Played ("DayBackground"));
		Do ("wait 5.1");
		Assert.False (Shown ("MessageText") || Shown ("Arrow"));
	}

	[Fact]
	public void JoystickWalksRunsAndStops ()
	{
		Begin ();
		// One second at full forward moves the player from the origin to z 10, so running covers
		// 10 units per second. The smaller axis (0.3, 0.2) gives walking instead.
		Do ("wait 5", "joystick 0 1", "wait 1", "show");
		Assert.Contains ("player at (0.0, 0.0, 10.0) kPlayerRunning, skin Brown", output);
		Do ("joystick 0.3 0.2", "wait 1");
		Assert.Equal (Constants.PlayerState.kPlayerWalking, Player.State);
		Do ("release", "wait 1");
		Assert.Equal (Constants.PlayerState.kPlayerIdle, Player.State);
		// Releasing must also zero the Rigidbody's velocity, not only set the state.
		Assert.Equal (Vector3.zero, Player.GetComponent<Rigidbody> ().velocity);
	}

	[Fact]
	public void GeneratorPlacesGroupsOnTheGroundAndTakesFarOnesBack ()
	{
		Begin ();
		Enemy[] pool = Get<EnemyGenerator> ("EnemyGenerator").enemyPool.GetComponentsInChildren<Enemy> (true);
		// The pool holds one instance per allowed enemy: the scene's nine maxima add up to 70.
		Assert.Equal (70, pool.Length);
		Enemy[] placed = pool.Where (e => e.gameObject.activeSelf).ToArray ();
		Assert.NotEmpty (placed);
		// Placed enemies rest on the ground's top at y 0, within 0.05.
		Assert.All (placed, e => Assert.InRange (e.transform.position.y, 0, 0.05f));
		Do ("wait 6.1");
		Assert.True (pool.Count (e => e.gameObject.activeSelf) > placed.Length);
		Enemy far = pool.First (e => e.gameObject.activeSelf);
		// Moving an enemy 305 from the player makes the generator deactivate and free it within
		// 5.1 s.
		far.transform.position = new Vector3 (0, 0, -305);
		WaitFor (() => !far.gameObject.activeSelf, 5.1f);
		Assert.True (far.IsFree ());
	}

	[Fact]
	public void AttackerChasesAndAttacksWhileOthersFlee ()
	{
		Begin ();
		Enemy runner = null;
		// The runner is a fleeing non-attacker, and the attacker is whichever enemy first reaches
		// the attacking state; each must be found within 30 s.
		WaitFor (() => (runner = Generated ().FirstOrDefault (e => !e.canAttack && e.State == State.kEnemyRunning)) != null, 30);
		WaitFor (() => Generated ().Any (e => e.State == State.kEnemyAttacking), 30);
		Enemy attacker = Generated ().First (e => e.State == State.kEnemyAttacking);
		Assert.True (attacker.canAttack);
		Do ("show");
		Assert.Contains (output, l => l.StartsWith ("enemy " + attacker.name + " ") && l.Contains (" kEnemyAttacking Attack bar "));
		WaitFor (() => Health < 100, 1);
		Vector3 at = Player.transform.position;
		// Putting the player 60 away drops the attacker to idle within a second, and it stays idle
		// for 2 s more.
		Player.transform.position = attacker.transform.position + new Vector3 (0, 0, 60);
		WaitFor (() => attacker.State == State.kEnemyIdle, 1);
		Do ("wait 2");
		Assert.Equal (State.kEnemyIdle, attacker.State);
		Player.transform.position = at;
		// After the player returns, the runner settles to idle and, 1.5 s later, does not move
		// over 2 s.
		WaitFor (() => runner.State == State.kEnemyIdle, 30);
		Do ("wait 1.5");
		Vector3 stopped = runner.transform.position;
		Do ("wait 2");
		Assert.Equal (stopped, runner.transform.position);
	}

	[Fact]
	public void HitsLowerHealthUntilThePlayerDies ()
	{
		Begin ();
		// Low Energy is announced before death. Health then reaches 0 with the game-over items
		// shown, and RefillEverything restores 100.
		WaitFor (() => Played ("LowEnergy"), 120);
		Assert.Equal ("Low Energy", Text ("MessageText"));
		WaitFor (() => Player.State == Constants.PlayerState.kPlayerDead, 60);
		Assert.Equal (0, Health);
		Assert.True (Shown ("GameOverItems") && Played ("GameOver"));
		Do ("press GameController RefillEverything");
		Assert.Equal (100, Health);
		Assert.True (Played ("HealthRecharge"));
	}

	[Fact]
	public void KillingAnEnemyPaysAndSaves ()
	{
		Begin ("AllCurrency=950");
		// The rabbit pays Animal's default reward of 60; with AllCurrency preset to 950, the kill
		// also raises the level to 2.
		Kill (Generated (Type.kEnemyRabbit).First ());
		Assert.Equal (60, Controller.GetCurrency ());
		Assert.Equal ("60", Text ("CurrencyText"));
		Assert.Equal ("1", PlayerPrefs.GetString ("Kills5"));
		Assert.Equal ("Level 2", Text ("LevelText"));
		Assert.True (Played ("LevelUp") && Played ("HealthRecharge"));
		Assert.Equal ("Level Up", Message);
	}

	[Fact]
	public void DefeatingABossSchedulesTheClanWhoseDefeatCompletesTheTask ()
	{
		Begin ();
		Player.invincible = true;
		// Invincibility keeps the player alive while the boss is killed.
		Kill (Get<Enemy> ("GOATBoss"));
		Assert.True (Controller.IsGoatBossUnlocked ());
		Assert.Equal ("Boss Defeated", Message);
		Assert.True (Played ("BossDefeated"));
		Assert.False (Shown ("ClanTask"));
		Do ("wait 1");
		// A second after death, the boss body has no Rigidbody, while its ragdoll bone's Rigidbody
		// is not kinematic.
		Assert.False (Get<Enemy> ("GOATBoss").GetComponent<Rigidbody> ());
		Assert.False (Get<Enemy> ("GOATBoss").GetComponentInChildren<RagdollSwitcher> ().GetComponentInChildren<Rigidbody> ().isKinematic);
		Assert.False (Shown ("MountainClanGroup"));
		// The mountain clan group stays hidden after the boss falls and is shown after 600 s.
		Do ("wait 600");
		Assert.True (Shown ("MountainClanGroup"));
		Kill (Get<Enemy> ("MountainClan"));
		Assert.True (Controller.IsEnemyClanKilled (2));
		Assert.Equal ("Clan Boss Defeated!", Message);
		// The task made for the mountain clan is shown, and its text appears in the help label.
		Assert.True (Shown ("ClanTask"));
		Assert.Equal ("Defeat the Mountain Clan", Game.uiController.helpText.text);
	}

	[Fact]
	public void EnteringTheDenProvokesSmallThenBigEnemies ()
	{
		Begin ();
		EnemyCreatorPlace den = Get<EnemyCreatorPlace> ("WolfDen");
		// Walking backward from the origin toward the den at z -70 fires the small trigger, which
		// then disables its collider. The big enemy stays idle until the player walks on.
		Do ("wait 5", "joystick 0 -1", "wait 11", "release", "wait 0.1");
		Assert.All (den.smallEnemies, e => Assert.NotEqual (State.kEnemyIdle, e.State));
		Assert.False (GameObject.Find ("DenSmallTrigger").GetComponent<SphereCollider> ().enabled);
		Assert.Equal (State.kEnemyIdle, den.bigEnemy.State);
		Do ("joystick 0 -1", "wait 4");
		Assert.Equal (State.kEnemyRunning, den.bigEnemy.State);
	}

	[Fact]
	public void FindingAMateAndAskingForHelp ()
	{
		Begin ();
		// Two seconds forward at 10 units per second reaches Mate1's home at z 20.
		Do ("wait 5", "joystick 0 1", "wait 2", "release", "wait 0.1");
		Assert.True (Controller.IsMateFound (1));
		Assert.True (Played ("Family"));
		Assert.Equal ("You found a\nclan member!!", Message);
		WaitFor (() => Health < 100, 10);
		Do ("press GameController AskForHelp", "wait 1");
		Assert.Equal ("Help is on the Way", Text ("HelpText"));
		Assert.True (Played ("ClanHelp"));
		// Asking for help brings mate 1 within 20 of the player in a second.
		Assert.True (Vector3.Distance (Player.familyMembers [0].transform.position, Player.transform.position) < 20);
	}

	[Fact]
	public void MateUnderAttackDiesWhenNotSaved ()
	{
		// Mate3=1 presets mate 3 as found, and the attack message must come within 250 s.
		Begin ("Mate3=1");
		Player.invincible = true;
		FamilyMember mate = Player.familyMembers [2];
		WaitFor (() => Message == "Your Mate Is Under Attack\nreturn home", 250);
		// The mate is still there 179 s after the message and is gone by 180.1 s.
		Do ("wait 179");
		Assert.True (mate.gameObject.activeSelf);
		Do ("wait 1.1");
		Assert.False (mate.gameObject.activeSelf);
	}

	[Fact]
	public void BattleIsWonAfterTheCountOfKills ()
	{
		// GameType=1 starts a battle with the player moved into the lake at x 250. The generator
		// pool stays empty, and the battle ends on the fifth of these kills, not before.
		Begin ("GameType=1");
		Player.transform.position = new Vector3 (250, 0, 0);
		Do ("wait 5");
		Assert.True (Played ("BattleStart"));
		Assert.Empty (Get<EnemyGenerator> ("EnemyGenerator").enemyPool.GetComponentsInChildren<Enemy> (true));
		foreach (string name in new[] { "DenWolf1", "DenWolf2", "DenBear", "GOATBoss" }) {
			Kill (Get<Enemy> (name));
		}
		Assert.False (Shown ("GameOverItems"));
		Kill (Get<Enemy> ("WolfSVBig"));
		Assert.True (Shown ("GameOverItems") && Played ("GameOver"));
	}

	[Fact]
	public void AdventureEndsWhenItsTargetsAreKilled ()
	{
		// The adventure number is set before loading, and only one level load is logged before
		// play.
		Controller.adventureNumber = 1;
		Load ("GameType=2");
		Do ("wait 0.6", "press GameController AdventuresPlayClicked", "press GameController PauseGame false", "wait 1.6");
		Assert.Equal (1, Controller.adventureNumber);
		Assert.Equal (1, output.Count (l => l.StartsWith ("level")));
		for (int i = 0; i < 3; i++) {
			Assert.False (Shown ("GameOverItems"));
			Do ("wait 6");
			// Each 6 s wait lets a rabbit be generated; the third kill ends the adventure.
			Kill (Generated (Type.kEnemyRabbit).First ());
		}
		Assert.True (Shown ("GameOverItems"));
		// The currency is three rabbit rewards of 60 plus 500 more. Adventure 2 is unlocked, and
		// adventure 1 is recorded with 3 stars.
		Assert.Equal (3 * 60 + 500, Controller.GetCurrency ());
		Assert.Equal ("1", PlayerPrefs.GetString ("AdventureUnlocked2"));
		Assert.Equal ("3", PlayerPrefs.GetString ("AdventureStars1"));
		Assert.Equal (Constants.PlayerState.kPlayerIdle, Player.State);
		// Playing again advances to adventure 2 and reloads the scene, giving two load lines.
		Do ("press GameController AdventuresPlayClicked", "wait 0.1");
		Assert.Equal (2, Controller.adventureNumber);
		Assert.Equal ("level loaded: GameScene", output.Last (l => l.StartsWith ("level")));
		Assert.Equal (2, output.Count (l => l == "level loaded: GameScene"));
	}

	[Fact]
	public void AdIsAnnouncedCountedDownAndShown ()
	{
		// With the ad time cut to 10 s, the countdown reads 5 after 8.5 s and 3 after 10.5 s. By
		// 13.5 s, one interstitial has been shown and the text is hidden.
		Begin ("", () => Game.adShowTimeInSeconds = 10);
		Do ("wait 8.5");
		Assert.Equal ("Ad will be shown in\n5 seconds", Text ("AdText"));
		Do ("wait 2");
		Assert.Equal ("Ad will be shown in\n3 seconds", Text ("AdText"));
		Do ("wait 3");
		Assert.Equal (1, AdManager.shownCount);
		Assert.True (AdManager.duringGamePlay);
		Assert.False (Shown ("AdText"));
	}

	[Fact]
	public void PurchasesAreRegisteredAndRefusedUnlessPaid ()
	{
		Begin ();
		// The store holds the three product ids the game registers. A purchase is refused with the
		// not-paid answer, while TestPurchaseSucceeds credits 30000 and updates the menu currency
		// label.
		Assert.Equal (new[] { "remove_ads", "adventure_points_30000", "adventure_points_99000" }, Get<KTInApp> ("Store").products);
		Do ("press Store BuyProduct remove_ads");
		Assert.Contains ("purchase failed with error not paid", output);
		Assert.False (Controller.isProVersion);
		KTInApp.TestPurchaseSucceeds ("adventure_points_30000");
		Assert.Equal (30000, Controller.GetCurrency ());
		Assert.Equal ("30000", Game.uiController.menuCurrencyText.text);
	}

	[Fact]
	public void MenuPausesAndButtonsNavigate ()
	{
		Begin ("Currency=300");
		// Pressing the menu while running pauses the game, swaps the game UI for the menu and full
		// map, and stops the running sound.
		Do ("wait 5", "joystick 0 1", "wait 0.5");
		Game.ShowingMap = true;
		Do ("press GameController MenuPressed");
		Assert.Equal (0, Time.timeScale);
		Assert.True (Shown ("MenuUI") && Shown ("FullMiniMap"));
		Assert.Equal ("300", Text ("MenuCurrencyText"));
		Assert.False (Shown ("GameUI") || Shown ("Joystick"));
		Assert.False (Player.runningSource.isPlaying);
		Do ("press GameController ShowEditScreen");
		// The Skin preference is read when the edit screen is hidden, so index 2 shows as White.
		PlayerPrefs.SetInt ("Skin", 2);
		Do ("press GameController HideEditScreen", "show");
		Assert.EndsWith (", skin White", output.Last (l => l.StartsWith ("player at")));
		Do ("press MenuUI SetActive false", "press GameUI SetActive true", "press Joystick SetActive true", "press GameController PauseGame false");
		Assert.True (Shown ("Joystick") && Shown ("MiniMap") && !Shown ("MenuUI"));
		float z = Player.transform.position.z;
		// After resuming, one second at full forward again moves the player 10 along z, checked to
		// one decimal place.
		Do ("joystick 0 1", "wait 1");
		Assert.Equal (z + 10, Player.transform.position.z, 1);
		// Restart reloads GameScene, and Upgrades loads MenuScene with the switch flag set.
		Do ("press GameController RestartPressed", "wait 0.02");
		Assert.Equal (2, output.Count (l => l == "level loaded: GameScene"));
		Do ("press GameController UpgradesPressed", "wait 0.02");
		Assert.True (Controller.shouldSwitchToUpgrades);
		Assert.Equal ("MenuScene", Application.loadedLevelName);
	}

	[Fact]
	public void EscapeQuits ()
	{
		Begin ();
		Do ("key Escape");
		Assert.True (Host.HasQuit);
	}

	[Fact]
	public void GameWonAlertShowsAfterASecond ()
	{
		Begin ();
		// The game-won alert comes after about a second: it has not played at 0.9 s but has by 1.1
		// s. The message then blinks off and on in 0.25 s steps.
		Do ("press GameController ShowGameWonAlert", "wait 0.9");
		Assert.False (Played ("GameWon"));
		Do ("wait 0.2");
		Assert.True (Played ("GameWon"));
		Assert.Equal ("YOU WON THE GAME!!!!", Text ("MessageText"));
		Do ("wait 0.25");
		Assert.False (Shown ("MessageText"));
		Do ("wait 0.25");
		Assert.True (Shown ("MessageText"));
	}

	[Fact]
	public void SoundVolumeReachesEnemies ()
	{
		Begin ();
		// The night background plays instead of day. An SFX volume of 0.25 reaches every generated
		// enemy's death source, the stored value and later attack sounds.
		Do ("press GameController PlayBackgroundSound false", "wait 0.5", "press SoundManager SetSFXVolume 0.25");
		Assert.True (Played ("NightBackground"));
		Assert.All (Generated (), e => Assert.Equal (0.25f, e.deathSource.volume));
		Assert.Equal (0.25f, Controller.GetSFXValue ());
		WaitFor (() => output.Any (l => l.EndsWith (" attack (volume 0.25)")), 30);
	}

	[Fact]
	public void ShadowsFollowTheQuality ()
	{
		Begin ();
		Do ("show");
		// Default quality gives soft shadows and Quality=1 gives none; the host is reset before
		// the second start.
		Assert.Contains ("light Sun: shadows Soft", output);
		Host.Reset ();
		Begin ("Quality=1");
		Do ("show");
		Assert.Contains ("light Sun: shadows None", output);
	}

	[Fact]
	public void EnemyOutOfViewTurnsOffOrIsFreedWhenDead ()
	{
		Begin ();
		Enemy live = Get<Enemy> ("DenBear");
		// The den bear starts with its collider on. Moving the player to (-500, 0, 500) turns the
		// collider off and makes the body kinematic within 0.1 s, while the killed generated enemy
		// is freed and deactivated.
		Assert.True (live.GetComponent<BoxCollider> ().enabled);
		Enemy dead = Generated ().First ();
		Kill (dead);
		Player.transform.position = new Vector3 (-500, 0, 500);
		Do ("wait 0.1");
		Assert.False (live.GetComponent<BoxCollider> ().enabled);
		Assert.True (live.GetComponent<Rigidbody> ().isKinematic);
		Assert.True (dead.IsFree ());
		Assert.False (dead.gameObject.activeSelf);
	}
}
