public class AchievementsManager
{
	private readonly MissionDatabase missionDatabase;
	private readonly GameEventManager gameEventManager;
	private readonly UserSettingsManager userSettingsManager;

	public AchievementsManager(MissionDatabase missionDatabase, GameEventManager gameEventManager, UserSettingsManager userSettingsManager)
	{
		this.missionDatabase = missionDatabase;
		this.gameEventManager = gameEventManager;
		this.userSettingsManager = userSettingsManager;
	}
}
