/// <summary>
/// Built by GameServiceClientBase.Create; its constructor keeps neither flag.
/// </summary>
public class GooglePlayGameServiceClient : GameServiceClientBase
{
	public GooglePlayGameServiceClient(bool useCloudSave, bool autoSignIn)
	{
	}
}
