/// <summary>
/// Empty type with no fields, properties or methods.
/// </summary>
public class FacebookNotificationManager
{
}
