using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// Special pieces, cells and boosters on level 0 built here, played through GameFlow and GameView as the host does.
public class SpecialPiecesTests
{
	static GameBoard Board { get { return GameBoard.Instance; } }

	/// The cells in red are red larvae, the others cycle green, blue, yellow; pieces puts special pieces on cells.
	static void Play(int[] red, Dictionary<int, PieceType> pieces = null, Action<int, Level.CellInfo> edit = null, Action<Level> setup = null)
	{
		TestGame.Boot();
		var level = new Level { limit = 10, goalAmount = 100000, starThresholds = new[] { 100000, 200000, 300000 }, tutorialSteps = new List<TutorialStep>() };
		setup?.Invoke(level);
		for (int i = 0; i < 81; i++)
		{
			var cell = new Level.CellInfo { PieceColor = red.Contains(i) ? PieceColor.Red : PieceColor.Green + i % 3 };
			if (pieces != null && pieces.ContainsKey(i))
				cell.PieceType = pieces[i];
			edit?.Invoke(i, cell);
			level.cells.Add(cell);
		}
		// Replaces level 0 in the database, so GameFlow starts this level.
		Director.LevelDatabase.levels[0] = level;
		GameFlow.StartNewGameFlow(new GameFlow.GameFlowData { levelId = 0, titleText = "Level 1" });
		TestGame.Run(2);
	}

	static void Drag(params int[] cells)
	{
		TestGame.Drag(cells);
		Settle();
	}

	static void Settle()
	{
		// Also stops once GotPresentsView is open, since that view waits for a click. The presents
		// test clicks it and then settles again.
		while (Board && Board.IsResolving && TestGame.View<GotPresentsView>() == null)
			TestGame.Run(0.1f);
		TestGame.Run(0.5f);
	}

	static void Run(IEnumerator routine)
	{
		var fiber = new Fibers.Fiber();
		fiber.Start(routine);
		// Drives the fiber with game time until it terminates.
		while (!fiber.IsTerminated)
			TestGame.Run(0.1f);
	}

	static List<Piece> Cleared()
	{
		var cleared = new List<Piece>();
		// Records only clears after this call. The handler stays subscribed for the rest of the
		// test.
		Director.GameEvents.OnGameEvent += e =>
		{
			if (e.type == GameEventType.ClearedPiece)
				cleared.Add((Piece)e.context);
		};
		return cleared;
	}

	static int Count(PieceType type)
	{
		return Board.GetCellsWithPieceType(type).Count;
	}

	static T Creature<T>() where T : Piece
	{
		// Single throws unless there is exactly one creature of that type.
		return Board.GetComponentsInChildren<T>().Single();
	}

	[Fact]
	public void AHitSpiderEscapesToAFreeWebDizzyAndWithNoWebLeftIsRemoved()
	{
		Play(new[] { 29, 30, 31, 55, 56, 57 }, new Dictionary<int, PieceType> { [40] = PieceType.Spider, [58] = PieceType.Web });
		WebSpider spider = Creature<WebSpider>();
		List<Piece> cleared = Cleared();
		Drag(29, 30, 31);
		// The hit spider moves onto the web at 58 and turns Dizzy.
		Assert.Same(TestGame.Cell(58), spider.currentCell);
		Assert.Equal(WebSpider.SpiderState.Dizzy, spider.State);
		Assert.Equal(1, Count(PieceType.Web));
		Drag(55, 56, 57);
		Assert.Contains(spider, cleared);
		Assert.Equal(0, Count(PieceType.Web));
		// The first move scores 140 and the second 1140, which includes the spider's removal.
		Assert.Equal(140 + 1140, Director.Session.Points);
	}

	[Fact]
	public void SpidersSpreadWebsOntoLarvae()
	{
		Play(new[] { 0, 1, 2 }, new Dictionary<int, PieceType> { [40] = PieceType.Spider });
		Drag(0, 1, 2);
		Assert.Equal(2, Count(PieceType.Web));
		Assert.Contains(Creature<WebSpider>().currentCell, TestGame.Cell(40).GetActiveNeighboors());
	}

	[Fact]
	public void ASlugTrapsItsCellEscapesToItsGooWhenTheGooIsLiftedAndIsRemovedWithNoneLeft()
	{
		// Cell 76 starts trapped, and the slug on 31 traps its own cell.
		Play(new[] { 29, 30, 31, 74, 75, 76 }, new Dictionary<int, PieceType> { [31] = PieceType.Slug }, (i, c) => c.trapped = i == 76);
		Slug slug = Creature<Slug>();
		Piece held = TestGame.Cell(31).piece;
		Assert.True(TestGame.Cell(31).Trapped);
		List<Piece> cleared = Cleared();
		Drag(29, 30, 31);
		Assert.Same(TestGame.Cell(76), slug.currentCell);
		// The piece held under the slug is not cleared by the chain through 31.
		Assert.DoesNotContain(held, cleared);
		Assert.False(TestGame.Cell(31).Trapped);
		Drag(74, 75, 76);
		Assert.Contains(slug, cleared);
		Assert.False(TestGame.Cell(76).Trapped);
	}

	[Fact]
	public void SlugsSpreadGooOntoANeighbour()
	{
		Play(new[] { 0, 1, 2 }, new Dictionary<int, PieceType> { [40] = PieceType.Slug });
		Drag(0, 1, 2);
		Hex goo = Creature<Slug>().currentCell;
		Assert.Contains(goo, TestGame.Cell(40).GetActiveNeighboors());
		Assert.True(goo.Trapped && TestGame.Cell(40).Trapped);
	}

	[Fact]
	public void AGolemWakesOverTwoTurnsLeavesLavaThatFadesAndOnlyACascadeRemovesIt()
	{
		Play(new[] { 0, 1, 2, 9, 10, 11, 72, 73, 74 }, new Dictionary<int, PieceType> { [40] = PieceType.Golem, [13] = PieceType.GroundCrack });
		Golem golem = Creature<Golem>();
		Drag(0, 1, 2);
		Assert.Equal(Golem.CreatureState.Recovering, golem.State);
		Assert.Same(TestGame.Cell(40), golem.currentCell);
		Drag(72, 73, 74);
		Assert.Equal(Golem.CreatureState.Active, golem.State);
		Assert.NotSame(TestGame.Cell(40), golem.currentCell);
		// The crack set at 13 plus the two left by the moving golem make 3.
		Assert.Equal(3, Count(PieceType.GroundCrack));
		Drag(9, 10, 11);
		// After a third move the crack at 13 has faded, but the crack under the golem remains.
		Assert.NotEqual(PieceType.GroundCrack, TestGame.Cell(13).piece.Type);
		Assert.Equal(PieceType.GroundCrack, golem.currentCell.piece.Type);
		List<Piece> cleared = Cleared();
		Run(Board.DetonateBomberBee(golem.currentCell));
		Assert.Contains(golem, cleared);
	}

	[Fact]
	public void HoneyLosesALevelPerHitAndTheGoalIsReachedWhenAllIsGone()
	{
		// slimeAmount is 1 + i / 2, so cells 0, 1 and 2 get 1, 1 and 2 and all others get 0. One
		// hit each leaves 0, 0 and 1.
		Play(new[] { 0, 1, 2 }, edit: (i, c) => c.slimeAmount = i < 3 ? 1 + i / 2 : 0, setup: l => l.goalType = GoalType.RemoveHoney);
		Drag(0, 1, 2);
		Assert.Equal(new[] { 0, 0, 1 }, new[] { TestGame.Cell(0).Slimed, TestGame.Cell(1).Slimed, TestGame.Cell(2).Slimed });
		Assert.False(Director.Session.HasReachedGoal);
		Run(Board.DetonateBomberBee(TestGame.Cell(2)));
		Assert.True(Director.Session.HasReachedGoal);
	}

	[Fact]
	public void AJarOnAnExitIsCollectedScoredAndCountedAndTheNextJarDrops()
	{
		// The jar starts at 3. noJarCollect on cell 18 hides its exit arrow, while cell 0 shows
		// one.
		Play(new[] { 0, 1, 2 }, new Dictionary<int, PieceType> { [3] = PieceType.Jar }, (i, c) => c.noJarCollect = i == 18,
			l => { l.goalType = GoalType.CollectJars; l.goalAmount = 2; });
		Assert.True(TestGame.Cell(0).arrow.activeSelf);
		Assert.False(TestGame.Cell(18).arrow.activeSelf);
		Drag(0, 1, 2);
		// 120 points for the chain plus 500 for the collected jar.
		Assert.Equal(120 + 500, Director.Session.Points);
		// The next jar drops, so one jar stays on the board. The goal of 2 is not yet reached.
		Assert.Equal(1, Count(PieceType.Jar));
		Assert.False(Director.Session.HasReachedGoal);
	}

	[Fact]
	public void BombsTickSpawnAsSetAndTimeOutUnlessClearedAndAnExtraMoveBombGivesAMove()
	{
		// bombTime 2 leaves 1 turn after the first move. The extra-move bomb in that chain keeps
		// moves at 10. Spawning at 100% with a cap of 3 raises the count to 3. On the second move
		// the bomb at 31 is cleared, but another one times out.
		Play(new[] { 0, 1, 2, 29, 30, 31 }, new Dictionary<int, PieceType> { [2] = PieceType.BombExtraMove, [31] = PieceType.TimeBomb, [40] = PieceType.TimeBomb },
			setup: l => { l.bombTime = 2; l.spawnTimeBombs = true; l.bombSpawnProbabilityPct = 100; l.maxBombsOnBoard = 3; });
		var bomb = (TimeBomb)TestGame.Cell(31).piece;
		List<Piece> cleared = Cleared();
		Drag(0, 1, 2);
		Assert.Equal(10, Director.Session.MovesLeft);
		Assert.Equal(1, bomb.TurnsLeft);
		Assert.Equal(3, Count(PieceType.TimeBomb));
		Drag(29, 30, 31);
		Assert.Contains(bomb, cleared);
		Assert.Same(GameSession.SessionState.BombsTimedOut, Director.Session.State);
	}

	[Fact]
	public void ARockTakesTwoHits()
	{
		Play(new[] { 29, 30, 31, 47, 48, 49 }, new Dictionary<int, PieceType> { [40] = PieceType.Rock });
		var rock = (Rock)TestGame.Cell(40).piece;
		List<Piece> cleared = Cleared();
		Drag(29, 30, 31);
		// After one hit the rock shows the Rock1 sprite and stays on its cell.
		Assert.Equal("Rock1", rock.GetComponent<UISprite>().SpriteName);
		Assert.Same(rock, TestGame.Cell(40).piece);
		Drag(47, 48, 49);
		Assert.Contains(rock, cleared);
	}

	[Fact]
	public void AFactorySendsAPieceOfItsSpawnListToTheNearestFreeCell()
	{
		Play(new[] { 29, 30, 31 }, new Dictionary<int, PieceType> { [40] = PieceType.Factory },
			(i, c) => { c.spawnList = new List<PieceType> { PieceType.Rock }; c.spawnProbabilities = new List<float> { 1f }; });
		Drag(29, 30, 31);
		// The factory's only spawn entry is Rock, which lands on 30 in the cleared chain with 1
		// hit left.
		Assert.Equal(1, ((Rock)TestGame.Cell(30).piece).HitsLeft);
		Assert.Equal(PieceType.Factory, TestGame.Cell(40).piece.Type);
	}

	[Fact]
	public void AFrozenBabeeIsFreedWhenSplashHasFilledIt()
	{
		Play(new[] { 29, 30, 31, 47, 48, 49 }, new Dictionary<int, PieceType> { [40] = PieceType.FrozenBabee }, (i, c) => { c.fillAmount = 3; c.startFill = 1; });
		var babee = (FillSpot)TestGame.Cell(40).piece;
		List<Piece> cleared = Cleared();
		Drag(29, 30, 31);
		// With fillAmount 3 and startFill 1, one splash leaves 1 turn and a second frees it.
		Assert.Equal(1, babee.TurnsLeft);
		Drag(47, 48, 49);
		Assert.Contains(babee, cleared);
	}

	[Fact]
	public void AConveyorRingMovesPiecesAndCreaturesOneCellATurn()
	{
		// The six ring cells are in order. The direction cast from (index + 2) % 6 makes each cell
		// push into the next entry, as the assert after the move checks.
		int[] ring = { 41, 49, 48, 39, 30, 31 };
		Play(new[] { 0, 1, 2 }, new Dictionary<int, PieceType> { [41] = PieceType.Golem }, (i, c) =>
		{
			if (ring.Contains(i))
			{
				c.cellType = CellType.Conveyor;
				c.direction = (Direction)((Array.IndexOf(ring, i) + 2) % 6);
			}
		});
		Piece[] before = ring.Select(i => TestGame.Cell(i).piece).ToArray();
		Golem golem = Creature<Golem>();
		Drag(0, 1, 2);
		Assert.Equal(before, ring.Select((i, k) => TestGame.Cell(ring[(k + 1) % 6]).piece));
		Assert.Same(TestGame.Cell(49), golem.currentCell);
	}

	[Fact]
	public void AFlowerGoesWithAnyColourAndTakesTheNextColourAfterAMove()
	{
		// The flower at 2 completes the red chain with 0 and 1. The flower at 40 becomes Yellow
		// after the move.
		Play(new[] { 0, 1 }, new Dictionary<int, PieceType> { [2] = PieceType.Flower, [40] = PieceType.Flower });
		Piece flower = TestGame.Cell(2).piece;
		List<Piece> cleared = Cleared();
		Drag(0, 1, 2);
		Assert.Contains(flower, cleared);
		Assert.Equal(PieceColor.Yellow, TestGame.Cell(40).piece.PieceColor);
	}

	[Fact]
	public void AWarBeeHitsItsNeighboursAndAQueenBeeChainsInTwosAndFiresAllLines()
	{
		// The war bee at 60 sits in the chain 59–61, so every neighbour of 61 is hit. The queen
		// bee at 1 then chains with 0 and clears the pieces on 8, 9 and 77.
		Play(new[] { 0, 59, 60, 61 }, new Dictionary<int, PieceType> { [60] = PieceType.WarBee, [1] = PieceType.QueenBee });
		Piece[] around = TestGame.Cell(61).GetActiveNeighboors().Select(h => h.piece).ToArray();
		List<Piece> cleared = Cleared();
		Drag(59, 60, 61);
		Assert.All(around, p => Assert.Contains(p, cleared));
		Piece[] lines = { TestGame.Cell(8).piece, TestGame.Cell(9).piece, TestGame.Cell(77).piece };
		Drag(0, 1);
		Assert.All(lines, p => Assert.Contains(p, cleared));
	}

	[Fact]
	public void PresentsAreExplainedOnceAndABigMoveDropsOne()
	{
		// Powers are disabled. Red cells 0–9 give a ten-cell chain, and 40–42 and 74–76 give two
		// three-cell chains.
		Play(Enumerable.Range(0, 10).Concat(new[] { 40, 41, 42, 74, 75, 76 }).ToArray(), new Dictionary<int, PieceType> { [76] = PieceType.Present },
			setup: l => l.disablePowers = true);
		Drag(74, 75, 76);
		// The first present opens the explanation view, which has to be dismissed before play goes
		// on.
		TestGame.Click(TestGame.View<GotPresentsView>(), "OkClicked");
		Settle();
		Assert.True(Director.UserSettingsManager.HasSeenPresentsExplanation);
		Drag(9, 0, 1, 2, 3, 4, 5, 6, 7, 8);
		// The ten-cell chain earns one present to drop.
		Assert.Equal(1, Director.Session.PresentsToDrop);
		Level level = Director.Session.Level;
		// Bomb spawning is turned on mid-level, so the next move drops the present and two time
		// bombs.
		level.spawnTimeBombs = true;
		level.bombSpawnProbabilityPct = 100;
		level.maxBombsOnBoard = 3;
		Drag(40, 41, 42);
		Assert.Equal(0, Director.Session.PresentsToDrop);
		Assert.Equal(1, Count(PieceType.Present));
		Assert.Equal(2, Count(PieceType.TimeBomb));
	}

	[Fact]
	public void ATutorialStepShowsItsMessageMasksTheBoardAndTakesOnlyItsChain()
	{
		// Only cells 0–5 are active. The finger starts at 0, and a bee is spawned at index 8.
		var step = new TutorialStep { activeCells = { 0, 1, 2, 3, 4, 5 }, fingerStartIndex = 0, spawnBeeAtIndex = 8, message = "Make a bee" };
		Play(new[] { 0, 1, 2, 3, 4, 5 }, setup: l => l.tutorialSteps.Add(step));
		UILabel message = TestGame.View<GameView>().tutorialLabel;
		Piece beeTarget = TestGame.Cell(8).piece;
		Assert.True(message.gameObject.activeSelf && message.text == "Make a bee" && TestGame.Cell(40).Masked);
		Drag(0, 1, 2);
		// A chain shorter than the step's six cells is not taken and costs no move.
		Assert.Equal(10, Director.Session.MovesLeft);
		Drag(0, 1, 2, 3, 4, 5);
		Assert.False(message.gameObject.activeSelf || TestGame.Cell(40).Masked);
		Assert.Equal(PieceType.PowerBee, TestGame.Cell(2).piece.Type);
		Assert.Equal(Direction.UpRight, TestGame.Cell(2).piece.direction);
		// The piece on cell 8 is hidden once the tutorial bee is spawned.
		Assert.False(beeTarget.gameObject.activeSelf);
	}

	[Fact]
	public void BoosterButtonsUseTheStockThroughTheBoardsCalls()
	{
		// No red cells, so no chain exists and only the boosters change the board.
		Play(new int[0]);
		BoostManager boosts = Director.BoostManager;
		GameView view = TestGame.View<GameView>();
		Func<string, bool> shown = name => view.boosterButtons.Single(b => b.name == name).gameObject.activeSelf;
		// Starting stock is 0 PowerBee and 2 BomberBee.
		Assert.Equal(new[] { 0, 2 }, new[] { boosts.GetBoosterAmount(Booster.PowerBee), boosts.GetBoosterAmount(Booster.BomberBee) });
		boosts.AddBooster(Booster.PowerBee, 1);
		TestGame.Run(0.1f);
		// Even with stock, the PowerBee button stays hidden until LatestUnlockedLevel reaches 4.
		Assert.False(shown("PowerBee"));
		Director.UserSettingsManager.LatestUnlockedLevel = 4;
		boosts.AddBooster(Booster.PainterBee, 1);
		TestGame.Run(0.1f);
		Assert.True(shown("PowerBee") && shown("QueenBee"));

		Action<string> use = name => { TestGame.Click(view, "BoosterClicked", name); TestGame.Run(5); };
		use("PowerBee");
		Assert.Equal(3, Count(PieceType.PowerBee));
		Assert.False(shown("PowerBee"));
		PieceColor painted = TestGame.Cell(0).piece.PieceColor;
		use("PainterBee");
		Assert.DoesNotContain(Board.GetCellsWithPieceType(PieceType.Normal), c => c.piece.PieceColor == painted);
		use("RotatorBee");
		Hex bee = Board.GetCellsWithPieceType(PieceType.PowerBee)[0];
		Direction line = bee.piece.direction;
		// Cell objects are named by index. Dragging the single bee cell after RotatorBee turns the
		// bee's line.
		Drag(int.Parse(bee.name));
		Assert.NotEqual(line, bee.piece.direction);
		use("QueenBee");
		Assert.Equal(1, Count(PieceType.QueenBee));
		List<Piece> cleared = Cleared();
		Piece target = TestGame.Cell(44).piece;
		TestGame.Click(view, "BoosterClicked", "BomberBee");
		// BomberBee targets cell 44 through a mouse press at that cell's screen position.
		Input.mousePosition = Director.Views.GetCamera().WorldToScreenPoint(TestGame.Cell(44).transform.position);
		Input.PressMouseButton(0);
		TestGame.Run(5);
		Assert.Contains(target, cleared);
		// One of the two starting BomberBee is used, leaving 1 stored.
		Assert.Equal(1, Director.UserSettingsManager.Boosters["BomberBee"]);
		Assert.Equal(0, boosts.GetBoosterAmount(Booster.PainterBee) + boosts.GetBoosterAmount(Booster.PowerBee));
		// A reward string that names no booster gives None.
		Assert.Equal(new[] { Booster.QueenBee, Booster.None }, new[] { boosts.GetBoosterFromRewardString("QueenBee"), boosts.GetBoosterFromRewardString("Coins") });
	}

	[Fact]
	public void CompletingALevelGivesAndCelebratesTheBoosterUnlockingAtTheNext()
	{
		// A goal of 100 with one move means a single chain ends the level.
		Play(new[] { 0, 1, 2 }, setup: l => { l.goalAmount = 100; l.limit = 1; });
		// Index 1 is PowerBee, so it now unlocks at level 2. Completing level 0 grants it,
		// bringing the count to 3.
		Director.LevelDatabase.boosterUnlocksAtLevel[1] = 2;
		Drag(0, 1, 2);
		TestGame.Run(10);
		Assert.NotNull(TestGame.View<CelebrationView>());
		Assert.Equal(3, Director.BoostManager.GetBoosterAmount(Booster.PowerBee));
	}
}
