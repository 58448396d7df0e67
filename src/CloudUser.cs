/// <summary>
/// A friend known to the cloud, with a Facebook id and public settings.
/// </summary>
public class CloudUser
{
	public string FacebookId { get; set; }
	public PublicUserSettings PublicSettings { get; set; }
}
