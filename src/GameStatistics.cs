public class GameStatistics
{
	private readonly GameEventManager gameEventManager;

	public GameStatistics(GameEventManager gameEventManager)
	{
		this.gameEventManager = gameEventManager;
	}
}
