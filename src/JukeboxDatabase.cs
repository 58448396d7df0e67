/*
 * Holds the jukebox song entries, the default multitracks and a runtime list of multitracks that
 * grows through AddMultiTrack. PersistableState gives the per-song saved data the shape
 * JsonSerialization reads and writes.
 */
using System.Collections.Generic;
using UnityEngine;

public class JukeboxDatabase : ScriptableObject
{
	public class PersistedJukeboxData
	{
		[JsonSerializable("unlocked")]
		public bool unlocked { get; set; }
		[JsonSerializable("listened")]
		public bool listened { get; set; }
		[JsonSerializable("bonusStars")]
		public int bonusStars { get; set; }
		[JsonSerializable("animatedStars")]
		public int animatedStars { get; set; }
	}

	public class PersistableState
	{
		[JsonSerializable("items", JsonOption.Container, typeof(PersistedJukeboxData))]
		public Dictionary<string, PersistedJukeboxData> JukeboxItems { get; set; } = new Dictionary<string, PersistedJukeboxData>();
	}

	public List<JukeboxEntry> entries = new List<JukeboxEntry>();
	public List<MultiTrack> defaultMultiTracks = new List<MultiTrack>();

	/// <summary>
	/// GetMultiTracks hands out this list itself, so changes made by callers show up here and in
	/// HasSoundBundleLoaded.
	/// </summary>
	private List<MultiTrack> multiTracks = new List<MultiTrack>();

	/// <summary>
	/// True once every song that is not downloaded on its own has its track in the active list.
	/// </summary>
	public bool HasSoundBundleLoaded
	{
		// With no entries at all, TrueForAll returns true, so the bundle counts as loaded.
		get { return entries.TrueForAll(e => e.downloadIndividually || multiTracks.Exists(t => t.Id == e.songId)); }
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
