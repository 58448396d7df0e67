using System;

public static class TactileRequest
{
	private static Func<bool> isGamePlaying;
	private static float timeoutSeconds;
	private static int retries;

	public static void Configure(Func<bool> isGamePlaying, float timeoutSeconds, int retries)
	{
		TactileRequest.isGamePlaying = isGamePlaying;
		TactileRequest.timeoutSeconds = timeoutSeconds;
		TactileRequest.retries = retries;
	}
}
