/*
 * UpdateMultipleCachedCloudScoresCr requests the cached friends' scores for every level id from 0
 * to the one given and rebuilds the cache from the reply, which GetCachedScores then reads.
 * SubmitLocalScoresCr sends the points and stars of each level in the saved progress.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

/// <summary>Friends' cloud scores per level id, cached for the leaderboards; the player's own best scores are submitted.</summary>
public class LeaderboardManager
{
	public class CloudScore
	{
		public string FacebookId { get; set; }
		public int LevelId { get; set; }
		public int Points { get; set; }
	}

	private readonly CloudClient cloudClient;
	private readonly Dictionary<int, List<CloudScore>> cachedScores = new Dictionary<int, List<CloudScore>>();

	public LeaderboardManager(CloudClient cloudClient)
	{
		this.cloudClient = cloudClient;
	}

	/// <summary>The cached friends' scores of the level, best first.</summary>
	public List<CloudScore> GetCachedScores(int levelId)
	{
		// A level with nothing cached gets a new empty list that is not stored in the cache.
		return cachedScores.TryGetValue(levelId, out List<CloudScore> scores) ? scores : new List<CloudScore>();
	}

	public IEnumerator UpdateMultipleCachedCloudScoresCr(int latestUnlockedLevel)
	{
		var levelIds = new List<int>();
		for (int levelId = 0; levelId <= latestUnlockedLevel; levelId++)
			levelIds.Add(levelId);
		yield return TactileRequest.Send("getScores", new { facebookIds = cloudClient.CachedFriends.ConvertAll(f => f.FacebookId), levelIds }, response =>
		{
			// Every requested level is reset to an empty list first, so a level missing from the
			// reply ends up empty.
			foreach (int levelId in levelIds)
				cachedScores[levelId] = new List<CloudScore>();
			foreach (CloudScore score in response.Deserialize<List<CloudScore>>(JsonSerializerOptions.Web))
				cachedScores[score.LevelId].Add(score);
			foreach (List<CloudScore> scores in cachedScores.Values)
				scores.Sort((a, b) => b.Points - a.Points);
		});
	}

	public IEnumerator SubmitLocalScoresCr()
	{
		var scores = new Dictionary<string, object>();
		foreach (KeyValuePair<string, LevelDatabase.PersistedLevelData> pair in Director.UserSettingsManager.LevelProgress.Levels)
			scores[pair.Key] = new { points = pair.Value.points, stars = pair.Value.numStars };
		yield return TactileRequest.Send("submitScores", new { userId = cloudClient.UserId, scores }, response => { });
	}
}
