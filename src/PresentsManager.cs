/// <summary>
/// Presents: a move that clears PRESENT_MOVE_SIZE pieces or more earns one, dropped in by the refills
/// that follow (GameSession.PresentsToDrop). The explanation is shown once per player.
/// </summary>
public class PresentsManager
{
	const int PRESENT_MOVE_SIZE = 10;

	public PresentsManager(GameEventManager gameEventManager)
	{
		gameEventManager.OnGameEvent += HandleGameEvent;
	}

	public bool HasSeenExplanation
	{
		get { return Director.UserSettingsManager.HasSeenPresentsExplanation; }
		set
		{
			Director.UserSettingsManager.HasSeenPresentsExplanation = value;
			Director.UserSettingsManager.Save();
		}
	}

	void HandleGameEvent(GameEvent e)
	{
		if (e.type == GameEventType.ClearedTilesInOneMove && e.value >= PRESENT_MOVE_SIZE)
		{
			Director.Session.PresentsToDrop++;
		}
	}
}
