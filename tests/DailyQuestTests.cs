/*
 * Checks the daily-quest notices on the map and a full quest run: the one-time unlocked notice,
 * the count and wording of missed days, reporting that count only once, and completing a quest
 * level. Tests set DailyQuestLastCompletedDay and DailyQuestLastReportedDay as Today-based day
 * numbers to stage missed days.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// Quests unlock at level 3 (LatestUnlockedLevel 2); days count from 2000-01-01 on the local clock.
public class DailyQuestTests
{
	static int Today { get { return (DateTime.Now.Date - new DateTime(2000, 1, 1)).Days; } }

	static void OpenMap()
	{
		Director.Views.FadeAndSwitchView<MapView>();
		TestGame.Run(1);
	}

	[Fact]
	public void UnlockedNoticeShowsOnceWhenQuestsUnlock()
	{
		TestGame.Boot();
		OpenMap();
		Assert.Null(TestGame.View<DailyQuestUnlockedView>());

		// Level index 2 is the unlock point, so the next map visit shows the notice.
		Director.UserSettingsManager.LatestUnlockedLevel = 2;
		OpenMap();
		TestGame.Click(TestGame.View<DailyQuestUnlockedView>(), "Dismiss");
		TestGame.Run(1);
		Assert.Null(TestGame.View<DailyQuestUnlockedView>());
		OpenMap();
		Assert.Null(TestGame.View<DailyQuestUnlockedView>());
		// Once dismissed, the notice does not return, and no missed-days view takes its place.
		Assert.Null(TestGame.View<DailyQuestInfoDaysView>());
	}

	[Fact]
	public void MissedDaysAreCountedWordedAndReportedOnce()
	{
		TestGame.Boot();
		UserSettingsManager settings = Director.UserSettingsManager;
		settings.LatestUnlockedLevel = 2;
		settings.DailyQuestsUnlockedShown = true;
		foreach ((int daysAgo, string text) in new[] { (2, "You have missed 1 day!"), (4, "You have missed 3 days!") })
		{
			// Completing two days ago means one missed day. Four days ago means three missed days,
			// and the text switches to the plural.
			settings.DailyQuestLastCompletedDay = Today - daysAgo;
			Director.Views.ShowView<DailyQuestInfoDaysView>();
			DailyQuestInfoDaysView view = TestGame.View<DailyQuestInfoDaysView>();
			Assert.Equal(text, view.daysText.text);
			TestGame.Click(view, "DismissClicked");
		}

		OpenMap();
		// The map shows the count from the last loop pass, three. Dismissing it marks the days as
		// reported, so nothing new remains.
		Assert.Equal("3", TestGame.View<DailyQuestInfoDaysView>().daysNumber.text);
		TestGame.Click(TestGame.View<DailyQuestInfoDaysView>(), "DismissClicked");
		Assert.Equal(0, Director.DailyQuestManager.GetNewNumberOfUnavailableQuests());
		OpenMap();
		Assert.Null(TestGame.View<DailyQuestInfoDaysView>());

		// Three days on with no quest: the day the notice was shown is missed too.
		settings.DailyQuestLastCompletedDay -= 3;
		settings.DailyQuestLastReportedDay -= 3;
		OpenMap();
		Assert.Equal("3", TestGame.View<DailyQuestInfoDaysView>().daysNumber.text);
	}

	[Fact]
	public void CompletingTheQuestLevelShowsTheResultThatRecordsItAndSings()
	{
		TestGame.Boot();
		UserSettingsManager settings = Director.UserSettingsManager;
		settings.LatestUnlockedLevel = 2;
		settings.DailyQuestsUnlockedShown = true;
		// Reporting today already keeps the missed-days view from covering the map.
		settings.DailyQuestLastReportedDay = Today;
		var quest = new Level { limit = 5, goalAmount = 100, starThresholds = new[] { 100, 200, 300 }, tutorialSteps = new List<TutorialStep>() };
		for (int i = 0; i < 81; i++)
			quest.cells.Add(new Level.CellInfo { PieceColor = i < 3 ? PieceColor.Red : PieceColor.Green + i % 3 });
		// The quest is attached to level index 2, the latest unlocked one. Its three red cells
		// give a 120-point chain against a goal of 100.
		Director.LevelDatabase.levels[2].questLevels = new List<Level> { quest };
		OpenMap();
		TestGame.Click(TestGame.View<MapView>(), "DailyQuestButtonClicked");
		TestGame.Run(2);
		Assert.Equal(LevelDatabaseUtilities.QUEST_LEVEL_ID_BASE + 2000, Director.Session.LevelId);

		TestGame.Drag(0, 1, 2);
		DailyQuestResultView result = null;
		// Polls for up to 300 × 0.1 s = 30 s until the result view appears.
		for (int i = 0; i < 300 && result == null; i++)
		{
			TestGame.Run(0.1f);
			result = TestGame.View<DailyQuestResultView>();
		}
		Assert.Equal(Today, settings.DailyQuestLastCompletedDay);
		// The hidden objects start off and show after one more second.
		Assert.False(result.hideUntilAnimated[0].activeSelf);
		TestGame.Run(1);
		Assert.True(result.completed.gameObject.activeSelf);
		Assert.True(result.hideUntilAnimated.All(o => o.activeSelf));
		Assert.True(result.singingBabees.GetInstance<SingingBabees>().AnySinging());

		TestGame.Click(result, "DismissClicked");
		TestGame.Run(1);
		Assert.NotNull(TestGame.View<MapView>());
		Assert.False(Director.DailyQuestManager.IsTodaysQuestAvailable);
	}
}
