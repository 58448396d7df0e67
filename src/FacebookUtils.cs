/// <summary>
/// True only with both a valid Facebook session and cloud user.
/// </summary>
public static class FacebookUtils
{
	public static bool IsLoggedInAndUserRegistered { get { return Director.FacebookClient.IsSessionValid && Director.CloudClient.HasValidUser; } }
}
