/*
 * Keeps the player's settings as one JSON object in PlayerPrefs, built from the JsonSerializable
 * properties below, and syncs that object with the cloud server. The constructor loads any saved
 * copy and hooks the cloud client's sync event, so the first sync of a session can start from it.
 * SyncUserSettings runs the sync coroutine on a fiber, never more than one at a time, and
 * SettingsSynced fires when the coroutine ends. The loading flag keeps setters from saving or
 * refilling lives while JSON is being applied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using UnityEngine;

/// <summary>
/// Every player setting, kept in PlayerPrefs. With a cloud user, a sync downloads the cloud copy once a
/// session (again after ClearHasLoadedSettingsThisSession), merges it (level progress level by level,
/// LatestUnlockedLevel the higher, the rest from the newer copy) and uploads when the cloud copy differs.
/// </summary>
public class UserSettingsManager
{
	private const string PREFS_KEY = "UserSettings";

	private readonly CloudClient cloudClient;
	/// <summary>
	/// Set once the cloud copy has been downloaded; until then no merge takes place.
	/// </summary>
	private bool hasLoadedSettingsThisSession;
	/// <summary>
	/// Stops a second sync coroutine from starting while one is running.
	/// </summary>
	private bool syncInProgress;
	/// <summary>
	/// Last known cloud JSON, set by the download and again after a successful upload, so the next
	/// merge compares against it.
	/// </summary>
	private string cloudSettings;
	/// <summary>
	/// True only inside LoadFrom, so JukeboxDatabaseState does not save and Lives does not refill
	/// in the middle of a load.
	/// </summary>
	private bool loading;
	private JukeboxDatabase.PersistableState jukeboxDatabaseState = new JukeboxDatabase.PersistableState();
	/// <summary>
	/// A player with no saved copy starts with LivesManager.START_LIVES.
	/// </summary>
	private int lives = LivesManager.START_LIVES;
	private long livesRefillStartedAt;

	public UserSettingsManager(CloudClient cloudClient)
	{
		this.cloudClient = cloudClient;
		// Once settings have been loaded this session, the event no longer starts a sync.
		cloudClient.FriendsAndSettingsSynced += () => { if (!hasLoadedSettingsThisSession) SyncUserSettings(); };
		// A null default means nothing was saved, so a fresh install keeps the field defaults.
		string json = PlayerPrefs.GetString(PREFS_KEY, null);
		if (json != null)
			LoadFrom(json);
	}

	public event Action<UserSettingsManager> SettingsSynced;

	/// <summary>Brought up to date by LivesManager each time it is read or changed.</summary>
	[JsonSerializable("lives")]
	public int Lives
	{
		// Reading refills first, so lives earned since the last read count; the setter refills
		// before overwriting, which can also move livesRefillStartedAt.
		get { RefillLives(); return lives; }
		set { RefillLives(); lives = value; }
	}
	/// <summary>UTC ticks from which LivesManager counts the next life.</summary>
	[JsonSerializable("livesRefillStartedAt")]
	public long LivesRefillStartedAt
	{
		get { return livesRefillStartedAt; }
		set { livesRefillStartedAt = value; }
	}
	[JsonSerializable("coins")]
	public int Coins { get; set; }
	[JsonSerializable("coinsLeftToShow")]
	public int CoinsLeftToShow { get; set; }
	[JsonSerializable("levelProgress")]
	public LevelDatabase.PersistableState LevelProgress { get; set; } = new LevelDatabase.PersistableState();
	[JsonSerializable("latestUnlockedLevel")]
	public int LatestUnlockedLevel { get; set; }
	[JsonSerializable("disableBackgroundMusic")]
	public bool DisableBackgroundMusic { get; set; }
	/// <summary>Saved on every assignment: JukeboxManager writes it back after each change.</summary>
	[JsonSerializable("jukebox")]
	public JukeboxDatabase.PersistableState JukeboxDatabaseState
	{
		get { return jukeboxDatabaseState; }
		set { jukeboxDatabaseState = value; if (!loading) Save(); }
	}
	[JsonSerializable("boosters", JsonOption.Container, typeof(int))]
	public Dictionary<string, int> Boosters { get; set; } = new Dictionary<string, int>();
	[JsonSerializable("tournamentTickets", JsonOption.Container, typeof(int))]
	public Dictionary<string, int> TournamentTickets { get; set; } = new Dictionary<string, int>();
	[JsonSerializable("challengeStates", JsonOption.Container, typeof(ChallengeState))]
	public Dictionary<string, ChallengeState> ChallengeStates { get; set; } = new Dictionary<string, ChallengeState>();
	[JsonSerializable("hasChallengeBeenAccessed")]
	public bool HasChallengeBeenAccessed { get; set; }
	[JsonSerializable("dailyQuestLastCompletedDay")]
	public int DailyQuestLastCompletedDay { get; set; }
	[JsonSerializable("dailyQuestLastReportedDay")]
	public int DailyQuestLastReportedDay { get; set; }
	[JsonSerializable("dailyQuestsUnlockedShown")]
	public bool DailyQuestsUnlockedShown { get; set; }
	[JsonSerializable("hasSeenPresentsExplanation")]
	public bool HasSeenPresentsExplanation { get; set; }
	/// <summary>"gateLevelNr:facebookId" of each key taken.</summary>
	[JsonSerializable("gateKeys", JsonOption.Container, typeof(string))]
	public List<string> GateKeys { get; set; } = new List<string>();
	[JsonSerializable("savedAt")]
	public long SavedAt { get; set; }

	public void Save()
	{
		// Stamped before serializing, so the stored JSON carries its own save time, which a sync
		// compares with the cloud's savedAt.
		SavedAt = DateTime.UtcNow.Ticks;
		PlayerPrefs.SetString(PREFS_KEY, JsonSerialization.ToJson(this));
	}

	public void ClearHasLoadedSettingsThisSession()
	{
		hasLoadedSettingsThisSession = false;
	}

	public void SyncUserSettings()
	{
		// A call made during a running sync is dropped, not queued.
		if (!syncInProgress)
		{
			syncInProgress = true;
			FiberCtrl.Pool.Run(SyncUserSettingsCr(), true);
		}
	}

	private IEnumerator SyncUserSettingsCr()
	{
		// With no valid user, or settings already loaded, the download is skipped.
		if (cloudClient.HasValidUser && !hasLoadedSettingsThisSession)
			yield return TactileRequest.Send("getSettings", new { userId = cloudClient.UserId }, response =>
			{
				// A null settings field becomes an empty object, so every cloud value below falls
				// back to its default.
				cloudSettings = (string)response["settings"] ?? "{}";
				hasLoadedSettingsThisSession = true;
			});
		// Also false when the download failed after every retry; only a local save then runs.
		if (cloudClient.HasValidUser && hasLoadedSettingsThisSession)
		{
			JsonObject cloud = JsonNode.Parse(cloudSettings).AsObject();
			// Missing cloud fields give empty progress, level 0 and savedAt 0, so a local copy
			// saved at least once counts as newer.
			var cloudProgress = JsonSerialization.FromJson<LevelDatabase.PersistableState>(cloud["levelProgress"]?.ToJsonString() ?? "{}");
			int cloudLatestUnlockedLevel = (int?)cloud["latestUnlockedLevel"] ?? 0;
			bool localIsNewer = SavedAt > ((long?)cloud["savedAt"] ?? 0);
			// Taken before LoadFrom, which applies the cloud copy over these properties.
			LevelDatabase.PersistableState progress = LevelProgress;
			int latestUnlockedLevel = Mathf.Max(LatestUnlockedLevel, cloudLatestUnlockedLevel);
			// Equal timestamps count as the cloud being newer, so the cloud copy is applied.
			if (!localIsNewer)
				LoadFrom(cloudSettings);
			// The level-by-level merge runs whichever copy won, so progress from both sides is
			// kept.
			progress.MergeOtherIntoThis(cloudProgress);
			LevelProgress = progress;
			LatestUnlockedLevel = latestUnlockedLevel;
			// Local unlocked 12, cloud 10 and a newer cloud give 12 != 10, so the merged copy is
			// saved and uploaded; otherwise it is written without restamping SavedAt and keeps the
			// cloud's time.
			if (localIsNewer || latestUnlockedLevel != cloudLatestUnlockedLevel || !progress.DataEqual(cloudProgress))
			{
				// Save restamps SavedAt, so the uploaded copy carries a time later than the
				// cloud's.
				Save();
				string json = JsonSerialization.ToJson(this);
				// Next to the full JSON, publicSettings sends only the highest completed challenge
				// index; cloudSettings takes the uploaded JSON only once the server answers.
				yield return TactileRequest.Send("putSettings", new { userId = cloudClient.UserId, settings = json, publicSettings = new PublicUserSettings { HighestCompletedChallengeLevel = GetHighestCompletedChallengeLevel() } },
					response => cloudSettings = json);
			}
			else
				PlayerPrefs.SetString(PREFS_KEY, JsonSerialization.ToJson(this));
		}
		else
			Save();
		// Cleared even when a request failed, since TactileRequest then gives up without calling
		// back; listeners see whatever state was reached.
		syncInProgress = false;
		SettingsSynced?.Invoke(this);
	}

	private int GetHighestCompletedChallengeLevel()
	{
		// Indexes are counted from the id of this period's challenge level 0.
		int firstId = Director.Levels.GetChallengeLevelId(0, Director.ConfigurationManager.Config.Challenge.PeriodId);
		int highest = -1;
		foreach (KeyValuePair<string, LevelDatabase.PersistedLevelData> pair in LevelProgress.Levels)
		{
			// With a first id of 5000, key 5003 gives index 3; keys outside 0..LIST_SIZE-1 or with
			// no stars are skipped, and -1 means none.
			int index = int.Parse(pair.Key) - firstId;
			if (index >= 0 && index < LevelDatabaseUtilities.LIST_SIZE && pair.Value.numStars > 0)
				highest = Mathf.Max(highest, index);
		}
		return highest;
	}

	private void RefillLives()
	{
		// Skipped while loading and before LivesManager exists, so stored values are taken as they
		// are.
		if (!loading && Director.LivesManager != null)
			lives = Director.LivesManager.RefillLives(lives, ref livesRefillStartedAt);
	}

	private void LoadFrom(string json)
	{
		// Stays set during the overwrite, so the setters it triggers neither save nor refill.
		loading = true;
		JsonSerialization.FromJsonOverwrite(json, this);
		loading = false;
	}
}
