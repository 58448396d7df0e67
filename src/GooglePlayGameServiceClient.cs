public class GooglePlayGameServiceClient : GameServiceClientBase
{
	private readonly bool useCloudSave;
	private readonly bool autoSignIn;

	public GooglePlayGameServiceClient(bool useCloudSave, bool autoSignIn)
	{
		this.useCloudSave = useCloudSave;
		this.autoSignIn = autoSignIn;
	}
}
