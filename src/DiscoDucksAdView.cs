public class DiscoDucksAdView : UIView
{
}
