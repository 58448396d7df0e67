using System;
using System.Collections.Generic;
using UnityEngine;

public class JukeboxDatabase : ScriptableObject
{
	public class PersistedJukeboxData
	{
		public bool unlocked;
		public bool listened;
		public int bonusStars;
		public int animatedStars;
	}

	public class PersistableState
	{
		public PersistableState()
		{
			JukeboxItems = new Dictionary<string, PersistedJukeboxData>();
		}

		public Dictionary<string, PersistedJukeboxData> JukeboxItems { get; set; }
	}

	public List<JukeboxEntry> entries = new List<JukeboxEntry>();
	public List<MultiTrack> defaultMultiTracks = new List<MultiTrack>();

	private List<MultiTrack> multiTracks = new List<MultiTrack>();

	public bool HasSoundBundleLoaded
	{
		get { throw new NotImplementedException(); }
	}

	public List<MultiTrack> GetMultiTracks()
	{
		return multiTracks;
	}

	public void AddMultiTrack(MultiTrack track)
	{
		multiTracks.Add(track);
	}
}
