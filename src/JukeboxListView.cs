public class JukeboxListView : UIView
{
}
