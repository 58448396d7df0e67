using System;
using System.Collections;
using System.Collections.Generic;
using Fibers;
using UnityEngine;

/// <summary>
/// The screen of a level: builds the board for the level of the flow data (parameters[0]), plays its
/// spawn animations, then runs the board's clock and shows moves or time, points and goal, the
/// message of the running tutorial step and a button for each booster the player can use here.
/// </summary>
public class GameView : UIView
{
	const int POWER_BEE_BOOSTER_BEES = 3;

	public GameBoard board;
	public UIElement boardArea;
	public CollectedObjectiveAnimationToScoreBar collectAnimation;
	public UILabel titleLabel;
	public UILabel limitLabel;
	public UILabel pointsLabel;
	public UILabel goalLabel;
	public UILabel tutorialLabel;

	/// <summary>
	/// One button per Booster, named after it; its label shows the stock.
	/// </summary>
	public List<UILabel> boosterButtons;

	public BoardBuildupInfo boardBuildupInfo;
	public Transform busyBeeFlyoutPivotPortrait;
	public Transform busyBeeFlyoutPivotLandscape;
	public GameObject ActiveScoreBarAnimationPivot;
	public CollectInfo honeyCellCollectInfo;

	private GameFlow.GameFlowData data;
	private Fiber startFiber = new Fiber();
	private Fiber boosterFiber = new Fiber();

	protected override void ViewLoad(object[] parameters)
	{
		data = (GameFlow.GameFlowData)parameters[0];
	}

	protected override void ViewWillAppear()
	{
		titleLabel.text = data.titleText;
		board.TutorialStepStarted = step =>
		{
			tutorialLabel.text = L.Get(step.message);
			tutorialLabel.gameObject.SetActive(true);
		};
		board.TutorialStepCompleted = step => tutorialLabel.gameObject.SetActive(false);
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
		boosterFiber.Terminate();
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
		UpdateBoosterButtons();
	}

	void UpdateBoosterButtons()
	{
		foreach (UILabel button in boosterButtons)
		{
			Booster booster = (Booster)Enum.Parse(typeof(Booster), button.name);
			int amount = Director.BoostManager.GetBoosterAmount(booster);
			button.text = booster + " " + amount;
			button.gameObject.SetActive(amount > 0 && IsOffered(booster));
		}
	}

	/// <summary>
	/// A start booster only where the level offers it, not disabled, and once the player has reached
	/// its unlock level; the other boosters everywhere.
	/// </summary>
	static bool IsOffered(Booster booster)
	{
		StartBoosterType start;
		if (!Enum.TryParse(booster.ToString(), out start))
		{
			return true;
		}
		Level level = Director.Session.Level;
		return level.Boosters.Contains(start) && !level.DisabledBoosters.Contains(start)
			&& Director.Levels.GetFarthestUnlockedLevelNr() >= Director.LevelDatabase.GetUnlockLevelForBooster(start);
	}

	/// <summary>
	/// Uses the booster named by the button; while a bomber waits for its cell, a click cancels it.
	/// </summary>
	void BoosterClicked(UIEvent e)
	{
		if (board.IsSelectingCellToBomb)
		{
			board.IsSelectingCellToBomb = false;
			return;
		}
		if (boosterFiber.IsTerminated && !board.IsResolving && Director.Session.State == GameSession.SessionState.Playing)
		{
			boosterFiber.Start(UseBoosterCr((Booster)Enum.Parse(typeof(Booster), e.sender.name)));
		}
	}

	/// <summary>
	/// One booster is taken from stock when the board's call uses it.
	/// </summary>
	IEnumerator UseBoosterCr(Booster booster)
	{
		Director.Session.IsBoosterActive = true;
		Action<bool> used = wasUsed =>
		{
			if (wasUsed)
			{
				Director.BoostManager.AddBooster(booster, -1);
			}
		};
		switch (booster)
		{
			case Booster.PowerBee:
				used(true);
				yield return board.ActivatePowerBeeBooster(POWER_BEE_BOOSTER_BEES, BoosterEffect);
				break;
			case Booster.PainterBee:
				yield return board.ActivatePainterBee((cell, color) => BoosterEffect(cell), used);
				break;
			case Booster.RotatorBee:
				yield return board.ActivateRotatorBee(BoosterEffect, used);
				break;
			case Booster.QueenBee:
				used(true);
				yield return board.ActivateQueenBee(BoosterEffect);
				break;
			case Booster.BomberBee:
				var selection = new List<Hex>();
				yield return board.WaitForSelectingCellToBomb(selection);
				if (selection.Count > 0)
				{
					used(true);
					yield return board.DetonateBomberBee(selection[0]);
				}
				break;
		}
		Director.Session.IsBoosterActive = false;
	}

	IEnumerator BoosterEffect(Hex cell)
	{
		Director.Effects.SpawnBlast(cell.transform.position, cell.gameObject.layer);
		yield return FiberHelper.Wait(0.1f);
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
