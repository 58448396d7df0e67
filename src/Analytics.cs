/*
 * Each method records one named event through the DeltaDNA SDK's shared instance, passing its
 * arguments as event parameters under fixed keys. View events report a view's name when it is
 * shown, and its name, result and extra text when it is closed. Registration also sends the user's
 * Facebook id.
 */
using System.Collections.Generic;
using DeltaDNA;

public class Analytics
{
	public void LogUserRegistered(bool isNewUser, FacebookUser me)
	{
		DDNA.Instance.RecordEvent("userRegistered", new Dictionary<string, object> { { "isNewUser", isNewUser }, { "facebookId", me.Id } });
	}

	public void LogChallengeChestOpened(int rank)
	{
		DDNA.Instance.RecordEvent("challengeChestOpened", new Dictionary<string, object> { { "rank", rank } });
	}

	public void LogViewShown(string viewName)
	{
		DDNA.Instance.RecordEvent("viewShown", new Dictionary<string, object> { { "viewName", viewName } });
	}

	public void LogViewClosed(string viewName, string result, string extra)
	{
		DDNA.Instance.RecordEvent("viewClosed", new Dictionary<string, object> { { "viewName", viewName }, { "result", result }, { "extra", extra } });
	}

	public void LogJukeBoxTrackPlayed(string songName)
	{
		DDNA.Instance.RecordEvent("jukeboxTrackPlayed", new Dictionary<string, object> { { "songName", songName } });
	}
}
