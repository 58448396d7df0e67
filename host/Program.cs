// The host plays Unity's part: boots the game on the engine stand-in and drives it from commands.
public static class Program
{
	public static int Main(string[] args)
	{
		throw new System.NotImplementedException();
	}
}
