/// <summary>
/// Kinds of collected objective; each name is also the sprite name.
/// </summary>
public enum CollectedObjectiveAnimationType
{
	Honey
}
