public class NoMoreLivesView : UIView
{
}
