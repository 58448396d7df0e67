/// <summary>
/// One emitted event: its type, optional context object and integer value.
/// </summary>
public class GameEvent
{
	public GameEventType type;
	public object context;
	public int value;
}
