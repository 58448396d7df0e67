public class PlayWithFriendsView : UIView
{
}
