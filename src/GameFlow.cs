using System;

public static class GameFlow
{
	public enum LevelType
	{
		Normal,
		Challenge,
		DailyQuest,
		Tournament
	}

	public class GameFlowData
	{
		public int levelId;
		public int levelIndex;
		public string titleText;
		public LevelType levelType;
		public bool showLifeLostSprite;
	}

	public static void StartNewGameFlow(GameFlowData data)
	{
		throw new NotImplementedException();
	}
}
