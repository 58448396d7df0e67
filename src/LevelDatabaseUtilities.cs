using System;

public class LevelDatabaseUtilities
{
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
		throw new NotImplementedException();
	}

	public int GetChallengeLevelId(int index, int periodId)
	{
		throw new NotImplementedException();
	}

	public string GetLevelDisplayName(int levelIndex)
	{
		throw new NotImplementedException();
	}

	public int LevelIdToLevelNr(int levelId)
	{
		throw new NotImplementedException();
	}

	public int GetLevelId(Level level)
	{
		throw new NotImplementedException();
	}

	public int GetFarthestUnlockedLevelNr()
	{
		throw new NotImplementedException();
	}

	public int GetNumberOfStarsInLevels(int minLevelNumber, int maxLevelNumber)
	{
		throw new NotImplementedException();
	}
}
