/// <summary>
/// Booster kinds; unknown reward strings map to None.
/// </summary>
public enum Booster
{
	None,
	PowerBee,
	PainterBee,
	RotatorBee,
	QueenBee,
	BomberBee
}
