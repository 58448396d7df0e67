public class CloudDevice
{
}
