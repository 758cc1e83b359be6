// The rules, branches and error paths the game rests on, related cases grouped.
using System.Linq;
using EngineHost;
using UnityEngine;
using Xunit;
using State = Constants.EnemyState;
using Type = Constants.EnemyType;

/// <summary>
/// Each test builds on Play: the engine host is reset, Random is seeded with 3, and host output
/// lines such as "sound: X" are collected into a list. Begin writes the given PlayerPrefs, loads
/// the scene and resumes it after the start pause. A test then moves the player, steps frames with
/// waits or WaitFor, and checks enemies, UI text, currency or recorded sounds. Dispose then
/// requires that the host recorded no errors.
/// </summary>
public class RuleTests : Play
{
	/// <summary>
	/// Casts a ray straight down from the centre of the enemy's collider and returns the tag of the
	/// first collider hit. The enemy must stand over some collider, or hit.collider is null.
	/// </summary>
	static string Ground (Enemy e)
	{
		RaycastHit hit;
		Physics.Raycast (e.GetComponent<Collider> ().bounds.center, Vector3.down, out hit);
		return hit.collider.tag;
	}

	[Fact]
	public void SnakeAreaMakesTheNextGroupSnakes ()
	{
		Begin ();
		Player.invincible = true;
		Enemy[] before = Generated ();
		Player.transform.position = new Vector3 (-300, 0, 300);
		Do ("wait 6");
		// Except keeps only enemies that appeared after the move, and dropping kEnemyFree ones
		// leaves those actually placed in the world.
		Enemy[] added = Generated ().Except (before).Where (e => e.State != State.kEnemyFree).ToArray ();
		Assert.NotEmpty (added);
		Assert.All (added, e => Assert.Equal (Type.kEnemySnake, e.Type));
		// groups that find no free snake are not counted, so placing goes on outside the area
		Do ("wait 120");
		Player.transform.position = new Vector3 (-300, 0, 180);
		// The snapshot is taken after the move, so only enemies placed from the new position
		// count.
		before = Generated ();
		Do ("wait 12.1");
		Assert.Contains (Generated ().Except (before), e => e.State != State.kEnemyFree);
	}

	static bool Swimming (Enemy e)
	{
		// Running alone is not enough: the model's Animation must be playing the clip named
		// "Swim".
		return e.State == State.kEnemyRunning && e.model.GetComponent<Animation> ().IsPlaying ("Swim");
	}

	[Fact]
	public void WaterTakesOnlySwimmersAndLandNone ()
	{
		Begin ();
		Player.invincible = true;
		Player.transform.position = new Vector3 (250, 0, 0);
		// Both species must be seen swimming, each within 40 seconds, before the ground under
		// every enemy is checked.
		WaitFor (() => Generated (Type.kEnemyCroc).Any (Swimming), 40);
		WaitFor (() => Generated (Type.kEnemyFish).Any (Swimming), 40);
		Enemy[] all = Generated ();
		// Enemies over ground tagged "Water" may not be rabbits, eagles or snakes.
		Assert.DoesNotContain (all, e => Ground (e) == "Water" && (e.Type == Type.kEnemyRabbit || e.Type == Type.kEnemyEagle || e.Type == Type.kEnemySnake));
		// Enemies over ground tagged "Terrain" may not be fish or crocs.
		Assert.DoesNotContain (all, e => Ground (e) == "Terrain" && (e.Type == Type.kEnemyFish || e.Type == Type.kEnemyCroc));
	}

	[Fact]
	public void BarTurnsYellowAtThirtyAndRedAtTenPercent ()
	{
		Begin ();
		Enemy bear = Get<Enemy> ("DenBear");
		EnergyBarToolkit.FilledRendererUGUI bar = bear.energyBar.GetComponent<EnergyBarToolkit.FilledRendererUGUI> ();
		// Damage accumulates to 82, then 83, then 107; the final assert shows 13 left after 107.
		bear.ApplyDamage (82);
		Assert.Equal (Color.green, bar.spriteBarColor);
		bear.ApplyDamage (1);
		Assert.Equal (Color.yellow, bar.spriteBarColor);
		bear.ApplyDamage (24);
		Assert.Equal (Color.red, bar.spriteBarColor);
		Assert.Equal (13, bear.energyBar.valueCurrent);
	}

	[Fact]
	public void StartShowsGroupsByProgress ()
	{
		// Every key is written to PlayerPrefs with value 1 before the scene loads, so start-up
		// reads this progress.
		Begin ("GoatBoss=1 BearBoss=1 EnemyClan4=1 WolfBoss=1 EnemyClan1=1 WolfSuperBoss=1");
		Assert.False (Shown ("GoatBossGroup") || Shown ("BearBossGroup") || Shown ("WolfBossGroup"));
		Assert.True (Shown ("SnakeBossGroup") && Shown ("LionBossGroup") && Shown ("CrocBossGroup"));
		Assert.True (Shown ("MountainClanGroup") && Game.mountainEnemyItem.enabled);
		Assert.False (Shown ("ShortHairClanGroup") || Shown ("GreyClanGroup") || Shown ("ShadowClanGroup"));
		Assert.True (Shown ("LionSuperBossGroup") && Shown ("BearSuperBossGroup") && Shown ("CrocSuperBossGroup"));
		Assert.False (Shown ("WolfSuperBossGroup") || Shown ("GoatSuperBossGroup") || Shown ("SnakeSuperBossGroup"));
	}

	[Fact]
	public void LastClanDefeatsAllClans ()
	{
		Begin ("GoatBoss=1 EnemyClan1=1 EnemyClan3=1 EnemyClan4=1");
		Kill (Get<Enemy> ("MountainClan"));
		Assert.Equal ("All Clans have been Defeated!!", Message);
		Assert.True (Played ("AllClansDefeated"));
	}

	[Fact]
	public void AdventureCountsOnlyItsTargets ()
	{
		// Set before Begin so the scene reads adventure 2 when it starts.
		Controller.adventureNumber = 2;
		Begin ("GameType=2");
		Kill (Get<Enemy> ("DenWolf1"));
		Kill (Get<Enemy> ("DenBear"));
		Kill (Get<Enemy> ("DenWolf2"));
		Kill (Get<Enemy> ("GOATBoss"));
		Assert.False (Shown ("GameOverItems"));
		// Each kill adds its reward: 60 + 100 + 60 + 500 = 720.
		Assert.Equal (60 + 100 + 60 + 500, Controller.GetCurrency ());
	}

	[Fact]
	public void HelpAnswersNothingWithoutAnEnemyAndNoClanWithoutMates ()
	{
		Begin ();
		// Before any enemy has hurt the player, asking for help shows no text at all.
		Do ("press GameController AskForHelp");
		Assert.False (Shown ("HelpText"));
		// Steps frames for up to 30 seconds until an enemy lowers the health slider below 100.
		WaitFor (() => Health < 100, 30);
		Do ("press GameController AskForHelp");
		Assert.Equal ("You don't have any Clan yet", Text ("HelpText"));
		Do ("wait 2.1");
		Assert.False (Shown ("HelpText"));
	}

	[Fact]
	public void MateSavedWhenItsAttackerDies ()
	{
		// The setup lambda runs after loading but before Start, so the five-second mate attack
		// time applies from the first frame.
		Begin ("Mate3=1", () => Game.mateAttackTimeInSeconds = 5);
		FamilyMember mate = Player.familyMembers [2];
		Player.invincible = true;
		Enemy attacker = null;
		// The lambda assigns attacker as a side effect, so once WaitFor returns it holds the enemy
		// that matched.
		WaitFor (() => (attacker = Generated ().FirstOrDefault (e => e.canAttack && Vector3.Distance (e.transform.position, mate.transform.position) < 60)) != null, 120);
		// Cancelling the repeating check and clearing CanAttackMate leaves only the kill to decide
		// the mate's fate.
		Game.CancelInvoke ("CheckForMateAttack");
		Game.CanAttackMate = false;
		Kill (attacker);
		Assert.Equal ("Mate Saved!", Message);
		// After 181 more seconds the saved mate must still be active.
		Do ("wait 181");
		Assert.True (mate.gameObject.activeSelf);
	}

	[Fact]
	public void BossWarnsOnce ()
	{
		Begin ();
		Enemy boss = Get<Enemy> ("GOATBoss");
		Player.transform.position = boss.transform.position + new Vector3 (0, 0, 30);
		// Moving 30 units away must start the boss running within one second.
		WaitFor (() => boss.State == State.kEnemyRunning, 1);
		Assert.Equal ("The Boss is After You!", Message);
		WaitFor (() => boss.State == State.kEnemyAttacking, 6);
		Player.transform.position = boss.transform.position + new Vector3 (0, 0, 10);
		WaitFor (() => boss.State == State.kEnemyRunning, 1);
		// The boss starts running twice, yet the output list holds exactly one "sound: BossAttack"
		// line.
		Assert.Equal (1, output.Count (l => l == "sound: BossAttack"));
	}

	[Fact]
	public void BoundaryKillsAndRemovesAnEnemy ()
	{
		Begin ();
		Player.transform.position = new Vector3 (960, 0, 0);
		Do ("wait 0.1");
		Enemy enemy = Generated ().First ();
		// Placed at x = 996; one tenth of a second later the enemy must be freed and deactivated.
		enemy.transform.position = new Vector3 (996, 0, 0);
		Do ("wait 0.1");
		Assert.True (enemy.IsFree ());
		Assert.False (enemy.gameObject.activeSelf);
	}

	[Fact]
	public void JoystickIgnoredWhilePaused ()
	{
		Begin ();
		Do ("press GameController PauseGame true", "joystick 0 1", "wait 1");
		Assert.Equal (Constants.PlayerState.kPlayerIdle, Player.State);
		// The joystick is released before resuming, so the player has never moved and stays at the
		// origin.
		Do ("release", "press GameController PauseGame false", "wait 1");
		Assert.Equal (Vector3.zero, Player.transform.position);
	}

	[Fact]
	public void HintNotShownAfterEightStartsAndOtherOnceMatesFound ()
	{
		Begin ("InitialMessageShowCount=8");
		Do ("wait 4");
		Assert.False (Shown ("MessageText") || Shown ("Arrow"));
		// Resetting the host lets a second scene load start fresh within the same test.
		Host.Reset ();
		Begin ("Mate1=1 Mate2=1 Mate3=1");
		Do ("wait 4");
		Assert.Equal ("Defeat all the bosses B and enemy clans C", Text ("MessageText"));
	}

	[Fact]
	public void ProVersionHasNoAdsButEverySecondGameOverShowsOne ()
	{
		// With GamePlayCount=1 this game over is the second one; RemoveAds=1 suppresses the timed
		// ad during the 12 seconds.
		Begin ("RemoveAds=1 GamePlayCount=1", () => Game.adShowTimeInSeconds = 5);
		Do ("wait 12");
		Assert.Equal (0, AdManager.shownCount);
		// 100 damage ends the game, and that game over must show one ad.
		Game.ApplyPlayerDamage (100);
		Assert.Equal (1, AdManager.shownCount);
		Assert.False (Shown ("RemoveAdsButton"));
	}

	[Fact]
	public void RemoveAdsPurchaseMakesProAndMovesGameOverButtons ()
	{
		Begin ("", () => Game.adShowTimeInSeconds = 5);
		Do ("press Store RestorePurchases");
		Assert.Contains ("restore failed with error not paid", output);
		Game.ApplyPlayerDamage (100);
		float y = Game.restartButtonRectTransform.anchoredPosition.y;
		KTInApp.TestPurchaseSucceeds ("remove_ads", true);
		Assert.True (Controller.isProVersion && Controller.IsRemoveAdsPurchased ());
		// After the purchase the restart button's anchored y rises by exactly 113.
		Assert.Equal (y + 113, Game.restartButtonRectTransform.anchoredPosition.y);
		Assert.False (Shown ("RemoveAdsButton"));
	}
}
