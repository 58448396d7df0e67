using UnityEngine;

/// <summary>
/// The level being played: its moves or seconds, points and goal, counted from the game events.
/// </summary>
public class GameSession
{
	public class SessionState
	{
		public static readonly SessionState Playing = new SessionState();
		public static readonly SessionState InActive = new SessionState();
		public static readonly SessionState NoMoreTime = new SessionState();
		public static readonly SessionState NoMovesAvailable = new SessionState();
		public static readonly SessionState BombsTimedOut = new SessionState();
		public static readonly SessionState NoMoreMoves = new SessionState();

		private SessionState()
		{
		}
	}

	private int jarsCollected;
	private int honeyCellsCleared;
	private bool jarDroppedThisTurn;

	public GameSession(GameEventManager gameEventManager)
	{
		gameEventManager.OnGameEvent += HandleGameEvent;
	}

	public SessionState State { get; private set; } = SessionState.InActive;
	public int LevelId { get; private set; }
	public Level Level { get; private set; }
	public float SecondsLeft { get; private set; }
	public int MovesLeft { get; private set; }
	public int Points { get; private set; }

	/// <summary>
	/// Presents still to come out of the refills, as the PresentsManager allows them.
	/// </summary>
	public int PresentsToDrop { get; set; }

	/// <summary>
	/// Set while a booster's effect runs (GameView); the board takes no drags then, as during its own resolve.
	/// </summary>
	public bool IsBoosterActive { get; set; }

	public bool HasReachedGoal
	{
		get
		{
			switch (Level.goalType)
			{
				case GoalType.CollectJars:
					return jarsCollected >= Level.goalAmount;
				case GoalType.RemoveHoney:
					return honeyCellsCleared >= Level.GetNumberOfSlime();
				default:
					return Points >= Level.goalAmount;
			}
		}
	}

	public bool IsTimerLevel
	{
		get { return Level.limitType == LimitType.Seconds; }
	}

	public void StartLevel(int levelId)
	{
		LevelId = levelId;
		Level = Director.Levels.GetLevel(levelId);
		MovesLeft = Level.MovesAvailable;
		SecondsLeft = Level.SecondsAvailable;
		Points = 0;
		jarsCollected = 0;
		honeyCellsCleared = 0;
		jarDroppedThisTurn = false;
		PresentsToDrop = 0;
		IsBoosterActive = false;
	}

	public void SetState(SessionState s)
	{
		State = s;
	}

	public void UpdateTimer()
	{
		if (IsTimerLevel && State == SessionState.Playing)
		{
			SecondsLeft = Mathf.Max(0f, SecondsLeft - Time.deltaTime);
		}
	}

	public void RemoveSecond()
	{
		SecondsLeft = Mathf.Max(0f, SecondsLeft - 1f);
	}

	public void UseMove()
	{
		MovesLeft = Mathf.Max(0, MovesLeft - 1);
	}

	public PieceColor GetRandomColor()
	{
		return PieceColor.Red + Random.Range(0, Level.numEnabledColors);
	}

	public bool ConsumePresent()
	{
		if (PresentsToDrop <= 0)
		{
			return false;
		}
		PresentsToDrop--;
		return true;
	}

	/// <summary>
	/// A goal reached by other means than points is worth at least the first star.
	/// </summary>
	public void EnsurePointsForReachedGoal()
	{
		Points = Mathf.Max(Points, Level.starThresholds[0]);
	}

	/// <summary>
	/// One jar a turn at most, while the jar goal is open and fewer than maxJarsOnBoard are out.
	/// </summary>
	public bool WantToDropFlowerThisTurn(GameBoard board)
	{
		int jarsOnBoard = board.GetCellsWithPieceType(PieceType.Jar).Count;
		return Level.goalType == GoalType.CollectJars && !jarDroppedThisTurn
			&& jarsOnBoard < Level.maxJarsOnBoard && jarsCollected + jarsOnBoard < Level.goalAmount;
	}

	public void FlowerDropped()
	{
		jarDroppedThisTurn = true;
	}

	void HandleGameEvent(GameEvent e)
	{
		switch (e.type)
		{
			case GameEventType.GotPoints:
				Points += e.value;
				break;
			case GameEventType.RemovedHoney:
				honeyCellsCleared++;
				break;
			case GameEventType.ClearedPiece:
				if (e.context is Piece piece && piece.Type == PieceType.Jar)
				{
					jarsCollected++;
				}
				else if (e.context is Piece bomb && bomb.Type == PieceType.BombExtraMove)
				{
					MovesLeft++;
				}
				break;
			case GameEventType.TurnResolved:
				jarDroppedThisTurn = false;
				break;
		}
	}
}
