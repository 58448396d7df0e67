using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The device and the cloud user (registered against the Facebook id) are persisted in PlayerPrefs; the
/// friends who play, with their public settings, are fetched on each registration update.
/// </summary>
public class CloudClient
{
	private const string DEVICE_KEY = "CloudDeviceId";
	private const string USER_KEY = "CloudUserId";

	private readonly FacebookClient facebookClient;

	public CloudClient(FacebookClient facebookClient)
	{
		this.facebookClient = facebookClient;
	}

	public event Action FriendsAndSettingsSynced;

	public CloudDevice CachedDevice { get; private set; }
	public string UserId { get { return PlayerPrefs.GetString(USER_KEY, null); } }
	public bool HasValidUser { get { return UserId != null; } }
	public List<CloudUser> CachedFriends { get; private set; } = new List<CloudUser>();

	public void ClearCachedAndPersistedUserData()
	{
		PlayerPrefs.DeleteKey(USER_KEY);
		CachedFriends = new List<CloudUser>();
	}

	/// <summary>Registers the cloud user when logged in to Facebook, then the device, then fetches the friends.</summary>
	public IEnumerator UpdateRegistrationCr()
	{
		if (facebookClient.IsSessionValid && !HasValidUser)
			yield return TactileRequest.Send("registerUser", new { facebookId = facebookClient.CachedMe.Id }, response => PlayerPrefs.SetString(USER_KEY, (string)response["userId"]));
		yield return TactileRequest.Send("registerDevice", new { deviceId = PlayerPrefs.GetString(DEVICE_KEY, null), userId = UserId }, response =>
		{
			CachedDevice = new CloudDevice { DeviceId = (string)response["deviceId"] };
			PlayerPrefs.SetString(DEVICE_KEY, CachedDevice.DeviceId);
		});
		if (HasValidUser)
			yield return TactileRequest.Send("getUsers", new { facebookIds = facebookClient.CachedFriends.ConvertAll(f => f.Id) }, response =>
			{
				CachedFriends = response.Deserialize<List<CloudUser>>(JsonSerializerOptions.Web);
				FriendsAndSettingsSynced?.Invoke();
			});
	}

	public PublicUserSettings GetSettingsForCloudUser(CloudUser user)
	{
		return user.PublicSettings;
	}
}
