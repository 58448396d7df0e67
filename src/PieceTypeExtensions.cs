/// <summary>
/// Tells whether a piece type carries a colour: the eight listed types answer true, and every other
/// type answers false.
/// </summary>
public static class PieceTypeExtensions
{
	public static bool HasColor(this PieceType t)
	{
		switch (t)
		{
			case PieceType.Normal:
			case PieceType.PowerBee:
			case PieceType.TimeBomb:
			case PieceType.BombExtraMove:
			case PieceType.Present:
			case PieceType.FrozenBabee:
			case PieceType.WarBee:
			case PieceType.Flower:
				return true;
			default:
				return false;
		}
	}
}
