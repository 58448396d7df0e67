using System;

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

	private GameEventManager gameEventManager;

	public GameSession(GameEventManager gem)
	{
		gameEventManager = gem;
	}

	public SessionState State { get; private set; }
	public int LevelId { get; private set; }
	public Level Level { get; private set; }
	public float SecondsLeft { get; private set; }
	public int MovesLeft { get; private set; }

	public bool HasReachedGoal
	{
		get { throw new NotImplementedException(); }
	}

	public bool IsTimerLevel
	{
		get { throw new NotImplementedException(); }
	}

	public void SetState(SessionState s)
	{
		throw new NotImplementedException();
	}

	public void UpdateTimer()
	{
		throw new NotImplementedException();
	}

	public void RemoveSecond()
	{
		throw new NotImplementedException();
	}

	public void UseMove()
	{
		throw new NotImplementedException();
	}

	public PieceColor GetRandomColor()
	{
		throw new NotImplementedException();
	}

	public bool ConsumePresent()
	{
		throw new NotImplementedException();
	}

	public void EnsurePointsForReachedGoal()
	{
		throw new NotImplementedException();
	}

	public bool WantToDropFlowerThisTurn(GameBoard board)
	{
		throw new NotImplementedException();
	}

	public void FlowerDropped()
	{
		throw new NotImplementedException();
	}
}
