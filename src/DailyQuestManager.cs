using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One quest a day from the level the player has reached once the quests are unlocked. Days are counted
/// from 2000-01-01 on the local clock; a day is missed when it passes without its quest completed, and
/// the map reports the missed days once.
/// </summary>
public class DailyQuestManager : IMapViewPopup
{
	private const int UNLOCK_LEVEL_NR = 3;

	public bool BlocksFlow { get { return true; } }
	public bool ShowedPopUp { get; set; }

	private static int Today { get { return (DateTime.Now.Date - new DateTime(2000, 1, 1)).Days; } }

	private bool IsUnlocked { get { return Director.Levels.GetFarthestUnlockedLevelNr() >= UNLOCK_LEVEL_NR; } }

	public bool IsTodaysQuestAvailable { get { return IsUnlocked && Director.UserSettingsManager.DailyQuestLastCompletedDay != Today; } }

	/// <summary>
	/// Today's quest from the questLevels of the latest unlocked level, or of the nearest level below it that has some.
	/// </summary>
	public int TodaysQuestLevelId
	{
		get
		{
			int mainId = Director.UserSettingsManager.LatestUnlockedLevel;
			while (mainId > 0 && (Director.LevelDatabase.levels[mainId].questLevels == null || Director.LevelDatabase.levels[mainId].questLevels.Count == 0))
			{
				mainId--;
			}
			List<Level> quests = Director.LevelDatabase.levels[mainId].questLevels;
			return Director.Levels.GetLevelId(quests[Today % quests.Count]);
		}
	}

	public int GetNewNumberOfUnavailableQuests()
	{
		UserSettingsManager settings = Director.UserSettingsManager;
		return Math.Max(0, Today - 1 - Math.Max(settings.DailyQuestLastCompletedDay, settings.DailyQuestLastReportedDay));
	}

	public void QuestLevelWasCompleted()
	{
		Director.UserSettingsManager.DailyQuestLastCompletedDay = Today;
		Director.UserSettingsManager.Save();
	}

	public bool ShouldShowPopup(MapView criteria)
	{
		return IsUnlocked && (!Director.UserSettingsManager.DailyQuestsUnlockedShown || GetNewNumberOfUnavailableQuests() > 0);
	}

	/// <summary>
	/// The unlocked notice the first time, the missed days after that; either marks the days up to yesterday as reported.
	/// </summary>
	public IEnumerator TryShowPopupMessage()
	{
		UserSettingsManager settings = Director.UserSettingsManager;
		UIViewManager.UIViewState view = settings.DailyQuestsUnlockedShown ? Director.Views.ShowView<DailyQuestInfoDaysView>() : Director.Views.ShowView<DailyQuestUnlockedView>();
		settings.DailyQuestsUnlockedShown = true;
		settings.DailyQuestLastReportedDay = Today - 1;
		settings.Save();
		yield return view.WaitForClose();
		ShowedPopUp = true;
	}
}
