public class FillSpot : Piece
{
	public int TurnsLeft { get; private set; }
}
