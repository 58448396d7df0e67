/// <summary>
/// How GameSession judges a level won: points, jars or honey.
/// </summary>
public enum GoalType
{
	Points,
	CollectJars,
	RemoveHoney
}
