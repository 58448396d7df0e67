/*
 * Builds an 81-cell level in code, installs it as level 0 and plays it through the real game flow
 * with simulated drags, booster clicks and elapsed game time, then checks clears, points, moves,
 * lives, session state and the views shown. Each test calls Play first, or boots on its own,
 * because Play is what boots the game. Cleared must be called before the drag it observes, since
 * it only hears events raised after it subscribes. Drag waits for the board to settle; tests that
 * call TestGame.Drag directly advance time themselves, so they can act while the board is still
 * resolving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// Plays levels built here (set as level 0) through GameFlow and GameView, dragging as the host does.
public class BoardTests
{
	static GameBoard Board { get { return GameBoard.Instance; } }

	/// Column 0 from the bottom holds the red cells given; the other cells cycle green, blue, yellow.
	static void Play(int redCells, int limit = 10, int goal = 100000, LimitType limitType = LimitType.Moves, Action<int, Level.CellInfo> edit = null)
	{
		TestGame.Boot();
		var level = new Level { limit = limit, limitType = limitType, goalAmount = goal, starThresholds = new[] { goal, 120, 100000 }, tutorialSteps = new List<TutorialStep>() };
		// For example, with redCells 3, cells 0 to 2 are red, cell 3 gets Green + 0 and cell 5
		// gets Green + 2. edit runs after the default colour is set, so it can override both
		// colour and type.
		for (int i = 0; i < 81; i++)
		{
			var cell = new Level.CellInfo { PieceColor = i < redCells ? PieceColor.Red : PieceColor.Green + i % 3 };
			edit?.Invoke(i, cell);
			level.cells.Add(cell);
		}
		// Replacing level 0 in the shared database lets GameFlow start it by id 0, like any other
		// level.
		Director.LevelDatabase.levels[0] = level;
		GameFlow.StartNewGameFlow(new GameFlow.GameFlowData { levelId = 0, levelIndex = 0, titleText = "Level 1" });
		// Two seconds of game time pass before the test acts, so it starts with the level running.
		TestGame.Run(2);
	}

	static void Drag(params int[] cells)
	{
		TestGame.Drag(cells);
		// The board may be null or destroyed once a drag ends the level, so it is checked before
		// IsResolving is read.
		while (Board && Board.IsResolving)
			TestGame.Run(0.1f);
	}

	static List<object> Cleared()
	{
		var cleared = new List<object>();
		// The handler is never removed, so the list keeps growing for the rest of the test. It
		// holds the context of each ClearedPiece event, which the tests compare with Piece
		// references.
		Director.GameEvents.OnGameEvent += e =>
		{
			if (e.type == GameEventType.ClearedPiece)
				cleared.Add(e.context);
		};
		return cleared;
	}

	[Fact]
	public void ChainOfThreeClearsScoresAndUsesAMove()
	{
		Play(3);
		Piece[] pieces = { TestGame.Cell(0).piece, TestGame.Cell(1).piece, TestGame.Cell(2).piece };
		List<object> cleared = Cleared();
		Drag(0, 1, 2);
		Assert.Equal(pieces, cleared);
		// The expected points make each piece in the chain worth 20 more than the one before: 20 +
		// 40 + 60 = 120.
		Assert.Equal(20 + 40 + 60, Director.Session.Points);
		Assert.Equal(9, Director.Session.MovesLeft);
		// Every cell holds a piece again, so the cleared cells were refilled.
		Assert.All(Enumerable.Range(0, 81), i => Assert.NotNull(TestGame.Cell(i).piece));
	}

	[Fact]
	public void ShortChainsAndChainsAcrossColoursDoNothing()
	{
		Play(2);
		List<object> cleared = Cleared();
		// Cell 2 is Green + 2, so the chain 0, 1, 2 mixes colours, and 0, 1 is too short to count.
		Drag(0, 1);
		Drag(0, 1, 2);
		Assert.Empty(cleared);
		Assert.Equal(0, Director.Session.Points);
		Assert.Equal(10, Director.Session.MovesLeft);
	}

	[Fact]
	public void ChainOfSixFormsAPowerBeeThatFiresItsLineWhenCleared()
	{
		Play(6);
		Drag(0, 1, 2, 3, 4, 5);
		// Single throws unless the six-cell chain produced exactly one PowerBee.
		Hex beeCell = Board.GetCellsWithPieceType(PieceType.PowerBee).Single();
		Piece bee = beeCell.piece;
		Hex middle = beeCell.GetActiveNeighboors().First();
		// A neighbour of the bee and one of that neighbour's neighbours are recoloured to match
		// the bee, which gives a three-cell chain ending on the bee.
		Hex first = middle.GetActiveNeighboors().First(h => h != beeCell);
		middle.piece.PieceColor = first.piece.PieceColor = bee.PieceColor;
		Direction line = bee.direction;
		// These are the pieces on the bee's line in both directions. Asserting the list is not
		// empty keeps the later check from passing with nothing to check.
		Piece[] hit = beeCell.GetRowOfNeighboors(line).Concat(beeCell.GetRowOfNeighboors(line.Opposite())).Select(h => h.piece).ToArray();
		Assert.NotEmpty(hit);

		List<object> cleared = Cleared();
		// Cell names are their indexes, so the parsed names feed Drag.
		Drag(int.Parse(first.name), int.Parse(middle.name), int.Parse(beeCell.name));
		Assert.Contains(bee, cleared);
		Assert.All(hit, p => Assert.Contains(p, cleared));
	}

	[Fact]
	public void AQueenBeeStartsATwoCellChainWithALarvaOfAnotherColour()
	{
		// With no red cells, cell 1 becomes a red queen. Cell 2 stays Green + 2, a different
		// colour, as the next assert confirms.
		Play(0, edit: (i, cell) =>
		{
			if (i == 1)
			{
				cell.PieceType = PieceType.QueenBee;
				cell.PieceColor = PieceColor.Red;
			}
		});
		Piece[] pieces = { TestGame.Cell(1).piece, TestGame.Cell(2).piece };
		Assert.NotEqual(pieces[0].PieceColor, pieces[1].PieceColor);
		List<object> cleared = Cleared();
		Drag(1, 2);
		Assert.All(pieces, p => Assert.Contains(p, cleared));
		// The two-cell queen chain uses a move, like a normal chain.
		Assert.Equal(9, Director.Session.MovesLeft);
	}

	[Fact]
	public void ADragWhileABoostersEffectRunsIsIgnoredAndTheBoardPlaysOnAfterwards()
	{
		Play(3);
		// The bomber is chosen and then placed by pressing the mouse over cell 44. Its effect
		// keeps running after this.
		TestGame.Click(TestGame.View<GameView>(), "BoosterClicked", "BomberBee");
		Input.mousePosition = Director.Views.GetCamera().WorldToScreenPoint(TestGame.Cell(44).transform.position);
		Input.PressMouseButton(0);
		TestGame.Run(0.25f);
		Piece[] pieces = { TestGame.Cell(0).piece, TestGame.Cell(1).piece, TestGame.Cell(2).piece };
		List<object> cleared = Cleared();
		// This is TestGame.Drag rather than Drag, so the drag lands while the bomber's effect is
		// still resolving. The five seconds that follow let the effect finish.
		TestGame.Drag(0, 1, 2);
		TestGame.Run(5);
		Assert.All(pieces, p => Assert.DoesNotContain(p, cleared));
		// Only the bomber scored, 6 × 20 points, and it cost no move.
		Assert.Equal(6 * 20, Director.Session.Points);
		Assert.Equal(10, Director.Session.MovesLeft);

		// Once the effect is over, the same drag clears the pieces and uses a move.
		Drag(0, 1, 2);
		Assert.All(pieces, p => Assert.Contains(p, cleared));
		Assert.Equal(9, Director.Session.MovesLeft);
	}

	[Fact]
	public void TheQueenBoosterOnABoardWithoutALarvaDoesNothingAndTheBoardPlaysOn()
	{
		// Every cell is a PowerBee, so the QueenBee booster finds no larva to convert.
		Play(0, edit: (i, cell) => cell.PieceType = PieceType.PowerBee);
		TestGame.Click(TestGame.View<GameView>(), "BoosterClicked", "QueenBee");
		TestGame.Run(1);
		Assert.Empty(Board.GetCellsWithPieceType(PieceType.QueenBee));
		// Cells 0, 9 and 18 all have i % 3 == 0, so all are Green + 0. The chain is valid and
		// shows the board still accepts moves.
		Drag(0, 9, 18);
		Assert.Equal(9, Director.Session.MovesLeft);
	}

	[Fact]
	public void NoPossibleChainLeftFailsTheLevel()
	{
		// dontSpawn stops refills, and every cell past the first three is disabled. Clearing the
		// red chain therefore leaves no possible chain.
		Play(3, edit: (i, cell) =>
		{
			cell.dontSpawn = true;
			if (i >= 3)
				cell.cellType = CellType.Disabled;
		});
		Drag(0, 1, 2);
		// The state is set as soon as the drag settles. The failed view appears only after another
		// 0.1 s.
		Assert.Same(GameSession.SessionState.NoMovesAvailable, Director.Session.State);
		TestGame.Run(0.1f);
		Assert.NotNull(TestGame.View<LevelFailedView>());
	}

	[Fact]
	public void ReachingTheGoalCompletesTheLevelSavesStarsAndUnlocksTheNext()
	{
		// The star thresholds become {100, 120, 100000}, so the chain's 120 points earn two stars.
		Play(3, limit: 2, goal: 100);
		Drag(0, 1, 2);
		TestGame.Run(10);
		Assert.NotNull(TestGame.View<MapView>());
		Assert.Same(GameSession.SessionState.InActive, Director.Session.State);
		LevelDatabase.PersistedLevelData saved = Director.UserSettingsManager.LevelProgress.Levels["0"];
		Assert.Equal(2, saved.numStars);
		// The saved points exceed the chain's 120, so more points are added after the chain and
		// before saving.
		Assert.True(saved.points > 120);
		// Beating level 0 unlocks level index 1.
		Assert.Equal(1, Director.UserSettingsManager.LatestUnlockedLevel);
	}

	[Fact]
	public void RunningOutOfMovesFailsTakesALifeAndOffersReplayOrDismiss()
	{
		// With a limit of one, the first chain spends the last move, which fails the level and
		// costs a life.
		Play(3, limit: 1);
		Drag(0, 1, 2);
		TestGame.Run(0.1f);
		Assert.Equal(4, Director.UserSettingsManager.Lives);
		// Retry restarts the same level with its full limit of one move.
		TestGame.Click(TestGame.View<LevelFailedView>(), "RetryButtonClicked");
		TestGame.Run(2);
		Assert.Null(TestGame.View<LevelFailedView>());
		Assert.Equal(1, Director.Session.MovesLeft);

		Drag(0, 1, 2);
		TestGame.Run(0.1f);
		Assert.Equal(3, Director.UserSettingsManager.Lives);
		TestGame.Click(TestGame.View<LevelFailedView>(), "DismissClicked");
		TestGame.Run(0.1f);
		Assert.NotNull(TestGame.View<MapView>());
		Assert.Null(TestGame.View<GameView>());
	}

	[Fact]
	public void WithoutLivesTheMapStartsNoLevelUntilLivesComeBackOverTime()
	{
		TestGame.Boot();
		UserSettingsManager settings = Director.UserSettingsManager;
		settings.Lives = 0;
		Director.Views.FadeAndSwitchView<MapView>();
		TestGame.Run(1);
		// With no lives, clicking a dot opens NoMoreLivesView instead of the game.
		TestGame.Click(TestGame.View<MapView>(), "DotClicked", "Dot1");
		TestGame.Run(1);
		Assert.Null(TestGame.View<GameView>());
		TestGame.Click(TestGame.View<NoMoreLivesView>(), "OkClicked");

		// A life comes back every 30 minutes.
		settings.LivesRefillStartedAt = DateTime.UtcNow.AddMinutes(-61).Ticks;
		// 61 minutes hold two full periods, so lives go from 0 to 2. Reading Lives twice gives the
		// same value, so reading it does not add lives again.
		Assert.Equal(new[] { 2, 2 }, new[] { settings.Lives, settings.Lives });
		settings.LivesRefillStartedAt = DateTime.UtcNow.AddHours(-5).Ticks;
		// Five hours hold ten periods, and that brings lives back to START_LIVES.
		Assert.Equal(LivesManager.START_LIVES, settings.Lives);
		TestGame.Click(TestGame.View<MapView>(), "DotClicked", "Dot1");
		TestGame.Run(1);
		Assert.NotNull(TestGame.View<GameView>());
	}

	[Fact]
	public void TimerLevelFailsWhenTheTimeRunsOutButNotWhenABomberReachesTheGoalInTheLastSecond()
	{
		// Play has already run 2 of the 3 seconds, so 1.5 more passes the limit.
		Play(3, limit: 3, limitType: LimitType.Seconds);
		Assert.Null(TestGame.View<LevelFailedView>());
		TestGame.Run(1.5f);
		Assert.Same(GameSession.SessionState.NoMoreTime, Director.Session.State);
		Assert.NotNull(TestGame.View<LevelFailedView>());

		// Here the bomber goes off with half a second left. Its clearing reaches the goal of 100,
		// so neither a failed view nor a lost life follows.
		Play(3, limit: 3, goal: 100, limitType: LimitType.Seconds);
		TestGame.Run(0.5f);
		TestGame.Click(TestGame.View<GameView>(), "BoosterClicked", "BomberBee");
		Input.mousePosition = Director.Views.GetCamera().WorldToScreenPoint(TestGame.Cell(44).transform.position);
		Input.PressMouseButton(0);
		TestGame.Run(6);
		Assert.Null(TestGame.View<LevelFailedView>());
		Assert.Equal(LivesManager.START_LIVES, Director.UserSettingsManager.Lives);
	}
}
