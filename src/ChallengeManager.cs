using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The time-limited challenge of the configured period. Its levels are coOpLevels&lt;PeriodId&gt; of the level
/// database; the challenge map prefab places them, with a chest after each stage.
/// </summary>
public class ChallengeManager
{
	private const int CHALLENGE_VERSION = 1;
	private const string CHALLENGE_HELP_REQUEST = "challengeHelp";

	public bool PlayingChallengeLevel { get; set; }

	public int ChallengeVersion
	{
		get { return CHALLENGE_VERSION; }
	}

	public ChallengeState State
	{
		get
		{
			Dictionary<string, ChallengeState> states = Director.UserSettingsManager.ChallengeStates;
			string periodId = Config.PeriodId.ToString();
			if (!states.ContainsKey(periodId))
			{
				states[periodId] = new ChallengeState();
			}
			return states[periodId];
		}
	}

	public bool IsChallangeAvailable
	{
		get
		{
			return typeof(LevelDatabase).GetField("coOpLevels" + Config.PeriodId)?.GetValue(Director.LevelDatabase) is List<Level> list && list.Count > 0;
		}
	}

	private ChallengeConfig Config
	{
		get { return Director.ConfigurationManager.Config.Challenge; }
	}

	private ChallengeMapView Map
	{
		get { return Resources.Load<ChallengeMapView>("Views/ChallengeMapView"); }
	}

	public string GetTimeRemainingForChallengeAsString()
	{
		TimeSpan left = Config.GetExpirationDateForVersion(ChallengeVersion) - DateTime.UtcNow;
		if (left <= TimeSpan.Zero)
		{
			return L.Get("ended");
		}
		return string.Format("{0}d {1:00}:{2:00}:{3:00}", left.Days, left.Hours, left.Minutes, left.Seconds);
	}

	public int GetRequiredFriendsForChestRank(int rank)
	{
		return Config.Chests[rank - 1].RequiredFriends;
	}

	/// <summary>Up to count friends who sent a challenge-help request and have not helped open a chest yet.</summary>
	public List<string> GetRandomAvailableFriendsId(int count, int followsAfterLevel)
	{
		List<string> available = new List<string>();
		foreach (FacebookRequestData request in Director.FacebookRequestManager.Requests)
		{
			string friendId = request.RequestSenderFacebookId;
			if (request.RequestType == CHALLENGE_HELP_REQUEST && !available.Contains(friendId) && !State.OpenedChests.Values.Any(helpers => helpers.Contains(friendId)))
			{
				available.Add(friendId);
			}
		}
		List<string> friendIds = new List<string>();
		while (friendIds.Count < count && available.Count > 0)
		{
			int i = UnityEngine.Random.Range(0, available.Count);
			friendIds.Add(available[i]);
			available.RemoveAt(i);
		}
		return friendIds;
	}

	public Dictionary<string, int> GetRewardsForChestRank(int rank)
	{
		return Config.Chests[rank - 1].Rewards;
	}

	public void AddOpenedChestInfo(int rank, List<string> friendIds)
	{
		State.OpenedChests[rank.ToString()] = friendIds;
		Director.UserSettingsManager.Save();
	}

	public bool GetPersistedHasChallengeBeenAccessed()
	{
		return Director.UserSettingsManager.HasChallengeBeenAccessed;
	}

	public void SetPersistedHasChallengeBeenAccessed(bool accessed)
	{
		Director.UserSettingsManager.HasChallengeBeenAccessed = accessed;
		Director.UserSettingsManager.Save();
	}

	/// <summary>Unlocks the level after followsAfterLevel; the last level of the map stays the highest.</summary>
	public void UnlockNextLevel(int followsAfterLevel)
	{
		State.HighestLevelUnlocked = Mathf.Max(State.HighestLevelUnlocked, Mathf.Min(followsAfterLevel + 1, Map.totalNumberOfLevels - 1));
		Director.UserSettingsManager.Save();
	}

	/// <summary>Called by the level flow when a challenge level is won: the next level unlocks unless a chest comes first.</summary>
	public void ChallengeLevelCompleted(int levelIndex)
	{
		if ((levelIndex + 1) % Map.numberOfLevelsPerStage != 0)
		{
			UnlockNextLevel(levelIndex);
		}
	}

	public List<CloudUser> GetFriendsPlayingInTheChallenge()
	{
		return Director.CloudClient.CachedFriends.FindAll(friend => Director.CloudClient.GetSettingsForCloudUser(friend)?.HighestCompletedChallengeLevel >= 0);
	}
}
