/*
 * Holds one level's cell layout and rule settings as serialized fields. Each CellInfo stores its
 * piece as a single pieceId, which the PieceType and PieceColor properties decode and re-encode
 * through PiecesDatabase. The counting helpers scan the cells list, and MovesAvailable and
 * SecondsAvailable read the one limit value according to limitType.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This object stores all of the settings that will be used in a level, including the
/// starting state of the board.  Packaged as an asset bundle as a LevelDatabase and used
/// by the ActiveBoard to create the level.
/// </summary>
public class Level : ScriptableObject
{
	/// <summary>
	/// A 9 by 9 grid gives 81 cells, the capacity the constructor reserves.
	/// </summary>
	public const int NUM_CELLS_X = 9;
	public const int NUM_CELLS_Y = 9;

	[System.Serializable]
	public class CellInfo
	{
		public CellType cellType;

		/// <summary>
		/// A new cell starts with a Normal piece of Unknown color.
		/// </summary>
		public int pieceId = PiecesDatabase.GetPieceId(PieceType.Normal, PieceColor.Unknown);
		public PieceType PieceType
		{
			get { return PiecesDatabase.GetPieceType(pieceId); }
			// Keeps the current color, except that a type with no color other than Slug is stored
			// as Red; a Slug keeps whatever color the cell had.
			set
			{
				PieceColor color = PiecesDatabase.GetPieceColor(pieceId);
				if ( !value.HasColor() && value != PieceType.Slug ) color = PieceColor.Red;
				pieceId = PiecesDatabase.GetPieceId( value, color );
			}
		}
		public PieceColor PieceColor
		{
			get { return PiecesDatabase.GetPieceColor(pieceId); }
			// Keeps the current piece type and swaps only the color part of pieceId.
			set { pieceId = PiecesDatabase.GetPieceId( PiecesDatabase.GetPieceType(pieceId), value ); }
		}

		public bool dontSpawn = false;

		public bool dontSpawnDrops = false;
		public bool dontSpawnBombs = false;
		public bool noJarCollect = false;
		public Direction direction = Direction.Up;

		public List<PieceType> spawnList = new List<PieceType>();
		public List<float> spawnProbabilities = new List<float>();

		public int fillAmount = 0;
		public int slimeAmount = 0;

		public int startFill = 0;

		public int tunnelCellId = -1;
		public bool trapped = false;

		public Direction spawnDirection = Direction.Up;
	}

	/// <summary>
	/// All of the cells are hidden because they're not all active and would take up a lot of room
	/// in the editor.
	/// </summary>
	[HideInInspector]
	public List<CellInfo> cells;

	[HideInInspector]
	public int numEnabledColors = 4;

	[HideInInspector]
	public List<TutorialStep> tutorialSteps;

	[HideInInspector]
	public bool spawnTimeBombs = false;
	[HideInInspector]
	public int maxBombsOnBoard = 2;
	[HideInInspector]
	public int bombTime = 5;
	[HideInInspector]
	public bool bombsAreExtraMoves = false;
	[HideInInspector]
	public int bombSpawnProbabilityPct = 0;
	[HideInInspector]
	public bool enableAftermath = true;

	[HideInInspector]
	public int spawnWebAmount = 1;

	[HideInInspector]
	public int maxJarsOnBoard = 1;

	[HideInInspector]
	public bool disablePowers = false;

	[HideInInspector]
	public float chanceForExtraMoveFreeBee = 0.25f;

	[HideInInspector]
	public LimitType limitType = LimitType.Moves;
	[HideInInspector]
	public int limit = 20;    // how many moves or seconds the map has available

	[HideInInspector]
	public GoalType goalType = GoalType.Points;
	[HideInInspector]
	public List<int> amountPerColor = new List<int>();
	[HideInInspector]
	public int goalAmount = 10000;
	[HideInInspector]
	public int[] starThresholds = new int[] { 1000, 2000, 3000 };

	public List<StartBoosterType> Boosters { get { return boosters; } }
	public List<StartBoosterType> DisabledBoosters { get { return disabledBoosters; } }

	[HideInInspector]
	public List<StartBoosterType> boosters = new List<StartBoosterType>
	{
		StartBoosterType.PowerBee,
		StartBoosterType.PainterBee,
		StartBoosterType.None
	};

	[HideInInspector]
	public List<StartBoosterType> disabledBoosters = new List<StartBoosterType>
	{
		StartBoosterType.None,
		StartBoosterType.None,
		StartBoosterType.None
	};

	[HideInInspector]
	public bool noRandomColorSeed = false;

	[HideInInspector]
	public List<Level> questLevels;

	[HideInInspector]
	public bool useSlowBuildupAnimations = false;
	[HideInInspector]
	public bool useSlowCollectionAnimations = false;

	public Level()
	{
		// Only capacity is reserved; the list starts empty and the cells must be added.
		cells = new List<CellInfo>(81);
	}
	
	/// <summary>
	/// limit is read as moves or seconds according to limitType, and the getter of the other kind
	/// returns 0. Example: Seconds with limit 60 gives SecondsAvailable 60 and MovesAvailable 0.
	/// </summary>
	public int MovesAvailable { get { return limitType != LimitType.Moves ? 0 : limit; } }
	public int SecondsAvailable { get { return limitType != LimitType.Seconds ? 0 : limit; } }

	/// <summary>
	/// Disabled cells are skipped even when their pieceId matches the type.
	/// </summary>
	public int GetNumberOfPieceType (PieceType type)
	{
		int count = 0;
		foreach (var c in cells)
		{
			if (c.cellType != CellType.Disabled &&
			    PiecesDatabase.GetPieceType(c.pieceId) == type)
			{
				++count;
			}
		}
		return count;
	}

	/// <summary>
	/// Counts cells that have any slime, not the total slime amount, and includes disabled cells.
	/// </summary>
	public int GetNumberOfSlime()
	{
		int count = 0;
		foreach(var c in cells)
		{
			if (c.slimeAmount > 0)
				++count;
		}
		return count;
	}

	/// <summary>
	/// Returns the level's own array, so changes made by callers alter this level.
	/// </summary>
	public int[] StarThresholds { get { return starThresholds; }}

	public static bool InTestMode
	{
		get
		{
			// Always false.
			return false;
		}
	}


}
