/// <summary>
/// Create always returns a GooglePlayGameServiceClient, passing both flags on.
/// </summary>
public abstract class GameServiceClientBase
{
	public static GameServiceClientBase Create(bool useCloudSave, bool autoSignIn)
	{
		return new GooglePlayGameServiceClient(useCloudSave, autoSignIn);
	}
}
