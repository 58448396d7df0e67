/*
 * Caches the level count and the gate level list, read at construction and again on UpdateData,
 * and remembers whether engagement has already been requested.
 */
using System.Collections.Generic;

public class MapViewManager
{
	public MapViewManager()
	{
		UpdateData();
	}

	public int NumberOfLevels { get; private set; }
	public List<int> GateLevels { get; private set; }
	public bool HasRequestedEngagement { get; set; }

	public void UpdateData()
	{
		NumberOfLevels = Director.LevelDatabase.levels.Count;
		GateLevels = Director.MapViewSetup.gateLevels;
	}
}
