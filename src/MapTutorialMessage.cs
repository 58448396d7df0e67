public class MapTutorialMessage : UIView
{
}
