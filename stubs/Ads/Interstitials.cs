// Stand-in for the ad network's interstitial SDK: an interstitial request is recorded and reported loaded; nothing is shown.
using System.Collections.Generic;

public static class Interstitials
{
	static readonly List<string> requested = new List<string>();

	public static void Request(string placement)
	{
		requested.Add(placement);
	}

	public static bool IsLoaded(string placement)
	{
		return requested.Contains(placement);
	}
}
