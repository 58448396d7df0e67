/*
 * Runs a hexagonal chain-matching board. It builds cells and pieces from a level, turns touch
 * drags into a chain of drag-compatible neighbours, and resolves each finished chain as a fiber
 * coroutine. A turn computes hit states, clears cells, creates and attaches power bees, drops and
 * refills pieces, moves conveyor belts and lets spiders, slugs and golems spread, then emits win
 * or fail events. Cells, creature lists and the per-turn TurnState are shared by all of these
 * steps. Initialize must run first, because it sets the level, the piece pool and the static
 * instance. Input is ignored while resolveFiber is running.
 */
#pragma warning disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SgLib;
using UnityEngine;

public partial class GameBoard : MonoBehaviour
{
	/// <summary>
	/// Instantiated once per generated grid position in BuildBoardFromLevel. If it is unassigned,
	/// building returns early and BoardIsBuilt stays false.
	/// </summary>
	public Hex					cellPrefab;

	/// <summary>
	/// Rebuilt from the world positions of the dragged cells every time the chain changes.
	/// </summary>
	public SimpleTrailMesh		selectionTrail;
	
	/// <summary>
	/// Paused while the player presses, and animated along the path that ConstructChain finds for
	/// the current tutorial step.
	/// </summary>
	public TutorialFinger 		tutorialFinger;

	/// <summary>
	/// Raised from ApplyTutorialStep after masking and the finger path are set up.
	/// </summary>
	public Action<TutorialStep> TutorialStepStarted;
	/// <summary>
	/// Raised only for steps that list active cells, once their chain resolves.
	/// </summary>
	public Action<TutorialStep> TutorialStepCompleted;

	/// <summary>
	/// Counts down by the chain length on turns that form no busy bee. Reaching zero or below
	/// grants one free bee and resets the count to 12. For example, chains of 5, 5 and 3 give 7, 2
	/// and then -1, which grants the bee.
	/// </summary>
	int							larvasLeftForFreePowerBee;

	Level						level;
	/// <summary>
	/// Bomb spawn attempts left this turn. ResolveAfterInteraction sets it to maxBombsOnBoard minus
	/// the bombs already on the board, and DropPieces uses up one attempt per refilled larva it
	/// tries to convert.
	/// </summary>
	int							bombsLeftToTryAndSpawn;
	/// <summary>
	/// Seconds until the next random larva expression. UpdateForTimerLevel counts it down by frame
	/// time and resets it with the integer Random.Range, so to 4, 5, 6 or 7.
	/// </summary>
	float						timeForNextRandomAnimation;
	/// <summary>
	/// Assigned in Initialize. The static Instance and GetDragChainCount read it, so both depend on
	/// Initialize having run.
	/// </summary>
	static GameBoard			instance;
	/// <summary>
	/// Index of the next tutorial step to apply. lastTutorialStepIndex keeps the step applied most
	/// recently, so RefreshTutorialStep can replay its finger path.
	/// </summary>
	int							tutorialStepIndex;
	int							lastTutorialStepIndex;
	CollectedObjectiveAnimationToScoreBar collectedObjectiveAnimationToScoreBar;
	bool						isTouching;
	/// <summary>
	/// Whole idle seconds counted by CountDownIdle. When it equals maxIdleTime the honey highlight
	/// plays and the count restarts.
	/// </summary>
	int							currentIdleTime;
	int							maxIdleTime = 5;
	/// <summary>
	/// Cleared while a turn resolves and set again at its end, so the idle counter only advances
	/// between turns.
	/// </summary>
	public bool					countIdle;
	/// <summary>
	/// Static counter reset at the start of ResolvePieces. It raises the pop pitch for each
	/// drag-chain cell that is cleared.
	/// </summary>
	public static int			numCellCleared;
	/// <summary>
	/// Time step stamped onto piece travel routes. PrepareDropAnimations resets it, and each pass
	/// of the DropPieces loop advances it.
	/// </summary>
	int							dropIteration;
	/// <summary>
	/// Runs CountDownIdle and is terminated in OnDestroy.
	/// </summary>
	Fibers.Fiber				idlePlayerFiber = new Fibers.Fiber();

	/// <summary>
	/// Applied to every cell mesh by UpdateBoardCellParameters, together with the shadow offset,
	/// colours and shadow colour below.
	/// </summary>
	[SerializeField]
	float						cellBorderSize = 0.33f;
	[SerializeField]
	Vector2						cellShadowOffset = Vector2.one;
	[SerializeField]
	Color[]						cellColors = new Color[3];
	[SerializeField]
	Color						cellShadowColor = Color.black;
	
	/// <summary>
	/// Filled once at the end of BuildBoardFromLevel and read by MoveConveyerBelts each turn.
	/// </summary>
	ConveyerBeltInfo          	conveyerInfo = new ConveyerBeltInfo();
	
	/// <summary>
	/// Per-turn tallies. ResolveTurn replaces the whole object at the start of each dragged turn,
	/// so removal counts, points and cascade counts describe one move.
	/// </summary>
	class TurnState {
		Dictionary<PieceType, int> numPiecesRemovedThisTurn = new Dictionary<PieceType, int>();
		public int punchlineDegree;
		public int pointsThisMove;
		public int numPowerbeesCascadedThisTurn;
		public bool anyWebRemovedThisTurn;
		public bool anyIceRemovedThisTurn;
		
		/// <summary>
		/// Starts a type at 1 the first time it is removed, and counts up after that.
		/// </summary>
		public void AddRemovedPiece(PieceType t) {
			if (numPiecesRemovedThisTurn.ContainsKey(t)) {
				numPiecesRemovedThisTurn[t] ++;
			}
			else {
				numPiecesRemovedThisTurn.Add(t, 1);
			}
		}

		public int NumPieceTypeRemoved(PieceType t) {
			if (numPiecesRemovedThisTurn.ContainsKey(t)) {
				return numPiecesRemovedThisTurn[t];
			}
			return 0;
		}

		/// <summary>
		/// Sums every type's count. SendSpecificAchievementEvents compares the sum with the number
		/// of enabled cells to detect a cleared board.
		/// </summary>
		public int TotalPiecesRemoved()
		{
			int totalPieces = 0;
			foreach (var onePieceTypeData in numPiecesRemovedThisTurn)
			{
				totalPieces += onePieceTypeData.Value;
			}

			return totalPieces;
		}
	}
	TurnState				turnState = new TurnState();

	/// <summary>
	/// HexGridUtils indexing is passed numY as the column height. Index and coordinate conversions
	/// below depend on these two values.
	/// </summary>
	int numX = Level.NUM_CELLS_X;
	int numY = Level.NUM_CELLS_Y;

	/// <summary>
	/// Overwritten with 88.37209 in BuildBoardFromLevel before the grid positions are generated. It
	/// also sizes pieces, places refills one cell above the top and scales the touch radius.
	/// </summary>
	float CELL_SIZE = 112.0f;

    /// <summary>
    /// False while BuildBoardFromLevel is running, and true once every cell and piece has been
    /// created.
    /// </summary>
    public bool BoardIsBuilt
    {
        get;
        private set;
    }


	/// <summary>
	/// Index i of this list matches level.cells[i] and the cell's GameObject name. Neighbour links
	/// and coordinates come from HexGridUtils on the same index.
	/// </summary>
	private List<Hex> boardCells = new List<Hex>();

	public static GameBoard Instance {
		get {
			return instance;
		}
	}

	/// <summary>
	/// Reads the static instance, so it only works after Initialize.
	/// </summary>
	public static int GetDragChainCount() {
		return instance.draggedCellChain.Count;
	}


	/// <summary>
	/// Ordered cells of the drag in progress. ResolveDraggedChain hands a copy to the turn fiber
	/// before this list is cleared.
	/// </summary>
	private List<Hex> draggedCellChain = new List<Hex>();
	/// <summary>
	/// Path the tutorial finger demonstrates. For DrageChain steps, every cell in it must also be
	/// in the dragged chain.
	/// </summary>
	private List<Hex> currentTutorialChain = new List<Hex>();
	
	public TutorialStep CurrentTutorialStep {
		get {
			return currentTutorialStep;
		}
	}

	/// <summary>
	/// IsResolving is true while this fiber runs. OnPress and OnDrag then ignore input.
	/// </summary>
	private Fibers.Fiber resolveFiber = new Fibers.Fiber();


	/// <summary>
	/// Kept in step with the pool by SpawnPiece and DespawnPiece. Code that may despawn creatures
	/// while iterating works on a copy of these lists.
	/// </summary>
	private List<WebSpider> allSpiders = new List<WebSpider>();
	private List<Slug> allSlugs = new List<Slug>();
	private List<Golem> allGolems = new List<Golem>();

	/// <summary>
	/// Undoes the event subscription made in Initialize, so a destroyed board no longer receives
	/// cascade events.
	/// </summary>
	void OnDestroy()
	{
		Director.GameEvents.OnGameEvent -= HandleGameEvent;
		idlePlayerFiber.Terminate();
	}

	private GameView gameView;

	/// <summary>
	/// Order matters here: the level and the piece pool must exist before BuildBoardFromLevel
	/// spawns pieces, and EnsurePossibleChains needs the finished board.
	/// </summary>
	public void Initialize(int levelId, GameView gameView, CollectedObjectiveAnimationToScoreBar collectedObjectiveAnimationToScoreBar)
	{
		this.gameView = gameView;
		this.collectedObjectiveAnimationToScoreBar = collectedObjectiveAnimationToScoreBar;
		inAfterMath = false;

		this.level = Director.Levels.GetLevel(levelId);

		GameObject go = new GameObject("PiecesPool");
		go.transform.parent = transform;
		// Places the piece pool one unit along -z from the board, so spawned pieces sit at a
		// different depth from the cells.
		go.transform.localPosition = Vector3.back;
		this.piecesPool = PoolManager.Pools.Create("pieces", go);

		larvasLeftForFreePowerBee = 12;
		
		// Subscribes before the first turn, so PowerBeeCascaded events reach the turn's cascade
		// count.
		Director.GameEvents.OnGameEvent += HandleGameEvent;

		instance = this;

		BuildBoardFromLevel();
		EnsurePossibleChains();
	}

	/// <summary>
	/// Destroys the cell and piece roots and drops the references, so the board has no cells or
	/// pool until they are built again.
	/// </summary>
	public void Clear() {
		Destroy(cellsRoot.gameObject);
		cellsRoot = null;
		boardCells.Clear();
		
		Destroy(piecesPool.gameObject);
		piecesPool = null;
	}

	/// <summary>
	/// Sets countIdle and runs CountDownIdle on the idle fiber.
	/// </summary>
	public void StartIdleCountdown()
	{
		countIdle = true;
		idlePlayerFiber.Start(CountDownIdle());
	}

	/// <summary>
	/// Ticks once per second. Only seconds that pass while countIdle is true are counted. With
	/// maxIdleTime 5, the fifth counted second plays the honey highlight at double the delay
	/// multiplier, and the count then restarts from 0.
	/// </summary>
	IEnumerator CountDownIdle()
	{
		while (true)
		{
			yield return FiberHelper.Wait(1.0f);
			if (countIdle)
			{
				currentIdleTime += 1;

				if (currentIdleTime == maxIdleTime)
				{
					yield return PlayHoneyAttentionAnimation(isInitiating: false, multiplier: 2.0f);
					currentIdleTime = 0;
				}
			}
		}
	}

	/// <summary>
	/// Three passes: create and configure one cell per grid position, link each cell to its six
	/// neighbours, then draw meshes and place pieces. The last pass must come after linking,
	/// because jar targets and spawning read neighbours.
	/// </summary>
	void BuildBoardFromLevel()
	{
        BoardIsBuilt = false;

		if (cellPrefab == null) {
			return;
		}

		// Empties the creature lists before SpawnPiece adds this level's spiders, slugs and
		// golems.
		allSlugs.Clear();
		allSpiders.Clear();
		allGolems.Clear();
		CELL_SIZE = 88.37209f;
		
		cellsRoot = new GameObject("BoardCells");
		cellsRoot.transform.parent = transform;
		cellsRoot.transform.localPosition = Vector3.zero;

		// One position per grid cell. level.cells must have at least as many entries as this list,
		// because the loop indexes it with the same i.
		List<Vector2> cellPositions = HexGridUtils.GenerateHexagonGrid(CELL_SIZE, numX, numY, true);

		for (int i = 0; i < cellPositions.Count; i++) {
			Hex hex = (Hex)Instantiate(cellPrefab);
			hex.transform.parent = cellsRoot.transform;
			Vector2 pos = cellPositions[i];
			hex.transform.localPosition = new Vector3(pos.x, pos.y, 0f);
			hex.name = boardCells.Count.ToString();
			// Width is CELL_SIZE and height is CELL_SIZE scaled by the grid's width-to-height
			// ratio.
			hex.GetElement().Size = new Vector2(CELL_SIZE, CELL_SIZE * HexGridUtils.WIDTH_TO_HEIGHT);
			hex.dontSpawnDrops = level.cells[i].dontSpawnDrops;
			hex.dontSpawnBombs = level.cells[i].dontSpawnBombs;
			hex.dontSpawn = level.cells[i].dontSpawn;
			hex.Highlighted = false;
			hex.Masked = false;
			hex.Slimed = level.cells[i].slimeAmount;
			hex.Trapped = level.cells[i].trapped;
			hex.gameObject.SetLayerRecursively(gameObject.layer);
			hex.Disabled = level.cells[i].cellType == CellType.Disabled;
			hex.NoJarCollect = level.cells[i].noJarCollect;
			hex.conveyerPivot.SetActive(level.cells[i].cellType == CellType.Conveyor);
			// The conveyor arrow is rotated by the negative direction angle. MoveConveyerBelt uses
			// the same convention when it computes a piece's exit point.
			hex.conveyerPivot.transform.localRotation = Quaternion.Euler(0f, 0f, -level.cells[i].direction.AngleDegrees());
			hex.direction = level.cells[i].direction;
			boardCells.Add(hex);
		}

		// Colours are assigned only after every cell exists, because the colour pattern is taken
		// from each cell's list index.
		UpdateBoardCellParameters();

		for (int cellIndex = 0; cellIndex < boardCells.Count; cellIndex++) {
			if (boardCells[cellIndex] == null) {
				continue;
			}
			for (int dirIndex = 0; dirIndex < 6; dirIndex++) {
				// A negative index means the direction leaves the grid, so edge cells keep no
				// neighbour on that side.
				int neighbIndex = HexGridUtils.GetNeighboor(numX, numY, cellIndex, (Direction)dirIndex);
				if (neighbIndex >= 0) {
					boardCells[cellIndex].SetNeighboor((Direction)dirIndex, boardCells[neighbIndex]);
				}
			}
		}

		for (int i = 0; i < boardCells.Count; i++) {
			if (!boardCells[i].Disabled)
				boardCells[i].UpdateCellMesh();

			// On CollectJars levels, cells with no active neighbour below (and not flagged
			// NoJarCollect) show the collection arrow.
			if (level.goalType == GoalType.CollectJars && IsJarPickupTarget(boardCells[i]))
			{
				boardCells[i].ShowArrow = true;
			}
			
			// Skips disabled cells and cells that already hold a piece.
			if (boardCells[i].Disabled || boardCells[i].piece != null) {
				continue;
			}
			if (level.cells[i].PieceType == PieceType.Empty) {
				continue;
			}

			Piece piece = null;
			// A spider cell holds a Web piece. The spider itself is a free piece 5 units along -z
			// that is tracked through currentCell and never stored in cell.piece.
			if (level.cells[i].PieceType == PieceType.Spider) {
				piece = SpawnPieceAt(boardCells[i], PieceType.Web, PieceColor.Red, Direction.Up, false, false);
				var spider = (SpawnPieceAt(piece.transform.localPosition + Vector3.back * 5.0f, PieceType.Spider, PieceColor.Red, Direction.Up, false, false)).GetComponent<WebSpider>();
				spider.currentCell = boardCells[i];
			}
			else if (level.cells[i].PieceType == PieceType.Slug)
			{
				piece = SpawnPieceAt(boardCells[i], PieceType.Normal, level.cells[i].PieceColor, level.cells[i].direction, true, false);
				var slug = SpawnPieceAt(piece.transform.localPosition + Vector3.back * 5.0f, PieceType.Slug, PieceColor.Red, Direction.Up, false, false).GetComponent<Slug>();

				boardCells[i].Trapped = true;
				slug.currentCell = boardCells[i];
			}
			else if (level.cells[i].PieceType == PieceType.Golem)
			{
				piece = SpawnPieceAt(boardCells[i], PieceType.GroundCrack, PieceColor.Red, Direction.Up, false, false);
				var volcano = SpawnPieceAt(piece.transform.localPosition + Vector3.back * 4.9f, PieceType.Golem, PieceColor.Red, Direction.Up, false, false).GetComponent<Golem>();
				volcano.currentCell = boardCells[i];
			} else if (level.cells[i].PieceType == PieceType.GroundCrack) {
				piece = SpawnPieceAt(boardCells[i], PieceType.GroundCrack, PieceColor.Red, Direction.Up, false, false);
			} else {
				piece = SpawnPieceAt(boardCells[i], level.cells[i].PieceType, level.cells[i].PieceColor, level.cells[i].direction, true, false);
			}
			piece.name = "Piece " + i;
			piece.UpdateFromCellInfo(level.cells[i]);
			// Pieces start hidden so PlayPiecesSpawnAnimation can reveal them.
			piece.HideDuringBoardBuildup();
		}
		conveyerInfo.CollectInfo(boardCells);

        BoardIsBuilt = true;
		// Marks the session as Playing, which OnPress, OnDrag and the timer checks require.
		Director.Session.SetState(GameSession.SessionState.Playing);
    }

	/// <summary>
	/// Every piece in the pool gets its own pop sequence: wait, scale from 0 to 1.4, back to 1,
	/// then particles. The waits grow by a fixed step, so with step d the pieces start at 0, d, 2d,
	/// and so on. All sequences run in parallel.
	/// </summary>
	public IEnumerator PlayPiecesSpawnAnimation()
	{
		var defferedList = new List<IEnumerator>();
		var waitDelay = 0f;
		var pieces = piecesPool.GetComponentsInChildren<Piece>();
		foreach (var piece in pieces)
		{
			defferedList.Add(FiberHelper.RunSerial(
				FiberHelper.Wait(waitDelay),
				FiberAnimation.ScaleTransform(piece.transform, Vector3.zero, Vector3.one * 1.4f),
				FiberAnimation.ScaleTransform(piece.transform, Vector3.one * 1.4f, Vector3.one),
				piece.PlayParticles()
			));

			waitDelay += level.useSlowBuildupAnimations ? gameView.boardBuildupInfo.pieceAnimationSlow : gameView.boardBuildupInfo.pieceAnimationNormal;
		}

		yield return FiberHelper.RunParallel(defferedList.ToArray());
	}

	/// <summary>
	/// Fits the active cells into referenceBox. The bounds start with negative extents, so min lies
	/// above max and the first Encapsulate effectively replaces the box with that cell's bounds.
	/// </summary>
	public void ScaleBoard(UIElement referenceBox)
	{
		Bounds box = new Bounds(Vector3.zero, new Vector3(-9999f, -9999f, 0f));

		foreach (Hex c in boardCells) {

			if (!c.gameObject.activeSelf) {
				continue;
			}

			Vector2 size = c.GetElementSize();
			box.Encapsulate(new Bounds(c.transform.localPosition, size));
		}

		// The scale is the smaller fit ratio, capped at 1.6. For an 800x600 area and a 1000x500
		// board, the ratios are 0.8 and 1.2, so the scale is 0.8.
		Vector2 areaSize = UIUtility.CorrectSizeToAspect(referenceBox.Size, box.size.x / box.size.y, AspectCorrection.Fit);
		float scale = Mathf.Min(areaSize.x / box.size.x, areaSize.y / box.size.y);
		scale = Mathf.Min(scale, 1.6f);
		transform.localScale = new Vector3(scale, scale, 1f);

		// Shifts the scaled board so the centre of its bounds lands on the reference position.
		// Level id 0 is moved down another 80 units.
		Vector3 offset = new Vector3(-box.center.x, -box.center.y, 0f) * scale;
		if (Director.Session.LevelId == 0) {
			offset.y -= 80f;
		}
		transform.position = referenceBox.transform.position + offset;		
	}

	/// <summary>
	/// Applies the serialized border, colour and shadow settings to every cell mesh.
	/// </summary>
	public void UpdateBoardCellParameters() {
		int cellIndex = 0;

		foreach (Hex c in boardCells) {
			c.cellMesh.borderSize = cellBorderSize;
			var coord = HexGridUtils.GetCoordFromIndex(numY, cellIndex);
			// The pattern is (y + 2*(x mod 2)) mod 3, so odd columns are shifted by two colours.
			// For example, x=0,y=0 gives 0 and x=1,y=2 gives (2+2)%3 = 1.
			int pattern = (coord.y + (coord.x % 2) * 2) % 3;
			c.cellMesh.Color = cellColors[pattern];
			c.cellMesh.Alpha = 1f;
			c.cellMesh.shadowOffset = cellShadowOffset;
			c.cellMesh.shadowColor = cellShadowColor;
			c.cellMesh.MarkAsChanged();
			cellIndex++;
		}
	}

	/// <summary>
	/// Depth-first search through Normal and TimeBomb pieces that no slug is sitting on. Colour is
	/// ignored. It stops as soon as the list holds three cells, and returns true only then. Cells
	/// are never removed from the list once added.
	/// </summary>
	bool FindChainCandidateFromCell(Hex cell, List<Hex> chain)
	{
		if (chain.Count >= 3)
			return true;

		if (cell.piece == null || IsSlugAtPiece(cell.piece))
			return false;

		if (chain.Contains(cell))
			return false;

		if (cell.piece.Type == PieceType.Normal || cell.piece.Type == PieceType.TimeBomb) {
			chain.Add(cell);

			foreach (Hex neighboor in cell.GetActiveNeighboors()) {
				if (FindChainCandidateFromCell(neighboor, chain)) {
					break;
				}
			}
			return chain.Count >= 3;
		}
		return false;
	}

	/// <summary>
	/// If no chain is possible, it collects one candidate from each eligible start cell, picks one
	/// at random with equal weight, and paints cells 1 and 2 in cell 0's colour. Candidates always
	/// hold at least three cells, so indexes 0..2 exist. Returns false only when no candidate was
	/// found.
	/// </summary>
	bool EnsurePossibleChains() {
		if (!AnyChainsPossible()) {
			Lottery<List<Hex>> options = new Lottery<List<Hex>>();

			foreach (var cell in boardCells) {
				if (cell.piece == null) {
					continue;
				}
				if (cell.piece.Type == PieceType.Normal || cell.piece.Type == PieceType.TimeBomb) {
					if (IsSlugAtPiece(cell.piece)) continue;
					
					List<Hex> candidate = new List<Hex>();
					if (FindChainCandidateFromCell(cell, candidate)) {
						options.Add(1f, candidate);
					}
				}
			}
			
			if (options.Count > 0) {
				var option = options.PickRandomItem();
				for (int i = 1; i < 3; i++) {
					option[i].piece.PieceColor = option[0].piece.PieceColor;
				}
				return true;
			} else {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Sets every cell's Masked flag to the given value, so the default false unmasks the whole
	/// board.
	/// </summary>
	void ClearTutorialMask(bool masked = false) {
		foreach (Hex cell in boardCells) {
			cell.Masked = masked;
		}
	}

	public bool IsResolving {
		get {
			return resolveFiber.IsTerminated ? false : true;
		}
	}

	public bool IsTouching {
		get {
			return isTouching;
		}
	}

	/// <summary>
	/// The level fails on time only if it has a time limit, the session is Playing, no turn is
	/// resolving and no booster is active (unless a bomb target is being chosen), and no seconds
	/// are left.
	/// </summary>
	public void UpdateForTimerLevel() {
		Director.Session.UpdateTimer();
		
		if (Director.Session.Level.SecondsAvailable > 0 &&
		    Director.Session.State == GameSession.SessionState.Playing &&
		    resolveFiber.IsTerminated && (!Director.Session.IsBoosterActive || IsSelectingCellToBomb) &&
		    Director.Session.SecondsLeft <= 0) {
			Director.GameEvents.Emit(GameEventType.LevelFailed);
			Director.Session.SetState(GameSession.SessionState.NoMoreTime);
		}

		// Between these animations, a random untrapped larva plays an expression.
		if (timeForNextRandomAnimation <= 0) {
			timeForNextRandomAnimation = UnityEngine.Random.Range(4, 8);
			Hex cell = FindRandomCellWithUntrappedLarva();
			if (cell != null) {
				cell.piece.PlayRandomExpression();
			}
		} else timeForNextRandomAnimation -= Time.deltaTime;
	}

	public void CancelResolving() {
		resolveFiber.Terminate();
	}

	GameObject cellsRoot = null;
	SpawnPool piecesPool;

	bool 			inAfterMath = false;
	TutorialStep	currentTutorialStep = null;

	/// <summary>
	/// Unmasks the board and clears the previous finger path. Past the last step it hides the
	/// finger and leaves currentTutorialStep null.
	/// </summary>
	public void ApplyTutorialStep() {
		ClearTutorialMask(false);
		currentTutorialChain.Clear();
		tutorialFinger.StopAnimation();
		
		if (tutorialStepIndex >= level.tutorialSteps.Count) {
			currentTutorialStep = null;
			tutorialFinger.gameObject.SetActive(false);
			return;
		}
		TutorialStep step = level.tutorialSteps[tutorialStepIndex];
		currentTutorialStep = step;
		// Masking applies only when the step lists active cells. Otherwise the whole board stays
		// playable.
		if (step.activeCells.Count > 0) {
			foreach (Hex cell in boardCells) {
				cell.Masked = true;
			}
			foreach (int cellIndex in step.activeCells) {
				boardCells[cellIndex].Masked = false;
			}
		}
		
		if (step.fingerStartIndex >= 0) {
			ConstructChain(boardCells[step.fingerStartIndex], currentTutorialChain);
			List<Vector3> path = new List<Vector3>();
			foreach (Hex cell in currentTutorialChain) {
				// Finger points are lifted 15 units along -z so the finger is drawn in front of
				// the cells.
				path.Add(cell.transform.position + Vector3.back * 15f);
			}
			tutorialFinger.StartAnimation(path);
		}
		
		OnTutorialStepStarted(step);
		lastTutorialStepIndex = tutorialStepIndex;
		// The index moves on only after the step is applied, so each call consumes one step.
		tutorialStepIndex++;
	}

	/// <summary>
	/// Replays the finger path of the last applied step. It does nothing before any step has been
	/// applied or while a press has paused the finger, and it does not change masks.
	/// </summary>
	public void RefreshTutorialStep()
	{
		if (tutorialStepIndex == 0)
			return;

		currentTutorialChain.Clear();
		if (tutorialFinger.paused)
			return;
		tutorialFinger.StopAnimation();
		
		TutorialStep step = level.tutorialSteps[lastTutorialStepIndex];
		currentTutorialStep = step;
		
		if (step.fingerStartIndex >= 0)
		{
			ConstructChain(boardCells[step.fingerStartIndex], currentTutorialChain);
			List<Vector3> path = new List<Vector3>();
			foreach (Hex cell in currentTutorialChain) {
				path.Add(cell.transform.position + Vector3.back * 15f);
			}
			tutorialFinger.StartAnimation(path);
		}
	}
	
	/// <summary>
	/// Greedy path: it adds the cell, then follows the first unvisited, unmasked, drag-compatible
	/// neighbour. It never backtracks. Once a Flower has been added, the next call returns before
	/// adding anything, so a Flower always ends the path.
	/// </summary>
	private void ConstructChain(Hex cell, List<Hex> chain) {

		if (chain.Count > 0 && chain[chain.Count - 1].piece.Type == PieceType.Flower) {
			return;
		}
		var activeNeighbours = cell.GetActiveNeighboors();
		chain.Add(cell);
		foreach (Hex n in activeNeighbours) {
			if (!chain.Contains(n) && n != null && !n.Masked && AreCellsDragCompatible(cell, n)) {
				ConstructChain(n, chain);
				return;
			}
		}
	}

	void OnTutorialStepStarted(TutorialStep step)
	{
		if (TutorialStepStarted != null)
			TutorialStepStarted(step);
	}

	/// <summary>
	/// Masks are lifted and the event raised only for steps that restrict the board to active
	/// cells.
	/// </summary>
	void OnTutorialStepCompleted(TutorialStep step)
	{
		if (step.activeCells.Count > 0)
		{
			ClearTutorialMask(false);
			if (TutorialStepCompleted != null)
				TutorialStepCompleted(step);
		}
	}

	/// <summary>
	/// Empty becomes a randomly coloured Normal. A Normal may become a Present if the session has
	/// one to hand out. Unknown colour becomes a random colour. Spiders, slugs and golems are
	/// registered in their lists here.
	/// </summary>
	Piece SpawnPiece(PieceType type, PieceColor color = PieceColor.Red, bool buildingBoard = false, bool hideElementsAtSpawn = false) {
		if (type == PieceType.Empty) {
			type = PieceType.Normal;
			color = Director.Session.GetRandomColor();
		}
		if (type == PieceType.Normal && Director.Session.ConsumePresent()) {
			type = PieceType.Present;
		}
		if (color == PieceColor.Unknown) {
			color = Director.Session.GetRandomColor();
		}
		Transform t = piecesPool.Spawn(Director.PiecesDatabase.GetPrefabForType(type).transform);
		var piece = t.GetComponent<Piece>();
		piece.gameObject.SetLayerRecursively(gameObject.layer);
		piece.gameBoard = this;
		piece.Type = type;
		if (hideElementsAtSpawn) {
			piece.HideChildren();
		}
		
		piece.PieceColor = color;
		// Pieces are sized as a CELL_SIZE square.
		piece.GetElement().Size = Vector2.one * CELL_SIZE;

		if (type == PieceType.Spider)
		{
			allSpiders.Add(piece as WebSpider);
		}

		if (type == PieceType.Slug)
		{
			allSlugs.Add(piece as Slug);
		}

		if (type == PieceType.Golem)
		{
			allGolems.Add(piece as Golem);
		}
		
		return piece;
	}

	/// <summary>
	/// Returns null for a null, disabled or occupied cell, so callers that use the result must pass
	/// an empty enabled cell. On success the cell owns the piece through cell.piece.
	/// </summary>
	Piece SpawnPieceAt(Hex cell, PieceType type, PieceColor color = PieceColor.Red, Direction dir = Direction.Up, bool buildingBoard = false, bool hideElementsAtSpawn = false) {
		if (cell == null || cell.Disabled)
			return null;
		if (cell.piece != null)
			return null;
		var piece = SpawnPiece(type, color, buildingBoard, hideElementsAtSpawn);
		Vector3 pos = cell.transform.localPosition;

		// Only PowerBee pieces are rotated to face their direction. Other types just store it.
		if (type == PieceType.PowerBee) {
			piece.transform.localRotation = Quaternion.Euler(0f, 0f, -dir.AngleDegrees());
		}
		
		piece.direction = dir;
		cell.piece = piece;
		piece.transform.localPosition = pos;
		piece.ResetHitState();
		return piece;
	}

	/// <summary>
	/// Places a piece at a local position without binding it to any cell. Callers attach it
	/// themselves or track it as a free creature.
	/// </summary>
	public Piece SpawnPieceAt(Vector3 pos, PieceType type, PieceColor color, Direction dir = Direction.Up, bool buildingBoard=false, bool hideElementsAtSpawn = false) {
		var piece = SpawnPiece(type, color, buildingBoard, hideElementsAtSpawn);
		if (type == PieceType.PowerBee) {
			piece.transform.localRotation = Quaternion.Euler(0f, 0f, -dir.AngleDegrees());
		}
		
		piece.direction = dir;
		piece.transform.localPosition = pos;
		piece.ResetHitState();
		return piece;
	}

	/// <summary>
	/// Unregisters creatures, then returns the piece to the pool. It does not clear any cell.piece
	/// reference; callers that despawn a cell's piece clear it themselves.
	/// </summary>
	private void DespawnPiece(Piece p) {
		if (p.Type == PieceType.Spider)
		{
			allSpiders.Remove(p as WebSpider);
		}

		if (p.Type == PieceType.Slug)
		{
			allSlugs.Remove(p as Slug);
		}

		if (p.Type == PieceType.Golem)
		{
			allGolems.Remove(p as Golem);
		}

		piecesPool.Despawn(p.transform);
	}

	public List<Hex> GetCellsWithPieceType(PieceType pieceType) {
		var result = new List<Hex>();
		foreach (Hex cell in boardCells) {
			if (cell.Disabled)
				continue;
			if (cell.piece == null)
				continue;
			if (cell.piece.Type != pieceType)
				continue;
			result.Add(cell);
		}
		return result;
	}
	
	/// <summary>
	/// A press starts a fresh chain by running OnDrag at the current touch. A release resolves the
	/// chain or cancels it.
	/// </summary>
	void OnPress(bool pressed) {

		if (IsResolving || Director.Session.IsBoosterActive) {
			return;
		}

		if (Director.Session.State != GameSession.SessionState.Playing) {
			return;
		}

		isTouching = pressed;
		
		if (pressed) {
			ResetDragVisualization();
			draggedCellChain.Clear();
			tutorialFinger.paused = true;
			OnDrag(Vector2.zero);	// A way to quickly construct the drag chain from one cell.
		} else {

			// On DrageChain tutorial steps, the chain resolves only when it covers every tutorial
			// cell. Otherwise it falls through to the cancel path below.
			if (currentTutorialStep != null && currentTutorialStep.dismissType == TutorialStepDismissType.DrageChain && currentTutorialChain.Count > 0) {
				if (TutorialChainFulfilled(currentTutorialChain, draggedCellChain)) {
					ResolveDraggedChain();
					return;
				}
			}
			else
			{
				// A single-cell chain is a tap, so the piece's press action runs. The chain is
				// then cancelled.
				if (draggedCellChain.Count == 1 && draggedCellChain[0].piece != null && draggedCellChain[0].Disabled == false) {
					draggedCellChain[0].piece.DoActionOnPressed();
				}

				// Three cells resolve, or two cells when one of them holds a QueenBee.
				if (draggedCellChain.Count >= 3 || (ChainContainsQueenBee(draggedCellChain) && draggedCellChain.Count >= 2)) {
					ResolveDraggedChain();
					return;
				}
			}

			foreach (Hex cell in draggedCellChain) {
				// Assumes every chained cell still holds a piece.
				cell.piece.RemovedFromChain();
				cell.piece.Selected = false;
			}
			tutorialFinger.paused = false;
			ClearDragChain();
			ResetDragVisualization();
		}
	}

	/// <summary>
	/// Order does not matter and extra dragged cells are allowed. An empty tutorial chain always
	/// counts as fulfilled.
	/// </summary>
	bool TutorialChainFulfilled(List<Hex> tutorialChain, List<Hex> draggedCells) {
		if (tutorialChain.Count == 0) {
			return true;
		}
		foreach (Hex cell in tutorialChain) {
			if (!draggedCells.Contains(cell)) {
				return false;
			}
		}
		return true;
	}
	
	bool ChainContainsQueenBee(List<Hex> chain) {
		foreach (Hex cell in chain) {
			if (cell.piece != null && cell.piece.Type == PieceType.QueenBee) {
				return true;
			}
		}
		return false;
	}
	
	bool IsValidNextCell(Hex n) {
		if (n == null) {
			return false;
		}
		if (n.Masked) {
			return false;
		}
		if (n.piece == null) {
			return false;
		}
		if (!n.piece.IsDraggable()) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Type compatibility is accepted in either order, and colour compatibility from either piece.
	/// If the database only allows (A, B), a pair (B, A) still passes.
	/// </summary>
	bool ArePiecesDragCompatible(Piece a, Piece b) {
		if (!a.IsDraggable() || !b.IsDraggable()) {
			return false;
		}
		if (!Director.PiecesDatabase.AreTypesDragCompatible(a.Type, b.Type) && !Director.PiecesDatabase.AreTypesDragCompatible(b.Type, a.Type)) {
			return false;
		}
		return a.CompatibleWithColor(b.PieceColor) || b.CompatibleWithColor(a.PieceColor);
	}
	
	bool AreCellsDragCompatible(Hex a, Hex b) {
		if (a == null || b == null) {
			return false;
		}
		if (a.piece == null || b.piece == null ) {
			return false;
		}
		// A RainbowBee on a trapped cell cannot link with anything.
		if (a.piece is RainbowBee && a.Trapped) return false;
		if (b.piece is RainbowBee && b.Trapped) return false;

		return ArePiecesDragCompatible(a.piece, b.piece);
	}

	/// <summary>
	/// A cell with two or more drag-compatible neighbours counts as a possible chain, since it can
	/// be the middle of a run of three.
	/// </summary>
	bool AnyChainsPossible() {
		foreach (Hex cell in boardCells) {
			if (cell.piece != null) {
				int compatibleCount = 0;
				for (int dirIndex = 0; dirIndex < 6; dirIndex++) {
					Hex neighbour = cell.GetNeighboor((Direction)dirIndex);
					// Edge cells have null neighbours. AreCellsDragCompatible returns false for
					// them, so they add nothing to the count.
					if (AreCellsDragCompatible(neighbour, cell)) {
						compatibleCount++;
					}
				}
				if (compatibleCount >= 2) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The search radius is CELL_SIZE times the multiplier. With the default 1.5 and a cell size of
	/// 88.37209, that is about 132.6, compared against world-space distances.
	/// </summary>
	Hex GetHexAtScreenPos(Vector2 screenPos, PieceColor colorFilter = PieceColor.Unknown, float radius = 1.5f) {
		Vector2 worldPos = Director.Views.GetCamera().ScreenToWorldPoint(screenPos);
		return GetClosest(worldPos, CELL_SIZE * radius, colorFilter);
	}
	
	/// <summary>
	/// Returns the nearest cell within radius. A cell is skipped only when both it and the filter
	/// have known colours and they are incompatible. Empty cells are still candidates. Because
	/// minDist starts at 9999, nothing farther than that is ever chosen.
	/// </summary>
	public Hex GetClosest(Vector2 worldPos, float radius, PieceColor pieceColor) {
		Hex selected = null;
		float minDist = 9999f;
		foreach (Hex cell in boardCells) {

			if (cell.piece != null && pieceColor != PieceColor.Unknown && cell.piece.PieceColor != PieceColor.Unknown && !cell.piece.CompatibleWithColor(pieceColor)) {
				continue;
			}

			float dist = ((Vector2)cell.transform.position - worldPos).magnitude;
			if (dist < radius && dist < minDist) {
				minDist = dist;				
				selected = cell;
			}
		}
		return selected;
	}
	
	/// <summary>
	/// Filtering by the chain's colour makes the touch snap to a matching cell when several lie
	/// within the radius.
	/// </summary>
	void OnDrag(Vector2 delta) {

		if (IsResolving || Director.Session.IsBoosterActive || Director.Session.State != GameSession.SessionState.Playing) {
			return;
		}

		PieceColor chainColor = GetColorFromChain(draggedCellChain);
		Hex n = GetHexAtScreenPos(UICamera.currentTouch.pos, chainColor);

		if (!IsValidNextCell(n)) {
			return;
		}
		
		// A chain cannot start on a Flower.
		if (draggedCellChain.Count == 0 && n.piece.Type == PieceType.Flower) {
			return;
		}
		
		Hex lastCell = null;
		if (draggedCellChain.Count > 0) {
			lastCell = draggedCellChain[draggedCellChain.Count - 1];
			if (n == lastCell) {
				return;
			}
			if (!ArePiecesDragCompatible(lastCell.piece, n.piece)) {
				return;
			}
		}
		
		// Touching the second- or third-to-last cell unwinds the chain back to it. For [a,b,c,d],
		// touching b removes d and c. Touching cells further back does nothing.
		int crossIndex = draggedCellChain.IndexOf(n);
		if (crossIndex >= 0 && crossIndex < draggedCellChain.Count - 1) {
			// The loop stops once the touched cell is last again, or once it is three or more
			// cells from the end. For [a,b,c,d,e], touching a gives 5-0 >= 4, so nothing is
			// removed.
			while (crossIndex < draggedCellChain.Count - 1 && draggedCellChain.Count - crossIndex < 4) {
				Hex removedCell = draggedCellChain[draggedCellChain.Count - 1];
				removedCell.piece.Selected = false;
				removedCell.Selected = false;
				removedCell.ShowBusyBeeForming = false;
				draggedCellChain.RemoveAt(draggedCellChain.Count - 1);
				removedCell.piece.RemovedFromChain();
			}
		} else {
			if (lastCell != null) {
				List<Hex> lastCellNeighbours = new List<Hex>(lastCell.GetNeighboors());
				
				// New cells must be hex neighbours of the last cell. Being within the touch radius
				// is not enough.
				if (!lastCellNeighbours.Contains(n))
					return;
			}
			draggedCellChain.Add(n);
			n.piece.AddedToChain(draggedCellChain);
			Hex cell = draggedCellChain[draggedCellChain.Count - 1];
			cell.Selected = true;
			cell.piece.Selected = true;

			if (!level.disablePowers) {
				// Marks the cell if its position in the chain will form a busy bee when the chain
				// resolves.
				cell.ShowBusyBeeForming = WillChainIndexFormABusyBee(draggedCellChain.Count-1);
			}
		}
		
		RebuildTrailFromChain();
		// Hit states are reset before the preview is recalculated, so stale previews from a longer
		// chain disappear.
		ResetDragVisualization();
		if (draggedCellChain.Count >= 3) {
			CalculateAllHitsFromChain(draggedCellChain, true);
		}
		foreach (Hex cell in boardCells) {
			cell.PreviewHitState();
		}
	}

	public void ClearSelection() {
		ClearDragChain();
		ResetDragVisualization();
	}
	
	
	/// <summary>
	/// Empties the chain and the trail, and clears selection on every cell and piece, not only on
	/// the chained ones.
	/// </summary>
	void ClearDragChain() {
		draggedCellChain.Clear();
		RebuildTrailFromChain();
		foreach (Hex cell in boardCells) {
			cell.Selected = false;
			if (cell.piece != null) {
				cell.piece.Selected = false;
			}
		}
	}
	
	void ResetDragVisualization() {
		foreach (Hex c in boardCells) {
			c.ResetHitState();
			c.PreviewHitState();
		}
		
		RebuildTrailFromChain();
	}
	
	/// <summary>
	/// Collects PowerBee, WarBee and QueenBee pieces. The Unity object test also skips destroyed
	/// pieces.
	/// </summary>
	private List<Piece> GetPowerbeesInChain(List<Hex> chain) {
		var result = new List<Piece>();
		foreach (Hex cell in chain) {
			if (cell.piece && (cell.piece.Type == PieceType.PowerBee || cell.piece.Type == PieceType.WarBee || cell.piece.Type == PieceType.QueenBee)) {
				result.Add(cell.piece);
			}
		}
		return result;			
	}
	
	void Update() {
	}

	/// <summary>
	/// i is a zero-based chain index. Converted to a one-based length, the 6th cell forms a bee and
	/// then every 4th after it, so indexes 5, 9, 13, and so on.
	/// </summary>
	bool WillChainIndexFormABusyBee(int i)
	{
		i++;

		if (i == 6)
			return true;	// Always hexagon

		if (i > 6 && (i - 6) % 4 == 0)
			return true;	// Repeating

		return false;
	}

	void RebuildTrailFromChain() {
		selectionTrail.Clear();
		foreach (Hex cell in draggedCellChain) {
			selectionTrail.AddPoint(cell.transform.position);
		}
	}
	
	/// <summary>
	/// The chain is copied before ClearDragChain empties it, so the turn fiber keeps its own list.
	/// </summary>
	void ResolveDraggedChain() {
		ResetDragVisualization();
		tutorialFinger.StopAnimation();
		if (currentTutorialStep != null)
		{
			OnTutorialStepCompleted(currentTutorialStep);
		}
		
		Director.Sounds.endChain.Play();
		resolveFiber.Start(ResolveTurn(new List<Hex>(draggedCellChain)));
		ClearDragChain();
	}

	void GivePoints(int points) {
		turnState.pointsThisMove += points;
		Director.GameEvents.Emit(GameEventType.GotPoints, null, points);
	}

	/// <summary>
	/// With probability 0.6 (value above 0.4), it points from the cell toward the board's local
	/// origin. Otherwise it points Up.
	/// </summary>
	Direction GetDirectionTowardsMiddle(Hex cell) {
		if (UnityEngine.Random.value > 0.4f) {
			return DirectionExtension.ApproximateFromDirVector(-cell.transform.localPosition);
		} else {
			return Direction.Up;
		}
	}

    public bool IsSelectingCellToBomb {
        get;
        set;
    }

    /// <summary>
    /// Polls once per frame for a left mouse click on an enabled, unmasked cell within half a cell
    /// size. The loop also keeps waiting while a tutorial step is active. If the flag was cleared
    /// elsewhere, nothing is added to the selection. Every cell is unmasked at the end.
    /// </summary>
    public IEnumerator WaitForSelectingCellToBomb(List<Hex> selection) {
        Hex hex = null;
        IsSelectingCellToBomb = true;

        while (IsSelectingCellToBomb || CurrentTutorialStep != null)
        {
            yield return null;

            if (!Input.GetMouseButtonDown(0))
                continue;

            hex = GetHexAtScreenPos(Input.mousePosition, radius: 0.5f);
            if (hex == null || hex.Disabled || hex.Masked)
                continue;

            break;
        }

        if (IsSelectingCellToBomb) {
            selection.Add(hex);
        }
        IsSelectingCellToBomb = false;

        foreach (var cell in boardCells)
        {
            cell.Masked = false;
        }
    }

    /// <summary>
    /// Plays a WarBee removal at the target, then marks the cell and its active neighbours with
    /// Cascade hits. Because the resolved chain is empty, these prepared hit states are the only
    /// ones ResolvePieces finds. resetHitStates false and usedBooster true skip lava pools,
    /// factories, conveyors and cracks.
    /// </summary>
    public IEnumerator DetonateBomberBee(Hex hex) {
		// Unknown colour makes SpawnPiece choose a random colour.
		var p = SpawnPiece(PieceType.WarBee, PieceColor.Unknown);
		p.transform.position = hex.transform.position;
		yield return p.AnimateRemoval();
		DespawnPiece(p);

		foreach (var boardCell in boardCells)
		{
			boardCell.ResetHitState();
		}

        var cells = new List<Hex>(hex.GetActiveNeighboors());
        cells.Add(hex);
        foreach (var cell in cells)
        {
            cell.CalculateHitState(new HitInfo { cause = HitCause.Cascade });
        }

		yield return ResolveAfterInteraction(new List<Hex>(), false, true);
	}

	/// <summary>
	/// Picks a random untrapped larva, runs the caller's animation on it, then replaces it with a
	/// QueenBee that uses the default Red colour and Up direction.
	/// </summary>
	public IEnumerator ActivateQueenBee(Func<Hex, IEnumerator> callback) {
		var cell = FindRandomCellWithUntrappedLarva();
		if (cell == null)
			yield break;
		yield return callback(cell);
		DespawnPiece(cell.piece);
		cell.piece = null;
		SpawnPieceAt(cell, PieceType.QueenBee);
	}

	/// <summary>
	/// Each replaced larva becomes a PowerBee of the same colour. PowerBees are not Normal, so the
	/// same cell cannot be picked twice. When no larva is left, the remaining iterations do
	/// nothing.
	/// </summary>
	public IEnumerator ActivatePowerBeeBooster(int numBees, Func<Hex, IEnumerator> callback) {
		for (int i = 0; i < numBees; i++) {
			var cell = FindRandomCellWithUntrappedLarva();
			if (cell != null) {
				PieceColor color = cell.piece.PieceColor;
				yield return callback(cell);
				DespawnPiece(cell.piece);
				cell.piece = null;
				
				SpawnPieceAt(cell, PieceType.PowerBee, color);
			}
		}
	}

	/// <summary>
	/// Groups eligible pieces by colour in board order. The first colour seen is the one replaced,
	/// and the second distinct colour seen is the new colour. With Red, Red, Blue, Green, all Red
	/// cells become Blue. With fewer than two colours, wasBoosterUsed(false) is reported.
	/// </summary>
	public IEnumerator ActivatePainterBee(Func<Hex, PieceColor, IEnumerator> callback, Action<bool> wasBoosterUsed) {
		var colorDict = new Dictionary<PieceColor, List<Hex>>();
		List<Hex> cellsToReplace = null;
		PieceColor colorToUse = PieceColor.Unknown;

		foreach (var cell in boardCells) {
			if (cell.piece != null) {
				if (cell.piece.Type == PieceType.Normal ||
				    cell.piece.Type == PieceType.FrozenBabee ||
				    cell.piece.Type == PieceType.TimeBomb ||
				    cell.piece.Type == PieceType.PowerBee)
				{
					if (!colorDict.ContainsKey(cell.piece.PieceColor)) {
						colorDict[cell.piece.PieceColor] = new List<Hex>();
						if (cellsToReplace == null) {
							// The dictionary holds this same list object, so Red cells found later
							// are added to cellsToReplace as well.
							cellsToReplace = colorDict[cell.piece.PieceColor];
						} else if (colorToUse == PieceColor.Unknown) {
							colorToUse = cell.piece.PieceColor;
						}
					}
					colorDict[cell.piece.PieceColor].Add(cell);
				}
			}
		}

		if (colorToUse == PieceColor.Unknown) {
			wasBoosterUsed(false);
			yield break;
		}

		yield return FiberHelper.Wait(0.1f);
		foreach (var cell in cellsToReplace)
		{
			cell.piece.Selected = true;
		}
		wasBoosterUsed(true);

		foreach (var cell in cellsToReplace) {
			yield return callback(cell, colorToUse);
			cell.piece.PieceColor = colorToUse;
			cell.piece.Selected = false;
		}
	}

	/// <summary>
	/// Lets every PowerBee be rotated. If there are none, wasBoosterUsed(false) is reported and
	/// nothing is selected.
	/// </summary>
	public IEnumerator ActivateRotatorBee(Func<Hex, IEnumerator> callback, Action<bool> wasBoosterUsed) {
		var cellsToManipulate = new List<Hex>();

		foreach (var cell in boardCells)
		{
			if (cell.piece != null)
			{
				if (cell.piece.Type == PieceType.PowerBee)
				{
					cellsToManipulate.Add(cell);
				}
			}
		}

		if (cellsToManipulate.Count == 0)
		{
			wasBoosterUsed(false);
			yield break;
		}

		yield return FiberHelper.Wait(0.1f);
		foreach (var cell in cellsToManipulate)
		{
			cell.piece.Selected = true;
		}
		wasBoosterUsed(true);

		foreach (var cell in cellsToManipulate)
		{
			yield return callback(cell);
			((PowerBee)cell.piece).CanBeRotated = true;
			cell.piece.Selected = false;
		}
	}

	/// <summary>
	/// With a chain, the bee count is the number of busy-bee indexes, plus a possible free bee from
	/// the larva counter. With a null chain, numBees is used. Each bee gets a target larva, and
	/// beeDictionary maps each bee to that larva so AttachPowerbees can later replace it.
	/// </summary>
	IEnumerator CreateNewPowerBees(	List<Hex> draggedChain,
								  Dictionary<PowerBee, Piece> beeDictionary,
								  bool clearDictionary = false,
		int numBees = 1) {
		if (clearDictionary) {
			beeDictionary.Clear();
		}
		int createNumPowerBees = 0;
		var powerBeeIndices = new List<int>();

		if (draggedChain != null)
		{
			if (!level.disablePowers)
			{
				for (int i = 0; i < draggedChain.Count; i++)
				{
					if (WillChainIndexFormABusyBee(i))
					{
						powerBeeIndices.Add(i);
						createNumPowerBees ++;
						draggedChain[i].ShowBusyBeeForming = false;
					}
				}
			}
			
		}
		else
			createNumPowerBees = numBees;

		// Only turns that form no busy bee use up the free-bee counter. This path reads
		// draggedChain.Count.
		if (createNumPowerBees == 0 && !level.disablePowers) {
			larvasLeftForFreePowerBee -= draggedChain.Count;
			if (larvasLeftForFreePowerBee <= 0) {
				createNumPowerBees = 1;
				larvasLeftForFreePowerBee = 12;
			}
		}
		
		List<IEnumerator> deferredAnimations = new List<IEnumerator>();
		for (int i = 0; i < createNumPowerBees; i++) {
			Direction dir = Direction.Up;
			if (draggedChain != null) {
				// The bee faces from the second-to-last cell toward the last, so chain mode needs
				// at least two cells.
				Hex lastCell = draggedChain[draggedChain.Count - 1];
				Hex nextToLastCell = draggedChain[draggedChain.Count - 2];
				dir = nextToLastCell.GetDirectionFromNeighboor(lastCell);
			} else {
				dir = (Direction)(UnityEngine.Random.Range(0, 6));
			}
			
			dir = dir.EnsureUpright();
			
			Hex cell = null;
			if (currentTutorialStep != null && currentTutorialStep.spawnBeeAtIndex >= 0) {
				cell = boardCells[currentTutorialStep.spawnBeeAtIndex];
				dir = Direction.UpRight;
			} else {
				// Larvae already claimed in beeDictionary are excluded, so two bees never target
				// the same larva.
				cell = FindRandomCellWithUntrappedLarva(new List<Piece>(beeDictionary.Values));
			}
			
			if (cell == null) {
				continue;
			}
			PieceColor wantedBeeColor = cell.piece.PieceColor;
			
			Director.Sounds.powerBeeCreate.Play();
			
			Piece beePiece = null;
			if (draggedChain != null)
			{
				// Busy bees start at their chain index. A free bee, whose i is beyond the index
				// list, starts at the chain's last cell. For a 10-cell chain the indexes are 5 and
				// 9.
				var spawnChainIndex = powerBeeIndices.Count <= i ? draggedChain.Count-1 : powerBeeIndices[i];
				beePiece = SpawnPieceAt(
					draggedChain[spawnChainIndex].transform.localPosition,
					PieceType.PowerBee,
					wantedBeeColor,
					dir);
				// The bee is a free piece that flies out toward the orientation's pivot coordinate
				// before AttachPowerbees brings it back.
				if (beePiece != null) {
					
					var tweenX = 0f;
					if (Director.Views.CurrentOrientation == UIOrientation.Portrait) {
						var pos = gameView.busyBeeFlyoutPivotPortrait.position;
						tweenX = pos.y;
					}
					else {
						tweenX = gameView.busyBeeFlyoutPivotLandscape.position.x;
					}

					deferredAnimations.Add(((PowerBee) beePiece).AnimateFlyout(i, tweenX));
					Director.Effects.SpawnBlast(beePiece.transform.position, gameObject.layer);
					beePiece.direction = dir;
				}
			}
			else
				beePiece = SpawnPieceAt(Vector3.up * 500f, PieceType.PowerBee, wantedBeeColor, dir);

			if (beePiece != null) {
				beeDictionary[(PowerBee) beePiece] = cell.piece;
			}
		}
		
		yield return FiberHelper.RunParallel(deferredAnimations.ToArray());
	}

	/// <summary>
	/// One dragged turn: consume a move, reset the tallies, let Flower (RainbowBee) pieces react
	/// before and after, resolve, spread creatures, then check that a move is still possible.
	/// </summary>
	IEnumerator ResolveTurn(List<Hex> draggedChain) {

		Director.Session.UseMove();		

		turnState = new TurnState();

		foreach (var cell in boardCells)
		{
			if (cell.piece != null && cell.piece.Type == PieceType.Flower) 
			{
				var rb = cell.piece as RainbowBee;
				rb.PreMove();
			}
		}
		
		// Bombs tick before resolution, so bombs that are cleared this turn never count as timed
		// out. AnyTimeBombsTimedOut then sees the reduced counts.
		TickBombs();

		yield return ResolveAfterInteraction(draggedChain);

		foreach (var cell in boardCells)
		{
			if (cell.piece != null && cell.piece.Type == PieceType.Flower) 
			{
				var rb = cell.piece as RainbowBee;
				rb.PostMove();
			}
		}
		
		// Creatures spread only while the session is still Playing, not after a win or failure was
		// set this turn.
		if (Director.Session.State == GameSession.SessionState.Playing) {
			
			yield return SpreadRandomWeb();
			
			yield return SpreadRandomGoo();
		}

		// Recolours the board when no chain is possible. The level fails with NoMovesAvailable
		// only if no three-cell candidate exists.
		if (!EnsurePossibleChains()) {
			int levelNr = Director.Levels.LevelIdToLevelNr(Director.Levels.GetLevelId(level));
			Director.Session.SetState(GameSession.SessionState.NoMovesAvailable);
			Director.GameEvents.Emit(GameEventType.NoChainsAvailable);
			Director.GameEvents.Emit(GameEventType.LevelFailed, level, levelNr);
		}

		ApplyTutorialStep();
	}

	/// <summary>
	/// Indexes 0 to 2 pick a specific message and sound. Any other value shows the last one. The
	/// only caller passes 0 to 3.
	/// </summary>
	void PlayPunchlineText(int index) {
		switch (index)
		{
			case 0:
				Director.Effects.SpawnAwesomeMessage(Vector3.back * 10f, gameObject.layer, "Bee-dazzling!");
				Director.Sounds.punchlineBeedazzling.Play();
				break;
			case 1:
				Director.Effects.SpawnAwesomeMessage(Vector3.back * 10f, gameObject.layer, "Bee-licious!");
				Director.Sounds.punchlineBeelicious.Play();
				break;
			case 2:
				Director.Effects.SpawnAwesomeMessage(Vector3.back * 10f, gameObject.layer, "Bee-tastic!");
				Director.Sounds.punchlineBeetastic.Play();
				break;
			default:
				Director.Effects.SpawnAwesomeMessage(Vector3.back * 10f, gameObject.layer, "Hive Five!");
				Director.Sounds.punchlineHiveFive.Play();
				break;
		}
	}
	
	/// <summary>
	/// Ordered resolution pipeline shared by dragged turns and boosters. Each step yields until its
	/// animations finish before the next one reads the board.
	/// </summary>
	IEnumerator ResolveAfterInteraction(List<Hex> draggedChain, bool resetHitStates = true, bool usedBooster = false) {

		this.countIdle = false;
		
		yield return ResolvePieces(draggedChain, true, resetHitStates);
		// Counted after clearing, so bombs cleared this turn free up spawn slots. With a maximum
		// of 3 and 1 bomb left, there are 2 attempts.
		if (level.spawnTimeBombs) {
			bombsLeftToTryAndSpawn = level.maxBombsOnBoard - GetCellsWithPieceType(PieceType.TimeBomb).Count;
		} else {
			bombsLeftToTryAndSpawn = 0;
		}

		// Two or more cascaded power bees request a punchline one degree lower than their count.
		if (turnState.numPowerbeesCascadedThisTurn >= 2) {
			WantPunchline(turnState.numPowerbeesCascadedThisTurn - 1);
		}

		// The first Present ever collected opens an explanation view and waits for it to close. A
		// collected Present also cancels any punchline.
		if (turnState.NumPieceTypeRemoved(PieceType.Present) > 0) {
			if (Director.Presents.HasSeenExplanation == false) {
				Director.Presents.HasSeenExplanation = true;
				var vs = Director.Views.ShowView<GotPresentsView>(new object[] { L.Get("You got a Present!") });
				yield return vs.WaitForClose(); 
			}	
			Director.Effects.SpawnPresentMessage(Vector3.back * 10f, gameObject.layer, L.Get("Present Collected!"), L.Get("Get more for bonus boosters"));
			turnState.punchlineDegree = 0;
		}

		// Punchlines appear only on levels without tutorial steps. The message is picked at random
		// from 0 to 3.
		if (turnState.punchlineDegree > 0) {
			if (level.tutorialSteps.Count == 0) {
				int textIndex = UnityEngine.Random.Range(0, 4);
				PlayPunchlineText(textIndex);
				turnState.punchlineDegree = 0;
			}
		}
		
		// Bees are created before the drops. AttachPowerbees finds each target larva by reference,
		// so it still finds it after the larva falls.
		var newPowerBees = new Dictionary<PowerBee, Piece>();
		yield return CreateNewPowerBees(draggedChain, newPowerBees);

		if (!usedBooster) {
			yield return HandleLavaPools();

			yield return HandleFactories();
		}
		
		// Straight drops run first so the jar rule applies. Side drops then fill remaining gaps,
		// and all routes are animated together.
		PrepareDropAnimations();
		yield return DropPieces(allowSideDrop: false);
		yield return DropPieces(allowSideDrop: true);
		yield return RunDropAnimations();

		yield return CollectFlowers();
		
		PrepareDropAnimations();
		yield return DropPieces(allowSideDrop: true);
		yield return RunDropAnimations();
		
		// Bees land on their larvae only after the board has settled, so the larvae are at their
		// final cells.
		yield return AttachPowerbees(newPowerBees);

		if (!usedBooster) {
			yield return MoveConveyerBelts();
		}
		
		yield return CollectFlowers();
		PrepareDropAnimations();
		yield return DropPieces(allowSideDrop: false);
		yield return DropPieces(allowSideDrop: true);
		yield return RunDropAnimations();
		yield return CollectFlowers();
		
		if (!usedBooster) {
			yield return SpreadRandomCracks();
		}

		SendSpecificAchievementEvents();

		Director.GameEvents.Emit(GameEventType.TurnResolved, this);

		int levelNr = Director.Levels.LevelIdToLevelNr(Director.Levels.GetLevelId(level));
		// Reaching the goal takes priority, then timed-out bombs, then running out of moves, then
		// running out of time while still Playing.
		if (Director.Session.HasReachedGoal) {
			Director.Session.EnsurePointsForReachedGoal();
			Director.GameEvents.Emit(GameEventType.LevelComplete, level, levelNr);
		}
		else if (AnyTimeBombsTimedOut()) {
			Director.Session.SetState(GameSession.SessionState.BombsTimedOut);
			Director.GameEvents.Emit(GameEventType.LevelFailed, level, levelNr);
		}
		else if (level.MovesAvailable > 0 && Director.Session.MovesLeft <= 0) {
			Director.Session.SetState(GameSession.SessionState.NoMoreMoves);
			Director.GameEvents.Emit(GameEventType.LevelFailed, level, levelNr);
		}
		else if (level.SecondsAvailable > 0 && Director.Session.SecondsLeft <= 0f && Director.Session.State == GameSession.SessionState.Playing) {
			Director.Session.SetState(GameSession.SessionState.NoMoreTime);
			Director.GameEvents.Emit(GameEventType.LevelFailed, level, levelNr);
		}

		// The idle count restarts from zero after each resolved turn.
		this.countIdle = true;
		this.currentIdleTime = 0;
	}

	/// <summary>
	/// Open belts are cell chains that start where no belt points in. CellsInClosedBelts holds
	/// every other board cell, including cells without a belt. Only cells whose conveyor pivot is
	/// active are moved later.
	/// </summary>
	class ConveyerBeltInfo {
		public List<List<Hex>> OpenBelts { get; private set; }
		public List<Hex> CellsInClosedBelts { get; private set; }

		/// <summary>
		/// A belt cell is a start when no neighbouring belt points into it. The neighbour in
		/// direction d points at this cell when its direction is d.Opposite().
		/// </summary>
		public bool IsStartCell(Hex cell) {
			if (cell != null && !cell.Disabled && cell.IsConveyerBelt) {
				for (int dirIndex = 0; dirIndex < 6; dirIndex++) {
					var dir = (Direction)dirIndex;
					var neighbour = cell.GetNeighboor(dir);
					if (neighbour != null && neighbour.IsConveyerBelt && neighbour.direction == dir.Opposite()) {
						// Neighbhoring belt that is moving towards us.
						return false;
					}
				}
				return true;
			}
			return false;
		}

		bool InAnyBelt(Hex cell) {
			foreach (var belt in OpenBelts) {
				if (belt.Contains(cell)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Follows each cell's direction until it leaves the belt, reaches a disabled cell or the
		/// edge, or returns to a cell already visited. The last check ends looping belts.
		/// </summary>
		List<Hex> ConstructBelt(Hex cell) {
			List<Hex> belt = new List<Hex>();
			while (cell != null && !cell.Disabled && cell.IsConveyerBelt && !belt.Contains(cell)) {
				belt.Add(cell);
				cell = cell.GetActiveNeighboor(cell.direction);
			}
			return belt;
		}

		public void CollectInfo(List<Hex> boardCells) {
			OpenBelts = new List<List<Hex>>();
			CellsInClosedBelts = new List<Hex>();
			
			foreach (var cell in boardCells) {
				if (IsStartCell(cell) && !InAnyBelt(cell)) {
					OpenBelts.Add(ConstructBelt(cell));
				}
			}

			foreach (var cell in boardCells) {
				if (!InAnyBelt(cell)) {
					CellsInClosedBelts.Add(cell);
				}
			}
		}
	}

	/// <summary>
	/// Runs each open belt and the group of remaining cells in parallel. Each group decides on its
	/// own whether to move.
	/// </summary>
	IEnumerator MoveConveyerBelts() {
		List<IEnumerator> anims = new List<IEnumerator>();
		
		foreach (var openBelt in conveyerInfo.OpenBelts) {
			anims.Add(MoveConveyerBelt(openBelt));
		}
		
		anims.Add(MoveConveyerBelt(conveyerInfo.CellsInClosedBelts));
		
		yield return FiberHelper.RunParallel(anims.ToArray());
	}

	/// <summary>
	/// Moves every belt cell's piece, honey, trap and creatures one step along its direction. The
	/// group moves all at once or not at all.
	/// </summary>
	IEnumerator MoveConveyerBelt(List<Hex> conveyerCells) {
		var deferedList = new List<IEnumerator>();

		var movements = new Dictionary<Hex, Hex>();

		var movedPieces = new Dictionary<Hex, Piece>();

		var slimeMovements = new Dictionary<Hex, int>();
		var trapMovements = new Dictionary<Hex, bool>();

		var webMovements = new Dictionary<WebSpider, Hex>();
		var allMovingSpiders = new List<WebSpider>(allSpiders);

		var slugMovements = new Dictionary<Slug, Hex>();
		var allMovingSlugs = new List<Slug>(allSlugs);

		var allMovingVolcanos = new List<Golem>(allGolems);
		var volcanoMovements = new Dictionary<Golem, Hex>();

		// Creature cells are recorded before anything moves, so a creature that lands on a later
		// source cell is not moved twice in the same step.
		foreach (var spider in allSpiders)
		{
			webMovements.Add(spider, spider.currentCell);
		}

		foreach (var slug in allSlugs)
		{
			slugMovements.Add(slug, slug.currentCell);
		}

		foreach (var volcano in allGolems)
		{
			volcanoMovements.Add(volcano, volcano.currentCell);
		}
		
		// If any belt cell would push into an occupied cell that is not a belt, the whole group
		// stays put.
		foreach (var cell in conveyerCells) {
			if (cell.conveyerPivot.activeSelf) {
				var targetCell = cell.GetActiveNeighboor(cell.direction);
				if (targetCell != null && !targetCell.IsConveyerBelt && targetCell.piece != null) {
					// Non-belt neighboor with a piece, abort.
					yield break;
				}
			}	
		}



		// All sources are emptied before any destination is filled. This way a piece that moves
		// into the next belt cell does not overwrite the piece leaving it.
		foreach (var cell in conveyerCells) {
			if (cell.conveyerPivot.activeSelf) {
				var targetCell = cell.GetActiveNeighboor(cell.direction);
				movements.Add(cell, targetCell);
				movedPieces.Add(cell, cell.piece);
				slimeMovements.Add(cell, cell.Slimed);
				trapMovements.Add(cell, cell.Trapped);
				cell.Trapped = false; // Potentially misses spots here, but this simplier solution should do...
				if (cell.piece != null) {
					cell.piece = null;
				}
			}	
		}

		
		foreach (var movement in movements) {
			var piece = movedPieces[movement.Key];
			var sourceCell = movement.Key;
			var neighbour = movement.Value;

			// One cell length along the belt direction, using the same rotation as the conveyor
			// arrow. It is the exit point for pieces that leave the board.
			Vector3 dest = sourceCell.transform.localPosition + Quaternion.Euler(0f, 0f, -sourceCell.direction.AngleDegrees()) * Vector3.up * CELL_SIZE;
			
			
			// Note, only the cell that the piece ends up at or at the endpoint of the conveyer belt can reference a piece, the others cannot.
			if (piece != null) {
				Vector3 moveDest;
				// With no neighbour, the piece slides to the exit point and is despawned when its
				// animation ends.
				if (neighbour != null) {
					neighbour.piece = piece;
					moveDest = neighbour.transform.localPosition;
				} else {
					moveDest = dest;
				}
				deferedList.Add(
					AnimatePieceOnConveyerBelt(piece, sourceCell.transform.localPosition, moveDest, neighbour == null));
			}

			foreach (var spider in allMovingSpiders)
			{
				if (webMovements[spider] == sourceCell)
				{
					deferedList.Add(AnimatePieceOnConveyerBelt(spider, sourceCell.transform.localPosition + Vector3.back * 1.5f, dest + Vector3.back * 1.5f, neighbour == null));
					spider.currentCell = neighbour;
				}
			}

			foreach (var slug in allMovingSlugs)
			{
				if (slugMovements[slug] == sourceCell)
				{
					deferedList.Add(AnimatePieceOnConveyerBelt(slug, sourceCell.transform.localPosition + Vector3.back * 5.0f, dest + Vector3.back * 5.0f, neighbour == null));
					slug.currentCell = neighbour;
				}
			}

			foreach (var volcano in allMovingVolcanos)
			{
				if (volcanoMovements[volcano] == sourceCell)
				{
					deferedList.Add(AnimatePieceOnConveyerBelt(volcano, sourceCell.transform.localPosition + Vector3.back * 5.0f , dest + Vector3.back * 5.0f, neighbour == null));
					volcano.currentCell = neighbour;
				}
			}

			// Handle honey and traps.
			if (neighbour != null) {
				// The destination takes the source's honey amount. The honey sprite animates from
				// the source sprite's position to the destination.
				var neighbourSlime = slimeMovements[sourceCell];

				neighbour.Slimed = neighbourSlime;
				if (neighbourSlime > 0) {
					neighbour.ShowSlime();
				}
				deferedList.Add(
					FiberAnimation.MoveLocalTransform(neighbour.slimeSprite.transform, neighbour.transform.InverseTransformPoint(sourceCell.slimeSprite.transform.position), new Vector3(0f, 0f, sourceCell.slimeSprite.transform.position.z), Director.CurvesDatabase.conveyerBeltMove)
				);
			}
			
			
			
			if (neighbour != null) {
				neighbour.Trapped = trapMovements[sourceCell];
				deferedList.Add(
					FiberAnimation.MoveLocalTransform(neighbour.trappedSprite.transform, neighbour.transform.InverseTransformPoint(sourceCell.trappedSprite.transform.position), new Vector3(0f, 0f, sourceCell.trappedSprite.transform.position.z), Director.CurvesDatabase.conveyerBeltMove)
				);
			}
		}

		yield return FiberHelper.RunParallel(deferedList.ToArray());
	}

	/// <summary>
	/// Pieces that slid off the edge are despawned after their move. A spider that leaves also
	/// counts as removed and cleared.
	/// </summary>
	IEnumerator AnimatePieceOnConveyerBelt(Piece piece, Vector3 srcPos, Vector3 targetPos, bool atEdge) {
		yield return FiberAnimation.MoveLocalTransform(piece.transform, srcPos, targetPos, Director.CurvesDatabase.conveyerBeltMove);
		
		if (atEdge) {
			if (piece is WebSpider) {
				Director.GameEvents.Emit(GameEventType.RemovedSpider, piece);
				Director.GameEvents.Emit(GameEventType.ClearedPiece, piece);
			}
			DespawnPiece(piece);
		}
	}

	public void SendSpecificAchievementEvents()
	{
		if (turnState.NumPieceTypeRemoved(PieceType.TimeBomb) > 0)
			Director.GameEvents.Emit(GameEventType.ClearedBombsInOneMove, null, turnState.NumPieceTypeRemoved(PieceType.TimeBomb));

		if (turnState.NumPieceTypeRemoved(PieceType.PowerBee) > 0)
			Director.GameEvents.Emit(GameEventType.ClearedBusyBeesInOneMove, null, turnState.NumPieceTypeRemoved(PieceType.PowerBee));

		if (turnState.NumPieceTypeRemoved(PieceType.FrozenBabee) > 0)
			Director.GameEvents.Emit(GameEventType.ClearedFrozenBabeesInOneMove, null, turnState.NumPieceTypeRemoved(PieceType.FrozenBabee));

		if (turnState.NumPieceTypeRemoved(PieceType.Jar) > 0)
			Director.GameEvents.Emit(GameEventType.ClearedJarsInOneMove, null, turnState.NumPieceTypeRemoved(PieceType.Jar));

		if (turnState.TotalPiecesRemoved() > 0)
			Director.GameEvents.Emit(GameEventType.ClearedTilesInOneMove, null, turnState.TotalPiecesRemoved());

		// Counts enabled cells. Removing at least that many pieces in one move counts as clearing
		// the board.
		var total = 0;
		foreach (var boardCell in boardCells)
		{
			if (boardCell.Disabled == false)
				total += 1;
		}
		if (turnState.TotalPiecesRemoved() >= total)
		{
			Director.GameEvents.Emit(GameEventType.ClearedTheBoard);
		}
	}

	/// <summary>
	/// Every GroundCrack counts down one turn. Cracks that reach exactly zero fade out in parallel,
	/// then leave their cell and go back to the pool.
	/// </summary>
	IEnumerator HandleLavaPools() {
		List<LavaPool> safeLavaPools = new List<LavaPool>();

		List<IEnumerator> cracksToHealAnim = new List<IEnumerator>();
		List<LavaPool> cracksToHeal = new List<LavaPool>();

		foreach (var cell in boardCells)
		{
			if (cell.piece != null && cell.piece.Type == PieceType.GroundCrack)
			{
				safeLavaPools.Add((LavaPool) cell.piece);
			}
		}

		foreach (var pool in safeLavaPools) {
			pool.CountDownLife();
			if (pool.TurnsLeftToLive == 0)
			{
				cracksToHealAnim.Add(pool.AnimateFadeOut());
				cracksToHeal.Add(pool);
			}
		}

		yield return FiberHelper.RunParallel(cracksToHealAnim.ToArray());

		foreach (var pool in cracksToHeal)
		{
			var poolCell = FindCellWithPiece(pool);
			poolCell.piece = null;
			DespawnPiece(pool);
		}

		yield return null;
	}

	/// <summary>
	/// Each Factory picks a piece type for its cell. Coloured types get a random colour. The piece
	/// is spawned hidden at the factory, with no cell assigned here, and all travel animations
	/// start in parallel after 0.5 s.
	/// </summary>
	IEnumerator HandleFactories() {
		var deferedList = new List<IEnumerator>();
		foreach (Hex cell in GetCellsWithPieceType(PieceType.Factory)) {
			PieceType pieceTypeToSpawn = ((Factory)cell.piece).GetPieceToSpawn(cell);
			if (pieceTypeToSpawn != PieceType.Empty) {
				PieceColor pieceColor = PieceColor.Red;
				if (pieceTypeToSpawn == PieceType.Normal ||
				    pieceTypeToSpawn == PieceType.TimeBomb ||
				    pieceTypeToSpawn == PieceType.Present ||
				    pieceTypeToSpawn == PieceType.PowerBee) {
					pieceColor = Director.Session.GetRandomColor();
				}
				Piece pieceSpawned = SpawnPieceAt(cell.transform.localPosition, pieceTypeToSpawn, pieceColor, hideElementsAtSpawn: true);
				pieceSpawned.transform.localPosition = new Vector3(pieceSpawned.transform.localPosition.x, pieceSpawned.transform.localPosition.y, -5f);
				// Rocks from factories start with a single hit left.
				if (pieceTypeToSpawn == PieceType.Rock) {
					((Rock)pieceSpawned).HitsLeft = 1;
					((Rock)pieceSpawned).UpdateSprite();
				}
				deferedList.Add(((Factory)cell.piece).AnimatePieceTravel(pieceSpawned));
			}
		}
		if (deferedList.Count > 0) {
			yield return FiberHelper.RunSerial(FiberHelper.Wait(0.5f), FiberHelper.RunParallel(deferedList.ToArray()));
		}
	}

	public void ResetBombTimers() {
		foreach (var cell in GetCellsWithPieceType(PieceType.TimeBomb)) {
			var bomb = cell.piece as TimeBomb;
			bomb.TurnsLeft = level.bombTime;
		}
	}

	/// <summary>
	/// A bomb at zero or below counts as timed out. TickBombs has already lowered the counts this
	/// turn.
	/// </summary>
	bool AnyTimeBombsTimedOut() {
		foreach (var cell in GetCellsWithPieceType(PieceType.TimeBomb)) {
			var bomb = cell.piece as TimeBomb;
			if (bomb.TurnsLeft <= 0) {
				return true;
			}
		}
		return false;
	}
	
	void TickBombs() {
		foreach (var cell in GetCellsWithPieceType(PieceType.TimeBomb)) {
			var bomb = cell.piece as TimeBomb;
			bomb.TurnsLeft--;
		}
	}

	/// <summary>
	/// Plays the removal animation of every piece on the board in parallel, then waits one second.
	/// Pieces are not despawned.
	/// </summary>
	IEnumerator ResolveGameOverByBombs() {
		List<IEnumerator> deferredAnimations = new List<IEnumerator>();
		foreach (Hex cell in boardCells) {
			if (cell.piece != null) {
				deferredAnimations.Add(cell.piece.AnimateRemoval());
			}
		}
		yield return FiberHelper.RunParallel(deferredAnimations.ToArray());
		yield return FiberHelper.Wait(1f);
	}

	/// <summary>
	/// Returns the first known colour of a colour-carrying piece in chain order, or Unknown for an
	/// empty or colourless chain.
	/// </summary>
	public PieceColor GetColorFromChain(List<Hex> chain) {
		foreach (var cell in chain) {
			if (cell.piece == null) {
				continue;
			}
			if (!cell.piece.Type.HasColor()) {
				continue;
			}
			if (cell.piece.PieceColor != PieceColor.Unknown) {
				return cell.piece.PieceColor;
			}
		}
		return PieceColor.Unknown;
	}

	/// <summary>
	/// Gives each chain cell a DragChain hit and each neighbour a SplashDamage hit. Timing orders
	/// the clearing delays.
	/// </summary>
	void CalculateAllHitsFromChain(List<Hex> chain, bool previewOnly) {
		var powerbees = GetPowerbeesInChain(chain);
		var chainColor = GetColorFromChain(chain);

		int numTrappedCellsInChain = 0;
		foreach (Hex hex in chain) {
			if (hex != null && hex.Trapped) {
				numTrappedCellsInChain++;
			}
		}

		int timing = 0;
		for (int i = 0; i < chain.Count; i++) {
			var hex = chain[i];

			var hi = new HitInfo();
			hi.cause = HitCause.DragChain;
			hi.dragChainColor = chainColor;
			hi.dragChainIndex = i;
			hi.timing = timing;
			hi.preview = previewOnly;
			
			hi.dragChainLength = chain.Count;
			hi.dragChainTrappedLength = numTrappedCellsInChain;
			
			hi.powerBeesInChain = powerbees.Count;
			
			// The last cell carries the chain's power bees as cascading pieces. A piece that can
			// move to the chain end waits until the last timing and does not advance the counter.
			if (i == chain.Count-1 && powerbees.Count > 0) {
				hi.cascadingPieces = powerbees;
			} else
			if (hex.piece.CanBeMovedToChainEnd()) {
				hi.cascadingPieces = new List<Piece>();
				hi.timing = chain.Count-1;
			} else timing ++;

			hex.CalculateHitState(hi);
		}

		for (int i = 0; i < chain.Count; i++) {
			var hex = chain[i];

			// Also handle neighbouring cells:
			var neighb = hex.GetActiveNeighboors();
			foreach (Hex oneNeighb in neighb) {
				oneNeighb.CalculateHitState(new HitInfo {
					cause = HitCause.SplashDamage,
					timing = i,
					preview = previewOnly
				});
			}
		}

		// Chains of ten or more request a degree-1 punchline, but only for real resolution, not
		// previews.
		if (!previewOnly && chain.Count >= 10) {
			WantPunchline(1);
		}
	}

	/// <summary>
	/// Each listed cell gets a Cascade hit, with timing equal to its index. The hit also records
	/// whether the board is in the aftermath phase.
	/// </summary>
	void CalculateAllHitsFromPowerBees(List<Hex> chain) {
		for (int i = 0; i < chain.Count; i++) {
			var hex = chain[i];
			hex.CalculateHitState(new HitInfo
			{
				cause = HitCause.Cascade,
				timing = i,
				dragChainLength = 1,
				afterMath = inAfterMath
			});
		}
	}
	
	/// <summary>
	/// Computes hit states, resolves every cell that needs it in parallel, then clears hit states
	/// unless told not to. numCellCleared restarts so the pop pitch rises from its base again.
	/// </summary>
	IEnumerator ResolvePieces(List<Hex> chain, bool activatePowersAsGroup, bool resetHitStates = true) {
		numCellCleared = 0;

		if (activatePowersAsGroup) {
			CalculateAllHitsFromChain(chain, false);
			var powerBees = GetPowerbeesInChain(chain);
			// Untrapped power bees slide to the chain end, 10 units along -z, over 0.1 s each.
			// Each slide yields inside the loop, so they move one after another.
			foreach (Piece powerBee in powerBees) {
				Hex chainEnd = chain[chain.Count - 1];
				var beeHex = FindCellWithPiece(powerBee);
				if (beeHex.Trapped) continue;
				if (Vector3.Distance(powerBee.transform.localPosition, chainEnd.transform.localPosition) > 0.1f) {
					yield return FiberAnimation.MoveLocalTransform(powerBee.transform, powerBee.transform.localPosition, chainEnd.transform.localPosition + Vector3.back * 10f, null, 0.1f);
				}
			}
		} else {
			CalculateAllHitsFromPowerBees(chain);
		}

		List<IEnumerator> deferredAnimations = new List<IEnumerator>();
		foreach (Hex boardCell in boardCells) {
			if (boardCell.hitState.NeedResolving) {
				deferredAnimations.Add(ResolveClearingCell(boardCell));
			}
		}
		yield return FiberHelper.RunParallel(deferredAnimations.ToArray());
		
		if (resetHitStates) {
			foreach (Hex boardCell in boardCells) {
				boardCell.ResetHitState();
			}
		}
	}

	/// <summary>
	/// Looks up the piece's cell, then checks whether any slug stands on that cell.
	/// </summary>
	public bool IsSlugAtPiece(Piece p)
	{
		var cellWithPiece = FindCellWithPiece(p);
		foreach (var slug in allSlugs)
		{
			if (slug.currentCell == cellWithPiece)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Applies one cell's hit state: animate the hit, clear spiders, golems and the piece, move or
	/// remove slugs, award points and handle honey. The starting delay is timing times 0.05 s, so
	/// timing 4 waits 0.2 s.
	/// </summary>
	IEnumerator ResolveClearingCell(Hex cell, bool awardPoints = true) {
		float delayModifier = 0.05f;
		yield return FiberHelper.Wait(cell.hitState.timing * delayModifier);

		if (cell.hitState.hasBeenHit && cell.piece != null) {
			cell.piece.AnimateHitState();
		}

		if (cell.piece != null && cell.hitState.shouldBeCleared) {
			cell.piece.ApplyHitState();
		}
		if (cell.hitState.cause == HitCause.DragChain) {
			var snd = Director.Sounds.larvaPop.Play();
			// The pitch rises by 0.05 for each drag-chain cell cleared this turn. The fifth cell
			// plays at 1.0.
			snd.pitch = 0.8f + (numCellCleared * 0.05f);
			numCellCleared ++;
		}

		if (cell.hitState.hasBeenHit && cell.piece != null) {
			


			// Works on a copy because DespawnPiece removes spiders from allSpiders during the
			// loop.
			var safeSpiderList = new List<WebSpider>(allSpiders);
			foreach (var spider in safeSpiderList) {
				
				if (spider.currentCell == cell) {
					turnState.anyWebRemovedThisTurn = true;

					// A hit spider jumps to an escape cell if there is one. Otherwise it is
					// removed and the cell gains 1000 points.
					var escapeCell = spider.FindCellForEscape(boardCells, allSpiders);

					if (escapeCell != null) {
						spider.JumpTo(escapeCell, true, GetCellsWithPieceType(PieceType.Web).Count == 1, cell.hitState.timing * delayModifier);
					}
					else {
						Director.GameEvents.Emit(GameEventType.ClearedPiece, spider);
						Director.GameEvents.Emit(GameEventType.RemovedSpider, spider);
						cell.hitState.points += 1000;
						DespawnPiece(spider);
					}
				}
				
			}
				
			var safeVolcanoList = new List<Golem>(allGolems);
			foreach (var volcano in safeVolcanoList) {
				// Golems are removed only by Cascade hits, and each one adds 1000 points.
				if (volcano.currentCell == cell && cell.hitState.cause == HitCause.Cascade) {
					volcano.AnimateHitState();
					Director.GameEvents.Emit(GameEventType.ClearedPiece, volcano);
					Director.GameEvents.Emit(GameEventType.RemovedGolem, volcano);
					cell.hitState.points += 1000;
					DespawnPiece(volcano);
				}
			}
				
			// The piece leaves only if its type allows removal for this cause, the cell is not
			// trapped and the hit calls for clearing.
			if (cell.piece.CanBeRemoved(cell.hitState.cause) && !cell.Trapped && cell.hitState.shouldBeCleared) {
				Director.GameEvents.Emit(GameEventType.ClearedPiece, cell.piece);
				turnState.AddRemovedPiece(cell.piece.Type);
				yield return cell.piece.AnimateRemoval();
				DespawnPiece(cell.piece);
				cell.piece = null;
			}
			

			
		}

		// Evaluated as (piece present and hit) or removeTrap. A trap removal reaches the slug
		// check even when the piece was just cleared.
		if (cell.piece != null && cell.hitState.hasBeenHit || cell.hitState.removeTrap) {
			
			List<Slug> safeSlugList = new List<Slug>(allSlugs);

			foreach (var slug in safeSlugList) {
				
				if (slug.currentCell == cell) {
					turnState.anyIceRemovedThisTurn = true;

					var escapeCell = slug.FindCellForEscape(boardCells, allSlugs);
					if (escapeCell != null) {

						var trapped = new List<Hex>();
						foreach (Hex c in boardCells)
						{
							if (c.gameObject.activeInHierarchy && c.Trapped)
								trapped.Add(c);
						}

						slug.JumpTo(escapeCell, true, trapped.Count == 1, cell.hitState.timing * delayModifier);
					}
					else {
						Director.GameEvents.Emit(GameEventType.ClearedPiece, slug);
						Director.GameEvents.Emit(GameEventType.RemovedSlug, slug);
						cell.hitState.points += 1000;
						DespawnPiece(slug);
					}

					// After the slug escapes or is removed, the cell is marked trapped again.
					// HandleHoney may then clear it if removeTrap is set.
					cell.Trapped = true;
				}
			}
		}

		if (cell.hitState.points > 0) {
			if (awardPoints) {
				Director.Effects.SpawnDriftingLabel(cell.transform.position + Vector3.back * 5f, gameObject.layer, cell.hitState.points);
				GivePoints(cell.hitState.points);
			}
		}

		// Each cell takes at least 0.4 s, even when there is no honey to animate.
		yield return FiberHelper.RunParallel(HandleHoney(cell), FiberHelper.Wait(0.4f));
		CollectedObjectiveAnimationToScoreBar.zPoz = 0;
    }

	/// <summary>
	/// Removing a trap takes priority and skips honey handling for that hit. Otherwise one honey
	/// layer is removed per hit. When the last layer goes, RemovedHoney is emitted, with a
	/// fly-to-score animation first on RemoveHoney goals.
	/// </summary>
	IEnumerator HandleHoney(Hex cell) {
		
		if (cell.hitState.removeTrap)
		{
			cell.Trapped = false;
			Director.Sounds.removeSnot.Play();
			Director.Effects.SpawnSnotBlast(cell.transform.position, gameObject.layer);
			yield break;
		}

		if (cell.Slimed > 0 && cell.hitState.removeSlime) {
			cell.Slimed--;
			Director.Effects.SpawnHoneyBlast(cell.transform.position, gameObject.layer);

			if (cell.Slimed <= 0) {

				if (Director.Session.Level.goalType == GoalType.RemoveHoney)
				{
					// spawn collect animation
					var anim = (CollectedObjectiveAnimationToScoreBar) Instantiate(collectedObjectiveAnimationToScoreBar);
					anim.transform.parent = null;
					anim.gameObject.SetLayerRecursively(gameObject.layer);
					var posFrom = cell.transform.position + Vector3.back*10f;
					var posTo = gameView.ActiveScoreBarAnimationPivot.transform.position + Vector3.back*10f;
					CollectedObjectiveAnimationToScoreBar.zPoz += 0.1f;
					yield return anim.GetComponent<CollectedObjectiveAnimationToScoreBar>().Animate(CollectedObjectiveAnimationType.Honey, posFrom, posTo, gameView.honeyCellCollectInfo);
				}
				Director.GameEvents.Emit(GameEventType.RemovedHoney);
			}
		}
	}

	/// <summary>
	/// Waits, plays the removal, awards points if there are any, waits overrideWait, then despawns.
	/// It leaves cell references to the caller.
	/// </summary>
	IEnumerator RemoveAndDespawn(Piece p, float delay, int points, float overrideWait = 0.5f) {
		yield return FiberHelper.Wait(delay);

		yield return p.AnimateRemoval();
		if (points > 0) {
			Director.Effects.SpawnDriftingLabel(p.transform.position + Vector3.back * 5f, gameObject.layer, points);
			GivePoints(points);
		}
		yield return FiberHelper.Wait(overrideWait);

		DespawnPiece(p);
	}

	/// <summary>
	/// A cell is a jar pickup target when none of its three lower neighbours is active and it is
	/// not flagged NoJarCollect.
	/// </summary>
	bool IsJarPickupTarget(Hex boardCell)
	{
		var openAtBottom = boardCell.GetActiveNeighboor(Direction.Down) == null &&
		                   boardCell.GetActiveNeighboor(Direction.DownLeft) == null &&
		                   boardCell.GetActiveNeighboor(Direction.DownRight) == null;

		return openAtBottom && !boardCell.NoJarCollect;
	}

	/// <summary>
	/// Dizzy slugs skip spreading: DizzyEscaped becomes Dizzy, and Dizzy becomes Normal. Any other
	/// slug claims up to spawnWebAmount cells, staggered by 0.15 s. A shared occupied list stops
	/// two slugs from claiming the same cell.
	/// </summary>
	IEnumerator SpreadRandomGoo() {
		List<IEnumerator> deferedList = new List<IEnumerator>();
		
		List<Hex> occupiedList = new List<Hex>();
		
		float delay = 0f;
		foreach (var slug in allSlugs) {

			if (slug.gameObject.activeInHierarchy == false)
				continue;

			if (slug.State == Slug.SpiderState.DizzyEscaped) {
				slug.SetState(Slug.SpiderState.Dizzy);
				continue;
			}
			if (slug.State == Slug.SpiderState.Dizzy) {
				slug.SetState(Slug.SpiderState.Normal);
				continue;
			}

			for (int i = 0; i < level.spawnWebAmount; i++)
			{
				Hex hexToSpreadGooAt = slug.FindCellToSpread(boardCells, occupiedList);
				if (hexToSpreadGooAt != null)
				{
					occupiedList.Add(hexToSpreadGooAt);
					
					deferedList.Add(SpreadGoo(slug, hexToSpreadGooAt, delay));
					delay += 0.15f;
				}
			}
		}
		yield return FiberHelper.RunParallel(deferedList.ToArray());
	}
	
	/// <summary>
	/// The slug jumps first. The cell is trapped, with its trap sprite growing from half size, only
	/// if it was not trapped already.
	/// </summary>
	IEnumerator SpreadGoo(Slug slug, Hex hexToSpreadGooAt, float delay) {
		yield return FiberHelper.Wait(delay);
		yield return slug.AnimateJumpTo(hexToSpreadGooAt);

		if(!hexToSpreadGooAt.Trapped)
		{
			hexToSpreadGooAt.Trapped = true;

			yield return FiberAnimation.ScaleTransform(hexToSpreadGooAt.trappedSprite.transform, Vector3.one*0.5f, Vector3.one);
		}
	}



	/// <summary>
	/// Spiders go through the same dizzy states as slugs. Each other spider spreads web up to
	/// spawnWebAmount times.
	/// </summary>
	IEnumerator SpreadRandomWeb() {
		List<IEnumerator> deferedList = new List<IEnumerator>();

		List<Hex> occupiedList = new List<Hex>();

		float delay = 0f;
		foreach (var spider in allSpiders) {

			if (spider.gameObject.activeInHierarchy == false)
				continue;

			if (spider.State == WebSpider.SpiderState.DizzyEscaped) {
				spider.SetState(WebSpider.SpiderState.Dizzy);
				continue;
			}
			if (spider.State == WebSpider.SpiderState.Dizzy) {
				spider.SetState(WebSpider.SpiderState.Normal);
				continue;
			}

			for (int i = 0; i < level.spawnWebAmount; i++)
			{
				var webs = new Lottery<Hex>();
				// Candidate sources are web cells with an untrapped, unclaimed Normal neighbour,
				// each with equal weight.
				foreach (var boardCell in boardCells)
				{
					if (boardCell.piece != null && boardCell.piece.Type == PieceType.Web)
					{
						foreach (var neighboor in boardCell.GetActiveNeighboors())
						{
							if (neighboor.piece != null && neighboor.piece.Type == PieceType.Normal && !neighboor.Trapped && !occupiedList.Contains(neighboor))
							{
								webs.Add(1, boardCell);
								break;
							}
						}
					}
				}
		
				// Claimed cells still hold their larva until the deferred SpreadWeb runs, so they
				// also act as sources. Web can spread onward from them within the same turn.
				foreach (var ccupiedHex in occupiedList)
				{
					if (ccupiedHex.piece != null)
					{
						foreach (var neighboor in ccupiedHex.GetActiveNeighboors())
						{
							if (neighboor.piece != null && neighboor.piece.Type == PieceType.Normal && !neighboor.Trapped && !occupiedList.Contains(neighboor))
							{
								webs.Add(1, ccupiedHex);
								break;
							}
						}
					}
				}
		
				if (webs.Count > 0)
				{
					var webToSpread = webs.PickRandomItem();
					var goodNeighboors = new Lottery<Hex>();
					foreach (var n in webToSpread.GetActiveNeighboors())
					{
						if (n != null && n.piece != null && n.piece.Type == PieceType.Normal && !n.Trapped && !occupiedList.Contains(n))
						{
							goodNeighboors.Add(1, n);
						}
					}
					Hex picked = goodNeighboors.PickRandomItem();
					
					if (picked == null)
						continue;

					occupiedList.Add(picked);

					deferedList.Add(SpreadWeb(spider, picked, delay));
					delay += 0.15f;
				}
			}
		}
		yield return FiberHelper.RunParallel(deferedList.ToArray());
	}

	/// <summary>
	/// The larva is detached from its cell before the delay starts. Once the spider lands, the
	/// larva is removed without points and a Web piece scales in.
	/// </summary>
	IEnumerator SpreadWeb(WebSpider spider, Hex hexToSpawnWebAt, float delay) {
		var pickedPiece = hexToSpawnWebAt.piece;
		hexToSpawnWebAt.piece = null;
		yield return FiberHelper.Wait(delay);
		yield return spider.AnimateJumpTo(hexToSpawnWebAt);
		
		yield return RemoveAndDespawn(pickedPiece, 0f, 0, 0f);
		Piece newWeb = SpawnPieceAt(hexToSpawnWebAt, PieceType.Web);
		yield return FiberAnimation.ScaleTransform(newWeb.transform, Vector3.zero, Vector3.one);
	}

	/// <summary>
	/// Golem states: inactive or Stunned golems become Recovering and skip the turn. Recovering
	/// golems become Active and spread this turn. All recovery animations finish before any jump
	/// starts.
	/// </summary>
	IEnumerator SpreadRandomCracks()
	{
		if (allGolems.Count == 0) yield break;

		List<IEnumerator> deferedList = new List<IEnumerator>();
		var animateRecoveryList = new List<IEnumerator>();

		float jumpDelay = 0f;
		foreach (var volcano in allGolems) 
		{
			if (volcano.gameObject.activeInHierarchy == false || volcano.State == Golem.CreatureState.Stunned) 
			{
				volcano.ChangeState(Golem.CreatureState.Recovering);
				continue;
			}

			if (volcano.State == Golem.CreatureState.Recovering)
			{
				volcano.ChangeState(Golem.CreatureState.Active);
				animateRecoveryList.Add(volcano.AnimateRecovery()); // Animation to move honeycomb from golem to LavaPool
			}

			for (int i = 0; i < level.spawnWebAmount; i++) // Needs to spawn level.spawnWebAmount per volcano if spawnWebAmount is > 1.
			{
				// Targets are the golem's neighbours plus their active neighbours, so cells up to
				// two steps away. The list can contain the same cell more than once.
				var closeNeighbours = volcano.currentCell.GetNeighboors();

				var targetCells = new List<Hex>();
				targetCells.AddRange(closeNeighbours);
				foreach (var neighbour in closeNeighbours)
				{
					targetCells.AddRange(neighbour.GetActiveNeighboors());
				}

				var target = volcano.FindCellToMoveTo(targetCells, allGolems);

				if (target != null)
				{
					volcano.jumpDelay = jumpDelay;
					deferedList.Add(SpreadCracks(volcano, target)); //Move Golem to neighbour and spawn laval pool.
					// Each golem that moves starts 0.2 s after the previous one.
					jumpDelay += 0.2f;
				}
				else // If there is no available target, stay put and grow your claws.
				{
					((LavaPool) volcano.currentCell.piece).RefreshLife();  //Refreshes the LavaPools life.
					// This path reads the golem's current cell piece as a LavaPool.
					volcano.PlaySpineAnimation("laugh");
				}
			}
		}
		yield return FiberHelper.RunParallel(animateRecoveryList.ToArray());  // Animation to move honeycomb from golem to LavaPool
		yield return FiberHelper.RunParallel(deferedList.ToArray());
	}

	/// <summary>
	/// The target takes a DragChain hit. Pieces other than larvae and bombs go through normal
	/// clearing without points. A larva or bomb is removed outright. A GroundCrack is placed only
	/// if the cell ends up empty.
	/// </summary>
	IEnumerator SpreadCracks(Golem golem, Hex cellToSpawnLavaPoolAt) //Golems move to neighbour here.
	{
		var pickedPiece = cellToSpawnLavaPoolAt.piece; // Might not be a web (might be a normal one for example) 
		yield return golem.AnimateJumpTo(cellToSpawnLavaPoolAt, false, golem.jumpDelay);
		if (!CameraShaker.isShaking)
			yield return CameraShaker.ShakeDecreasing(0.1f, 5f, 20);

		cellToSpawnLavaPoolAt.CalculateHitState(new HitInfo { cause = HitCause.DragChain });

		if (cellToSpawnLavaPoolAt.piece != null)
		{
			if (pickedPiece.Type != PieceType.Normal && pickedPiece.Type != PieceType.TimeBomb)
			{
				yield return ResolveClearingCell(cellToSpawnLavaPoolAt, false);
			}
			else
			{
				
				yield return RemoveAndDespawn(pickedPiece, 0f, 0, 0f); // If it is a normal piece on that hex, delete that piece.
				cellToSpawnLavaPoolAt.piece = null;
			}
		}

		if (cellToSpawnLavaPoolAt.piece == null)
		{
			var newLavaPool = SpawnPieceAt(cellToSpawnLavaPoolAt, PieceType.GroundCrack);
			yield return FiberAnimation.ScaleTransform(newLavaPool.transform, Vector3.zero, Vector3.one);
		}
	}
	
	/// <summary>
	/// Linear search by reference. Returns null for a piece that no cell holds, such as a free
	/// creature or a bee in flight.
	/// </summary>
	public Hex FindCellWithPiece(Piece p) {
		foreach (Hex cell in boardCells) {
			if (cell != null && cell.piece == p) {
				return cell;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns null when no untrapped Normal piece is available, assuming Lottery gives null when
	/// empty.
	/// </summary>
	Hex FindRandomCellWithUntrappedLarva(List<Piece> ignoreList = null) {
		Lottery<Hex> lottery = new Lottery<Hex>();
		foreach (Hex cell in boardCells) {
			if (cell.piece != null && cell.piece.Type == PieceType.Normal) {
				if (cell.Trapped) {
					continue;
				}
				if (ignoreList != null && ignoreList.Contains(cell.piece)) {
					continue;
				}
				lottery.Add(1f, cell);
			}
		}
		return lottery.PickRandomItem();
	}

	/// <summary>
	/// Each bee replaces its target larva in the cell, with staggers of 0.1 s. If the larva has
	/// already been cleared and cannot be found, the bee is despawned.
	/// </summary>
	IEnumerator AttachPowerbees(Dictionary<PowerBee, Piece> powerBees) {
		List<IEnumerator> deferedList = new List<IEnumerator>();
		float waitTime = 0f;
		foreach (var kvp in powerBees) {
			var bee = kvp.Key;
			var larvaCell = FindCellWithPiece(kvp.Value);
			if (larvaCell != null) {
				// Existing comment notes this skip: the direction is only reset outside tutorial
				// spawn steps.
				if (currentTutorialStep == null || currentTutorialStep.spawnBeeAtIndex < 0)	// Don't recalculate state if we are in a tutorial (no possibilities of forming new bees)
				{
					bee.direction = GetDirectionTowardsMiddle(larvaCell).EnsureUpright();
					bee.ResetHitState();
				}

				deferedList.Add(FiberHelper.RunSerial(
					FiberHelper.Wait(waitTime),
					bee.AnimateFlyin(larvaCell.transform.position + Vector3.back * 2f),
					RemoveAndDespawn(larvaCell.piece, 0f, 0, 0.5f)
				));
				waitTime += 0.1f;
				// The cell points to the bee right away, while the larva it replaces is despawned
				// later by the queued animation.
				larvaCell.piece = bee;
			}
			else {
				DespawnPiece(bee);
			}
		}
		yield return FiberHelper.RunParallel(deferedList.ToArray());
	}
	
	/// <summary>
	/// Resolves every PowerBee as a cascade, then refills the board.
	/// </summary>
	public IEnumerator ResolveRemainingPowerBees() {
		var powerBees = new List<Hex>();
		foreach (Hex cell in boardCells) {
			if (cell.piece != null && cell.piece.Type == PieceType.PowerBee) {
				powerBees.Add(cell);
			}
		}
		if (powerBees.Count > 0) {
			yield return ResolvePieces(powerBees, false);
			PrepareDropAnimations();
			yield return DropPieces(allowSideDrop: true);
			yield return RunDropAnimations();
		}
	}

	private int GetMovesOrSecondsLeft() {
		return Director.Session.IsTimerLevel ? (int)Director.Session.SecondsLeft : Director.Session.MovesLeft;
	}

	private void UseMoveOrSecond() {
		if (Director.Session.IsTimerLevel) {
			Director.Session.RemoveSecond();
		} else {
			Director.Session.UseMove();
		}
	}
	
	/// <summary>
	/// Converts leftover moves or seconds into power bees, up to three per round. Each round raises
	/// timeScale by 0.25, capped at 2. With 7 left, rounds of 3, 3 and 1 run at 1.25, 1.5 and 1.75.
	/// The scale goes back to 1 at the end.
	/// </summary>
	public IEnumerator ResolveAfterMath() {

		inAfterMath = true;
		while (GetMovesOrSecondsLeft() > 0) {
			foreach (var cell in boardCells)
			{
				// Direction marks are cleared at the start of each round.
				cell.markedDirections.Clear();
			}
			
			var newPowerBees = new Dictionary<PowerBee, Piece>();
			var numBees = Mathf.Min(3, GetMovesOrSecondsLeft());
			yield return CreateNewPowerBees(null, newPowerBees, false, numBees);
			Director.Sounds.spawnBonusBuzz.Play();
			for (int i = 0; i < numBees; i++) {
				UseMoveOrSecond();
				Director.GameEvents.Emit(GameEventType.ConvertedMoveOrSecondToAfterMath);
				yield return FiberHelper.Wait(0.1f);
			}

			yield return AttachPowerbees(newPowerBees);
			yield return ResolveRemainingPowerBees();
			Time.timeScale = Mathf.Clamp(Time.timeScale + 0.25f, 1f, 2f);
		}
		Time.timeScale = 1f;
		inAfterMath = false;

		yield return FiberHelper.Wait(1f);
	}
	
	/// <summary>
	/// Repeats passes until nothing moves. In each pass, every column moves its gravity pieces one
	/// step (down first, then down-left, then down-right) and refills its top cell.
	/// DidTravelThisIteration keeps a piece from moving twice in one pass.
	/// </summary>
	IEnumerator DropPieces(bool allowSideDrop) {
		bool atLeastOnePieceHasMoved = true;
		Dictionary<int, int> iterationsPerColumn = new Dictionary<int, int>();
		for (int x = 0; x < numX; x++) {
			iterationsPerColumn[x] = 0;
		}
		while (atLeastOnePieceHasMoved) {
			List<Piece> newLogsSpawned = new List<Piece>();
			atLeastOnePieceHasMoved = false;

			for (int x = 0; x < numX; x++) {
				// No new jar is dropped into a column holding a jar with nothing but jars below it.
				bool columnHasFreeJar = false;
				for (int y = 0; y < numY; y++) {
					Hex jarCell = boardCells[HexGridUtils.GetIndexFromCoord(numY, x, y)];
					if (!jarCell.Disabled && jarCell.piece != null && jarCell.piece.Type == PieceType.Jar) {
						bool onlyJarsBelow = true;
						foreach (var below in jarCell.GetRowOfNeighboors(Direction.Down)) {
							if (!below.Disabled && below.piece != null && below.piece.Type != PieceType.Jar) {
								onlyJarsBelow = false;
								break;
							}
						}
						if (onlyJarsBelow) {
							columnHasFreeJar = true;
							break;
						}
					}
				}

				Hex topCell = null;
				for (int y = 0; y < numY; y++) {
					int index = HexGridUtils.GetIndexFromCoord(numY, x, y);
					Hex theCell = boardCells[index];
					if (theCell.Disabled) {
						continue;
					}
					// Trapped cells and pieces without gravity stay in place.
					if (theCell.piece != null && theCell.piece.HasGravity() && !theCell.Trapped && !theCell.piece.DidTravelThisIteration(dropIteration)) {
						var targetBelow = theCell.GetActiveNeighboor(Direction.Down);
						var targetBelowLeft = theCell.GetActiveNeighboor(Direction.DownLeft);
						var targetBelowRight = theCell.GetActiveNeighboor(Direction.DownRight);
						if (targetBelow != null && targetBelow.piece == null) {
							// Check jar here. We cannot drop into a spot such that a jolly baby-hive spawns there.
							bool cannotDropBecauseOfJar = !allowSideDrop && targetBelowRight != null && targetBelowRight.piece != null && targetBelowRight.piece.Type == PieceType.Jar && !targetBelowRight.Trapped;
							cannotDropBecauseOfJar |= !allowSideDrop && targetBelowLeft != null && targetBelowLeft.piece != null && targetBelowLeft.piece.Type == PieceType.Jar && !targetBelowLeft.Trapped;
							if (!cannotDropBecauseOfJar) {
								theCell.piece.AddTravel(dropIteration, targetBelow.transform.localPosition, false);
								targetBelow.piece = theCell.piece;
								theCell.piece = null;
								atLeastOnePieceHasMoved = true;
							}
						}
						else if ((allowSideDrop || theCell.piece.Type == PieceType.Jar) && targetBelowLeft != null && targetBelowLeft.piece == null) {
							theCell.piece.AddTravel(dropIteration, targetBelowLeft.transform.localPosition, false);
							targetBelowLeft.piece = theCell.piece;
							theCell.piece = null;
							atLeastOnePieceHasMoved = true;
						}
						else if ((allowSideDrop || theCell.piece.Type == PieceType.Jar) && targetBelowRight != null && targetBelowRight.piece == null) {
							theCell.piece.AddTravel(dropIteration, targetBelowRight.transform.localPosition, false);
							targetBelowRight.piece = theCell.piece;
							theCell.piece = null;
							atLeastOnePieceHasMoved = true;
						}
					}
					// Ends as the last enabled cell in scan order. Refills enter there, one
					// CELL_SIZE above it.
					topCell = theCell;
				}

				if (topCell != null && !topCell.Disabled && topCell.piece == null && !topCell.dontSpawn) {
					Piece newPiece = null;
					// A jar drops only if the column has no free jar, the cell allows drops and
					// the session asks for one this turn.
					if (!columnHasFreeJar && !topCell.dontSpawnDrops && Director.Session.WantToDropFlowerThisTurn(this)) {
						newPiece = SpawnPiece(PieceType.Jar);
						Director.Session.FlowerDropped();
					}
					else {
						newPiece = SpawnPiece(PieceType.Normal, PieceColor.Unknown);
						if (newPiece.Type == PieceType.Normal)
							newLogsSpawned.Add(newPiece);
					}
					
					topCell.piece = newPiece;
					
					atLeastOnePieceHasMoved = true;
					iterationsPerColumn[x] = iterationsPerColumn[x] + 1;
					for (int i = 0; i < 1; i++) {
						// Runs once. The new piece starts one cell above topCell and travels into
						// it at the current dropIteration.
						newPiece.transform.localPosition = topCell.transform.localPosition + Vector3.up * CELL_SIZE * (1 + i);
						newPiece.AddTravel(dropIteration - i, topCell.transform.localPosition + Vector3.up * CELL_SIZE * i, true);
					}
				}
			}
			
			// Spawned pieces on cells that may not hold bombs are not turned into bombs.
			newLogsSpawned.RemoveAll(p => {
				var cell = FindCellWithPiece(p);
				return cell.dontSpawnBombs;
			});
			
			// Each refilled larva uses up one spawn attempt, which succeeds with the level's
			// percentage. For example, 25 gives a 0.25 chance. Bombs also respect maxBombsOnBoard.
			// A converted piece keeps its travel route, so the bomb falls like the piece it
			// replaced.
			while (newLogsSpawned.Count > 0 && bombsLeftToTryAndSpawn > 0) {
				bombsLeftToTryAndSpawn--;
				if (UnityEngine.Random.value <= level.bombSpawnProbabilityPct * 0.01f) {
					PieceType bombType = this.level.bombsAreExtraMoves ? PieceType.BombExtraMove : PieceType.TimeBomb;
			
					int numBombsOnBoard = GetCellsWithPieceType(bombType).Count;
					if (numBombsOnBoard < level.maxBombsOnBoard) {
						Piece p = newLogsSpawned.GetRandom();
						newLogsSpawned.Remove(p);
						var cell = FindCellWithPiece(p);
						cell.piece = null;
						var bomb = SpawnPieceAt(cell, bombType, PieceColor.Unknown);
						bomb.transform.localPosition = p.transform.localPosition;
						bomb.travelRoute.Clear();
						for (int i = 0; i < p.travelRoute.Count; i++)
						{
							bomb.AddTravel(p.travelRoute[i].time, p.travelRoute[i].pos, i == 0);
						}
						DespawnPiece(p);
					}
				}
			}
			
			// Each pass uses a later time step, so the animated routes replay the passes in order.
			dropIteration++;
		}
		yield break;
	}
	
	/// <summary>
	/// Starts a fresh set of routes at time step 0 and clears every piece's dropped flag before the
	/// next DropPieces calls.
	/// </summary>
	void PrepareDropAnimations() {
		dropIteration = 0;
		for (int i = 0; i < boardCells.Count; i++) {
			if (boardCells[i] != null && boardCells[i].piece != null) {
				boardCells[i].piece.travelRoute.Clear();
				boardCells[i].piece.hasBeenDropped = false;
			}
		}
	}

	/// <summary>
	/// Only pieces with a recorded route animate. All of them run in parallel.
	/// </summary>
	IEnumerator RunDropAnimations() {
		var animations = new List<IEnumerator>();
		foreach (Hex cell in boardCells) {
			if (cell.piece != null && cell.piece.travelRoute.Count > 0) {
				animations.Add(cell.piece.AnimateDropTravel2());
			}
		}
		yield return FiberHelper.RunParallel(animations.ToArray());
	}

	/// <summary>
	/// Each piece that is part of the victory animation spins a full turn in 0.3 s, each starting
	/// 0.01 s after the previous one.
	/// </summary>
	public IEnumerator PlayVictoryAnimation() {
		Director.Sounds.gameComplete.Play();
		float delay = 0f;
		List<IEnumerator> animations = new List<IEnumerator>();
		for (int i = 0; i < boardCells.Count; i++) {
			Hex cell = boardCells[i];
			if (cell == null || cell.piece == null || !cell.piece.IsPartOfVictoryAnimation) {
				continue;
			}
			animations.Add(PieceVictoryAnimation(cell.piece, delay));
			delay += 0.01f;
		}
		yield return FiberHelper.RunParallel(animations.ToArray());
	}
	
	IEnumerator PieceVictoryAnimation(Piece p, float delay) {
		yield return FiberHelper.Wait(delay);
		yield return FiberAnimation.RotateTransform(p.transform, Vector3.zero, Vector3.forward * 360, null, 0.3f);
	}

	/// <summary>
	/// Visits cells with honey in board order. When initiating, each cell shows its honey and
	/// pulses; otherwise its honey is briefly brightened. The stagger between cells comes from the
	/// buildup info, times the multiplier. The idle timer passes 2.0.
	/// </summary>
	public IEnumerator PlayHoneyAttentionAnimation(bool isInitiating, float multiplier = 1.0f)
	{
		float delay = 0f;
		List<IEnumerator> animations = new List<IEnumerator>();
		for (int i = 0; i < boardCells.Count; i++){
			Hex cell = boardCells[i];
			if (cell == null || cell.Slimed == 0)
				continue;

			if (isInitiating)
				animations.Add(HoneySpawnAnimation(cell, delay, multiplier));
			else
				animations.Add(HoneyHighlightAnimation(cell, delay, multiplier));

			delay += level.useSlowBuildupAnimations ? gameView.boardBuildupInfo.honeyAnimationSlow * multiplier : gameView.boardBuildupInfo.honeyAnimationNormal * multiplier;
		}
		yield return FiberHelper.RunParallel(animations.ToArray());
	}

	IEnumerator HoneySpawnAnimation(Hex h, float delay, float multiplier)
	{
		yield return FiberHelper.Wait(delay);

		h.ShowSlime();
		// Scales the cell up to 1.2 and back to 1, each half taking 0.1 s times the multiplier.
		yield return FiberAnimation.ScaleTransform(h.transform, h.transform.localScale, new Vector3(1.2f, 1.2f, 1), duration: 0.1f * multiplier);
		yield return FiberAnimation.ScaleTransform(h.transform, new Vector3(1.2f, 1.2f, 1), Vector3.one, duration: 0.1f * multiplier);
	}

	IEnumerator HoneyHighlightAnimation(Hex h, float delay, float multiplier) {
		yield return FiberHelper.Wait(
			delay
		);

		Color32 origColour = h.slimeSprite.Color;
		// Adds 12 to each colour channel and leaves alpha unchanged.
		Color32 targetColour = h.slimeSprite.Color + new Color32(12,12,12,0);

		// Each frame lerps from the current colour toward the target, so the colour approaches it
		// over the 0.1 s scaled by the multiplier.
		yield return FiberAnimation.Animate(0.1f * multiplier, null, delegate(float t) {
			h.slimeSprite.Color = Color.Lerp(h.slimeSprite.Color, targetColour, t);
		});

		yield return FiberAnimation.Animate(0.1f * multiplier, null, delegate(float t) {
			h.slimeSprite.Color = Color.Lerp(h.slimeSprite.Color, origColour, t);
		});
	}

	/// <summary>
	/// Scans the pool's transforms for FrozenBabee pieces. After Clear, when the pool is null, it
	/// returns an empty list.
	/// </summary>
	public List<FillSpot> GetFrozenBabees() {
		List<FillSpot> result = new List<FillSpot>();
		if (piecesPool != null) {
			foreach (Transform t in piecesPool) {
				if (t.GetComponent<Piece>().Type == PieceType.FrozenBabee) {
					result.Add((FillSpot)t.GetComponent<Piece>());
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Only PowerBeeCascaded is handled. It feeds the per-turn cascade count used for punchlines.
	/// </summary>
	void HandleGameEvent(GameEvent e) {
		switch (e.type)
		{
			case GameEventType.PowerBeeCascaded:
				turnState.numPowerbeesCascadedThisTurn++;
				break;
		}
	}

	/// <summary>
	/// Keeps the highest degree requested this turn.
	/// </summary>
	void WantPunchline(int degree) {
		turnState.punchlineDegree = Mathf.Max(degree, turnState.punchlineDegree);
	}

	/// <summary>
	/// True only when exactly one piece of the type exists and it meets the critical point. For
	/// jars, that means at most criticalPoint occupied, enabled cells in the row below: with a
	/// critical point of 1, a jar with one piece below meets it. For frozen babees, that means
	/// TurnsLeft at most criticalPoint. Other types never meet it.
	/// </summary>
	public bool CheckIfCritialPointIsMet(PieceType pieceType, int criticalPoint) {
		var cells = GetCellsWithPieceType(pieceType);			
		int pieceCriticalPointMet = 0;
		switch (pieceType) {
			case PieceType.Jar: {
				foreach (Hex cell  in cells) {
					var rowBelow = cell.GetRowOfNeighboors(Direction.Down);
					int pieceCount = 0;
					foreach (var below in rowBelow) {
						if (below == null)
							continue;
						if (below.piece == null)
							continue;
						if (below.piece.Type == PieceType.Empty)
							continue;
						if (below.Disabled)
							continue;
						
						pieceCount++;
					}

					if (pieceCount <= criticalPoint)
						pieceCriticalPointMet++;
				}
				break;
			}
			case PieceType.FrozenBabee: {
				foreach (Hex cell  in cells) {
					var frozen = cell.piece as FillSpot;
					if (frozen.TurnsLeft <= criticalPoint)
						pieceCriticalPointMet++;
				}
				break;
			}
		}
		
		return cells.Count == pieceCriticalPointMet && pieceCriticalPointMet == 1;
	}
}
