/*
 * Serializable jukebox song data: ids, names, the level range and the stars needed, plus two
 * comparisons on minLevelNumber for List.Sort.
 */
using System;

[Serializable]
public class JukeboxEntry
{
	public string songId;
	public string songBand;
	public string songName;
	public int minLevelNumber;
	public int maxLevelNumber;
	public int requiredStars;
	public bool downloadIndividually;

	public int SortByLevelDescending(JukeboxEntry x, JukeboxEntry y)
	{
		return y.minLevelNumber.CompareTo(x.minLevelNumber);
	}

	public int SortByLevelAscending(JukeboxEntry x, JukeboxEntry y)
	{
		return x.minLevelNumber.CompareTo(y.minLevelNumber);
	}
}
