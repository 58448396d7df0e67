/// <summary>
/// Declares no members and holds neither state nor behaviour.
/// </summary>
public class RemoteNotificationManager
{
}
