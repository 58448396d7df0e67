/// <summary>
/// Six hex cell sides, indexed 0 to 5 in the order declared.
/// </summary>
public enum Direction
{
	Up,
	UpRight,
	DownRight,
	Down,
	DownLeft,
	UpLeft
}
