public class TimeBomb : Piece
{
	public int TurnsLeft { get; set; }
}
