using System;
using System.Collections;

public class CloudClient
{
	private readonly FacebookClient facebookClient;

	public CloudClient(FacebookClient facebookClient)
	{
		this.facebookClient = facebookClient;
	}

	public event Action FriendsAndSettingsSynced;

	public CloudDevice CachedDevice { get; private set; }
	public bool HasValidUser { get { throw new NotImplementedException(); } }

	public void ClearCachedAndPersistedUserData()
	{
		throw new NotImplementedException();
	}

	public IEnumerator UpdateRegistrationCr()
	{
		throw new NotImplementedException();
	}

	public PublicUserSettings GetSettingsForCloudUser(CloudUser user)
	{
		throw new NotImplementedException();
	}
}
