/*
 * ViewLoad takes the song map and the last played song id from its parameters. It lays out one
 * copy of the template per song under songsPivot and gives each copy a label. SongClicked later
 * matches the clicked button's name against the same map, and Escape or the back button closes the
 * view.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One button per song in the order given, named after its song id. Closes with the id of an
/// unlocked song when it is clicked, or with "0" to leave.
/// </summary>
public class JukeboxListView : UIView
{
	public GameObject songsPivot;
	public GameObject songTemplate;
	public float songSpacing = 90f;

	private Dictionary<JukeboxEntry, JukeboxDatabase.PersistedJukeboxData> songs;

	protected override void ViewLoad(object[] parameters)
	{
		songs = (Dictionary<JukeboxEntry, JukeboxDatabase.PersistedJukeboxData>)parameters[0];
		string lastPlayedSongId = (string)parameters[1];
		int i = 0;
		foreach (KeyValuePair<JukeboxEntry, JukeboxDatabase.PersistedJukeboxData> song in songs)
		{
			GameObject button = (GameObject)Instantiate(songTemplate);
			button.name = song.Key.songId;
			button.transform.parent = songsPivot.transform;
			// Each song sits songSpacing below the one before; with 90, the third song is at y =
			// -180.
			button.transform.localPosition = new Vector3(0f, -songSpacing * i++, 0f);
			button.SetActive(true);
			// The last played song gets a note prefix. A locked song shows the stars and level
			// range it needs, and an unlocked song not yet listened to is marked new.
			string text = (song.Key.songId == lastPlayedSongId ? "♪ " : "") + song.Key.songBand + " - " + song.Key.songName;
			if (!song.Value.unlocked)
			{
				text += " " + string.Format(L.Get("(locked: {0} stars in levels {1}-{2})"), song.Key.requiredStars, song.Key.minLevelNumber, song.Key.maxLevelNumber);
			}
			else if (!song.Value.listened)
			{
				text += " " + L.Get("(new)");
			}
			button.GetComponent<UILabel>().text = text;
		}
	}

	private void Update()
	{
		if (UIViewManager.Instance.IsEscapeKeyDownAndAvailable(gameObject.layer))
		{
			Close("0");
		}
	}

	private void SongClicked(UIEvent e)
	{
		foreach (KeyValuePair<JukeboxEntry, JukeboxDatabase.PersistedJukeboxData> song in songs)
		{
			// Only an unlocked song closes the view, so clicks on locked songs do nothing.
			if (song.Key.songId == e.sender.name && song.Value.unlocked)
			{
				Close(song.Key.songId);
			}
		}
	}

	private void BackClicked(UIEvent e)
	{
		Close("0");
	}
}
