using System;

public class SocialShareManager
{
	public void ShareTournamentCompleted(int position, TournamentRank rank, bool showShareDialog, Action<bool> callback)
	{
		throw new NotImplementedException();
	}
}
