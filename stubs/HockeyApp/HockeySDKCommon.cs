// Stand-in for the HockeyApp crash-reporting SDK: init is recorded.
public static class HockeySDKCommon
{
	public static bool Initialized { get; private set; }

	public static void init()
	{
		Initialized = true;
	}
}
