using UnityEngine;

/// <summary>
/// This ScriptableObject is the one that gets packaged into the level asset bundle.  It holds
/// the LevelDatabase and the MapViewSetup.
/// </summary>
[System.Serializable]
public class LevelDatabaseBundle : ScriptableObject
{
	/// <summary>
	/// Carries the level data and map layout together in one bundle.
	/// </summary>
	public LevelDatabase levelDatabase;
	public MapViewSetup mapViewSetup;
}
