/*
 * Builds one entry per cached friend from friendTemplate, named by the friend's id, with a
 * portrait and a checkbox-style label. Clicking an entry toggles that id in the selected list and
 * redraws its label. Send issues one app request to all selected ids and closes with 1; Cancel
 * closes with 0.
 */
using System.Collections.Generic;
using System.Text.Json;
using Facebook;
using UnityEngine;

/// <summary>Lists the Facebook friends; the selected ones get the request (its data is the type's name in camelCase).</summary>
public class FacebookSelectFriendsAndRequestView : UIView
{
	public enum RequestType
	{
		ChallengeHelp
	}

	public UIFlowLayout friendList;
	public GameObject friendTemplate;

	private RequestType requestType;
	private List<string> selected = new List<string>();

	protected override void ViewLoad(object[] parameters)
	{
		requestType = (RequestType)parameters[0];
		foreach (FacebookUser friend in Director.FacebookClient.CachedFriends)
		{
			GameObject entry = (GameObject)Instantiate(friendTemplate);
			entry.name = friend.Id;
			entry.transform.parent = friendList.transform;
			entry.SetLayerRecursively(gameObject.layer);
			entry.GetComponentInChildren<FacebookPortrait>().Load(friend.Id);
			UpdateEntry(entry, friend.Name);
		}
		friendList.Layout();
	}

	private void UpdateEntry(GameObject entry, string friendName)
	{
		entry.GetComponentInChildren<UILabel>().text = (selected.Contains(entry.name) ? "[x] " : "[ ] ") + friendName;
	}

	private void FriendClicked(UIEvent e)
	{
		// Remove returns false when the id was not selected, so one call both tests and deselects.
		if (!selected.Remove(e.sender.name))
		{
			selected.Add(e.sender.name);
		}
		// The name is looked up again in the cache, since the entry keeps only the id as its name.
		UpdateEntry(e.sender, Director.FacebookClient.CachedFriends.Find(friend => friend.Id == e.sender.name).Name);
	}

	private void SendClicked(UIEvent e)
	{
		// With no selection nothing is sent, yet the view still closes with 1.
		if (selected.Count > 0)
		{
			// ChallengeHelp is sent as data "challengeHelp".
			FB.AppRequest(L.Get("Help me open the challenge chest!"), selected, JsonNamingPolicy.CamelCase.ConvertName(requestType.ToString()));
		}
		Close(1);
	}

	private void CancelClicked(UIEvent e)
	{
		Close(0);
	}
}
