using System;

public static class FacebookUtils
{
	public static bool IsLoggedInAndUserRegistered { get { throw new NotImplementedException(); } }
}
