/// <summary>
/// The option a JsonSerializable attribute can carry, here with the single value Container.
/// </summary>
public enum JsonOption
{
	Container
}
