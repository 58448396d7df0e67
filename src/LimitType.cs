/// <summary>
/// The unit a limit is counted in: moves or seconds.
/// </summary>
public enum LimitType
{
	Moves,
	Seconds
}
