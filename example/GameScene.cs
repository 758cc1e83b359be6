// The start plays Unity's part: it builds the scene "GameScene" as Unity would load it from the scene file.
using EnergyBarToolkit;
using EngineHost;
using UnityEngine;
using UnityEngine.UI;

public static class GameScene
{
	/// <summary>
	/// The key under which Register files Build with the host; the "level loaded: GameScene" lines
	/// checked in JobTests carry the same string.
	/// </summary>
	public const string Name = "GameScene";

	public static void Register ()
	{
		// This only hands Build to the host under Name; no object exists until the host calls
		// Build.
		Host.RegisterScene (Name, Build);
	}

	/// <summary>
	/// Creates one object. The parent is set before the position, and transform.position is in
	/// world space, so the given position stays a world point wherever the parent is. A null tag
	/// keeps Unity's default tag. SetActive comes last, so an inactive object still gets its parent
	/// and place, and any children made under it later are inactive in the hierarchy too.
	/// </summary>
	static GameObject Make (string name, Transform parent = null, Vector3 position = default (Vector3), string tag = null, bool active = true)
	{
		GameObject g = new GameObject (name);
		if (parent != null) {
			g.transform.parent = parent;
		}
		g.transform.position = position;
		if (tag != null) {
			g.tag = tag;
		}
		g.SetActive (active);
		return g;
	}

	/// <summary>
	/// The center is an offset in the object's local space. For example, center (0, 1, 0) with size
	/// 2 puts the box's bottom at the object's origin.
	/// </summary>
	static BoxCollider Box (GameObject g, Vector3 center, Vector3 size, bool trigger = false)
	{
		BoxCollider box = g.AddComponent<BoxCollider> ();
		box.center = center;
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>
	/// Each source lives on its own child object named after the sound, so one parent can hold
	/// several sources told apart by object name.
	/// </summary>
	static AudioSource Sound (string name, Transform parent)
	{
		return Make (name, parent).AddComponent<AudioSource> ();
	}

	/// <summary>
	/// The text starts empty unless one is given. Passing active false makes a label that exists
	/// but stays hidden until something shows it.
	/// </summary>
	static Text Label (string name, Transform parent, string text = "", bool active = true)
	{
		Text t = Make (name, parent, default (Vector3), null, active).AddComponent<Text> ();
		t.text = text;
		return t;
	}

	static Slider Bar (string name, Transform parent)
	{
		Slider s = Make (name, parent).AddComponent<Slider> ();
		// maxValue is set before value because a Slider clamps its value into its range. With the
		// default maximum of 1, assigning 100 first would leave the bar at 1 instead of full.
		s.maxValue = 100;
		s.value = 100;
		return s;
	}

	static RectTransform Button (string name, Transform parent, float y)
	{
		// The RectTransform is requested at construction, so transform is already a RectTransform
		// and the cast holds. A plain new GameObject carries a Transform, and the cast would
		// throw.
		RectTransform r = (RectTransform)new GameObject (name, typeof (RectTransform)).transform;
		r.parent = parent;
		r.anchoredPosition = new Vector2 (0, y);
		return r;
	}

	// an animal: body collider, model with its clips and renderer, line-cast end, energy bar, sounds
	static Enemy Animal (string name, Constants.EnemyType type, Transform parent, Vector3 position, bool attacker, int health = 80, int reward = 60, bool placed = false, bool ragdoll = false)
	{
		// This is the enemy's own object; its Rigidbody is left unconstrained, unlike the
		// player's.
		GameObject g = Make (name, parent, position);
		g.AddComponent<Rigidbody> ();
		// Enemy.Init places a croc 2 above the water, where Unity's gravity would drop it: its collider sits 2 lower
		Box (g, new Vector3 (0, type == Constants.EnemyType.kEnemyCroc ? -1 : 1, 0), new Vector3 (2, 2, 2));
		// Enemy is added after the body and collider exist. Every animal gets damage 10, speed 400
		// and the same collider heights; only type, health, reward and the flags vary per call.
		Enemy e = g.AddComponent<Enemy> ();
		e.type = type;
		e.canAttack = attacker;
		e.maxHealth = health;
		e.rewardValue = reward;
		e.damageValue = 10;
		e.speed = 400;
		e.runAnimSpeed = 1.5f;
		e.distanceCheckValue = 3;
		// Only rabbits and snakes count as small, and only eagles fly.
		e.isSmall = type == Constants.EnemyType.kEnemyRabbit || type == Constants.EnemyType.kEnemySnake;
		e.canFly = type == Constants.EnemyType.kEnemyEagle;
		e.normalColliderHeight = 2;
		e.normalColliderY = 1;
		e.flyingColliderHeight = 4;
		e.flyingColliderY = 2;
		// placed marks enemies set into the scene rather than the generator's templates: they get
		// the trigger flags and a mini-map item. isBoss also needs a reward of 500 or more, so
		// every Group enemy (reward 500) is a boss, while the den animals (rewards 60 and 100) are
		// not.
		e.isColliderTriggerEnemy = placed;
		e.canColliderTriggerEnemyBeAttacked = placed;
		e.isBoss = placed && reward >= 500;
		// These names must match the clip names added to the model's Animation below.
		e.idleAnimName = new string[] { "Idle", "Look" };
		e.runningAnimName = "Run";
		e.attackAnimName = "Attack";
		e.deathAnimName = "Death";

		// The model is a child placed at the same world point as the body.
		GameObject model = Make ("Model", g.transform, position);
		Animation anim = model.AddComponent<Animation> ();
		// Six one-second clips are added by name, except that rabbits get no Death clip. A rabbit
		// ends with five clips and gets an inactive DieEffect object below.
		foreach (string clip in new string[] { "Idle", "Look", "Run", "Attack", "Swim", "Death" }) {
			if (clip != "Death" || type != Constants.EnemyType.kEnemyRabbit) {
				anim.AddClip (new AnimationClip { name = clip, length = 1 }, clip);
			}
		}
		model.AddComponent<Renderer> ();
		// EnemyRenderer gets a back-reference to the Enemy on the body object.
		model.AddComponent<EnemyRenderer> ().parent = e;
		e.model = model;
		// Only Group passes ragdoll. One bone with its own Rigidbody and a unit box sits 1 above
		// the body, and the RagdollSwitcher goes on the model.
		// DefeatingABossSchedulesTheClanWhoseDefeatCompletesTheTask finds the bone's Rigidbody
		// through it.
		if (ragdoll) {
			GameObject bone = Make ("Bone", model.transform, position + new Vector3 (0, 1, 0));
			bone.AddComponent<Rigidbody> ();
			Box (bone, Vector3.zero, Vector3.one);
			e.ragdollSwitcher = model.AddComponent<RagdollSwitcher> ();
		}
		if (type == Constants.EnemyType.kEnemyRabbit) {
			e.dieEffect = Make ("DieEffect", g.transform, position, null, false);
		}
		// These offsets are world offsets from position and are not turned with the animal: the
		// line-cast end is 1 up and 3 along +z, and the energy bar is 3 up.
		e.lineCastEnd = Make ("LineCastEnd", g.transform, position + new Vector3 (0, 1, 3)).transform;
		GameObject bar = Make ("EnergyBar", g.transform, position + new Vector3 (0, 3, 0));
		e.energyBar = bar.AddComponent<EnergyBar> ();
		bar.AddComponent<FilledRendererUGUI> ();
		// Sound objects are named after the animal, such as "Goat death" and "Goat attack".
		e.deathSource = Sound (name + " death", g.transform);
		e.attackSource = Sound (name + " attack", g.transform);
		if (placed) {
			// Only placed enemies get a mini-map item; Group relies on this to fetch one.
			g.AddComponent<bl_MiniMapItem> ();
		}
		return e;
	}

	// a boss, clan or super-boss group: the group object with its one named enemy, whose mini-map item the controller shows
	static GameObject Group (string groupName, string enemyName, Constants.EnemyType type, Vector3 position, out bl_MiniMapItem item, Task task = null)
	{
		// The group object has no parent and sits at the enemy's world position.
		GameObject group = Make (groupName, null, position);
		// Every group enemy is an attacker with health 200 and reward 500, placed and with a
		// ragdoll, which makes it a boss in Animal.
		Enemy e = Animal (enemyName, type, group.transform, position, true, 200, 500, true, true);
		e.task = task;
		// This is never null because placed enemies always receive a bl_MiniMapItem in Animal. It
		// goes out through the out parameter so that callers can write it straight into a
		// controller field.
		item = e.GetComponent<bl_MiniMapItem> ();
		return group;
	}

	/// <summary>
	/// Objects are built so that each field is assigned only once its target exists: store, ground
	/// and zones, player, camera, generator with its templates, controller, groups, den, sounds, UI
	/// and light.
	/// </summary>
	static void Build ()
	{
		KTInApp store = Make ("Store").AddComponent<KTInApp> ();

		// The ground collider is centred 5 below with height 10, so its top is at y 0. Its 2000 by
		// 2000 area spans -1000 to 1000 on x and z, the same limits given to the controller as
		// maxTerrainXPos and maxTerrainZPos. The object itself starts inactive.
		GameObject terrain = Make ("Terrain", null, default (Vector3), "Terrain", false);
		Box (terrain, new Vector3 (0, -5, 0), new Vector3 (2000, 10, 2000));
		// The lake's top lies at y 0.5 (centre -4.5, height 10), and it covers x 150 to 350 and z
		// -100 to 100. Both croc groups stand inside it at y 2.5; the croc collider is offset 1
		// lower with height 2, so its bottom rests at 0.5.
		GameObject water = Make ("Lake", null, new Vector3 (250, 0, 0), "Water");
		Box (water, new Vector3 (0, -4.5f, 0), new Vector3 (200, 10, 200));
		// Each row holds x, z, width along x and depth along z, giving four 10-thick walls along
		// the ground's edges at ±1000. Each wall is centred 50 up with height 120, spanning y -10
		// to 110.
		float[,] walls = { { 1000, 0, 10, 2000 }, { -1000, 0, 10, 2000 }, { 0, 1000, 2000, 10 }, { 0, -1000, 2000, 10 } };
		for (int i = 0; i < 4; i++) {
			GameObject wall = Make ("Boundary" + i, null, new Vector3 (walls [i, 0], 0, walls [i, 1]), "BoundaryCollider");
			Box (wall, new Vector3 (0, 50, 0), new Vector3 (walls [i, 2], 120, walls [i, 3]));
		}
		// Two 150-wide trigger zones sit around (-300, 0, 300) and (300, 0, 300), each tagged with
		// its own name.
		Box (Make ("SnakeArea", null, new Vector3 (-300, 0, 300), "SnakeArea"), Vector3.zero, new Vector3 (150, 20, 150), true);
		Box (Make ("EagleArea", null, new Vector3 (300, 0, 300), "EagleArea"), Vector3.zero, new Vector3 (150, 20, 150), true);

		GameObject playerObject = Make ("Player", null, Vector3.zero, "Player");
		// The player starts fully frozen; JobTests expects the constraints to be FreezeRotation
		// once the game is unpaused.
		playerObject.AddComponent<Rigidbody> ().constraints = RigidbodyConstraints.FreezeAll;
		Box (playerObject, new Vector3 (0, 1, 0), new Vector3 (1, 2, 1));
		KTPlayer player = playerObject.AddComponent<KTPlayer> ();
		// A trigger sphere of radius 40 moves with the player as its child.
		GameObject sphere = Make ("EnemyGeneratorTrigger", playerObject.transform, Vector3.zero, "EnemyGeneratorTrigger");
		SphereCollider range = sphere.AddComponent<SphereCollider> ();
		range.radius = 40;
		range.isTrigger = true;
		sphere.AddComponent<EnemySphereTrigger> ();
		player.bodyRenderer = Make ("Body", playerObject.transform).AddComponent<Renderer> ();
		// Skin 0, Brown, is worn at the start; a Skin preference of 2 shows up as White in
		// MenuPausesAndButtonsNavigate.
		player.skins = new Material[] { new Material { name = "Brown" }, new Material { name = "Grey" }, new Material { name = "White" } };
		player.bodyRenderer.material = player.skins [0];
		player.runningSource = Sound ("Running", playerObject.transform);
		player.hurtSource = Sound ("Hurt", playerObject.transform);
		// Mate homes are taken by index. Mate1 at z 20 is what two seconds of full forward
		// joystick reaches in FindingAMateAndAskingForHelp. Mates have trigger colliders, and
		// mateNumber runs 1 to 3.
		Vector3[] homes = { new Vector3 (0, 0, 20), new Vector3 (-200, 0, 100), new Vector3 (100, 0, -250) };
		player.familyMembers = new FamilyMember[3];
		for (int i = 0; i < 3; i++) {
			GameObject mate = Make ("Mate" + (i + 1), null, homes [i]);
			mate.AddComponent<Rigidbody> ();
			Box (mate, new Vector3 (0, 1, 0), new Vector3 (2, 2, 2), true);
			player.familyMembers [i] = mate.AddComponent<FamilyMember> ();
			player.familyMembers [i].mateNumber = i + 1;
		}

		GameObject cameraObject = Make ("Main Camera", null, new Vector3 (0, 10, -15), "MainCamera");
		// The camera starts at the same offset from the origin that KTCamera keeps, so the view
		// matches the player's start before the follow script, disabled here, is turned on.
		cameraObject.AddComponent<Camera> ().farClipPlane = 320;
		KTCamera follow = cameraObject.AddComponent<KTCamera> ();
		follow.target = playerObject.transform;
		follow.offset = new Vector3 (0, 10, -15);
		follow.enabled = false;

		GameObject generatorObject = Make ("EnemyGenerator");
		EnemyGenerator generator = generatorObject.AddComponent<EnemyGenerator> ();
		// The pool is a child of the generator and starts empty; the templates below are made at
		// the origin with no parent.
		generator.enemyPool = Make ("EnemyPool", generatorObject.transform).transform;
		generator.placementDifference = 30;
		// names, types and attackers are parallel arrays read by the same index; for example,
		// index 5 makes a non-attacking Rabbit. The host turns each template into a prefab right
		// after it is made.
		string[] names = { "Goat", "Snake", "Wolf", "Lion", "Bear", "Rabbit", "Eagle", "Fish", "Croc" };
		Constants.EnemyType[] types = { Constants.EnemyType.kEnemyGoat, Constants.EnemyType.kEnemySnake, Constants.EnemyType.kEnemyWolf,
			Constants.EnemyType.kEnemyLion, Constants.EnemyType.kEnemyBear, Constants.EnemyType.kEnemyRabbit, Constants.EnemyType.kEnemyEagle,
			Constants.EnemyType.kEnemyFish, Constants.EnemyType.kEnemyCroc };
		bool[] attackers = { false, true, true, true, true, false, false, false, true };
		generator.enemies = new Enemy[9];
		for (int i = 0; i < 9; i++) {
			generator.enemies [i] = Animal (names [i], types [i], null, Vector3.zero, attackers [i]);
			Host.MakePrefab (generator.enemies [i].gameObject);
		}
		// The nine maxima add up to 70 (5+10+5+5+5+10+10+10+10), the pool size that
		// GeneratorPlacesGroupsOnTheGroundAndTakesFarOnesBack asserts.
		generator.maxGoat = 5;
		generator.maxSnake = 10;
		generator.maxWolf = 5;
		generator.maxLion = 5;
		generator.maxBear = 5;
		generator.maxRabbit = 10;
		generator.maxEagle = 10;
		generator.maxFish = 10;
		generator.maxCroc = 10;

		// The task object starts hidden and is given only to the mountain clan's enemy. JobTests
		// expects it shown, with its text copied into the help label, once that clan falls.
		Task task = Make ("ClanTask", null, default (Vector3), null, false).AddComponent<Task> ();
		task.taskText = "Defeat the Mountain Clan";

		GameObject controllerObject = Make ("GameController");
		GameController gc = controllerObject.AddComponent<GameController> ();
		gc.player = player;
		gc.enemyGenerator = generator;
		gc.terrain = terrain;
		// Controller timings are in seconds; AdIsAnnouncedCountedDownAndShown replaces the ad time
		// with 10.
		gc.adShowTimeInSeconds = 120;
		gc.mateAttackTimeInSeconds = 200;
		gc.maxTerrainXPos = 1000;
		gc.maxTerrainZPos = 1000;

		// There are sixteen groups: six bosses, four clans and six super-bosses. Each call fills a
		// controller group field and, through the out argument, its matching mini-map item field.
		// Only the mountain clan receives the task.
		gc.goatBossGroup = Group ("GoatBossGroup", "GOATBoss", Constants.EnemyType.kEnemyGoat, new Vector3 (-150, 0, -150), out gc.goatBossItem);
		gc.snakeBossGroup = Group ("SnakeBossGroup", "GIANT_VIPERBoss", Constants.EnemyType.kEnemySnake, new Vector3 (-350, 0, 250), out gc.sakeBossItem);
		gc.wolfBossGroup = Group ("WolfBossGroup", "WolfSVBig", Constants.EnemyType.kEnemyWolf, new Vector3 (-400, 0, -400), out gc.wolfBossItem);
		gc.bearBossGroup = Group ("BearBossGroup", "Bear_Polar_LowpolyBig", Constants.EnemyType.kEnemyBear, new Vector3 (500, 0, -500), out gc.bearBossItem);
		gc.lionBossGroup = Group ("LionBossGroup", "LIONBoss", Constants.EnemyType.kEnemyLion, new Vector3 (-600, 0, 0), out gc.lionBossItem);
		gc.crocBossGroup = Group ("CrocBossGroup", "CROCODILEBoss", Constants.EnemyType.kEnemyCroc, new Vector3 (250, 2.5f, -60), out gc.crocBossItem);
		gc.greyBeardEnemyClanGroup = Group ("GreyClanGroup", "GreyClan", Constants.EnemyType.kEnemyWolf, new Vector3 (-500, 0, -700), out gc.greyBeardEnemyItem);
		gc.mountainEnemyClanGroup = Group ("MountainClanGroup", "MountainClan", Constants.EnemyType.kEnemyGoat, new Vector3 (-700, 0, 500), out gc.mountainEnemyItem, task);
		gc.shadowEnemyClanGroup = Group ("ShadowClanGroup", "ShadowClan", Constants.EnemyType.kEnemySnake, new Vector3 (700, 0, 700), out gc.shadowEnemyItem);
		gc.shortHairEnemyClanGroup = Group ("ShortHairClanGroup", "ShortHairClan", Constants.EnemyType.kEnemyBear, new Vector3 (700, 0, -700), out gc.shortHairEnemyItem);
		gc.goatSuperBossGroup = Group ("GoatSuperBossGroup", "GOATBossSuper", Constants.EnemyType.kEnemyGoat, new Vector3 (-800, 0, 800), out gc.goatSuperBossItem);
		gc.snakeSuperBossGroup = Group ("SnakeSuperBossGroup", "GIANT_VIPERBossSuper", Constants.EnemyType.kEnemySnake, new Vector3 (800, 0, 800), out gc.sakeSuperBossItem);
		gc.wolfSuperBossGroup = Group ("WolfSuperBossGroup", "WolfSVBigBoss", Constants.EnemyType.kEnemyWolf, new Vector3 (-800, 0, -800), out gc.wolfSuperBossItem);
		gc.bearSuperBossGroup = Group ("BearSuperBossGroup", "Bear_Polar_LowpolyBigSuper", Constants.EnemyType.kEnemyBear, new Vector3 (800, 0, -800), out gc.bearSuperBossItem);
		gc.lionSuperBossGroup = Group ("LionSuperBossGroup", "LIONBossSuper", Constants.EnemyType.kEnemyLion, new Vector3 (0, 0, 800), out gc.lionSuperBossItem);
		gc.crocSuperBossGroup = Group ("CrocSuperBossGroup", "CROCODILEBossSuper", Constants.EnemyType.kEnemyCroc, new Vector3 (300, 2.5f, 60), out gc.crocSuperBossItem);

		// The den at z -70 holds two small wolves at z -75 and x -3 and 3 (i * 6 - 3 for i 0 and
		// 1), plus a bear at z -95. Animal sets canColliderTriggerEnemyBeAttacked for placed
		// enemies, and it is switched back off here. The wolves then start inactive.
		EnemyCreatorPlace place = Make ("WolfDen", null, new Vector3 (0, 0, -70)).AddComponent<EnemyCreatorPlace> ();
		place.smallEnemies = new Enemy[2];
		for (int i = 0; i < 2; i++) {
			place.smallEnemies [i] = Animal ("DenWolf" + (i + 1), Constants.EnemyType.kEnemyWolf, place.transform, new Vector3 (i * 6 - 3, 0, -75), true, 80, 60, true);
			place.smallEnemies [i].canColliderTriggerEnemyBeAttacked = false;
			place.smallEnemies [i].gameObject.SetActive (false);
		}
		place.bigEnemy = Animal ("DenBear", Constants.EnemyType.kEnemyBear, place.transform, new Vector3 (0, 0, -95), true, 120, 100, true);
		place.bigEnemy.canColliderTriggerEnemyBeAttacked = false;
		string[] triggerNames = { "DenSmallTrigger", "DenBigTrigger" };
		// Two trigger spheres of radius 8 are made: the small one at z -55 and the big one at z
		// -80 (-55 - i * 25). Index 0 gets the small trigger type.
		for (int i = 0; i < 2; i++) {
			GameObject t = Make (triggerNames [i], place.transform, new Vector3 (0, 0, -55 - i * 25));
			SphereCollider s = t.AddComponent<SphereCollider> ();
			s.radius = 8;
			s.isTrigger = true;
			EnemyTrigger trigger = t.AddComponent<EnemyTrigger> ();
			trigger.creatorPlace = place;
			trigger.type = i == 0 ? Constants.EnemyTriggerType.kEnemyTriggerSmall : Constants.EnemyTriggerType.kEnemyTriggerBig;
		}

		GameObject soundObject = Make ("SoundManager");
		// These are fourteen sources, each on a named child of the sound manager.
		SoundManager sounds = soundObject.AddComponent<SoundManager> ();
		Transform st = soundObject.transform;
		sounds.battleStartSource = Sound ("BattleStart", st);
		sounds.lowEnergySource = Sound ("LowEnergy", st);
		sounds.gameOverSource = Sound ("GameOver", st);
		sounds.levelUpSource = Sound ("LevelUp", st);
		sounds.clanHelpSource = Sound ("ClanHelp", st);
		sounds.familySource = Sound ("Family", st);
		sounds.bossSource = Sound ("BossDefeated", st);
		sounds.gameWonSource = Sound ("GameWon", st);
		sounds.healthRechargeSource = Sound ("HealthRecharge", st);
		sounds.bossAttackSource = Sound ("BossAttack", st);
		sounds.allClanBossesDefeatSource = Sound ("AllClansDefeated", st);
		sounds.clanBossDefeatSource = Sound ("ClanBossDefeated", st);
		sounds.dayBackgroundSource = Sound ("DayBackground", st);
		sounds.nightBackgroundSource = Sound ("NightBackground", st);
		gc.soundManager = sounds;

		// UI holds GameUI, which holds the HUD (DefaultUI). The game-over items, menu, avatar
		// editor, both maps and the joystick are siblings of GameUI, so hiding GameUI leaves them
		// as they are. Everything except GameUI, the HUD, the level and currency labels and the
		// three sliders starts inactive.
		GameObject ui = Make ("UI");
		UIController uic = ui.AddComponent<UIController> ();
		gc.uiController = uic;
		gc.gameUI = Make ("GameUI", ui.transform);
		gc.defaultUI = Make ("DefaultUI", gc.gameUI.transform);
		Transform hud = gc.defaultUI.transform;
		uic.messageText = Label ("MessageText", hud, "", false);
		uic.helpText = Label ("HelpText", hud, "", false);
		uic.adText = Label ("AdText", hud, "", false);
		uic.levelText = Label ("LevelText", hud);
		uic.currencyText = Label ("CurrencyText", hud);
		uic.healthSlider = Bar ("HealthSlider", hud);
		uic.waterSlider = Bar ("WaterSlider", hud);
		uic.staminaSlider = Bar ("StaminaSlider", hud);
		uic.gameOverItems = Make ("GameOverItems", ui.transform, default (Vector3), null, false);
		// Only y differs: the three game-over buttons sit at 60, -60 and -180, 120 apart.
		gc.removeAdsButtonRectTransform = Button ("RemoveAdsButton", uic.gameOverItems.transform, 60);
		gc.restartButtonRectTransform = Button ("RestartButton", uic.gameOverItems.transform, -60);
		gc.moreGamesButtonRectTransform = Button ("MoreGamesButton", uic.gameOverItems.transform, -180);
		gc.menuUI = Make ("MenuUI", ui.transform, default (Vector3), null, false);
		uic.menuCurrencyText = Label ("MenuCurrencyText", gc.menuUI.transform);
		gc.editAvatarUI = Make ("EditAvatarUI", ui.transform, default (Vector3), null, false);
		gc.miniMap = Make ("MiniMap", ui.transform, default (Vector3), null, false);
		gc.fullMiniMap = Make ("FullMiniMap", ui.transform, default (Vector3), null, false);
		// The arrow object starts inactive and its BackAndForth component disabled, so both must
		// be switched on for it to move.
		gc.arrow = Make ("Arrow", hud, default (Vector3), null, false).AddComponent<BackAndForth> ();
		gc.arrow.enabled = false;
		gc.joystick = Make ("Joystick", ui.transform, default (Vector3), null, false);
		// The joystick sends its events by SendMessage to the controller's object, where
		// GameController sits.
		gc.joystick.AddComponent<EasyJoystick> ().receiverGameObject = controllerObject;

		// The Sun's shadow mode is not set here; ShadowsFollowTheQuality expects it to follow the
		// Quality preference.
		gc.shadowsLight = Make ("Sun").AddComponent<Light> ();
	}
}
