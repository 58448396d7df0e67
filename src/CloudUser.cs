public class CloudUser
{
	public string UserId { get; set; }
	public string FacebookId { get; set; }
	public PublicUserSettings PublicSettings { get; set; }
}
