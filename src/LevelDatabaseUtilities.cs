using System.Collections.Generic;

/// <summary>
/// Level ids: a main level's id is its index in levels (level nr = id + 1). The other levels sit in
/// lists of at most LIST_SIZE: a challenge level's id is CHALLENGE_LEVEL_ID_BASE + periodId * LIST_SIZE +
/// its index in coOpLevels&lt;periodId&gt;, a daily quest level's QUEST_LEVEL_ID_BASE + main level id *
/// LIST_SIZE + its index in that level's questLevels, a tournament level's TOURNAMENT_LEVEL_ID_BASE +
/// n * LIST_SIZE + its index in tournamentLevels&lt;n&gt;; their level nr is that index + 1.
/// </summary>
public class LevelDatabaseUtilities
{
	public const int LIST_SIZE = 1000;
	public const int CHALLENGE_LEVEL_ID_BASE = 1000000;
	public const int QUEST_LEVEL_ID_BASE = 2000000;
	public const int TOURNAMENT_LEVEL_ID_BASE = 3000000;

	private LevelDatabase database;

	public LevelDatabaseUtilities(LevelDatabase db)
	{
		database = db;
	}

	public LevelDatabase Database
	{
		set { database = value; }
	}

	public Level GetLevel(int levelId)
	{
		return levelId < CHALLENGE_LEVEL_ID_BASE ? database.levels[levelId] : GetList(levelId)[levelId % LIST_SIZE];
	}

	public int GetChallengeLevelId(int index, int periodId)
	{
		return CHALLENGE_LEVEL_ID_BASE + periodId * LIST_SIZE + index;
	}

	public string GetLevelDisplayName(int levelIndex)
	{
		return (levelIndex + 1).ToString();
	}

	public int LevelIdToLevelNr(int levelId)
	{
		return (levelId < CHALLENGE_LEVEL_ID_BASE ? levelId : levelId % LIST_SIZE) + 1;
	}

	public int GetLevelId(Level level)
	{
		if (database.levels.Contains(level))
			return database.levels.IndexOf(level);
		for (int listBase = CHALLENGE_LEVEL_ID_BASE; listBase <= TOURNAMENT_LEVEL_ID_BASE; listBase += CHALLENGE_LEVEL_ID_BASE)
			for (int n = 0; n < (listBase == QUEST_LEVEL_ID_BASE ? database.levels.Count : 19); n++)
			{
				int index = GetList(listBase + n * LIST_SIZE).IndexOf(level);
				if (index >= 0)
					return listBase + n * LIST_SIZE + index;
			}
		return LevelDatabase.NO_LEVEL;
	}

	public int GetFarthestUnlockedLevelNr()
	{
		return Director.UserSettingsManager.LatestUnlockedLevel + 1;
	}

	public int GetNumberOfStarsInLevels(int minLevelNumber, int maxLevelNumber)
	{
		int stars = 0;
		foreach (KeyValuePair<string, LevelDatabase.PersistedLevelData> pair in Director.UserSettingsManager.LevelProgress.Levels)
		{
			int levelId = int.Parse(pair.Key);
			if (levelId < CHALLENGE_LEVEL_ID_BASE && levelId + 1 >= minLevelNumber && levelId + 1 <= maxLevelNumber)
				stars += pair.Value.numStars;
		}
		return stars;
	}

	private List<Level> GetList(int levelId)
	{
		int n = levelId % CHALLENGE_LEVEL_ID_BASE / LIST_SIZE;
		object list = levelId >= QUEST_LEVEL_ID_BASE && levelId < TOURNAMENT_LEVEL_ID_BASE ? database.levels[n].questLevels
			: typeof(LevelDatabase).GetField((levelId < QUEST_LEVEL_ID_BASE ? "coOpLevels" : "tournamentLevels") + n)?.GetValue(database);
		return (List<Level>)list ?? new List<Level>();
	}
}
