public class FacebookSelectFriendsAndRequestView : UIView
{
	public enum RequestType
	{
		ChallengeHelp
	}
}
