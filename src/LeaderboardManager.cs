using System;
using System.Collections;

public class LeaderboardManager
{
	private readonly CloudClient cloudClient;

	public LeaderboardManager(CloudClient cloudClient)
	{
		this.cloudClient = cloudClient;
	}

	public IEnumerator UpdateMultipleCachedCloudScoresCr(int latestUnlockedLevel)
	{
		throw new NotImplementedException();
	}

	public IEnumerator SubmitLocalScoresCr()
	{
		throw new NotImplementedException();
	}
}
