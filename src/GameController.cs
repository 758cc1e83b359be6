/*
 * Runs one gameplay scene: it sets up the session on Start, feeds joystick input to the player,
 * counts kills toward a battle or adventure goal, and ends the session through ShowGameOverItems.
 * The state starts as NotStarted, becomes Paused through PauseGameAfterDelay half a second after
 * Start, and is set to Started by HideMessagePanel, AdventuresPlayClicked or PauseGame(false);
 * ShowGameOverItems sets it to Ended. Much of the timed work runs through Invoke, InvokeRepeating
 * and coroutines, so several methods are reached only by their string names. Saved progress,
 * currency and game type go through the static Controller, and screen changes go through
 * uiController.
 */
using UnityEngine;
using System.Collections;

public class GameController : MonoBehaviour {

	public KTPlayer player;
	public EnemyGenerator enemyGenerator;
	public SoundManager soundManager;

	public UIController uiController;

	public GameObject joystick;

	public GameObject fireObjects;

	public GameObject[] eggs;

	/// <summary>
	/// MateKilled is raised by Update when the countdown in saveTime runs out, and only if it has a
	/// subscriber.
	/// </summary>
	public delegate void MateDelegate();
	public event MateDelegate MateKilled;

	/*Bosses*/
	public GameObject lionBossGroup;
	public GameObject goatBossGroup;
	public GameObject snakeBossGroup;
	public GameObject crocBossGroup;
	public GameObject bearBossGroup;
	public GameObject wolfBossGroup;

	public bl_MiniMapItem goatBossItem;
	public bl_MiniMapItem sakeBossItem;
	public bl_MiniMapItem bearBossItem;
	public bl_MiniMapItem lionBossItem;
	public bl_MiniMapItem wolfBossItem;
	public bl_MiniMapItem crocBossItem;

	/*Enemy Clans*/
	public GameObject mountainEnemyClanGroup;
	public GameObject shortHairEnemyClanGroup;
	public GameObject greyBeardEnemyClanGroup;
	public GameObject shadowEnemyClanGroup;

	public bl_MiniMapItem mountainEnemyItem;
	public bl_MiniMapItem shortHairEnemyItem;
	public bl_MiniMapItem greyBeardEnemyItem;
	public bl_MiniMapItem shadowEnemyItem;

	/*Super Bosses*/
	public GameObject goatSuperBossGroup;
	public GameObject snakeSuperBossGroup;
	public GameObject bearSuperBossGroup;
	public GameObject lionSuperBossGroup;
	public GameObject wolfSuperBossGroup;
	public GameObject crocSuperBossGroup;

	public bl_MiniMapItem goatSuperBossItem;
	public bl_MiniMapItem sakeSuperBossItem;
	public bl_MiniMapItem bearSuperBossItem;
	public bl_MiniMapItem lionSuperBossItem;
	public bl_MiniMapItem wolfSuperBossItem;
	public bl_MiniMapItem crocSuperBossItem;

	/// <summary>
	/// Set by the first instance to run Awake and returned by SharedController to other scripts.
	/// </summary>
	private static GameController sharedInstance;

	public float gameOverNormalYPos = 60f;
	public float gameOverSpecialYPos = 140f;

	public float maxTerrainXPos;
	public float maxTerrainZPos;

	/// <summary>
	/// Used both as the first delay and as the repeat interval of CheckForAds, which is scheduled
	/// only when Controller.isProVersion is false.
	/// </summary>
	public float adShowTimeInSeconds;
	/// <summary>
	/// Used both as the first delay and as the repeat interval of CheckForMateAttack, which only
	/// ever sets canAttackMate to true.
	/// </summary>
	public float mateAttackTimeInSeconds;

	/// <summary>
	/// True from a joystick move start until its move end, and only while input is accepted; it is
	/// read through UsingControls.
	/// </summary>
	private bool isUsingControls;
	private bool mateAttackEnabled;
	private bool canAttackMate;
	private bool isShowingMap;

	/// <summary>
	/// Currency earned in this session only. UpdateData adds to it, and the on-screen counter shows
	/// it.
	/// </summary>
	private int collectedCurrency;
	private int battleWonCount;
	private int adventuresCompleteBonus;

	/// <summary>
	/// Remaining show/hide steps of the blinking message label. ShowAchNotification sets it and
	/// ShowLabel counts it down.
	/// </summary>
	private int achLabelShowCount;
	private int helpLabelShowCount;
	private int lowEnergyShowCount;
	/// <summary>
	/// Seconds left in the ad countdown label. CheckForAds sets it and DecreaseCounter counts it
	/// down.
	/// </summary>
	private int adShowCounter;

	/// <summary>
	/// The last level seen, so UpdateData plays the level-up effects only when the level rises
	/// during this session.
	/// </summary>
	private int prevLevel;

	private Constants.GameState state;

	/// <summary>
	/// Seconds left before MateKilled fires. A value of zero or less means no countdown is running.
	/// </summary>
	private float saveTime;

	private Constants.ExtraType adventuresExtra;
	private Constants.EnemyType[] adventuresEnemyTypes;
	private Constants.EnemyType adventuresEnemyParent;
	/// <summary>
	/// Kills still needed for each adventure target. Index i pairs with adventuresEnemyTypes[i],
	/// and ShouldEndAdventure treats all zeros as complete.
	/// </summary>
	private int[] adventuresCompleteValues;
	private int extraCount;

	public GameObject terrain;

	public Light shadowsLight;

	public GameObject miniMap;
	public GameObject fullMiniMap;

	public BonfireController bonfireController;

	public EffectsHandler effectsHandler;

	public BackAndForth arrow;

	public RectTransform removeAdsButtonRectTransform;
	public RectTransform restartButtonRectTransform;
	public RectTransform moreGamesButtonRectTransform;

	public GameObject gameUI;
	public GameObject menuUI;
	public GameObject editAvatarUI;
	public GameObject defaultUI;

	void Awake()
	{
		// Only the first instance registers itself. A later instance leaves the existing reference
		// in place.
		if (sharedInstance == null) {
			sharedInstance = this;
		}
	}

	// Use this for initialization
	void Start () {
		Resources.UnloadUnusedAssets ();
		Controller.Init ();

		SwitchShadows ();

		isUsingControls = false;

		collectedCurrency = 0;
		battleWonCount = 0;
		adventuresCompleteBonus = 0;

		achLabelShowCount = 0;
		helpLabelShowCount = 0;

		extraCount = 0;

		// Takes the starting level as a baseline, so levels already held do not trigger the
		// level-up sound.
		prevLevel = Controller.GetLevel ();
		uiController.UpdateGameplayLevel ();

		// A value of zero only refreshes the currency and level display. It never counts toward a
		// battle or adventure goal.
		UpdateData (0);
		state = Constants.GameState.kGameStateNotStarted;

		adventuresExtra = Constants.ExtraType.kExtraNone;

		adventuresEnemyParent = Constants.EnemyType.kEnemyNone;

		if (Controller.GetGameType () != Constants.GameType.kGameTypeAdventures) {
			// The play count is raised only outside adventures. ShowGameOverItems later uses it to
			// decide whether to show an interstitial.
			Controller.UpdateGamePlayCount ();
		} else {
			Constants.AdventuresData ads = Controller.GetAdventuresData ();

			adventuresCompleteBonus = ads.BonusValue ();

			extraCount = ads.ExtraCount ();
			adventuresExtra = ads.Extra ();

			// The loop runs over the KillCount length and reads TargetType at the same index, so
			// TargetType must have at least as many entries as KillCount.
			adventuresCompleteValues = new int[ads.KillCount ().Length];
			adventuresEnemyTypes = new Constants.EnemyType[ads.TargetType ().Length];

			// The first target type becomes the parent type passed to enemyGenerator.Init in
			// CallEnemyGenerator.
			adventuresEnemyParent = ads.TargetType () [0];

			for (int i = 0; i < adventuresCompleteValues.Length; i++) {
				adventuresCompleteValues [i] = ads.KillCount () [i];
				adventuresEnemyTypes [i] = ads.TargetType () [i];
			}
		}

		Invoke ("SetEnemyClansAndSuperBosses", 0.25f);

		terrain.SetActive (true);

		StartCoroutine (HideLoadingPanel ());

		if (!Controller.isProVersion) {
			InvokeRepeating ("CheckForAds", adShowTimeInSeconds, adShowTimeInSeconds);
		}

		InvokeRepeating ("CheckForMateAttack", mateAttackTimeInSeconds, mateAttackTimeInSeconds);

		// The pause sets Time.timeScale to 0. Invoke and WaitForSeconds run on scaled time, so
		// pending timers and the one-second wait in HideLoadingPanel stay frozen until the game is
		// unpaused.
		Invoke ("PauseGameAfterDelay", 0.5f);
	}

	private void OnEnable()
	{
		// Registers the purchasable products and subscribes to purchase events. OnDisable removes
		// the same handlers, so enabling the object again does not subscribe twice.
		if (KTInApp.SharedController ()) {
			string[] productIds = new string[3] {
			Controller.removeAdsInApp, Controller.adventurePoints30000InApp,
			Controller.adventurePoints99000InApp
			};

			string[] names = new string[3] {
			"Remove Ads",
			"30000 Adventure Points", "990000 Adventure Points"
			};

			KTInApp.SharedController ().InitializeInApps (productIds, names, false, true);

			KTInApp.SharedController ().KTPurchaseSuccessful += PurchaseSuccessful;
			KTInApp.SharedController ().KTPurchaseFailed += PurchaseFailed;
			KTInApp.SharedController ().KTRestorePurchaseSuccessful += RestoreSuccessful;
			KTInApp.SharedController ().KTRestorePurchaseFailed += RestoreFailed;
		}
	}

	private void OnDisable()
	{
		if (KTInApp.SharedController ()) {
			KTInApp.SharedController ().KTPurchaseSuccessful -= PurchaseSuccessful;
			KTInApp.SharedController ().KTPurchaseFailed -= PurchaseFailed;
			KTInApp.SharedController ().KTRestorePurchaseSuccessful -= RestoreSuccessful;
			KTInApp.SharedController ().KTRestorePurchaseFailed -= RestoreFailed;
		}
	}

	void PurchaseSuccessful(string productId)
	{
		MonoBehaviour.print ("purchase success of " + productId);
		CheckForReward (productId);
	}

	void PurchaseFailed(string error)
	{
		MonoBehaviour.print ("purchase failed with error " + error);
	}

	void RestoreFailed(string error)
	{
		MonoBehaviour.print ("restore failed with error " + error);
	}

	void RestoreSuccessful(string productId)
	{
		MonoBehaviour.print ("restore success of " + productId);
		CheckForReward (productId);
	}

	/// <summary>
	/// Purchases and restores share this reward path. A product id that matches none of the
	/// branches is ignored.
	/// </summary>
	void CheckForReward(string productId)
	{
		if (productId.Equals (Controller.removeAdsInApp)) {
			Controller.isProVersion = true;
			Controller.PurchaseRemoveAds ();
			// Stops the repeating in-game ad countdown once ads are removed.
			CancelInvoke ("CheckForAds");

			// Shifts the game-over buttons only when that panel is already on screen.
			if (uiController.gameOverItems.activeSelf) {
				UpdateGameOverUI ();
			}

		} else if (productId.Equals (Controller.adventurePoints30000InApp)) {
			Controller.UpdateCurrency (Controller.inApp1Points);

			uiController.UpdateMenuUI ();

			// Refreshes the gameplay display without counting toward any goal.
			UpdateData (0);
		} else if (productId.Equals (Controller.adventurePoints99000InApp)) {
			Controller.UpdateCurrency (Controller.inApp2Points);

			uiController.UpdateMenuUI ();

			UpdateData (0);
		}
	}

	void PauseGameAfterDelay () {
		PauseGame (true);
	}

	/* Sets up visibility of Boss Groups, Enemy Clan Groups and Super Bosses*/
	void SetEnemyClansAndSuperBosses () {

		bool mountainClan = false;
		bool shortHairClan = false;
		bool greyBeardClan = false;
		bool shadowClan = false;

		bool bearSuperBoss = false;
		bool lionSuperBoss = false;
		bool wolfSuperBoss = false;
		bool goatSuperBoss = false;
		bool snakeSuperBoss = false;
		bool crocSuperBoss = false;

		if (!Controller.IsGoatBossUnlocked () || (Controller.IsEnemyClanKilled (2))) {
			mountainClan = false;
			if (Controller.IsEnemyClanKilled (2) && !Controller.IsGoatSuperBossUnlocked ()) {
				goatSuperBoss = true;
			}
		}
		else {
			mountainClan = true;
		}

		if (!Controller.IsBearBossUnlocked () || (Controller.IsEnemyClanKilled (4))) {
			shortHairClan = false;
			if (Controller.IsEnemyClanKilled (4) && !Controller.IsLionSuperBossUnlocked ()) {
				lionSuperBoss = true;
			}
			if (Controller.IsEnemyClanKilled (4) && !Controller.IsBearSuperBossUnlocked ()) {
				bearSuperBoss = true;
			}
		} else {
			shortHairClan = true;
		}

		if (!Controller.IsWolfBossUnlocked () || (Controller.IsEnemyClanKilled (1))) {
			greyBeardClan = false;
			if (Controller.IsEnemyClanKilled(1) && !Controller.IsWolfSuperBossUnlocked()) {
				wolfSuperBoss = true;
			}
			if (Controller.IsEnemyClanKilled (1) && !Controller.IsCrocSuperBossUnlocked()) {
				crocSuperBoss = true;
			}
		}
		else {
			greyBeardClan = true;
		}

		if (!Controller.IsSnakeBossUnlocked () || (Controller.IsEnemyClanKilled (3))) {
			shadowClan = false;
			if (Controller.IsEnemyClanKilled (3) && !Controller.IsSnakeSuperBossUnlocked()) {
				snakeSuperBoss = true;
			}
		}
		else {
			shadowClan = true;
		}

		ShowEnemyClanOrBossGroup (mountainEnemyClanGroup, mountainEnemyItem, mountainClan);
		ShowEnemyClanOrBossGroup (shortHairEnemyClanGroup, shortHairEnemyItem, shortHairClan);
		ShowEnemyClanOrBossGroup (greyBeardEnemyClanGroup, greyBeardEnemyItem, greyBeardClan);
		ShowEnemyClanOrBossGroup (shadowEnemyClanGroup, shadowEnemyItem, shadowClan);

		ShowEnemyClanOrBossGroup (lionSuperBossGroup, lionSuperBossItem, lionSuperBoss);
		ShowEnemyClanOrBossGroup (goatSuperBossGroup, goatSuperBossItem, goatSuperBoss);
		ShowEnemyClanOrBossGroup (snakeSuperBossGroup, sakeSuperBossItem, snakeSuperBoss);
		ShowEnemyClanOrBossGroup (wolfSuperBossGroup, wolfSuperBossItem, wolfSuperBoss);
		ShowEnemyClanOrBossGroup (crocSuperBossGroup, crocSuperBossItem, crocSuperBoss);
		ShowEnemyClanOrBossGroup (bearSuperBossGroup, bearSuperBossItem, bearSuperBoss);

		// A boss group stays visible only while its boss is not yet unlocked.
		bool lionBoss = false;
		bool snakeBoss = false;
		bool crocBoss = false;
		bool wolfBoss = false;
		bool bearBoss = false;
		bool goatBoss = false;

		if (Controller.IsLionBossUnlocked ()) {
			lionBossGroup.SetActive (false);
			lionBoss = false;
		} else {
			lionBoss = true;
		}

		if (Controller.IsSnakeBossUnlocked ()) {
			snakeBossGroup.SetActive (false);
			snakeBoss = false;
		} else {
			snakeBoss = true;
		}

		if (Controller.IsCrocBossUnlocked ()) {
			crocBossGroup.SetActive (false);
			crocBoss = false;
		} else {
			crocBoss = true;
		}

		if (Controller.IsWolfBossUnlocked ()) {
			wolfBossGroup.SetActive (false);
			wolfBoss = false;
		} else {
			wolfBoss = true;
		}

		if (Controller.IsBearBossUnlocked ()) {
			bearBossGroup.SetActive (false);
			bearBoss = false;
		} else {
			bearBoss = true;
		}

		if (Controller.IsGoatBossUnlocked ()) {
			goatBossGroup.SetActive (false);
			goatBoss = false;
		} else {
			goatBoss = true;
		}

		ShowEnemyClanOrBossGroup (lionBossGroup, lionBossItem, lionBoss);
		ShowEnemyClanOrBossGroup (goatBossGroup, goatBossItem, goatBoss);
		ShowEnemyClanOrBossGroup (snakeBossGroup, sakeBossItem, snakeBoss);
		ShowEnemyClanOrBossGroup (wolfBossGroup, wolfBossItem, wolfBoss);
		ShowEnemyClanOrBossGroup (crocBossGroup, crocBossItem, crocBoss);
		ShowEnemyClanOrBossGroup (bearBossGroup, bearBossItem, bearBoss);
	}

	/// <summary>
	/// After one second it turns on the joystick and minimap, locks the player's rotation, enables
	/// the camera half a second later, and starts the enemy generator. Adventures skip
	/// HideMessagePanel, so their state waits for AdventuresPlayClicked.
	/// </summary>
	IEnumerator HideLoadingPanel()
	{
		yield return new WaitForSeconds (1);

		joystick.SetActive (true);

		if (Controller.GetGameType () != Constants.GameType.kGameTypeAdventures) {
			StartCoroutine (HideMessagePanel ());

			if (Controller.GetGameType () == Constants.GameType.kGameTypeBattles) {
				soundManager.PlayBattleStartSound ();
			}
		} 

		miniMap.SetActive (true);

		// Freezing rotation on all three axes keeps physics from tipping the player over, while
		// position stays free.
		player.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
		StartCoroutine (EnableComps());

		StartCoroutine (player.SetupStartingSound());

		CallEnemyGenerator ();
	}

	IEnumerator EnableComps() {
		yield return new WaitForSeconds (0.5f);
		Camera.main.GetComponent<KTCamera> ().enabled = true;
	}

	// Update is called once per frame
	void Update () {

		if (Input.GetKeyDown (KeyCode.Escape)) {
			Application.Quit();
		}

		// The countdown uses scaled time, so it stops while the game is paused. MateKilled fires
		// once, on the frame the value drops to zero or below.
		if (saveTime > 0) {
			saveTime -= Time.deltaTime;
			if (saveTime <= 0 && MateKilled != null) {
				MateKilled ();
			}
		}
	}

	void OnDestroy()
	{
		// Cancels every pending Invoke and InvokeRepeating on this behaviour, so no timed callback
		// runs after the object is destroyed.
		CancelInvoke ();

		if (sharedInstance != null) {
			Destroy (sharedInstance);
		}
	}

	/*Game Stuff*/
	public void SliderEmpty() {
		// Ends the session with the default stars value of -1, so an adventure gets no completion
		// reward.
		player.Die ();

		ShowGameOverItems ();
	}

	public void SliderLessThan20(string text) {
		soundManager.PlayLowEnergySound ();

		// Gives six show/hide cycles of 0.5 s each way. That is about six seconds of blinking, and
		// the label ends hidden.
		lowEnergyShowCount = 6;

		uiController.SetMessageText(text);
		ShowLowEnergyLabel ();
	}

	void HideMessageLabel() {
		uiController.HideMessageText ();

		// The guidance arrow that HideMessagePanel turned on is switched off together with the
		// label.
		if (arrow.enabled) {
			arrow.gameObject.SetActive (false);
			arrow.enabled = false;
		}
	}

	void ShowLowEnergyLabel() {
		uiController.ShowMessageText ();

		Invoke ("HideLowEnergyLabel", 0.5f);
	}

	void HideLowEnergyLabel() {
		lowEnergyShowCount--;
		uiController.HideMessageText ();

		if (lowEnergyShowCount > 0) {
			Invoke ("ShowLowEnergyLabel", 0.5f);
		}
	}

	void BattleWon() {
		ShowGameOverItems ();
	}

	void ShowGameOverItems(int stars = -1)
	{
		// The state check lets the body run only once per session, and Ended is set first. Any
		// UpdateData call below that reaches ShowGameOverItems again stops at this check.
		if (state != Constants.GameState.kGameStateEnded) {
			
			state = Constants.GameState.kGameStateEnded;
			enemyGenerator.StopGeneration ();

			if (Controller.GetGameType () == Constants.GameType.kGameTypeAdventures) {
				// Three stars is the only adventure completion path. It adds the bonus to the
				// session counter and to saved currency, unlocks the next adventure and records
				// three stars.
				if (stars == 3) {
					UpdateData (adventuresCompleteBonus);

					//				Adventures complete Bonus
					Controller.UpdateCurrency (adventuresCompleteBonus);

					Controller.UnlockAdventure (Controller.adventureNumber + 1);

					Controller.SetAventureStars (Controller.adventureNumber, 3);

					player.BecomeIdle (true);
				}
			} else {
				UpdateGameOverUI ();
			}

			int gamePlayCount = Controller.GetGamePlayCount ();
			// Shows an interstitial when the play count is even and above one, for example on
			// plays 2, 4 and 6, but not on 1 or 3.
			if (gamePlayCount % 2 == 0 && gamePlayCount > 1) {
				AdManager.ShowInterstial (false);
			}

			// Stops the blinking and ad timers so none of their labels appear over the game-over
			// panel.
			CancelInvoke ("ShowLowEnergyLabel");
			CancelInvoke ("HideLowEnergyLabel");
			CancelInvoke ("CheckForAds");

			uiController.HideMessageText ();

			uiController.ShowGameOverItems ();
			soundManager.PlayGameOverSound ();
		}
	}

	void UpdateGameOverUI()
	{
		// The move is relative to the current anchored position, so each call raises the two
		// buttons by another 113 units.
		if (Controller.IsRemoveAdsPurchased () || Application.platform == RuntimePlatform.Android) {
			removeAdsButtonRectTransform.gameObject.SetActive (false);
			moreGamesButtonRectTransform.anchoredPosition = new Vector2 (moreGamesButtonRectTransform.anchoredPosition.x, moreGamesButtonRectTransform.anchoredPosition.y + 113);
			restartButtonRectTransform.anchoredPosition = new Vector2 (restartButtonRectTransform.anchoredPosition.x, restartButtonRectTransform.anchoredPosition.y + 113);
		}
	}

	void LoadLevel(string levelName) {
		Resources.UnloadUnusedAssets ();
		Application.LoadLevel (levelName);
	}

	/// <summary>
	/// After 4.5 s it opens input and picks a hint, but only while the initial message count is at
	/// most 8. The clan-members hint overrides the boss hint, and if every goal is done no text is
	/// shown.
	/// </summary>
	IEnumerator HideMessagePanel() {
		yield return new WaitForSeconds (4.5f);
		state = Constants.GameState.kGameStateStarted;

		string text = string.Empty;
		
		if (Controller.GetInitialMessageShowCount() <= 8) {
			arrow.gameObject.SetActive (true);
			arrow.enabled = true;

			if (Controller.AreAllMatesFound ()) {
				if (!Controller.AreAllBossesDefeated () || 
					!Controller.AreAllEnemyClansDefeated()) {
					text = "Defeat all the bosses B and enemy clans C";
				}
			}

			if (!Controller.AreAllMatesFound ()) {
				text = "Find your clan members - M";
			}
		}

		if (!text.Equals (string.Empty)) {
			uiController.SetMessageText (text);
			uiController.ShowMessageText ();

			Invoke ("HideMessageLabel", 5.0f);
		}
	}

	#region touch handlers

	void On_JoystickMoveStart(MovingJoystick move) {
		// Input reaches the player only in the Started state. Paused, ended and not-yet-started
		// sessions ignore the joystick.
		if (CanInteract && HasGameStarted) {
			Move(new Vector2 (move.joystickValue.x, move.joystickValue.y), move.joystickAxis.y);
			isUsingControls = true;
		}
	}

	void On_JoystickMove(MovingJoystick move){
		if (CanInteract && HasGameStarted) {
			Move(new Vector2 (move.joystickValue.x, move.joystickValue.y), move.joystickAxis.y);
		}
	}

	void On_JoystickMoveEnd(MovingJoystick move){
		if (CanInteract && HasGameStarted) {
			player.Move (Vector2.zero, Constants.PlayerState.kPlayerIdle);
			isUsingControls = false;
		}
	}

	/// <summary>
	/// A vertical axis of 0.5 or more runs and anything lower walks. For example, 0.7 runs, while
	/// 0.3 or -0.9 walks.
	/// </summary>
	void Move(Vector2 movingVal, float yAxis) {
		Constants.PlayerState playerState = Constants.PlayerState.kPlayerWalking;
		if (yAxis >= 0.5) {
			playerState = Constants.PlayerState.kPlayerRunning;
		}

		player.Move (movingVal, playerState);
	}

	void CheckKeyboardControls() {
	}
	#endregion

	/// <summary>
	/// Returns null until some instance has run Awake.
	/// </summary>
	public static GameController SharedController() {
		return sharedInstance;
	}

	public bool UsingControls {
		get {
			return isUsingControls;
		}
	}

	/// <summary>
	/// Types not listed, including kEnemyNone and kEnemyClan, return 0. Fish and Croc both map to
	/// 2.
	/// </summary>
	public int GetEnemyTypeNumber(Constants.EnemyType type) {
		
		int num = 0;

		switch (type) {
		case Constants.EnemyType.kEnemyGoat:
			num = 9;
			break;
		case Constants.EnemyType.kEnemySnake:
			num = 4;
			break;
		case Constants.EnemyType.kEnemyWolf:
			num = 7;
			break;
		case Constants.EnemyType.kEnemyBear:
			num = 3;
			break;
		case Constants.EnemyType.kEnemyLion:
			num = 1;
			break;
		case Constants.EnemyType.kEnemyRabbit:
			num = 5;
			break;
		case Constants.EnemyType.kEnemyFish:
			num = 2;
			break;
		case Constants.EnemyType.kEnemyCroc:
			num = 2;
			break;
		case Constants.EnemyType.kEnemyEagle:
			num = 11;
			break;
		}

		return num;
	}

	/// <summary>
	/// Types not listed return an empty string. kEnemyClan returns the same tag as Eagle.
	/// </summary>
	public string GetEnemyTag (Constants.EnemyType type) {
		string tag = string.Empty;

		switch (type) {
		case Constants.EnemyType.kEnemyGoat:
			tag = "Goat";
			break;
		case Constants.EnemyType.kEnemySnake:
			tag = "Snake";
			break;
		case Constants.EnemyType.kEnemyWolf:
			tag = "Wolf";
			break;
		case Constants.EnemyType.kEnemyBear:
			tag = "Bear";
			break;
		case Constants.EnemyType.kEnemyLion:
			tag = "Lion";
			break;
		case Constants.EnemyType.kEnemyRabbit:
			tag = "Rabbit";
			break;
		case Constants.EnemyType.kEnemyFish:
			tag = "Fish";
			break;
		case Constants.EnemyType.kEnemyCroc:
			tag = "Croc";
			break;
		case Constants.EnemyType.kEnemyEagle:
			tag = "Eagle";
			break;
		case Constants.EnemyType.kEnemyClan:
			tag = "Eagle";
			break;
		}

		return tag;
	}

	/// <summary>
	/// Only a positive val advances a goal. In battles every positive call counts as one win
	/// whatever the amount, and in adventures the enemy type and extra decide which target it
	/// counts toward.
	/// </summary>
	public void UpdateData(int val, Constants.EnemyType type = Constants.EnemyType.kEnemyNone, Constants.ExtraType extra = Constants.ExtraType.kExtraNone) {
		collectedCurrency += val;

		uiController.UpdateGameplayCurrencyText (collectedCurrency);

		int level = Controller.GetLevel ();

		uiController.UpdateGameplayLevel ();

		// Comparing against prevLevel plays the level-up sound and notice once for each rise in
		// level.
		if (level > prevLevel) {

			prevLevel = level;

			soundManager.PlayLevelUpSound ();

			ShowAchNotification ("Level Up", 5);
		}
		if (val > 0) {
			if (Controller.GetGameType () == Constants.GameType.kGameTypeBattles) {
				UpdateBattleWonCount ();

			} else if (Controller.GetGameType () == Constants.GameType.kGameTypeAdventures) {
				UpdateAdventuresCount (type, extra);
			}
		}
	}

	public void ReduceEnemies(Enemy enemy) {
		enemyGenerator.ReduceEnemies (enemy);
	}

	/// <summary>
	/// Unpausing sets Started whatever the previous state was. A time scale of 0 freezes Update's
	/// deltaTime countdown, Invoke and WaitForSeconds.
	/// </summary>
	public void PauseGame(bool isPaused) {
		if (isPaused == true) {
			state = Constants.GameState.kGameStatePaused;
			Time.timeScale = 0f;
		} else {
			state = Constants.GameState.kGameStateStarted;
			Time.timeScale = 1f;
		}
	}

	/*UI Functions*/
	public void HomePressed() {
		LoadLevel ("MenuScene");
	}

	public void RestartPressed() {
		// Reloads the current scene, which resets every field here through Start.
		LoadLevel (Application.loadedLevelName);
	}

	public void ShowEditScreen()
	{
		defaultUI.SetActive (false);

		editAvatarUI.SetActive (true);

		miniMap.SetActive (false);
	}

	public void HideEditScreen()
	{
		defaultUI.SetActive (true);

		editAvatarUI.SetActive (false);

		miniMap.SetActive (true);

		// Reapplies the player's material after the avatar editor closes.
		player.UpdateMaterial ();
	}

	public void ApplyPlayerDamage(int damageValue) {
		// Damage is dropped while the player is invincible. Otherwise the UI health bar takes it.
		if (player.IsInvincible == false) {
			uiController.ReduceHealth (damageValue);
		}
	}

	public void HealPlayer(float healVal) {
		uiController.HealPlayerHealth (healVal);
	}

	void UpdateBattleWonCount() {
		battleWonCount++;

		// An exact equality test, so the battle ends on the win that reaches
		// Controller.battleEnemyCount. For example, with 10 it ends on the tenth.
		if (battleWonCount == Controller.battleEnemyCount) {
			BattleWon ();
		}
	}

	void UpdateAdventuresCount(Constants.EnemyType type, Constants.ExtraType extra) {
		// The kill goes to the first index whose type matches, provided the extra matches or the
		// adventure extra is kExtraCount, which accepts any extra. The break makes one kill count
		// once even if a type is listed twice.
		for (int i = 0; i < adventuresEnemyTypes.Length; i++) {
			if (adventuresEnemyTypes [i] == type) {
				if (extra == adventuresExtra || adventuresExtra == Constants.ExtraType.kExtraCount) {
					RegisterAdventure (type, i);
					break;
				}
			}
		}
	}

	void RegisterAdventure(Constants.EnemyType type, int index) {
		// Clamping at zero keeps extra kills of a finished target from going negative and
		// unbalancing the total.
		if (adventuresCompleteValues [index] > 0) {
			adventuresCompleteValues [index]--;
		}

		if (ShouldEndAdventure ()) {
			ShowGameOverItems (3);
		}
	}

	/// <summary>
	/// Sums the remaining counts. For example, {3,1} reaches zero after three kills of the first
	/// target and one of the second.
	/// </summary>
	bool ShouldEndAdventure() {
		int total = 0;
		for (int i = 0; i < adventuresCompleteValues.Length; i++) {
			total += adventuresCompleteValues [i];
		}
		if (total == 0) {
			return true;
		}

		return false;
	}

	public void AdventuresPlayClicked() {
		// The first press starts an unfinished adventure. After it ends, the adventure number
		// rises, up to maxAdventures, and the scene reloads.
		if (state != Constants.GameState.kGameStateEnded)
		{
			state = Constants.GameState.kGameStateStarted;
		} else {
			if (Controller.adventureNumber < Controller.maxAdventures) {
				Controller.adventureNumber++;
			}

			RestartPressed ();
		}
	}

	public void PlayBackgroundSound(bool isDay) {
		soundManager.PlayBackgroundSound (isDay);
	}

	public void CallEnemyGenerator() {
		// Outside adventures these values keep their Start defaults of None, 0 and None.
		enemyGenerator.Init (adventuresExtra, extraCount, adventuresEnemyParent);
	}

	public void UpgradesPressed() {
		// Sets the static flag before loading the menu scene.
		Controller.shouldSwitchToUpgrades = true;
		HomePressed ();
	}

	public void AskForHelp() {

		Constants.HelpState helpState = player.CallFamilyMembers ();

		// Shows nothing when the player is dead or when there is no enemy. Otherwise it shows the
		// no-clan text unless help is on.
		if (player.State != Constants.PlayerState.kPlayerDead && helpState != Constants.HelpState.kHelpNoEnemy) {
			string helpText = "You don't have any Clan yet";

			if (helpState == Constants.HelpState.kHelpOn) {
				helpText = "Help is on the Way";

			}

			uiController.SetHelpText(helpText);
			uiController.ShowHelpText();

			// Cancelling first restarts the 2 s timer, so repeated presses keep the label up for
			// two seconds after the last one.
			CancelInvoke ("RemoveHelpLabel");
			Invoke ("RemoveHelpLabel", 2.0f);

			soundManager.PlayClanHelpSound ();
		}
	}

	public void ShowFamilyAlert() {
		soundManager.PlayFamilySound ();
		ShowAchNotification ("You found a\nclan member!!");
	}

	public void ShowBossAlert()	{
		soundManager.PlayBossSound ();
		ShowAchNotification ("Boss Defeated");
	}

	public void ShowGameWonAlert() {
		// Waits one second before showing the win notice.
		Invoke ("ShowGameWon", 1.0f);
	}

	void ShowGameWon() {
		soundManager.PlayGameWonSound ();
		ShowAchNotification ("YOU WON THE GAME!!!!", 40);
	}

	void RemoveHelpLabel() {
		CancelInvoke ("RemoveHelpLabel");
		uiController.HideHelpText ();	
	}

	/// <summary>
	/// Each step waits 0.25 s, flips visibility and counts down. With the default of 5 the label
	/// goes hide, show, hide, show, hide over 1.25 s and ends hidden. The value of 40 in
	/// ShowGameWon gives 10 s.
	/// </summary>
	IEnumerator ShowLabel(bool show) {
		yield return new WaitForSeconds (0.25f);
		if (show) {
			uiController.ShowMessageText ();
		} else {
			uiController.HideMessageText ();
		}
		
		achLabelShowCount--;
		if (achLabelShowCount <= 0) {
			achLabelShowCount = 0;
			uiController.HideMessageText ();
		} else {
			CallLabelAgain (!show);
		}
	}

	void CallLabelAgain(bool show) {
		StartCoroutine (ShowLabel (show));
	}

	/// <summary>
	/// Same blinking scheme as ShowLabel, but driven by helpLabelShowCount and the help label.
	/// </summary>
	IEnumerator ShowHelpLabel(bool show) {
		yield return new WaitForSeconds (0.25f);
		if (show) {
			uiController.ShowHelpText ();
		} else {
			uiController.HideHelpText ();
		}

		helpLabelShowCount--;
		if (helpLabelShowCount <= 0) {
			helpLabelShowCount = 0;
			uiController.HideHelpText ();
		} else {
			CallHelpLabelAgain (!show);
		}
	}

	void CallHelpLabelAgain(bool show) {
		StartCoroutine (ShowHelpLabel (show));
	}

	public void ShowAchNotification(string text, int val = 5) {
		achLabelShowCount = val;

		uiController.SetMessageText (text);
		uiController.ShowMessageText ();

		StartCoroutine (ShowLabel (false));
	}

	void ShowTaskNotification(string text, int val = 5) {
		helpLabelShowCount = val;

		uiController.SetHelpText (text);
		uiController.ShowHelpText ();

		StartCoroutine (ShowHelpLabel (false));
	}

	void CheckForAds() {
		
		// The countdown starts only when an interstitial is ready. Otherwise this repeat tick does
		// nothing.
		if (AdManager.IsInterstitialAvailable ()) {
			adShowCounter = 5;
			ShowAdLabel ();
		}
	}

	void CheckForMateAttack() {
		canAttackMate = true;
	}

	void ShowAdLabel() {
		uiController.SetAdText ("Ad will be shown in\n" + adShowCounter + " seconds");
		uiController.ShowAdText ();

		Invoke ("DecreaseCounter", 1);
	}

	/// <summary>
	/// Runs once per second. Labels read 5, 4, 3, 2 and 1, and the fifth call shows the ad and
	/// hides the label.
	/// </summary>
	void DecreaseCounter() {
		adShowCounter--;

		if (adShowCounter > 0) {
			ShowAdLabel ();
		} else {
			AdManager.duringGamePlay = true;
			AdManager.ShowInterstial (false);
			uiController.HideAdText ();
		}
	}

	public void RefillEnergy() {
		uiController.RefillHealth ();

		soundManager.PlayHealthRechargeSound ();
	}

	public void ResetJoystick() {
		EasyJoystick j = joystick.GetComponent<EasyJoystick> ();
		j.ResetTouchIndex ();
	}

	public void ShowTaskText(string text) {
		ShowTaskNotification (text);
	}

	public void ShowMateAttackText() {
		ShowAchNotification ("Your Mate Is Under Attack\nreturn home");

		// Starts a 180 s scaled-time countdown that Update turns into MateKilled. StopSaveTimer
		// cancels it.
		saveTime = 180;
	}

	public void ShowMessage(string text) {
		ShowAchNotification (text);
	}

	public void StopSaveTimer() {
		saveTime = 0;
	}

	void ActivateMountainEnemyClan() {
		ShowEnemyClanOrBossGroup (mountainEnemyClanGroup, mountainEnemyItem, true);
	}

	void ActivateShortHairEnemyClan() {
		ShowEnemyClanOrBossGroup (shortHairEnemyClanGroup, shortHairEnemyItem, true);
	}

	void ActivateGreyBeardEnemyClan() {
		ShowEnemyClanOrBossGroup (greyBeardEnemyClanGroup, greyBeardEnemyItem, true);
	}

	void ActivateShadowEnemyClan() {
		ShowEnemyClanOrBossGroup (shadowEnemyClanGroup, shadowEnemyItem, true);
	}

	void ActivateLionSuperBoss() {
		ShowEnemyClanOrBossGroup (lionSuperBossGroup, lionSuperBossItem, true);
	}

	void ActivateGoatSuperBoss() {
		ShowEnemyClanOrBossGroup (goatSuperBossGroup, goatSuperBossItem, true);
	}

	void ActivateWolfSuperBoss() {
		ShowEnemyClanOrBossGroup (wolfSuperBossGroup, wolfSuperBossItem, true);
	}

	void ActivateSnakeSuperBoss() {
		ShowEnemyClanOrBossGroup (snakeSuperBossGroup, sakeSuperBossItem, true);
	}

	void ActivateCrocSuperBoss() {
		ShowEnemyClanOrBossGroup (crocSuperBossGroup, crocSuperBossItem, true);
	}

	void ActivateBearSuperBoss() {
		ShowEnemyClanOrBossGroup (bearSuperBossGroup, bearSuperBossItem, true);
	}

	/// <summary>
	/// Keeps the group and its minimap marker in step, so a hidden group leaves no marker.
	/// </summary>
	void ShowEnemyClanOrBossGroup(GameObject group, bl_MiniMapItem item, bool show) {
		group.SetActive (show);
		item.enabled = show;
	}

	public void ScheduleMountainEnemyClan() {
		// Activates the group after 600 s of scaled time, whatever the saved unlock state is at
		// that point. Time spent paused does not count.
		Invoke ("ActivateMountainEnemyClan", 600);
	}

	public void ScheduleShortHairEnemyClan() {
		Invoke ("ActivateShortHairEnemyClan", 600);
	}

	public void ScheduleGreyBeardEnemyClan() {
		Invoke ("ActivateGreyBeardEnemyClan", 600);
	}

	public void ScheduleShadowEnemyClan() {
		Invoke ("ActivateShadowEnemyClan", 600);
	}

	public void ScheduleWolfSuperBoss () {
		Invoke ("ActivateWolfSuperBoss", 600);
	}

	public void ScheduleGoatSuperBoss () {
		Invoke ("ActivateGoatSuperBoss", 600);
	}

	public void ScheduleSnakeSuperBoss () {
		Invoke ("ActivateSnakeSuperBoss", 600);
	}

	public void ScheduleCrocSuperBoss () {
		Invoke ("ActivateCrocSuperBoss", 600);
	}

	public void ScheduleBearSuperBoss () {
		Invoke ("ActivateBearSuperBoss", 600);
	}

	public void ScheduleLionSuperBoss () {
		Invoke ("ActivateLionSuperBoss", 600);
	}

	public void MenuPressed() {
		player.StopRunningSound ();

		menuUI.SetActive (true);
		gameUI.SetActive (false);

		joystick.SetActive (false);

		// Pauses the game, freezing every pending timer until play resumes.
		PauseGame (true);

		// Reopens the full map if it was showing when the menu opened.
		if (ShowingMap) {
			fullMiniMap.SetActive (true);
		}
	}

	public void RefillEverything() {
		RefillEnergy ();
		uiController.RefillWater ();
		uiController.RefillStamina ();
	}

	public void ShowTipText(string text, float delay = 5.0f) {
		uiController.SetMessageText (text);
		uiController.ShowMessageText ();

		// The label hides after delay seconds. HideMessageLabel also clears the guidance arrow.
		Invoke ("HideMessageLabel", delay);
	}

	public void SwitchShadows() {
		// Soft shadows are used only at quality 0 on platforms other than Android. Every other
		// case turns shadows off.
		if (Controller.GetQuality () != 0 || Application.platform == RuntimePlatform.Android) {
			shadowsLight.shadows = LightShadows.None;
		} else {
			shadowsLight.shadows = LightShadows.Soft;
		}
	}

	public bool CanInteract {
		get {
			if (state == Constants.GameState.kGameStateStarted) {
				return true;
			}

			return false;
		}
	}

	public bool CanAttackMate {
		get {
			return canAttackMate;
		}
		set {
			canAttackMate = value;
		}
	}

	/// <summary>
	/// True for every state but NotStarted, including Paused and Ended.
	/// </summary>
	public bool HasGameStarted
	{
		get {
			if (state == Constants.GameState.kGameStateNotStarted) {
				return false;
			}

			return true;
		}
	}

	public bool ShowingMap
	{
		get {
			return isShowingMap;
		}
		set {
			isShowingMap = value;
		}
	}
}
