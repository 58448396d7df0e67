/// <summary>
/// A time bomb (PieceType.TimeBomb) goes off when its turns run out, failing the level; an extra-move
/// bomb (PieceType.BombExtraMove) never goes off and gives a move when cleared.
/// </summary>
public class TimeBomb : Piece
{
	public int TurnsLeft { get; set; }

	public override void ResetHitState()
	{
		TurnsLeft = Director.Session.Level.bombTime;
	}
}
