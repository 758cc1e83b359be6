/*
 * Keeps the game's progress and settings in PlayerPrefs under fixed string keys, with a few static
 * fields for the running session. Flags are stored as the int 1, and each write ends with
 * PlayerPrefs.Save, which goes to disk at once. Currency uses two counters: a spendable balance,
 * and a lifetime total of gains that alone sets the level. Init must run before isProVersion
 * reflects the ad-removal purchase.
 */
using UnityEngine;

public static class Controller {

	public static bool isProVersion;

	/// <summary>
	/// Read once when the class initializes, defaulting to 1; the value is 1-based, so 1 to 3 are
	/// valid for the three adventures.
	/// </summary>
	public static int adventureNumber = PlayerPrefs.GetInt ("AdventureNumber", 1);
	public static int maxAdventures = 3;

	public static int battleEnemyCount = 5;
	public static bool shouldSwitchToUpgrades;

	public const string removeAdsInApp = "remove_ads", adventurePoints30000InApp = "adventure_points_30000", adventurePoints99000InApp = "adventure_points_99000";
	public const int inApp1Points = 30000, inApp2Points = 99000;

	public const int totalMates = 3;

	/// <summary>
	/// A flag counts as set only when it is stored as exactly 1; a missing key reads as false.
	/// </summary>
	static bool Get (string key) { return PlayerPrefs.GetInt (key, 0) == 1; }
	static void Set (string key) { Save (key, 1); }

	static void Save (string key, int val) {
		PlayerPrefs.SetInt (key, val);
		PlayerPrefs.Save ();
	}

	public static void Init () {
		isProVersion = IsRemoveAdsPurchased ();
	}

	public static int GetLevel () {
		// The level rises by one for every 1000 of lifetime gains: a total of 2500 gives 1 + 2 =
		// 3, and a total of 0 gives level 1.
		return 1 + PlayerPrefs.GetInt ("AllCurrency", 0) / 1000;
	}

	public static int GetCurrency () {
		return PlayerPrefs.GetInt ("Currency", 0);
	}

	public static void UpdateCurrency (int val) {
		// Only gains add to the lifetime total, so spending lowers Currency but not the level.
		// Starting from 1000, UpdateCurrency(-300) leaves Currency at 700 and AllCurrency
		// unchanged.
		if (val > 0) {
			PlayerPrefs.SetInt ("AllCurrency", PlayerPrefs.GetInt ("AllCurrency", 0) + val);
		}
		// This Save also writes the AllCurrency change above, because PlayerPrefs.Save stores
		// every key.
		Save ("Currency", GetCurrency () + val);
	}

	public static void UpdateKills (int typeNumber, int count) {
		Save ("Kills" + typeNumber, PlayerPrefs.GetInt ("Kills" + typeNumber, 0) + count);
	}

	public static Constants.GameType GetGameType () {
		// The stored int maps to an enum value by position, so a missing key gives
		// kGameTypeFreeRoaming.
		return (Constants.GameType)PlayerPrefs.GetInt ("GameType", 0);
	}

	public static void UpdateGamePlayCount () {
		Save ("GamePlayCount", GetGamePlayCount () + 1);
	}

	public static int GetGamePlayCount () {
		return PlayerPrefs.GetInt ("GamePlayCount", 0);
	}

	public static Constants.AdventuresData GetAdventuresData () {
		// adventureNumber 1 gives adventures[0]; 0, or any value above the array length, throws
		// IndexOutOfRangeException.
		return Constants.adventures [adventureNumber - 1];
	}

	public static void UnlockAdventure (int n) { Set ("AdventureUnlocked" + n); }
	public static void SetAventureStars (int n, int stars) { Save ("AdventureStars" + n, stars); }

	public static void PurchaseRemoveAds () { Set ("RemoveAds"); }
	public static bool IsRemoveAdsPurchased () { return Get ("RemoveAds"); }

	public static bool IsGoatBossUnlocked () { return Get ("GoatBoss"); }
	public static bool IsSnakeBossUnlocked () { return Get ("SnakeBoss"); }
	public static bool IsWolfBossUnlocked () { return Get ("WolfBoss"); }
	public static bool IsBearBossUnlocked () { return Get ("BearBoss"); }
	public static bool IsLionBossUnlocked () { return Get ("LionBoss"); }
	public static bool IsCrocBossUnlocked () { return Get ("CrocBoss"); }
	public static void UnlockGoatBoss () { Set ("GoatBoss"); }
	public static void UnlockSnakeBoss () { Set ("SnakeBoss"); }
	public static void UnlockWolfBoss () { Set ("WolfBoss"); }
	public static void UnlockBearBoss () { Set ("BearBoss"); }
	public static void UnlockLionBoss () { Set ("LionBoss"); }
	public static void UnlockCrocBoss () { Set ("CrocBoss"); }

	public static bool IsGoatSuperBossUnlocked () { return Get ("GoatSuperBoss"); }
	public static bool IsSnakeSuperBossUnlocked () { return Get ("SnakeSuperBoss"); }
	public static bool IsWolfSuperBossUnlocked () { return Get ("WolfSuperBoss"); }
	public static bool IsBearSuperBossUnlocked () { return Get ("BearSuperBoss"); }
	public static bool IsLionSuperBossUnlocked () { return Get ("LionSuperBoss"); }
	public static bool IsCrocSuperBossUnlocked () { return Get ("CrocSuperBoss"); }
	public static void UnlockGoatSuperBoss () { Set ("GoatSuperBoss"); }
	public static void UnlockSnakeSuperBoss () { Set ("SnakeSuperBoss"); }
	public static void UnlockWolfSuperBoss () { Set ("WolfSuperBoss"); }
	public static void UnlockBearSuperBoss () { Set ("BearSuperBoss"); }
	public static void UnlockLionSuperBoss () { Set ("LionSuperBoss"); }
	public static void UnlockCrocSuperBoss () { Set ("CrocSuperBoss"); }

	public static bool IsEnemyClanKilled (int clanNumber) { return Get ("EnemyClan" + clanNumber); }

	public static bool KillEnemyClan (int clanNumber) {
		Set ("EnemyClan" + clanNumber);
		// Returns true when all four clans are killed, this one included.
		return AreAllEnemyClansDefeated ();
	}

	public static void MateFound (int mateNumber) { Set ("Mate" + mateNumber); }
	public static bool IsMateFound (int mateNumber) { return Get ("Mate" + mateNumber); }

	public static bool AreAllMatesFound () {
		for (int i = 1; i <= totalMates; i++) {
			if (!IsMateFound (i)) {
				return false;
			}
		}
		return true;
	}

	public static bool AreAllBossesDefeated () {
		return IsGoatBossUnlocked () && IsSnakeBossUnlocked () && IsWolfBossUnlocked () &&
			IsBearBossUnlocked () && IsLionBossUnlocked () && IsCrocBossUnlocked ();
	}

	public static bool AreAllEnemyClansDefeated () {
		// Clans are numbered 1 to 4; the count is written here rather than taken from a constant.
		for (int i = 1; i <= 4; i++) {
			if (!IsEnemyClanKilled (i)) {
				return false;
			}
		}
		return true;
	}

	public static int GetInitialMessageShowCount () {
		// Each call counts as one showing and is saved, so the very first call returns 1.
		int count = PlayerPrefs.GetInt ("InitialMessageShowCount", 0) + 1;
		Save ("InitialMessageShowCount", count);
		return count;
	}

	public static int GetQuality () { return PlayerPrefs.GetInt ("Quality", 0); }
	public static int GetSkin () { return PlayerPrefs.GetInt ("Skin", 0); }
	/// <summary>
	/// Sound effects default to full volume, 1, until a value is saved.
	/// </summary>
	public static float GetSFXValue () { return PlayerPrefs.GetFloat ("SFX", 1); }

	public static void SetSFXValue (float val) {
		PlayerPrefs.SetFloat ("SFX", val);
		PlayerPrefs.Save ();
	}
}
