/*
 * Emit builds a fresh GameEvent and passes it to every subscriber; with none, nothing is created.
 */
using System;

public class GameEventManager
{
	public event Action<GameEvent> OnGameEvent;

	public void Emit(GameEventType type, object context = null, int value = 0)
	{
		if (OnGameEvent != null)
			OnGameEvent(new GameEvent { type = type, context = context, value = value });
	}
}
