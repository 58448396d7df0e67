using System.Collections;
using System.Collections.Generic;
using Fibers;
using UnityEngine;

/// <summary>
/// The leaderboard of a level on the level-failed screen, used for the level types in its tags: the
/// player's best score for the level and the friends' cached scores, filled in while the screen is up.
/// </summary>
public class LevelScoreListBase : MonoBehaviour
{
	public List<GameFlow.LevelType> leaderboardTypeTags;
	public UILabel scoresLabel;

	private Fiber fillFiber = new Fiber();

	public void Initialize(int levelIndex)
	{
		fillFiber.Start(FillCr(levelIndex));
	}

	public void StopFibers()
	{
		fillFiber.Terminate();
	}

	IEnumerator FillCr(int levelIndex)
	{
		LevelDatabase.PersistedLevelData best;
		Director.UserSettingsManager.LevelProgress.Levels.TryGetValue(levelIndex.ToString(), out best);
		string text = string.Format(L.Get("Your best: {0}"), best == null ? 0 : best.points);
		foreach (LeaderboardManager.CloudScore score in Director.LeaderboardManager.GetCachedScores(levelIndex))
		{
			FacebookUser friend = Director.FacebookClient.CachedFriends.Find(f => f.Id == score.FacebookId);
			text += "\n" + (friend == null ? score.FacebookId : friend.Name) + ": " + score.Points;
		}
		scoresLabel.text = text;
		yield break;
	}
}
