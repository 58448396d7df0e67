/*
 * Holds the lists of levels for the main map and the other modes, a table of the level at which
 * each booster unlocks, and the nested classes for per-level progress that are serialized to JSON.
 * PersistableState maps a level key to stars and points, and can merge or compare two saved
 * states. AssetBundleFilename uses the bundle info when it is set and otherwise builds the name
 * itself.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This ScriptableObject is the one that gets packaged into the level asset bundle.  Use it
/// like you would a manager (e.g. levelDatabase.levels[8]) and it contains an array of Level
/// ScriptableObjects under "levels" in the object tree.
/// </summary>
public class LevelDatabase : ScriptableObject
{
	public const int NO_LEVEL = -1;
	
	
	public List<Level> levels;
	
	public string spriteNameForTimer;
	
	/// <summary>
	/// Indexed by a StartBoosterType's integer value; each entry is the level number at which that
	/// booster unlocks.
	/// </summary>
	public List<int> boosterUnlocksAtLevel;

	public List<Level> tournamentLevels1;
	public List<Level> tournamentLevels2;
	public List<Level> tournamentLevels3;
	public List<Level> tournamentLevels4;
	public List<Level> tournamentLevels5;
	public List<Level> tournamentLevels6;
	public List<Level> coOpLevels1;
	public List<Level> coOpLevels2;
	public List<Level> coOpLevels3;
	public List<Level> coOpLevels4;
	public List<Level> coOpLevels5;
	public List<Level> coOpLevels6;
	public List<Level> coOpLevels7;
	public List<Level> coOpLevels8;
	public List<Level> coOpLevels9;
	public List<Level> coOpLevels10;
	public List<Level> coOpLevels11;
	public List<Level> coOpLevels12;
	public List<Level> coOpLevels13;
	public List<Level> coOpLevels14;
	public List<Level> coOpLevels15;
	public List<Level> coOpLevels16;
	public List<Level> coOpLevels17;
	public List<Level> coOpLevels18;
	
	/// <summary>
	/// Throws ArgumentOutOfRangeException if the booster's value is beyond the end of the table.
	/// </summary>
	public int GetUnlockLevelForBooster(StartBoosterType booster) { return boosterUnlocksAtLevel[ (int)booster ]; }
	/// <summary>
	/// Index 0 is never checked. Returns the first booster whose unlock level equals levelNum, or
	/// None. Example: the table [0, 5, 12] with levelNum 12 returns booster 2.
	/// </summary>
	public StartBoosterType GetBoosterUnlockingAt(int levelNum)
	{
		for (int booster = 1; booster < boosterUnlocksAtLevel.Count; booster++)
		{
			if (boosterUnlocksAtLevel[booster] == levelNum)
				return (StartBoosterType)booster;
		}
		
		return StartBoosterType.None;
	}
	
	public class PersistableState
	{
		public PersistableState()
		{
			Levels = new Dictionary<string, PersistedLevelData>();
		}

		/// <summary>
		/// Keys found only in other are added, sharing the same PersistedLevelData objects. For
		/// keys in both, points and stars each keep their maximum separately, so one merged entry
		/// can take points from one side and stars from the other. FarthestUnlockedOnMap is not
		/// merged.
		/// </summary>
		public void MergeOtherIntoThis(PersistableState other)
		{
			foreach (KeyValuePair<string, PersistedLevelData> otherLevelPair in other.Levels)
			{
				if (!Levels.ContainsKey(otherLevelPair.Key))
					Levels.Add(otherLevelPair.Key, otherLevelPair.Value);
				else
				{
					Levels[otherLevelPair.Key].points = Mathf.Max(otherLevelPair.Value.points, Levels[otherLevelPair.Key].points);
					Levels[otherLevelPair.Key].numStars = Mathf.Max(otherLevelPair.Value.numStars, Levels[otherLevelPair.Key].numStars);
				}
			}
		}
		
		/// <summary>
		/// Equal counts plus every key of other being present means both hold the same keys. Only
		/// points and stars are compared, and FarthestUnlockedOnMap is ignored.
		/// </summary>
		public bool DataEqual(PersistableState other)
		{
			if (Levels.Count != other.Levels.Count)
				return false;

			foreach (KeyValuePair<string, PersistedLevelData> otherLevelPair in other.Levels)
			{
				if (!Levels.ContainsKey(otherLevelPair.Key))
					return false;

				if (Levels[otherLevelPair.Key].points != otherLevelPair.Value.points) return false;
				if (Levels[otherLevelPair.Key].numStars != otherLevelPair.Value.numStars) return false;
			}

			return true;
		}

		/// <summary>
		/// Serialized as a container under the "levels" key, with PersistedLevelData as the element
		/// type.
		/// </summary>
		[JsonSerializable("levels", JsonOption.Container, typeof(PersistedLevelData))]
		public Dictionary<string, PersistedLevelData> Levels { get; set; }

		[JsonSerializable("map")]
		public int FarthestUnlockedOnMap { get; set; }
	}
	
	public class PersistedLevelData
	{
		public PersistedLevelData() {}

		[JsonSerializable("stars")]
		public int numStars { get; set; }
		
		[JsonSerializable("points")]
		public int points { get; set; }
	}
	
	public AssetBundleManagerBase.AssetBundleInfo AssetBundleInfo { get; set; }
	public string AssetBundleFilename
	{
		get {
			if (AssetBundleInfo != null)
				return AssetBundleInfo.Filename;

			// Without bundle info the platform is always "android", giving a name of the form
			// bundle id, "-android-", bundle version, ".assetbundle".
			string platform = "android";
			
			return AssetBundleManager.LEVEL_DATABASE_BUNDLE_ID + "-" + platform + "-" + SystemInfoHelper.BundleVersion + ".assetbundle";
		}
	}
}
