using System;

public class PresentsManager
{
	private readonly GameEventManager gameEventManager;

	public PresentsManager(GameEventManager gameEventManager)
	{
		this.gameEventManager = gameEventManager;
	}

	public bool HasSeenExplanation { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
}
