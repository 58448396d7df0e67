public class MessageBoxLargeView : UIView
{
}
