/*
 * The constructor restores the in-use bundle info and reloads that bundle on the fiber pool.
 * LoadAvailableAssetBundlesCr then fetches the server's bundle list and loads the level database
 * only when its version is higher. A loaded bundle waits until ConsumePendingLevelDatabaseBundle
 * takes it, and a second call returns null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The level database bundle in use (PlayerPrefs, none = the shipped database at version 0) is loaded
/// again from the download cache at start and waits, like a newly downloaded one, until it is consumed.
/// </summary>
public class AssetBundleManager : AssetBundleManagerBase
{
	public const string LEVEL_DATABASE_BUNDLE_ID = "leveldatabase";
	private const string PREFS_KEY = "LevelDatabaseBundleInUse";

	private AssetBundleInfo levelDatabaseInUse;
	private LevelDatabaseBundle pendingLevelDatabaseBundle;

	public AssetBundleManager(CloudClient cloudClient)
	{
		// With no saved entry, "{}" gives an info with a null URL and version 0, so nothing loads
		// here and any server version above 0 counts as newer.
		levelDatabaseInUse = JsonSerializer.Deserialize<AssetBundleInfo>(PlayerPrefs.GetString(PREFS_KEY, "{}"));
		if (levelDatabaseInUse.URL != null)
			FiberCtrl.Pool.Run(LoadLevelDatabaseBundleCr(levelDatabaseInUse), true);
	}

	public Dictionary<string, AssetBundleInfo> AvailableAssetBundles { get; private set; } = new Dictionary<string, AssetBundleInfo>();
	public bool HasPendingNewLevelDatabaseBundle { get { return pendingLevelDatabaseBundle != null; } }

	public LevelDatabaseBundle ConsumePendingLevelDatabaseBundle()
	{
		LevelDatabaseBundle bundle = pendingLevelDatabaseBundle;
		pendingLevelDatabaseBundle = null;
		return bundle;
	}

	public IEnumerator LoadAvailableAssetBundlesCr()
	{
		yield return TactileRequest.Send("getAssetBundles", new object(), response => AvailableAssetBundles = response.Deserialize<Dictionary<string, AssetBundleInfo>>(JsonSerializerOptions.Web));
		if (AvailableAssetBundles.TryGetValue(LEVEL_DATABASE_BUNDLE_ID, out AssetBundleInfo info) && info.Version > levelDatabaseInUse.Version)
			yield return LoadLevelDatabaseBundleCr(info);
	}

	private IEnumerator LoadLevelDatabaseBundleCr(AssetBundleInfo info)
	{
		using (WWW www = WWW.LoadFromCacheOrDownload(info.URL, info.Version))
		{
			yield return www;
			// A failed download leaves both the pending bundle and the in-use info unchanged, so
			// the next list fetch tries the same version again.
			if (www.error != null)
				yield break;
			pendingLevelDatabaseBundle = (LevelDatabaseBundle)www.assetBundle.mainAsset;
			pendingLevelDatabaseBundle.levelDatabase.AssetBundleInfo = info;
			// Unload(false) frees the bundle's files but keeps the level database object that was
			// just taken from it.
			www.assetBundle.Unload(false);
		}
		// The in-use info is saved only after a successful load, so a restart reloads only a
		// bundle that loaded before.
		levelDatabaseInUse = info;
		PlayerPrefs.SetString(PREFS_KEY, JsonSerializer.Serialize(info));
	}
}
