using Xunit;

public class StartTests
{
	[Fact]
	public void LaunchSyncRegistersTheDeviceAndFetchesConfigurationAndBundles()
	{
		TestGame.Boot();
		Assert.Null(Director.CloudClient.CachedDevice);
		Assert.False(Director.ConfigurationManager.Config.DiscoDucks.Enabled);
		TestGame.Run(1);

		Assert.False(Director.FacebookClient.IsSessionValid);
		Assert.False(Director.CloudClient.HasValidUser);
		Assert.Equal("device-1", Director.CloudClient.CachedDevice.DeviceId);
		Assert.True(Director.ConfigurationManager.Config.DiscoDucks.Enabled);
		Assert.Equal(1, Director.ConfigurationManager.Config.Challenge.PeriodId);
		Assert.Equal(System.DateTime.MinValue, Director.ConfigurationManager.Config.Challenge.GetExpirationDateForVersion(Director.ChallengeManager.ChallengeVersion));
		Assert.Contains(AssetBundleManager.LEVEL_DATABASE_BUNDLE_ID, Director.AssetBundleManager.AvailableAssetBundles.Keys);
		Assert.True(Director.AssetBundleManager.HasPendingNewLevelDatabaseBundle);
	}

	[Fact]
	public void ShowingTheMapAfterASyncSwapsInTheDownloadedLevelDatabase()
	{
		TestGame.Boot();
		TestGame.Run(1);
		Director.Views.FadeAndSwitchView<MapView>();

		Assert.False(Director.AssetBundleManager.HasPendingNewLevelDatabaseBundle);
		Assert.Equal(5, Director.LevelDatabase.levels.Count);
		Assert.Equal(20, Director.Levels.GetLevel(0).limit);
		Assert.Equal(new[] { 4 }, Director.MapViewSetup.gateLevels);
		Assert.Equal("leveldatabase-android-2.assetbundle", Director.LevelDatabase.AssetBundleFilename);
	}
}
