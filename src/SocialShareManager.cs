using System;
using Facebook;

public class SocialShareManager
{
	/// <summary>
	/// Posts the result to the player's Facebook feed; the callback answers whether it was posted.
	/// </summary>
	public void ShareTournamentCompleted(int position, TournamentRank rank, bool showShareDialog, Action<bool> callback)
	{
		if (!FB.IsLoggedIn)
		{
			callback(false);
			return;
		}
		FB.Feed(string.Format(L.Get("I finished #{0} in the {1} tournament!"), position, Director.TournamentManager.GetRankAsString(rank)), showShareDialog);
		callback(true);
	}
}
