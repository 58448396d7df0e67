/*
 * The level map screen. Before it appears, it marks the session inactive, refreshes the level
 * database, lays out one labelled dot per reachable level, starts the menu music and checks for
 * jukebox unlocks. Once it has appeared, a fiber offers the jukebox, disco ducks and daily quest
 * popups in turn; the fiber is stopped when the view goes away. A dot click or the daily quest
 * button starts a game flow, but only while the player has lives.
 */
using System.Collections;
using Fibers;
using UnityEngine;

public class MapView : UIView
{
	public GameObject dotsPivot;

	public GameObject dotTemplate;

	public float dotSpacing = 90f;

	public GameObject discoDucksButton;

	private Fiber popupFiber = new Fiber();

	protected override void ViewWillAppear()
	{
		Director.Session.SetState(GameSession.SessionState.InActive);
		Director.UpdateNewLevelDatabaseIfAvailable();
		UpdateDots();
		Director.SetMusic(Director.Sounds.menuMusic);
		Director.JukeboxManager.CheckForNewUnlocks();
		// The flag lives on MapViewManager, so engagement is requested once rather than on every
		// appearance.
		if (!Director.MapViewManager.HasRequestedEngagement)
		{
			Director.MapViewManager.HasRequestedEngagement = true;
			Director.AbTestManager.RequestEngagement();
		}
	}

	protected override void ViewDidAppear()
	{
		popupFiber.Start(ShowPopupsCr());
	}

	protected override void ViewWillDisappear()
	{
		// Stops any popup still running so it cannot go on after the view is gone.
		popupFiber.Terminate();
	}

	private void Update()
	{
		// Polled every frame so the button follows the ad manager's current state.
		discoDucksButton.SetActive(Director.DiscoDucksAdManager.ShouldShowDiscoDucksButton);
	}

	/// <summary>
	/// Each popup that wants to show runs to its end before the next one is asked.
	/// </summary>
	private IEnumerator ShowPopupsCr()
	{
		foreach (IMapViewPopup popup in new IMapViewPopup[] { Director.JukeboxManager, Director.DiscoDucksAdManager, Director.DailyQuestManager })
		{
			if (popup.ShouldShowPopup(this))
			{
				yield return popup.TryShowPopupMessage();
			}
		}
	}

	private void UpdateDots()
	{
		// Dots stop at the farthest unlocked level or the level count, whichever is smaller;
		// farthest 12 with 10 levels gives 10 dots.
		int numberOfDots = Mathf.Min(Director.Levels.GetFarthestUnlockedLevelNr(), Director.MapViewManager.NumberOfLevels);
		for (int levelNr = 1; levelNr <= numberOfDots; levelNr++)
		{
			GameObject dot = (GameObject)Instantiate(dotTemplate);
			// DotClicked reads the level nr back from this name after the three-letter prefix.
			dot.name = "Dot" + levelNr;
			dot.transform.parent = dotsPivot.transform;
			dot.transform.localPosition = new Vector3(0f, dotSpacing * (levelNr - 1), 0f);
			dot.SetActive(true);
			int stars = Director.Levels.GetNumberOfStarsInLevels(levelNr, levelNr);
			// Expects at most three stars: 2 gives two filled and one empty star, while a count
			// above three makes the empty count negative and throws ArgumentOutOfRangeException.
			string text = string.Format(L.Get("Level {0}"), levelNr) + " " + new string('★', stars) + new string('☆', 3 - stars);
			// GateLevels holds level nrs, so it is checked against the one-based nr.
			if (Director.MapViewManager.GateLevels.Contains(levelNr))
			{
				text += " " + L.Get("(gate)");
			}
			dot.GetComponent<UILabel>().text = text;
		}
	}

	/// <summary>
	/// Without lives no level starts; the player is told to wait for them.
	/// </summary>
	private bool HasLives()
	{
		if (Director.UserSettingsManager.Lives > 0)
		{
			return true;
		}
		Director.Views.ShowView<NoMoreLivesView>();
		return false;
	}

	private void DotClicked(UIEvent e)
	{
		if (!HasLives())
		{
			return;
		}
		// Dot5 gives level id 4, the one-based nr minus one, which is also used as the level
		// index.
		int levelId = int.Parse(e.sender.name.Substring(3)) - 1;
		Director.Sounds.buttonTap.Play();
		GameFlow.GameFlowData gameFlowData = new GameFlow.GameFlowData();
		gameFlowData.levelId = levelId;
		gameFlowData.levelIndex = levelId;
		gameFlowData.titleText = string.Format(L.Get("Level {0}"), Director.Levels.GetLevelDisplayName(levelId));
		gameFlowData.levelType = GameFlow.LevelType.Normal;
		GameFlow.StartNewGameFlow(gameFlowData);
	}

	private void JukeboxButtonClicked(UIEvent e)
	{
		Director.Views.FadeAndSwitchView<JukeboxView>();
	}

	private void DiscoDucksButtonClicked(UIEvent e)
	{
		FiberCtrl.Pool.Run(Director.DiscoDucksAdManager.ShowDiscoDucksAd());
	}

	private void ChallengeButtonClicked(UIEvent e)
	{
		Director.Views.FadeAndSwitchView<ChallengeMapView>();
	}

	private void DailyQuestButtonClicked(UIEvent e)
	{
		// If today's quest is unavailable, the lives check is skipped and no out-of-lives view
		// appears.
		if (!Director.DailyQuestManager.IsTodaysQuestAvailable || !HasLives())
		{
			return;
		}
		Director.Sounds.buttonTap.Play();
		GameFlow.GameFlowData gameFlowData = new GameFlow.GameFlowData();
		gameFlowData.levelId = Director.DailyQuestManager.TodaysQuestLevelId;
		gameFlowData.levelIndex = gameFlowData.levelId;
		gameFlowData.titleText = L.Get("Daily Quest");
		gameFlowData.levelType = GameFlow.LevelType.DailyQuest;
		GameFlow.StartNewGameFlow(gameFlowData);
	}
}
