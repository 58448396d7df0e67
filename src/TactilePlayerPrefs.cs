public static class TactilePlayerPrefs
{
	public static bool GetBool(string key, bool defaultValue)
	{
		throw new System.NotImplementedException();
	}

	public static void SetBool(string key, bool value)
	{
		throw new System.NotImplementedException();
	}
}
