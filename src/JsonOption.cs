public enum JsonOption
{
	None,
	Container
}
