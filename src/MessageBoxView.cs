public class MessageBoxView : UIView
{
}
