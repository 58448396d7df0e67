/*
 * A chest unlocks once the level just before it is completed, and counts as completed once the
 * highest opened chest reaches its rank. ShowView opens the chest view with the helpers on offer
 * and calls onUpdated only when the view closes with result 1.
 */
using System;
using System.Collections;

/// <summary>A chest between two stages; its rank counts from 1 along the map.</summary>
public class ChallengeGateDot : ChallengeLevelDot
{
	public int Rank
	{
		get { return DotId + 1; }
	}

	public int FollowsAfterLevel
	{
		// With 5 level dots before this chest, the count is 5 and the chest follows level index 4.
		get { return CountDotsBefore(false) - 1; }
	}

	public override bool IsUnlocked
	{
		get { return IsLevelCompleted(FollowsAfterLevel); }
	}

	public override bool IsCompleted
	{
		get { return Director.ChallengeManager.State.HighestChestOpened >= Rank; }
	}

	public override void UpdateUI()
	{
		name = "Chest" + Rank;
		Show("chest_", string.Format(L.Get("Chest {0}"), Rank));
	}

	public IEnumerator ShowView(Action onUpdated)
	{
		ChallengeManager challenge = Director.ChallengeManager;
		UIViewManager.UIViewState vs = Director.Views.ShowView<ChallengeChestView>(Rank, IsUnlocked, challenge.GetRandomAvailableFriendsId(challenge.GetRequiredFriendsForChestRank(Rank), FollowsAfterLevel), FollowsAfterLevel);
		yield return vs.WaitForClose();
		if (1.Equals(vs.ClosingResult))
		{
			onUpdated();
		}
	}
}
