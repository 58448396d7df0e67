/*
 * Exercises the jukebox, where songs unlock with stars earned on levels plus bonus stars. Tests
 * cover unlock checks and the celebration they raise, where bonus stars go, playing songs from the
 * list, downloading song bundles and reporting a failed download, and a rewards celebration that
 * counts coins up. Stars are written straight into level progress, and CheckForNewUnlocks or a
 * switch to the map then applies them. Tests that play a song run three seconds after booting so
 * the sound bundle is ready; the one that skips this checks the wait.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class JukeboxTests
{
	/// <summary>
	/// Persisted jukebox state keyed by song id, read fresh on each access.
	/// </summary>
	static Dictionary<string, JukeboxDatabase.PersistedJukeboxData> Items { get { return Director.UserSettingsManager.JukeboxDatabaseState.JukeboxItems; } }

	static void Stars(int levelId, int stars)
	{
		Director.UserSettingsManager.LevelProgress.Levels[levelId.ToString()] = new LevelDatabase.PersistedLevelData { numStars = stars, points = 1000 };
	}

	static JukeboxListView OpenJukeboxList()
	{
		Director.Views.FadeAndSwitchView<JukeboxView>();
		TestGame.Run(1);
		return TestGame.View<JukeboxListView>();
	}

	[Fact]
	public void StarsInTheSongsRangeWithBonusStarsUnlockItsPopupWhichCelebratesAndOpensTheJukebox()
	{
		TestGame.Boot();
		TestGame.Run(3);
		// Levels 0, 1 and 3 give 3 + 2 + 3 = 8 stars, and one bonus star is added. That is enough
		// for song1 but not for song2.
		Stars(0, 3);
		Stars(1, 2);
		Stars(3, 3);
		Director.JukeboxManager.AddBonusStars(1);
		Director.Views.FadeAndSwitchView<MapView>();
		// Unlocking happens as the map view is switched to, before any time passes.
		Assert.True(Items["song1"].unlocked);
		Assert.False(Items["song2"].unlocked);

		TestGame.Run(1);
		CelebrationView celebration = TestGame.View<CelebrationView>();
		Assert.Equal("New song unlocked!", celebration.title.text);
		Assert.Equal("Honey Drip\n As performed By: The Buzzers", celebration.description.text);
		TestGame.Click(celebration, "OkClicked");
		TestGame.Run(3);
		Assert.Null(TestGame.View<CelebrationView>());
		Assert.NotNull(TestGame.View<JukeboxView>());
		Assert.Equal("Honey Drip", TestGame.View<JukeboxView>().activeTrackSong.text);
	}

	[Fact]
	public void ASongChosenBeforeTheSoundBundleHasLoadedPlaysOnceItHas()
	{
		// There is no Run after Boot, so the sound bundle is still loading when the song is
		// picked.
		TestGame.Boot();
		Stars(0, 3);
		Stars(1, 3);
		Director.JukeboxManager.CheckForNewUnlocks();
		TestGame.Click(OpenJukeboxList(), "SongClicked", "song1");
		TestGame.Run(0.5f);
		JukeboxView jukebox = TestGame.View<JukeboxView>();
		Assert.True(jukebox.downloadStatusBar.gameObject.activeSelf);
		Assert.False(jukebox.babees.AnySinging());
		TestGame.Run(3);
		Assert.True(jukebox.babees.AnySinging());
	}

	[Fact]
	public void BonusStarsAllGoToTheFirstLockedSong()
	{
		TestGame.Boot();
		Stars(0, 3);
		Stars(1, 3);
		Director.JukeboxManager.CheckForNewUnlocks();
		// All five bonus stars land on song2, the first locked song. None go to the unlocked song1
		// or to song3.
		Director.JukeboxManager.AddBonusStars(5);
		Assert.Equal(0, Items["song1"].bonusStars);
		Assert.Equal(5, Items["song2"].bonusStars);
		Assert.Equal(0, Items["song3"].bonusStars);
		Assert.Equal(5, Director.JukeboxManager.ExtraStars);
	}

	[Fact]
	public void ASongChosenInTheListPlaysUntilItsVoicesEndAndIsMarkedListened()
	{
		TestGame.Boot();
		TestGame.Run(3);
		Stars(0, 3);
		Stars(1, 3);
		Director.JukeboxManager.CheckForNewUnlocks();
		JukeboxListView list = OpenJukeboxList();
		// song2 is still locked, so clicking it leaves the list open.
		TestGame.Click(list, "SongClicked", "song2");
		TestGame.Run(1);
		Assert.NotNull(TestGame.View<JukeboxListView>());
		TestGame.Click(list, "SongClicked", "song1");
		TestGame.Run(1);

		JukeboxView jukebox = TestGame.View<JukeboxView>();
		Assert.Null(TestGame.View<JukeboxListView>());
		Assert.True(jukebox.babees.AnySinging());
		Assert.True(Items["song1"].listened);
		// Background music is cleared while a song plays. The menu music comes back after the
		// eight seconds it takes the song's voices to end.
		Assert.Null(Director.Instance.BackgroundMusic.clip);
		TestGame.Run(8);
		Assert.False(jukebox.babees.AnySinging());
		Assert.NotNull(TestGame.View<JukeboxListView>());
		Assert.Same(Director.Sounds.menuMusic.sound.Clip, Director.Instance.BackgroundMusic.clip);
	}

	[Fact]
	public void ASongToDownloadIsFetchedAndPlayedAndOneTheBundleListLacksShowsTheErrorBox()
	{
		TestGame.Boot();
		TestGame.Run(3);
		// Four rounds of six bonus stars, each followed by an unlock check, open the songs up to
		// song4.
		for (int i = 0; i < 4; i++)
		{
			Director.JukeboxManager.AddBonusStars(6);
			Director.JukeboxManager.CheckForNewUnlocks();
		}
		TestGame.Click(OpenJukeboxList(), "SongClicked", "song3");
		TestGame.Run(0.5f);
		JukeboxView jukebox = TestGame.View<JukeboxView>();
		Assert.True(jukebox.downloadStatusBar.gameObject.activeSelf);
		// At half a second the download is under way with a wait message shown. Two seconds later
		// it has finished and song3 has joined the tracks.
		Assert.NotEqual("", jukebox.downloadWaitMessage.text);
		TestGame.Run(2);
		Assert.False(jukebox.downloadStatusBar.gameObject.activeSelf);
		Assert.Contains(Director.JukeboxSongs.GetMultiTracks(), t => t.Id == "song3");
		Assert.True(jukebox.babees.AnySinging());
		TestGame.Click(jukebox, "StopButtonClicked");
		TestGame.Run(1);

		// song4 has no bundle to download, so an error box shows and the song is not added.
		TestGame.Click(TestGame.View<JukeboxListView>(), "SongClicked", "song4");
		TestGame.Run(1);
		MessageBoxView error = TestGame.View<MessageBoxView>();
		Assert.Equal("Could not download song. Please try again later.", error.text.text);
		TestGame.Click(error, "Button0Clicked");
		TestGame.Run(1);
		Assert.NotNull(TestGame.View<JukeboxListView>());
		Assert.DoesNotContain(Director.JukeboxSongs.GetMultiTracks(), t => t.Id == "song4");
	}

	[Fact]
	public void ARewardsCelebrationRunsItsSequenceToTheEndAndClosesWithOne()
	{
		TestGame.Boot();
		Director.UserSettingsManager.Coins = 50;
		// CoinsLeftToShow holds the 50 coins back from the overlay until the celebration counts
		// them up, so the overlay first shows 0.
		Director.UserSettingsManager.CoinsLeftToShow = 50;
		UIViewManager.UIViewState celebration = Director.Views.ShowView<CelebrationView>(new Dictionary<string, int> { { "PowerBee", 2 }, { "GoldTicket", 1 }, { "Coins", 50 } }, (int)RewardType.ChallengeChestOpened);
		CurrencyOverlay overlay = Object.FindObjectsOfType<CurrencyOverlay>()[0];
		Assert.Equal("0", overlay.coinsLabel.text);
		// Every reward item stays within 15 units of the pivot's centre horizontally.
		Assert.All(TestGame.View<CelebrationView>().objPivot.Cast<Transform>(), t => Assert.InRange(t.localPosition.x, -15f, 15f));
		TestGame.Click(TestGame.View<CelebrationView>(), "OkClicked");
		TestGame.Run(5);
		// After Ok and five seconds, the view has closed with result 1 and the overlay has counted
		// up to 50. The overlay and the coin animations are then gone.
		Assert.Equal(1, celebration.ClosingResult);
		Assert.Equal("50", overlay.coinsLabel.text);
		Assert.Equal(0, Director.UserSettingsManager.CoinsLeftToShow);
		Assert.Empty(Object.FindObjectsOfType<CurrencyOverlay>());
		Assert.Empty(Object.FindObjectsOfType<CoinAnimation>());
	}
}
