public class FacebookRequestData
{
	public string RequestType { get; set; }
	public string RequestSenderFacebookId { get; set; }
}
