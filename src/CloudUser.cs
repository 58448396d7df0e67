public class CloudUser
{
	public string FacebookId { get; set; }
}
