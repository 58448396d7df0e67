/// <summary>
/// Takes mission, event and settings managers but keeps none of them.
/// </summary>
public class AchievementsManager
{
	public AchievementsManager(MissionDatabase missionDatabase, GameEventManager gameEventManager, UserSettingsManager userSettingsManager)
	{
	}
}
