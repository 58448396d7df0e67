public class MapView : UIView
{
}
