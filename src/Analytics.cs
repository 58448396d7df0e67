using System;

public class Analytics
{
	public void LogUserRegistered(bool isNewUser, FacebookUser me)
	{
		throw new NotImplementedException();
	}

	public void LogChallengeChestOpened(int rank)
	{
		throw new NotImplementedException();
	}

	public void LogViewShown(string viewName)
	{
		throw new NotImplementedException();
	}

	public void LogViewClosed(string viewName, string result, string extra)
	{
		throw new NotImplementedException();
	}

	public void LogJukeBoxTrackPlayed(string songName)
	{
		throw new NotImplementedException();
	}
}
