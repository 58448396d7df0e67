/// <summary>
/// Fixed ids and settings for the Facebook login, the feedback site and the push service, read by
/// other code.
/// </summary>
public static class Constants
{
	public const string USERVOICE_SITE = "hexgame.uservoice.com";
	public const string FACEBOOK_APP_ID = "100000000000001";
	public const string FACEBOOK_APP_NAMESPACE = "hexgame";
	public const string FACEBOOK_URL_SUFFIX = "hexgame";
	public const string FACEBOOK_REDIRECT_URL = "https://www.facebook.com/connect/login_success.html";
	public const string FACEBOOK_OPENGRAPH_VERSION = "v2.0";
	public const string ONESIGNAL_APP_ID = "00000000-0000-0000-0000-000000000001";
}
