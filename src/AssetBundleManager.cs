using System;
using System.Collections;
using System.Collections.Generic;

public class AssetBundleManager : AssetBundleManagerBase
{
	public const string LEVEL_DATABASE_BUNDLE_ID = "leveldatabase";

	private readonly CloudClient cloudClient;

	public AssetBundleManager(CloudClient cloudClient)
	{
		this.cloudClient = cloudClient;
	}

	public Dictionary<string, AssetBundleInfo> AvailableAssetBundles { get; private set; } = new Dictionary<string, AssetBundleInfo>();
	public bool HasPendingNewLevelDatabaseBundle { get { throw new NotImplementedException(); } }

	public LevelDatabaseBundle ConsumePendingLevelDatabaseBundle()
	{
		throw new NotImplementedException();
	}

	public IEnumerator LoadAvailableAssetBundlesCr()
	{
		throw new NotImplementedException();
	}
}
