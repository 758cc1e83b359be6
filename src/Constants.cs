/// <summary>
/// Groups the game's enums for enemies, players, game state, game type and help replies, together
/// with a fixed table of three adventures. Each AdventuresData stores its settings and two parallel
/// arrays that pair killCount[i] with targetType[i], so "Wolves and Goats" pairs 2 with the wolf
/// and 2 with the goat. The accessors return the stored arrays themselves, not copies, so a change
/// made through one of them changes the table. Controller stores GameType as its int and reads
/// adventures with a 1-based adventureNumber, so reordering that enum changes what saved values
/// mean, and the first adventure sits at index 0.
/// </summary>
public class Constants {

	public enum EnemyType { kEnemyNone, kEnemyGoat, kEnemySnake, kEnemyWolf, kEnemyBear, kEnemyLion, kEnemyRabbit, kEnemyFish, kEnemyCroc, kEnemyEagle, kEnemyClan }

	public enum ExtraType { kExtraNone, kExtraMate, kExtraCount }

	public enum EnemyState { kEnemyFree, kEnemyIdle, kEnemyRunning, kEnemyChangingDirection, kEnemeyChangingForcedDirection, kEnemyAttacking, kEnemyDead }

	public enum PlayerState { kPlayerIdle, kPlayerWalking, kPlayerRunning, kPlayerDead }

	public enum GameState { kGameStateNotStarted, kGameStateStarted, kGameStatePaused, kGameStateEnded }

	public enum GameType { kGameTypeFreeRoaming, kGameTypeBattles, kGameTypeAdventures }

	public enum EnemyTriggerType { kEnemyTriggerSmall, kEnemyTriggerBig }

	public enum HelpState { kHelpOn, kHelpNoClan, kHelpNoEnemy }

	public class AdventuresData {
		string heading;
		string description;
		int bonus;
		ExtraType extra;
		int extraCount;
		int[] killCount;
		EnemyType[] targetType;

		public AdventuresData (string heading, string description, int bonus, ExtraType extra, int extraCount, int[] killCount, EnemyType[] targetType) {
			this.heading = heading;
			this.description = description;
			this.bonus = bonus;
			this.extra = extra;
			this.extraCount = extraCount;
			this.killCount = killCount;
			this.targetType = targetType;
		}

		public string Heading () { return heading; }
		public string Description () { return description; }
		public int BonusValue () { return bonus; }
		public ExtraType Extra () { return extra; }
		public int ExtraCount () { return extraCount; }
		public int[] KillCount () { return killCount; }
		public EnemyType[] TargetType () { return targetType; }
	}

	public static AdventuresData[] adventures = new AdventuresData[] {
		new AdventuresData ("Rabbit Hunt", "Kill 3 rabbits", 500, ExtraType.kExtraNone, 0,
			new int[] { 3 }, new EnemyType[] { EnemyType.kEnemyRabbit }),
		new AdventuresData ("Wolves and Goats", "Kill 2 wolves and 2 goats", 1000, ExtraType.kExtraNone, 0,
			new int[] { 2, 2 }, new EnemyType[] { EnemyType.kEnemyWolf, EnemyType.kEnemyGoat }),
		new AdventuresData ("Snake Pit", "Kill 3 snakes", 2000, ExtraType.kExtraCount, 3,
			new int[] { 3 }, new EnemyType[] { EnemyType.kEnemySnake })
	};
}
