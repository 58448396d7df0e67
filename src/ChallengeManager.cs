using System;
using System.Collections.Generic;

public class ChallengeManager
{
	public ChallengeState State { get; private set; } = new ChallengeState();
	public bool PlayingChallengeLevel { get; set; }

	public int ChallengeVersion { get { throw new NotImplementedException(); } }

	public bool IsChallangeAvailable { get { throw new NotImplementedException(); } }

	public string GetTimeRemainingForChallengeAsString()
	{
		throw new NotImplementedException();
	}

	public int GetRequiredFriendsForChestRank(int rank)
	{
		throw new NotImplementedException();
	}

	public List<string> GetRandomAvailableFriendsId(int count, int followsAfterLevel)
	{
		throw new NotImplementedException();
	}

	public Dictionary<string, int> GetRewardsForChestRank(int rank)
	{
		throw new NotImplementedException();
	}

	public void AddOpenedChestInfo(int rank, List<string> friendIds)
	{
		throw new NotImplementedException();
	}

	public bool GetPersistedHasChallengeBeenAccessed()
	{
		throw new NotImplementedException();
	}

	public void SetPersistedHasChallengeBeenAccessed(bool accessed)
	{
		throw new NotImplementedException();
	}

	public void UnlockNextLevel(int followsAfterLevel)
	{
		throw new NotImplementedException();
	}

	public List<CloudUser> GetFriendsPlayingInTheChallenge()
	{
		throw new NotImplementedException();
	}
}
