/*
 * A result view for a failed level. It reads the game-flow data passed as its first parameter and
 * places a copy of the leaderboard prefab matching the level type under a pivot. It fills in the
 * title and the life-lost labels, and its buttons close it with a LevelResultAction. The
 * leaderboard is initialised once the view has appeared, and its fibers are stopped before the
 * view disappears.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class LevelFailedView : UIView
{
	/// <summary>
	/// The value the view closes with, for whoever opened it; the handlers here use Dismiss or
	/// Replay.
	/// </summary>
	public enum LevelResultAction
	{
		Dismiss,
		Replay,
		PlayNext
	}

	public UILabel levelLabel;
	public UILabel label;
    public UISprite heart;
	public List<LevelScoreListBase> leaderBoards;
	public Transform leaderboardPivot;
	
	private LevelScoreListBase instanceLeaderboard;

	private GameSession.SessionState lastSessionState	= null;
	private GameFlow.GameFlowData data;

	protected override void ViewLoad(object[] parameters)
	{
		Director.AdManager.RequestSceneTransitionInterstitial();

		// The first parameter must be a GameFlowData, or the cast throws.
		data = (GameFlow.GameFlowData)parameters[0];
	}

	protected override void ViewWillAppear()
	{
		Director.SetMusic(Director.Sounds.menuMusic);

		// Get correct leaderboard depending on the type:
		LevelScoreListBase newLeaderboard = leaderBoards.Find(l => l.leaderboardTypeTags.Contains(data.levelType));
		// The first prefab whose tags contain the level type is used; if none match, no
		// leaderboard is created and the later leaderboard calls are skipped.
		if (newLeaderboard != null)
		{
			// Instanciate the correct leaderboard:
			instanceLeaderboard = Instantiate(newLeaderboard, leaderboardPivot.position, leaderboardPivot.rotation) as LevelScoreListBase;

			// Set the leaderboard to appear where we want it
			instanceLeaderboard.transform.parent = leaderboardPivot;
			instanceLeaderboard.gameObject.SetLayerRecursively(leaderboardPivot.gameObject.layer);
			instanceLeaderboard.transform.localScale = Vector3.one;

			// Re-layout it so it set correct position, animation will then position things.
			instanceLeaderboard.GetElement().SetSizeAndDoLayout(leaderboardPivot.GetElementSize());
		}

        levelLabel.text = data.titleText;
		label.text = L.Get("and lost a life!");

		if (data.levelType == GameFlow.LevelType.Tournament) 
		{
			// Tournament levels show a different heart sprite.
			heart.SpriteName = "LostHeart2";
		}

        // Both the heart and its text are hidden when the flow data says no life was lost.
        heart.gameObject.SetActive(data.showLifeLostSprite);
        label.gameObject.SetActive(data.showLifeLostSprite);
	}
	
	protected override void ViewDidAppear()
	{		
		if(instanceLeaderboard)
			instanceLeaderboard.GetComponent<LevelScoreListBase>().Initialize(data.levelIndex);
	}
	
	protected override void ViewWillDisappear()
	{
		if(instanceLeaderboard)
			instanceLeaderboard.GetComponent<LevelScoreListBase>().StopFibers();
	}
	
	private void DismissClicked(UIEvent e)
	{
		Close(LevelResultAction.Dismiss);
	}

	private void RetryButtonClicked(UIEvent e)
	{
		Close(LevelResultAction.Replay);
	}
}
