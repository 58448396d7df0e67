/*
 * Drives the challenge map through the booted game. Tests open the map, click level dots and
 * chests, and mark levels complete by writing their progress and then notifying ChallengeManager.
 * They check unlocks, chest rewards, friends' avatars and the disco-ducks popup. Most tests first
 * log in, sync and set the expiry three days ahead; the first test skips this and sees the
 * challenge as ended. The last test changes process-wide state, the console writer and a private
 * static on DeviceUtilsAndroid, and restores both in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// The challenge's expiry check stays in force in the program; each test begins behind it by giving its own
/// game's configuration an expiry date.
public class ChallengeTests
{
	static void BootLoggedInBehindTheCheck()
	{
		TestGame.Boot();
		Director.FacebookClient.Login();
		Director.SyncCloudClient();
		TestGame.Run(2);
		// The expiry is keyed by the current challenge version as a string and is set after the
		// sync and two seconds of play.
		Director.ConfigurationManager.Config.Challenge.ExpirationDates[Director.ChallengeManager.ChallengeVersion.ToString()] = DateTime.UtcNow.AddDays(3);
	}

	static ChallengeMapView OpenMap()
	{
		Director.Views.FadeAndSwitchView<ChallengeMapView>();
		TestGame.Run(1);
		return TestGame.View<ChallengeMapView>();
	}

	/// <summary>
	/// Each index gets a one-star, 1000-point record under the level id for the current period, and
	/// then ChallengeManager is told the index was completed.
	/// </summary>
	static void Complete(params int[] levelIndexes)
	{
		foreach (int i in levelIndexes)
		{
			int levelId = Director.Levels.GetChallengeLevelId(i, Director.ConfigurationManager.Config.Challenge.PeriodId);
			Director.UserSettingsManager.LevelProgress.Levels[levelId.ToString()] = new LevelDatabase.PersistedLevelData { numStars = 1, points = 1000 };
			Director.ChallengeManager.ChallengeLevelCompleted(i);
		}
	}

	static Vector2 Position(Component c)
	{
		// Only x and y are kept, so differences in depth between dots and avatars don't affect the
		// comparisons.
		return new Vector2(c.transform.position.x, c.transform.position.y);
	}

	[Fact]
	public void WithoutAnExpiryDateTheChallengeHasEndedAndLeadsBackToTheMap()
	{
		TestGame.Boot();
		// With no login and no expiry date, opening the map shows the ended message instead.
		TestGame.Run(1);
		OpenMap();
		MessageBoxLargeView message = TestGame.View<MessageBoxLargeView>();
		Assert.StartsWith("The Challenge has ended!", message.text.text);
		Assert.Equal("ended", Director.ChallengeManager.GetTimeRemainingForChallengeAsString());
		TestGame.Click(message, "Button0Clicked");
		TestGame.Run(1);
		Assert.NotNull(TestGame.View<MapView>());
		Assert.Null(TestGame.View<ChallengeMapView>());
	}

	[Fact]
	public void DotsStartOnlyUnlockedLevelsAndWithoutLivesTheOutOfLivesFlowRuns()
	{
		BootLoggedInBehindTheCheck();
		Complete(0);
		ChallengeMapView map = OpenMap();
		Assert.NotNull(TestGame.View<ChallengeMapViewButtons>());
		Assert.NotNull(TestGame.View<MapTutorialMessage>());

		// With index 0 done, Level1 (index 0, already completed) and Level3 (index 2, still
		// locked) start nothing. Dot LevelN stands for index N − 1, as the final assert shows.
		TestGame.Click(map, "DotClicked", "Level1");
		TestGame.Click(map, "DotClicked", "Level3");
		TestGame.Run(1);
		Assert.Null(TestGame.View<GameView>());
		Assert.Null(TestGame.View<NoMoreLivesView>());

		// Level2, the next open level, runs the out-of-lives flow when lives are zero.
		Director.UserSettingsManager.Lives = 0;
		TestGame.Click(map, "DotClicked", "Level2");
		TestGame.Run(1);
		Assert.NotNull(TestGame.View<NoMoreLivesView>());
		Assert.Null(TestGame.View<GameView>());

		Director.UserSettingsManager.Lives = LivesManager.START_LIVES;
		TestGame.Click(map, "DotClicked", "Level2");
		TestGame.Run(1);
		Assert.NotNull(TestGame.View<GameView>());
		Assert.Equal(Director.Levels.GetChallengeLevelId(1, Director.ConfigurationManager.Config.Challenge.PeriodId), Director.Session.LevelId);
	}

	[Fact]
	public void TheBackKeyOnTheChallengeMapUnderItsButtonsBarReturnsToTheMap()
	{
		BootLoggedInBehindTheCheck();
		Director.ChallengeManager.SetPersistedHasChallengeBeenAccessed(true);
		OpenMap();
		Assert.NotNull(TestGame.View<ChallengeMapViewButtons>());
		// Escape acts as the back key even while the buttons bar is shown over the map.
		Input.PressKey(KeyCode.Escape);
		TestGame.Run(1);
		Assert.NotNull(TestGame.View<MapView>());
		Assert.Null(TestGame.View<ChallengeMapView>());
	}

	[Fact]
	public void GateOpensTheChestWhichIsClaimedOnlyWithEnoughHelpingFriends()
	{
		BootLoggedInBehindTheCheck();
		ChallengeMapView map = OpenMap();
		TestGame.Click(map, "DotClicked", "Chest1");
		TestGame.Run(1);
		ChallengeChestView locked = TestGame.View<ChallengeChestView>();
		Assert.True(locked.pivotLocked.activeSelf);
		// The locked chest's reward bubble takes the layout's element width and a fixed height of
		// 100.
		Assert.Equal(new Vector2(locked.flowLayout.GetElementSize().x, 100), locked.rewardBubble.Size);
		TestGame.Click(locked, "Dismiss");

		// Completing indexes 0 to 3 opens the first chest.
		Complete(0, 1, 2, 3);
		TestGame.Click(map, "DotClicked", "Chest1");
		TestGame.Run(1);
		ChallengeChestView chest = TestGame.View<ChallengeChestView>();
		Assert.True(chest.pivotUnlocked.activeSelf);
		TestGame.Click(chest, "ClaimReward");
		TestGame.Run(1);
		Assert.Null(TestGame.View<ChallengeChestView>());
		Assert.NotNull(TestGame.View<CelebrationView>());
		// Claiming records chest 1 and unlocks index 4 (dot Level5). It also pays one PowerBee,
		// one bronze ticket and five extra jukebox stars.
		Assert.Equal(1, Director.ChallengeManager.State.HighestChestOpened);
		Assert.Equal(4, Director.ChallengeManager.State.HighestLevelUnlocked);
		Assert.Equal(1, Director.UserSettingsManager.Boosters["PowerBee"]);
		Assert.Equal(1, Director.UserSettingsManager.TournamentTickets["Bronze"]);
		Assert.Equal(5, Director.JukeboxManager.ExtraStars);
		Assert.True(map.GetComponentsInChildren<ChallengeLevelDot>().First(d => d.name == "Level5").IsUnlocked);

		// The third chest needs two helpers; of the two friends who sent help, one already opened a chest.
		Director.ChallengeManager.AddOpenedChestInfo(2, new List<string> { "1002" });
		Complete(4, 5, 6, 7, 8, 9, 10, 11);
		TestGame.Click(map, "DotClicked", "Chest3");
		TestGame.Run(1);
		Assert.True(TestGame.View<ChallengeChestView>().pivotLocked.activeSelf);
	}

	[Fact]
	public void MapPlacesTheFriendsAvatarsAtTheirLevels()
	{
		BootLoggedInBehindTheCheck();
		ChallengeMapView map = OpenMap();
		ChallengeLevelDot[] dots = map.GetComponentsInChildren<ChallengeLevelDot>();
		// Seeded friends: 1001 completed challenge level index 2, 1002 index 0.
		Vector2[] expected = { Position(dots.First(d => d.name == "Level3")), Position(dots.First(d => d.name == "Level1")) };
		// The avatars other than the player's come in seeded-friend order, 1001 then 1002. The
		// player, with nothing completed, sits on Level1.
		Assert.Equal(expected, map.GetComponentsInChildren<MapAvatar>().Where(a => a != map.avatar).Select(Position));
		Assert.Equal(Position(dots.First(d => d.name == "Level1")), Position(map.avatar));
	}

	[Fact]
	public void DiscoDucksPopupShowsOnlyWhenEveryConditionHoldsAndAcceptActs()
	{
		// Boot returns the data folder, and the second Boot reuses it.
		string data = TestGame.Boot();
		TestGame.Run(2);
		Director.UserSettingsManager.LatestUnlockedLevel = 2;
		Director.UserSettingsManager.Save();
		// Relaunch: the popup interval is read from the configuration that the first launch stored.
		TestGame.Boot(dataPath: data);
		TestGame.Run(1);
		DiscoDucksAdManager discoDucks = Director.DiscoDucksAdManager;
		// The popup stays off until an engagement is requested, and it goes off again when
		// LatestUnlockedLevel drops to 1. The button shows only after the popup has been accepted.
		Assert.False(discoDucks.ShouldShowPopup(null));
		Director.AbTestManager.RequestEngagement();
		Assert.True(discoDucks.ShouldShowPopup(null));
		Director.UserSettingsManager.LatestUnlockedLevel = 1;
		Assert.False(discoDucks.ShouldShowPopup(null));
		Director.UserSettingsManager.LatestUnlockedLevel = 2;
		Assert.False(discoDucks.ShouldShowDiscoDucksButton);

		// Console output is captured because opening a URL and launching an app show up as lines
		// written to it.
		TextWriter console = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		FieldInfo deviceSeed = typeof(DeviceUtilsAndroid).GetField("seed", BindingFlags.NonPublic | BindingFlags.Static);
		try
		{
			Director.Views.FadeAndSwitchView<MapView>();
			TestGame.Run(1);
			Assert.Equal("Install now", TestGame.View<DiscoDucksAdView>().acceptLabel.text);
			TestGame.Click(TestGame.View<DiscoDucksAdView>(), "AcceptClicked");
			TestGame.Run(1);
			Assert.Contains("OpenURL https://app.adjust.com/", output.ToString());
			Assert.False(discoDucks.ShouldShowPopup(null));
			Assert.True(discoDucks.ShouldShowDiscoDucksButton);

			// Setting the private seed makes the device report the advertised game as installed.
			// This turns the button label into Play now and makes Accept launch the game.
			deviceSeed.SetValue(null, JsonDocument.Parse("{\"installedPackages\": [\"dk.tactile.discoducks\"]}").RootElement);
			FiberCtrl.Pool.Run(discoDucks.ShowDiscoDucksAd());
			TestGame.Run(1);
			Assert.Equal("Play now", TestGame.View<DiscoDucksAdView>().acceptLabel.text);
			TestGame.Click(TestGame.View<DiscoDucksAdView>(), "AcceptClicked");
			TestGame.Run(1);
			Assert.Contains("launch dk.tactile.discoducks", output.ToString());
		}
		finally
		{
			// Both values are static, so they are restored even when an assert fails, and later
			// tests don't inherit them.
			deviceSeed.SetValue(null, null);
			Console.SetOut(console);
		}
	}
}
