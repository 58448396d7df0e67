public static class L
{
	public static string Get(string key)
	{
		throw new System.NotImplementedException();
	}
}
