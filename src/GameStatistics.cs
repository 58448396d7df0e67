/// <summary>
/// Its constructor takes a GameEventManager; the class keeps no state.
/// </summary>
public class GameStatistics
{
	public GameStatistics(GameEventManager gameEventManager)
	{
	}
}
