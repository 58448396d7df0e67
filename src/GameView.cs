using System.Collections;
using Fibers;
using UnityEngine;

/// <summary>
/// The screen of a level: builds the board for the level of the flow data (parameters[0]), plays its
/// spawn animations, then runs the board's clock and shows moves or time, points and goal.
/// </summary>
public class GameView : UIView
{
	public GameBoard board;
	public UIElement boardArea;
	public CollectedObjectiveAnimationToScoreBar collectAnimation;
	public UILabel titleLabel;
	public UILabel limitLabel;
	public UILabel pointsLabel;
	public UILabel goalLabel;

	public BoardBuildupInfo boardBuildupInfo;
	public Transform busyBeeFlyoutPivotPortrait;
	public Transform busyBeeFlyoutPivotLandscape;
	public GameObject ActiveScoreBarAnimationPivot;
	public CollectInfo honeyCellCollectInfo;

	private GameFlow.GameFlowData data;
	private Fiber startFiber = new Fiber();

	protected override void ViewLoad(object[] parameters)
	{
		data = (GameFlow.GameFlowData)parameters[0];
	}

	protected override void ViewWillAppear()
	{
		titleLabel.text = data.titleText;
		board.Initialize(data.levelId, this, collectAnimation);
		board.ScaleBoard(boardArea);
		UpdateLabels();
	}

	protected override void ViewDidAppear()
	{
		startFiber.Start(StartBoardCr());
	}

	protected override void ViewWillDisappear()
	{
		startFiber.Terminate();
	}

	IEnumerator StartBoardCr()
	{
		yield return FiberHelper.RunParallel(board.PlayPiecesSpawnAnimation(), board.PlayHoneyAttentionAnimation(true));
		board.ApplyTutorialStep();
		board.StartIdleCountdown();
	}

	void Update()
	{
		board.UpdateForTimerLevel();
		UpdateLabels();
	}

	void UpdateLabels()
	{
		GameSession session = Director.Session;
		limitLabel.text = session.IsTimerLevel
			? string.Format(L.Get("Time {0}"), (int)session.SecondsLeft)
			: string.Format(L.Get("Moves {0}"), session.MovesLeft);
		pointsLabel.text = string.Format(L.Get("Points {0}"), session.Points);
		switch (session.Level.goalType)
		{
			case GoalType.CollectJars:
				goalLabel.text = string.Format(L.Get("Goal: collect {0} jars"), session.Level.goalAmount);
				break;
			case GoalType.RemoveHoney:
				goalLabel.text = L.Get("Goal: clear all honey");
				break;
			default:
				goalLabel.text = string.Format(L.Get("Goal: {0} points"), session.Level.goalAmount);
				break;
		}
	}
}
