using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void LaunchSyncRegistersTheDeviceAndFetchesConfigurationAndBundles()
	{
		TestGame.Boot();
		// Before the first frame there is no device, and DiscoDucks is still off.
		Assert.Null(Director.CloudClient.CachedDevice);
		Assert.False(Director.ConfigurationManager.Config.DiscoDucks.Enabled);
		TestGame.Run(1);

		// One second registers the device and fetches the configuration, with no Facebook session.
		Assert.False(Director.FacebookClient.IsSessionValid);
		Assert.False(Director.CloudClient.HasValidUser);
		Assert.Equal("device-1", Director.CloudClient.CachedDevice.DeviceId);
		Assert.True(Director.ConfigurationManager.Config.DiscoDucks.Enabled);
		Assert.Equal(1, Director.ConfigurationManager.Config.Challenge.PeriodId);
		// The current challenge version has no expiration date set.
		Assert.Equal(System.DateTime.MinValue, Director.ConfigurationManager.Config.Challenge.GetExpirationDateForVersion(Director.ChallengeManager.ChallengeVersion));
		Assert.Contains(AssetBundleManager.LEVEL_DATABASE_BUNDLE_ID, Director.AssetBundleManager.AvailableAssetBundles.Keys);
		// The downloaded level database bundle is held as pending until the map is shown.
		Assert.True(Director.AssetBundleManager.HasPendingNewLevelDatabaseBundle);
	}

	[Fact]
	public void ShowingTheMapAfterASyncSwapsInTheDownloadedLevelDatabase()
	{
		TestGame.Boot();
		TestGame.Run(1);
		// Switching to MapView applies the pending bundle: 16 levels, with a gate at 4.
		Director.Views.FadeAndSwitchView<MapView>();

		Assert.False(Director.AssetBundleManager.HasPendingNewLevelDatabaseBundle);
		Assert.Equal(16, Director.LevelDatabase.levels.Count);
		Assert.Equal(20, Director.Levels.GetLevel(0).limit);
		Assert.Equal(new[] { 4 }, Director.MapViewSetup.gateLevels);
		Assert.Equal("leveldatabase-android-2.assetbundle", Director.LevelDatabase.AssetBundleFilename);
	}

	[Fact]
	public void ResumeRunsAFullSyncAgainOnceNoLevelIsPlaying()
	{
		TestGame.Boot();
		TestGame.Run(1);
		Assert.True(Director.HasSyncedFullThisSession);

		// While Playing, a resume clears the full-sync flag and the sync stays in progress. It
		// completes only after the state returns to InActive.
		Director.Session.SetState(GameSession.SessionState.Playing);
		ActivityManager.RaiseResume();
		TestGame.Run(2);
		Assert.False(Director.HasSyncedFullThisSession);
		Assert.True(Director.SyncCloudInProgress);

		Director.Session.SetState(GameSession.SessionState.InActive);
		TestGame.Run(1);
		Assert.True(Director.HasSyncedFullThisSession);
		Assert.False(Director.SyncCloudInProgress);
	}

	[Fact]
	public void FocusRealignsTheOrientationFromTheDeviceRotation()
	{
		TestGame.Boot();
		// Starts in Portrait. Gaining focus realigns the orientation to the device rotation, which
		// is LandscapeRight here.
		Screen.orientation = ScreenOrientation.Portrait;
		ActivityManager.RaiseWindowFocusChanged(true);
		Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
	}
}
