using System.Collections.Generic;

/// <summary>
/// A gate stands after each level nr of MapViewSetup.gateLevels. It is active while the farthest completed
/// level is a gate level and the level after it is not unlocked; friends' keys open it.
/// </summary>
public class GateManager
{
	public bool IsGateActive
	{
		get
		{
			int gate = FarthestCompletedLevelNr;
			return Director.MapViewSetup.gateLevels.Contains(gate) && Director.UserSettingsManager.LatestUnlockedLevel < gate;
		}
	}

	public bool IsUserAlreadyAGateKeyGiver(string facebookId)
	{
		return Director.UserSettingsManager.GateKeys.Contains(FarthestCompletedLevelNr + ":" + facebookId);
	}

	public void TakeKey(string facebookId)
	{
		Director.UserSettingsManager.GateKeys.Add(FarthestCompletedLevelNr + ":" + facebookId);
		Director.UserSettingsManager.Save();
	}

	private int FarthestCompletedLevelNr
	{
		get
		{
			int farthest = 0;
			foreach (KeyValuePair<string, LevelDatabase.PersistedLevelData> pair in Director.UserSettingsManager.LevelProgress.Levels)
			{
				int levelId = int.Parse(pair.Key);
				if (levelId < LevelDatabaseUtilities.CHALLENGE_LEVEL_ID_BASE && pair.Value.numStars > 0 && levelId + 1 > farthest)
					farthest = levelId + 1;
			}
			return farthest;
		}
	}
}
