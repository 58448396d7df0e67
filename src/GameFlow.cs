using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays a level from its start to the map it came from: the game view, then on LevelComplete the
/// aftermath, the victory animation and the saved progress, or on LevelFailed a lost life and the
/// level-failed screen with replay or dismiss.
/// </summary>
public static class GameFlow
{
	const int UNLOCKED_BOOSTER_AMOUNT = 3;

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
		FiberCtrl.Pool.Run(GameFlowCr(data), true);
	}

	static IEnumerator GameFlowCr(GameFlowData data)
	{
		GameEvent outcome = null;
		Action<GameEvent> handler = e =>
		{
			if (outcome == null && (e.type == GameEventType.LevelComplete || e.type == GameEventType.LevelFailed))
			{
				outcome = e;
				if (e.type == GameEventType.LevelComplete)
				{
					// No more input or clock while the aftermath plays.
					Director.Session.SetState(GameSession.SessionState.InActive);
				}
			}
		};
		Director.GameEvents.OnGameEvent += handler;
		Director.Session.StartLevel(data.levelId);
		Director.Views.FadeAndSwitchView<GameView>(data);
		while (outcome == null)
		{
			yield return null;
		}
		Director.GameEvents.OnGameEvent -= handler;
		GameBoard board = GameBoard.Instance;
		while (board.IsResolving)
		{
			yield return null;
		}

		UserSettingsManager settings = Director.UserSettingsManager;
		if (outcome.type == GameEventType.LevelComplete)
		{
			if (Director.Session.Level.enableAftermath)
			{
				yield return board.ResolveAfterMath();
			}
			yield return board.PlayVictoryAnimation();
			int unlockedBefore = settings.LatestUnlockedLevel;
			SaveProgress(data);
			if (settings.LatestUnlockedLevel > unlockedBefore)
				yield return GiveUnlockedBoosterCr(settings.LatestUnlockedLevel + 1);
			if (data.levelType == LevelType.Challenge)
				Director.ChallengeManager.ChallengeLevelCompleted(data.levelIndex);
			if (data.levelType == LevelType.DailyQuest)
				yield return Director.Views.ShowView<DailyQuestResultView>().WaitForClose();
			BackToMap(data.levelType);
			yield break;
		}

		settings.Lives = Mathf.Max(0, settings.Lives - 1);
		settings.Save();
		data.showLifeLostSprite = true;
		UIViewManager.UIViewState failed = Director.Views.ShowView<LevelFailedView>(data);
		yield return failed.WaitForClose();
		if ((LevelFailedView.LevelResultAction)failed.ClosingResult == LevelFailedView.LevelResultAction.Replay)
		{
			if (settings.Lives > 0)
			{
				StartNewGameFlow(data);
				yield break;
			}
			yield return Director.Views.ShowView<NoMoreLivesView>().WaitForClose();
		}
		BackToMap(data.levelType);
	}

	/// <summary>
	/// Keeps the best points and stars of the level; a main level also unlocks the next one.
	/// </summary>
	static void SaveProgress(GameFlowData data)
	{
		UserSettingsManager settings = Director.UserSettingsManager;
		int points = Director.Session.Points;
		int stars = 0;
		foreach (int threshold in Director.Session.Level.starThresholds)
		{
			if (points >= threshold)
			{
				stars++;
			}
		}
		LevelDatabase.PersistedLevelData saved;
		if (!settings.LevelProgress.Levels.TryGetValue(data.levelId.ToString(), out saved))
		{
			saved = new LevelDatabase.PersistedLevelData();
			settings.LevelProgress.Levels[data.levelId.ToString()] = saved;
		}
		saved.points = Mathf.Max(saved.points, points);
		saved.numStars = Mathf.Max(saved.numStars, stars);
		if (data.levelType == LevelType.Normal)
		{
			int next = Mathf.Min(data.levelId + 1, Director.LevelDatabase.levels.Count - 1);
			settings.LatestUnlockedLevel = Mathf.Max(settings.LatestUnlockedLevel, next);
		}
		settings.Save();
	}

	/// <summary>
	/// A start booster that unlocks at the newly unlocked level nr is given, a few of it, and celebrated.
	/// </summary>
	static IEnumerator GiveUnlockedBoosterCr(int levelNr)
	{
		StartBoosterType unlocked = Director.LevelDatabase.GetBoosterUnlockingAt(levelNr);
		if (unlocked == StartBoosterType.None)
			yield break;
		Booster booster = Director.BoostManager.GetBoosterFromRewardString(unlocked.ToString());
		Director.BoostManager.AddBooster(booster, UNLOCKED_BOOSTER_AMOUNT);
		Director.CelebrationManager.AddRewardForCelebration(booster.ToString(), UNLOCKED_BOOSTER_AMOUNT);
		yield return Director.CelebrationManager.ShowCelebrationViewCr(RewardType.BoosterUnlock, false, booster.ToString());
	}

	static void BackToMap(LevelType levelType)
	{
		Director.Session.SetState(GameSession.SessionState.InActive);
		switch (levelType)
		{
			case LevelType.Challenge:
				Director.Views.FadeAndSwitchView<ChallengeMapView>();
				break;
			default:
				Director.Views.FadeAndSwitchView<MapView>();
				break;
		}
	}
}
