/// <summary>
/// Filled by FacebookClient.Update: id, data field as type, and sender.
/// </summary>
public class FacebookRequestData
{
	public string RequestId { get; set; }
	public string RequestType { get; set; }
	public string RequestSenderFacebookId { get; set; }
}
