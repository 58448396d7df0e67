/// <summary>
/// Stores the app id passed to its constructor and has no other behaviour.
/// </summary>
public class OneSignalManager
{
	private readonly string appId;

	public OneSignalManager(string appId)
	{
		this.appId = appId;
	}
}
