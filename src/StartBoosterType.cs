/// <summary>
/// Boosters that can be picked before a level; None, zero, means no booster.
/// </summary>
public enum StartBoosterType
{
	None = 0,
	PowerBee,
	PainterBee
}
