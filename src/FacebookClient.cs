/*
 * Wraps the FB calls: it initializes on construction, logs in, and refreshes data. A refresh
 * stores the user's own profile JSON in PlayerPrefs under FacebookMe, replaces the cached friend
 * list, and turns app requests into FacebookRequestData that it hands to the director's
 * FacebookRequestManager. CachedMe deserializes the stored JSON with web (camelCase) naming on
 * every read.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Facebook;
using UnityEngine;

public class FacebookClient
{
	private const string ME_KEY = "FacebookMe";

	public FacebookClient(string appId, string appNamespace, string urlSuffix, string redirectUrl, string openGraphVersion)
	{
		FB.Init(appId);
	}

	public bool IsInitialized { get { return FB.IsInitialized; } }
	public bool IsSessionValid { get { return FB.IsLoggedIn; } }
	/// <summary>
	/// With nothing stored, the default "null" deserializes to a null user.
	/// </summary>
	public FacebookUser CachedMe { get { return JsonSerializer.Deserialize<FacebookUser>(PlayerPrefs.GetString(ME_KEY, "null"), JsonSerializerOptions.Web); } }
	public List<FacebookUser> CachedFriends { get; private set; } = new List<FacebookUser>();

	public void Login()
	{
		FB.Login();
	}

	/// <summary>Refreshes me and the friends, and hands the incoming requests to the FacebookRequestManager.</summary>
	public IEnumerator Update()
	{
		PlayerPrefs.SetString(ME_KEY, FB.API("me"));
		CachedFriends = JsonSerializer.Deserialize<List<FacebookUser>>(FB.API("me/friends"), JsonSerializerOptions.Web);
		var requests = new List<FacebookRequestData>();
		// Each request's data field becomes its type, and from.id its sender.
		foreach (JsonNode request in JsonNode.Parse(FB.API("me/apprequests")).AsArray())
			requests.Add(new FacebookRequestData { RequestId = (string)request["id"], RequestType = (string)request["data"], RequestSenderFacebookId = (string)request["from"]["id"] });
		Director.FacebookRequestManager.HandleRequests(requests);
		// The whole refresh runs on the first MoveNext; nothing is yielded.
		yield break;
	}
}
