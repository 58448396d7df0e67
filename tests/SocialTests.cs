/*
 * Logs a booted game in, syncs it with the cloud and checks the results: user registration, the
 * merge of local level progress with stored cloud settings, pruning of key requests around the map
 * gate, and a leaderboard of friends' scores. SetProgress saves at once, so the sync sees the
 * local progress.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class SocialTests
{
	static void SetProgress(string levelId, int stars, int points)
	{
		Director.UserSettingsManager.LevelProgress.Levels[levelId] = new LevelDatabase.PersistedLevelData { numStars = stars, points = points };
		Director.UserSettingsManager.Save();
	}

	static void LogInAndSync()
	{
		Director.FacebookClient.Login();
		Director.SyncCloudClient();
		TestGame.Run(2);
	}

	[Fact]
	public void LoggedInSyncRegistersTheUserAndMergesTheCloudSettings()
	{
		string data = TestGame.Boot();
		TestGame.Run(1);
		SetProgress("0", 3, 3000);
		LogInAndSync();

		Assert.True(FacebookUtils.IsLoggedInAndUserRegistered);
		Assert.Equal("user-3", Director.CloudClient.UserId);
		var levels = Director.UserSettingsManager.LevelProgress.Levels;
		// Local level 0 at 3000 points survives the merge, the cloud adds levels 1 and 2, and the
		// unlocked level becomes 3.
		Assert.Equal(new[] { "0", "1", "2" }, levels.Keys.OrderBy(k => k));
		Assert.Equal(3000, levels["0"].points);
		Assert.Equal(3, levels["1"].numStars);
		Assert.Equal(3, Director.UserSettingsManager.LatestUnlockedLevel);
		// The merged settings are uploaded to state.json in the Cloud folder of the data path,
		// under the user's id.
		JsonNode uploaded = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "Cloud", "state.json")))["users"]["user-3"]["settings"]["levelProgress"]["levels"];
		Assert.Equal(3000, (int)uploaded["0"]["points"]);
		Assert.Equal(new[] { "1001", "1002" }, Director.CloudClient.CachedFriends.Select(f => f.FacebookId));
	}

	[Fact]
	public void KeyRequestsArePrunedWhileTheGateIsInactive()
	{
		TestGame.Boot();
		TestGame.Run(1);
		LogInAndSync();

		// With the gate inactive, only req-4 and req-5 remain and no gate keys are stored.
		Assert.Equal(new[] { "req-4", "req-5" }, Director.FacebookRequestManager.Requests.Select(r => r.RequestId));
		Assert.Empty(Director.UserSettingsManager.GateKeys);
	}

	[Fact]
	public void KeyRequestsAreKeptWhileTheGateIsActiveUnlessTheSenderGaveAKey()
	{
		TestGame.Boot();
		TestGame.Run(1);
		int gateLevelNr = Director.MapViewSetup.gateLevels[0];
		// Progress on the level before the gate, with that level unlocked, makes the gate active.
		SetProgress((gateLevelNr - 1).ToString(), 1, 500);
		Director.UserSettingsManager.LatestUnlockedLevel = gateLevelNr - 1;
		Assert.True(Director.GateManager.IsGateActive);
		LogInAndSync();

		// Only req-2 is dropped, and 1001 counts as a key giver while 1003 does not.
		Assert.Equal(new[] { "req-1", "req-3", "req-4", "req-5" }, Director.FacebookRequestManager.Requests.Select(r => r.RequestId));
		Assert.True(Director.GateManager.IsUserAlreadyAGateKeyGiver("1001"));
		Assert.False(Director.GateManager.IsUserAlreadyAGateKeyGiver("1003"));
	}

	[Fact]
	public void TheLevelFailedLeaderboardListsTheFriendsCachedScores()
	{
		TestGame.Boot();
		TestGame.Run(1);
		LogInAndSync();
		// The resume event and two seconds of play come before the view is shown, so the friends'
		// scores are already cached.
		ActivityManager.RaiseResume();
		TestGame.Run(2);

		Director.Views.ShowView<LevelFailedView>(new GameFlow.GameFlowData { levelIndex = 0, titleText = "Level 1", levelType = GameFlow.LevelType.Normal });
		TestGame.Run(0.1f);
		string scores = TestGame.View<LevelFailedView>().GetComponentsInChildren<LevelScoreListBase>()[0].scoresLabel.text;
		// The label ends with both friends' scores, highest first.
		Assert.EndsWith("Anna Berg: 4200\nBen Holm: 3100", scores);
	}
}
