public class GotPresentsView : UIView
{
}
