using UnityEngine;
using System;
using System.Collections;

using Fibers;

public class Director : MonoBehaviour
{
	//===============================================================
	// configuration properties
	//===============================================================
	
	// asset databases	(not currently instance applied)
	[SerializeField] private PiecesDatabase piecesDatabase = null;
	[SerializeField] private LevelDatabase levelDatabase = null;
	[SerializeField] private GoalsDatabase goalsDatabase = null;
	[SerializeField] private EffectManager effectManager = null;
	[SerializeField] private SoundDatabase soundDatabase = null;
	[SerializeField] private JukeboxDatabase jukeboxDatabase = null;
	[SerializeField] private BoosterDatabase boosterDatabase = null;
	[SerializeField] private CurvesDatabase curvesDatabase = null;
	[SerializeField] private MissionDatabase achievementsDatabase = null;
	[SerializeField] private MapViewSetup mapViewSetup = null;
	
	// instantiated components ---------
	
	// set up
	private GameSession gameSession;
	private GameEventManager gameEventManager;
	private Analytics analytics;
	
	// networking and state
	private CloudClient cloudClient;
	private FacebookClient facebookClient;
	private FacebookNotificationManager facebookNotificationManager;
	private FacebookOpenGraphManager facebookOpenGraphManager;
	private UserSettingsManager userSettingsManager;
	
	// business logic
	private bool hasSyncedFullThisSession = false; // to speed up
    private bool syncCloudInProgress = false;
	private LeaderboardManager leaderboardManager;
	private ConfigurationManager configManager;
	private FacebookRequestManager facebookRequestManager;
	private LivesManager livesManager;
	private ShopManager shopManager;
	private GateManager gateManager;
	private GameStatistics gameStatistics;
	private InAppPurchaseManager iapManager;
	private BoostManager boostManager;
	private AdManager adManager;
	private SpecialOffersManager specialOfferManager;
	private StarterPackManager starterPackManager;
	private JukeboxManager jukeboxManager;
	private WatchVideoEarnLifeManager watchVideoEarnLifeManager;
	private ReviewManager reviewManager;
	private AssetBundleManager assetBundleManager;
    public static bool IsRecordingVideo { get; set; }
	
	// music global player
	private AudioSource backgroundMusic;

	// Send lives at start manager
	private SendLivesAtStartManager sendLivesAtStartManager;
	private bool registeredForRemoteNotificationsThisSession;
    private AchievementsManager achievementsManager;
    private LevelDatabaseUtilities levelDatabaseUtilities;
    private GameServiceClientBase gameServiceClient;

    private XperiaGiftPopupManager xperiaGiftPopupManager;

    private OneSignalManager oneSignalManager;

    //===============================================================
    // Quest content providers

    private CurrencySystemManager currencySystemManager = null;
    private DailyQuestManager dailyQuestManager = null;
    private BadgeManager badgeManager = null;
    private NotificationManager notificationManager = null;
    private AbTestManager abTestManager = null;
    private VipManager vipManager = null;
    private CelebrationManager celebrationManager = null;
    private TournamentManager tournamentManager = null;
    private TournamentCloudManager tournamentCloudManager = null;
    private ChallengeManager challengeManager = null;
    private TimeStampManager timeStampManager = null;
    private DiscoDucksAdManager discoDucksAdManager = null;
    private InternetConnectionManager internetConnectionManager = null;
    private MapViewManager mapViewManager = null;
    private UserCareManager userCareManager = null;
    private RemoteNotificationManager remoteNotificationManager = null;
    private SocialShareManager socialShareManager = null;

    //===============================================================

    // singleton complience
    public static Director Instance { get; private set; }
	
	// helpful accessors to internal state
	public static bool SyncCloudInProgress { get{ return Instance.syncCloudInProgress; } }
	public static CurvesDatabase CurvesDatabase { get { return Instance.curvesDatabase; } }
	public static PiecesDatabase PiecesDatabase { get { return Instance.piecesDatabase; } }
    public static LevelDatabaseUtilities Levels { get { return Instance.levelDatabaseUtilities; } }
    public static LevelDatabase LevelDatabase { get { return Instance.levelDatabase; } }
    public static GoalsDatabase GoalsDatabase { get { return Instance.goalsDatabase; } }
    public static MissionDatabase Achievements { get { return Instance.achievementsDatabase; } }

    public static UIViewManager Views { get { return UIViewManager.Instance; } }
	public static GameSession Session { get { return Instance.gameSession; } }
	public static EffectManager Effects { get { return Instance.effectManager; } }
	public static SoundDatabase Sounds { get { return Instance.soundDatabase; } }
	public static JukeboxDatabase JukeboxSongs { get { return Instance.jukeboxDatabase; } }
	public static BoosterDatabase Boosters { get { return Instance.boosterDatabase; } }
	public static GameEventManager GameEvents { get { return Instance.gameEventManager; } }
	public static Analytics Analytics { get { return Instance.analytics; } }
	public static CloudClient CloudClient { get { return Instance.cloudClient; } }
	public static UserSettingsManager UserSettingsManager { get { return Instance.userSettingsManager; } }
	public static FacebookClient FacebookClient { get { return Instance.facebookClient;  } }
	public static FacebookNotificationManager FacebookNotificationManager { get{ return Instance.facebookNotificationManager; } }
	public static FacebookOpenGraphManager FacebookOpenGraphManager { get { return Instance.facebookOpenGraphManager; } }
	public static LeaderboardManager LeaderboardManager { get { return Instance.leaderboardManager; } }
	public static ConfigurationManager ConfigurationManager { get { return Instance.configManager; } }
	public static FacebookRequestManager FacebookRequestManager { get{ return Instance.facebookRequestManager; } }
	public static LivesManager LivesManager { get { return Instance.livesManager; } }
	public static ShopManager ShopManager { get { return Instance.shopManager; } }
	public static GateManager GateManager { get { return Instance.gateManager; } }
	public static InAppPurchaseManager InAppPurchaseManager { get { return Instance.iapManager; } }
	public static BoostManager BoostManager { get { return Instance.boostManager; } }
	public static AdManager AdManager { get { return Instance.adManager; } }
	public static SpecialOffersManager SpecialOfferManager { get { return Instance.specialOfferManager; } }
	public static StarterPackManager StarterPackManager { get { return Instance.starterPackManager; } }
	public static JukeboxManager JukeboxManager { get { return Instance.jukeboxManager; } }
	public static WatchVideoEarnLifeManager WatchVideoEarnLifeManager { get { return Instance.watchVideoEarnLifeManager; } }
	public static SendLivesAtStartManager SendLivesAtStartManager { get { return Instance.sendLivesAtStartManager; } }
	public static ReviewManager ReviewManager { get { return Instance.reviewManager; } }
	public static AssetBundleManager AssetBundleManager { get { return Instance.assetBundleManager; } }
    public static AchievementsManager AchievementsManager { get { return Instance.achievementsManager; } }

    public static CurrencySystemManager CurrencySystemManager { get { return Instance.currencySystemManager; } }
    public static DailyQuestManager DailyQuestManager { get { return Instance.dailyQuestManager; } }
    public static BadgeManager BadgeManager { get { return Instance.badgeManager; } }
    public static NotificationManager NotificationManager { get { return Instance.notificationManager; } }
    public static AbTestManager AbTestManager { get { return Instance.abTestManager; } }
    public static VipManager VipManager { get { return Instance.vipManager; } }
    public static CelebrationManager CelebrationManager { get { return Instance.celebrationManager; } }
    public static TournamentManager TournamentManager { get { return Instance.tournamentManager; } }
    public static TournamentCloudManager TournamentCloudManager { get { return Instance.tournamentCloudManager; } }
    public static ChallengeManager ChallengeManager { get { return Instance.challengeManager; } }
    public static TimeStampManager TimeStampManager { get { return Instance.timeStampManager; } }
    public static DiscoDucksAdManager DiscoDucksAdManager { get { return Instance.discoDucksAdManager; } }
    public static InternetConnectionManager InternetConnectionManager { get { return Instance.internetConnectionManager; } }
    public static MapViewManager MapViewManager { get { return Instance.mapViewManager; } }
    public static MapViewSetup MapViewSetup { get { return Instance.mapViewSetup;} }
    public static UserCareManager UserCareManager { get { return Instance.userCareManager; } }
    public static RemoteNotificationManager RemoteNotificationManager { get { return Instance.remoteNotificationManager; } }
    public static SocialShareManager SocialShareManager { get { return Instance.socialShareManager; } }
    public static XperiaGiftPopupManager XperiaGiftPopupManager { get { return Instance.xperiaGiftPopupManager; } }

    private XperiaGamesClubManager xperiaGamesClubManager;
    public static XperiaGamesClubManager XperiaGamesClubManager { get { return Instance.xperiaGamesClubManager; } }

    private LiveVersionUpdateManager liveVersionUpdateManager;
    public static LiveVersionUpdateManager LiveVersionUpdateManager { get { return Instance.liveVersionUpdateManager; } }

    private AdFreePeriodEndManager adFreePeriodEndManager;
    public static AdFreePeriodEndManager AdFreePeriodEndManager { get { return Instance.adFreePeriodEndManager; } }

    private PresentsManager presentsManager;
    public static PresentsManager Presents { get { return Instance.presentsManager; } }

    /// <summary>Gets the background music.</summary>
    public AudioSource BackgroundMusic { get { return backgroundMusic; } }
	
	/// <summary>Gets the game service client.</summary>
	public static GameServiceClientBase GameServiceClient { get { return Instance.gameServiceClient; } }

    /// <summary>Gets the OneSignalManager.</summary>
    public static OneSignalManager OneSignalManager { get { return Instance.oneSignalManager; } }
	
	// has synced
	public static bool HasSyncedFullThisSession { get { return Instance.hasSyncedFullThisSession; } }
	
	//===============================================================
	
	static bool createdManually = false;
	
	/// <summary>
	///   Creates the and load yielding version.
	/// </summary>
	public static IEnumerator CreateAndLoad()
	{
		if(Instance == null) 
		{
			createdManually = true;
			// Runs only when no Director exists yet; the flag set just before makes the prefab's
			// Awake skip its own Load, so Load runs once, here.
			Instance = Instantiate( Resources.Load("Director", typeof(Director)) ) as Director;
			yield return Instance.Load();
		}
	}
	
	/// <summary>Creates the and load synchronous version.</summary>
	public static void CreateAndLoadSynchronous()
	{
		// Steps the loading coroutine to completion on the calling thread; Load yields nothing, so
		// this returns as soon as it has run.
		Fiber f = new Fiber(CreateAndLoad(), FiberBucket.Manual);
		while(f.Step()) {};
	}
	
	/// <summary>Awake is called when the script instance is being loaded.</summary>
	void Awake()
	{
		// don't let Director be destroyed on scene switches
		DontDestroyOnLoad(this);
		
		// create if not manually created
		if(!createdManually)
		{
			// Keeps a single Director across scene loads: a second copy placed in a scene destroys
			// itself instead of replacing the instance.
			if(Instance == null)
			{
				Instance = this;
				// Load is drained synchronously so every static accessor is usable before other
				// scripts' Start runs.
				IEnumerator loading = Instance.Load();
				while(loading.MoveNext()) {/* process loading iterations */}
			}
			else Destroy(gameObject);
		}		
	}
	
	/// <summary>
	/// Builds every service in dependency order: the Facebook client before the cloud client, the
	/// cloud client before the managers that take it, and the timestamp manager before the
	/// tournament manager.
	/// </summary>
	protected IEnumerator Load()
	{
        // Initialize static things in main thread
        HockeySDKCommon.init();
		UserVoiceCommon.init( Constants.USERVOICE_SITE );
		
		// game-specific framework things
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Input.multiTouchEnabled = false;
		
		// analytics
		analytics = new Analytics();
        gameEventManager = new GameEventManager();

		// Must exist before any view is shown; the localisation lambda is how views resolve text
		// keys.
		UIViewManager.CreateInstance( (localizeKey) => L.Get(localizeKey) );
		effectManager.Initialize(this);
		
		// Network requests are configured with a check on whether gameplay is running, plus a 30
		// second value and a count of 2.
		TactileRequest.Configure( () => Director.IsGamePlaying, 30f, 2 );
		
		// load level data
        levelDatabase = Resources.Load("LevelDatabase", typeof(LevelDatabase)) as LevelDatabase;
	    // The utilities hold the database reference; when a bundled database replaces it, both
	    // must be swapped together.
	    levelDatabaseUtilities = new LevelDatabaseUtilities(levelDatabase);
		
		// social
		facebookClient = new FacebookClient( Constants.FACEBOOK_APP_ID, Constants.FACEBOOK_APP_NAMESPACE, Constants.FACEBOOK_URL_SUFFIX, Constants.FACEBOOK_REDIRECT_URL, Constants.FACEBOOK_OPENGRAPH_VERSION );
		
		facebookNotificationManager = new FacebookNotificationManager();
		facebookOpenGraphManager = new FacebookOpenGraphManager();
		
		// networking and state
		cloudClient = new CloudClient( facebookClient );
		
		configManager = new ConfigurationManager(cloudClient);
		
		assetBundleManager = new AssetBundleManager(cloudClient);
		
		userSettingsManager = new UserSettingsManager(cloudClient);
		leaderboardManager = new LeaderboardManager(cloudClient);
		tournamentCloudManager = new TournamentCloudManager(cloudClient);
		
		// define a custom filter delegate for facebook sent requests
		Func<FacebookRequestData, bool> customFaceBookRequestFilterFunction = CustomFacebookRequestPruneFilter;
		
		facebookRequestManager = new FacebookRequestManager(customFaceBookRequestFilterFunction);
		
		// business logic
		livesManager = new LivesManager();
		shopManager = new ShopManager();
		gateManager = new GateManager();
		iapManager = new InAppPurchaseManager();
		boostManager = new BoostManager();
        // Passes the static UserSettingsManager accessor, which works here only because Instance
        // was assigned before Load ran.
        achievementsManager = new AchievementsManager(achievementsDatabase, gameEventManager, UserSettingsManager);
        gameStatistics = new GameStatistics(gameEventManager);
		
		adManager = new AdManager();
		specialOfferManager = new SpecialOffersManager();
		starterPackManager = new StarterPackManager();
		jukeboxManager = new JukeboxManager();
		watchVideoEarnLifeManager = new WatchVideoEarnLifeManager();
		sendLivesAtStartManager = new SendLivesAtStartManager();
		reviewManager = new ReviewManager();
		
		presentsManager = new PresentsManager( gameEventManager );
		
		// SetUp GameServiceClient
		gameServiceClient = GameServiceClientBase.Create(false, true);
		
        // Quest: Create all the managers
        currencySystemManager = new CurrencySystemManager();
        oneSignalManager = new OneSignalManager( Constants.ONESIGNAL_APP_ID );
        dailyQuestManager = new DailyQuestManager();
        vipManager = new VipManager();
        celebrationManager = new CelebrationManager();
        timeStampManager = new TimeStampManager();
        tournamentManager = new TournamentManager( timeStampManager );
        challengeManager = new ChallengeManager();
        // DiscoDucksAdManager reads the configuration in its constructor, so it must be created
        // after configManager.
        discoDucksAdManager = new DiscoDucksAdManager();
        badgeManager = new BadgeManager();
        notificationManager = new NotificationManager();
        abTestManager = new AbTestManager();
        internetConnectionManager = new InternetConnectionManager();
        mapViewManager = new MapViewManager();
        userCareManager = new UserCareManager();
        remoteNotificationManager = new RemoteNotificationManager();
        socialShareManager = new SocialShareManager();
        xperiaGiftPopupManager = new XperiaGiftPopupManager();
        xperiaGamesClubManager = new XperiaGamesClubManager();
        liveVersionUpdateManager = new LiveVersionUpdateManager();
        adFreePeriodEndManager = new AdFreePeriodEndManager();

        //---------------------------------------------------------------

        // the actual game session
		gameSession = new GameSession( gameEventManager );

		// The first sync of a launch is always a full one.
		hasSyncedFullThisSession = false;
		// Sync starts before the music source exists; the sync paths shown never touch
		// backgroundMusic, so the order holds only while that stays true.
		SyncCloud();
		
		// instantiate non-prefab'd components
		backgroundMusic = (new GameObject("_backgroundMusic")).AddComponent<AudioSource>();
		backgroundMusic.transform.parent = transform;
		backgroundMusic.playOnAwake = false;
		backgroundMusic.loop = true;
		
		// watch for app resume event
		ActivityManager.onResumeEvent += ApplicationWillEnterForeground;
		ActivityManager.onWindowFocusChangedEvent += HandleOnWindowFocusChanged;
		
		yield break;
	}	
	
	/// <summary>Filter function to execute for facebook request pruning.
	///          We need custom delegate to ensure we remove non cool application invites </summary>
	/// <param name="request">Request.</param>
	/// <returns>True if should prune the request, false otherwise</returns>
	bool CustomFacebookRequestPruneFilter(FacebookRequestData request) 
	{
		// Requests can be filtered before the gate manager exists; until then nothing is pruned.
		if(gateManager == null) 
		{
			return false;
		}
		
		if(request == null) 
		{
			return false;
		}
		
		// prune all KeyGiver type requests if gate is not active
		if(request.RequestType == "key") 
		{
			// Key requests are pruned while the gate is inactive. While it is active, they are
			// pruned only when the sender is already a key giver.
			if(gateManager.IsGateActive == false) 
			{
				return true;
			}
			
			// check if we are the sender of the request as well, and prune accordingly if true
			return gateManager.IsUserAlreadyAGateKeyGiver(request.RequestSenderFacebookId);
		}
		
		// return false by default
		return false;
	}	
	
	/// <summary>Messages the box runner.</summary>
	/// <returns>The box runner.</returns>
	/// <param name="title">Title.</param>
	/// <param name="text">Text.</param>
	/// <param name="button0Text">Button0 text.</param>
	/// <param name="callback">Callback.</param>
	private IEnumerator MessageBoxRunner(string title, string text, string button0Text, string button1Text, Action<object> callback)
	{
		UIViewManager.UIViewState vs = Views.ShowView<MessageBoxView>(title, text, button0Text, button1Text);
		yield return vs.WaitForClose();
		// ClosingResult is passed on unchanged; its meaning depends on which button closed the
		// view.
		callback(vs.ClosingResult);
	}
	
	/// <summary>
	///   handles the on window focus change event. Used for re-aligning screen orientation on resuming the application.
	///   This to work around a bug in Android whereby the screen orientation when resuming the app outside the game
	///   view, orientation will actually change without Unity noticing! A bit ugly, but fixes the issue on devices
	///   without g-sensor.
	/// </summary>
	/// <param name="focused"></param>
	private void HandleOnWindowFocusChanged(bool focused)
	{	
		// bypass Unity bug, always select opposite device rotation as user rotational setting
		if(DeviceUtilsAndroid.getAccelerometerRotation() == 1)
		{	
			// acceleromotor works, allow rotation selection
			Screen.orientation = ScreenOrientation.AutoRotation;
		}
		else
		{
			// Zero to three follow the Android rotation constants used below; any other value
			// leaves the orientation as it is.
			switch(DeviceUtilsAndroid.getUserRotation(4)) 
			{
			case 0: // portrait
				Screen.orientation = ScreenOrientation.Portrait;
				break;
			case 1: // landscape (right side up)
				Screen.orientation = ScreenOrientation.LandscapeRight;
				break;
			case 2: // portrait upside down
				Screen.orientation = ScreenOrientation.PortraitUpsideDown;
				break;
			case 3: // landscape (left side up)
				Screen.orientation = ScreenOrientation.LandscapeLeft;
				break;
			default:
				break;
			}
		}
	}
	/// <summary>
	///   called when entering the game application from hibernation state via the OS foreground
	/// </summary>
	private void ApplicationWillEnterForeground()
	{
		// Returning from the background forces a full sync, since state may have changed while the
		// app was away.
		hasSyncedFullThisSession = false;
		SyncCloud();
		Instance.abTestManager.RequestEngagement();
	}
	
	//===============================================================
	// Cloud Syncing (3 functions)
	//===============================================================
	
	/// <summary>
	///   Determines whether the there is a pending level database bundle that needs to be consumed. If that is the
	///   case, execute the consumption here to upgrade the level database and other mapped things.
	/// </summary>
	public static void UpdateNewLevelDatabaseIfAvailable()
	{
		// Swapping the database also replaces the map setup and refreshes the map view, so map
		// data stays matched to the new levels.
		if(AssetBundleManager.HasPendingNewLevelDatabaseBundle)
		{
			LevelDatabaseBundle newLevelDatabaseBundle = AssetBundleManager.ConsumePendingLevelDatabaseBundle();
			
			Instance.levelDatabase = newLevelDatabaseBundle.levelDatabase;
            Instance.levelDatabaseUtilities.Database = Instance.levelDatabase;
			Instance.mapViewSetup = newLevelDatabaseBundle.mapViewSetup;
			Instance.mapViewManager.UpdateData();
		}
	}
	
	/// <summary>Syncs the cloud client necessary information.</summary>
	public static void SyncCloudClient()
	{
		Instance.SyncCloud();
	}
	
	/// <summary>Syncs the cloud.</summary>
	public void SyncCloud()
	{
		// Sync runs as a pooled fiber, so callers return at once; overlapping calls are dropped by
		// the syncCloudInProgress guard.
		FiberCtrl.Pool.Run(SyncCloudCr(), false);
	}
	
	/// <summary>
	///   coroutine version for syncing cloud data.
	/// </summary>
	public System.Collections.IEnumerator SyncCloudCr()
	{
		// ensure facebook client is initialized before continuing
		while(FacebookClient.IsInitialized == false)
		{
			yield return null;
		}
		
		// track registration, may be an existing registered user even if new to device
		if(FacebookClient.IsSessionValid && CloudClient.HasValidUser) 
		{
			Analytics.LogUserRegistered(false, FacebookClient.CachedMe);
		}
		
		// A fast sync needs a completed full sync plus a valid session and user; losing either
		// falls back to a full sync.
		if(hasSyncedFullThisSession && FacebookClient.IsSessionValid && CloudClient.HasValidUser) 
		{
			yield return SyncCloudFastCr();
		} 
		else 
		{
			yield return SyncCloudFullCr();
		}
	}
	
	/// <summary>Coroutine version executing a full sync.</summary>
	/// <returns>The slow cloud cr.</returns>
	private IEnumerator SyncCloudFullCr()
	{
		// A second sync started while one runs returns at once and is not queued.
		if(syncCloudInProgress)
		{
			yield break;
		}
		
		syncCloudInProgress = true;
		
		// user settings loading - MUST be done as soon as possible since many things in the game depend on it
		if(CloudClient.HasValidUser) 
		{
			// Each network step waits until gameplay stops, so syncing never competes with an
			// active level.
			yield return WaitWhileGamePlaying();
			
			// make sure we attempt to retrieve from cloud on a full sync, the above user should be omitted as well
			UserSettingsManager.ClearHasLoadedSettingsThisSession();
			UserSettingsManager.SyncUserSettings();
		}
		
		// force the syncUp tournament to update if it is in progress
		if(TournamentCloudManager.TournamentJoined)
		{
			TournamentCloudManager.Update();
		}
		
		// update facebook information before device information to ensure everything is known
		yield return WaitWhileGamePlaying();
		
		// ensure that FacebookClient is updated
		if(FacebookClient.IsSessionValid) 
		{
			yield return FacebookClient.Update();
		}
		else
		{
			// no facebook session, we might still be a valid user if not using another authentication source (currently only supporting facebook)
			if(CloudClient.HasValidUser) {
				// Without a Facebook session, any cached user is dropped, because Facebook is the
				// only source of authentication.
				CloudClient.ClearCachedAndPersistedUserData();
			}
		}

		// ensure that user is currently registered before forcing an update to device registration
		if(CloudClient.HasValidUser)
		{
			yield return WaitWhileGamePlaying();
			yield return CloudClient.UpdateRegistrationCr();
			
			yield return WaitWhileGamePlaying();
			// fetch any multiple cached scores (highscores are overwritten so no need to invalidate that!)
			yield return LeaderboardManager.UpdateMultipleCachedCloudScoresCr(Director.UserSettingsManager.LatestUnlockedLevel);
			
			yield return WaitWhileGamePlaying();
			// submit local highscores
			yield return LeaderboardManager.SubmitLocalScoresCr();
		}
		else
		{
			// you're still registered locally on the device
			yield return WaitWhileGamePlaying();
			yield return CloudClient.UpdateRegistrationCr();
		}
		
		// check our remote configurations now that we know device ID is non-null
		if(CloudClient.CachedDevice != null)
		{
			yield return WaitWhileGamePlaying();
			yield return ConfigurationManager.LoadConfigurationCr();
			
			// load available asset bundles
			yield return WaitWhileGamePlaying();
			yield return AssetBundleManager.LoadAvailableAssetBundlesCr();
		}
		
		// ensure hasSynced is set
		hasSyncedFullThisSession = true;
		syncCloudInProgress = false;
	}
	
	/// <summary>Coroutine version executing a fast cloud sync.</summary>
	/// <returns>The fast cloud cr.</returns>
	private IEnumerator SyncCloudFastCr()
	{
		if(syncCloudInProgress)
		{
			yield break;
		}
		
		syncCloudInProgress = true;
		
		// force the syncUp tournament to update if it is in progress
		if(TournamentCloudManager.TournamentJoined)
		{
			TournamentCloudManager.Update();
		}
		
		// ensure that FacebookClient is updated
		if(FacebookClient.IsSessionValid)
		{
			// always manually run user settings sync on fast sync
			// as the user might not be updated on a session invalidation
			if(CloudClient.HasValidUser) {
				yield return WaitWhileGamePlaying();
				UserSettingsManager.SyncUserSettings();
			}
			
			// ensure profile information for facebook
			yield return WaitWhileGamePlaying();
			yield return FacebookClient.Update();
			
			// ensure that user is currently registered before forcing an update to device registration
			if(CloudClient.HasValidUser)
			{
				// make sure the cloud is up to date with whatever we have
				yield return WaitWhileGamePlaying();
				yield return CloudClient.UpdateRegistrationCr();
				
				yield return WaitWhileGamePlaying();
				// submit local highscores
				yield return LeaderboardManager.SubmitLocalScoresCr();
			}
		}
		
		syncCloudInProgress = false;
	}
	
	/// <summary>
	/// Polls once per frame; it returns at once if the session is not playing.
	/// </summary>
	private IEnumerator WaitWhileGamePlaying()
	{
		while(IsGamePlaying)
		{
			yield return null;	
		}
	}
	
	//===============================================================
	// static useful state accessors
	//===============================================================
	public static bool IsGamePlaying { get { return Director.Session.State == GameSession.SessionState.Playing; } }
	public static bool IsInAnyMap { get { return Director.Session.State == GameSession.SessionState.InActive; } }
	public static float DeltaRealTime { get { return UnityEngine.Time.deltaTime; } }
	
	//===============================================================
	// Game Audio functions
	//===============================================================
	
	/// <summary>sets a global background music player if it is not disabled in user settings.</summary>
	/// <param name="music">Music.</param>
	public static void SetMusic(SoundDefinition music)
	{
		Instance.SetMusicImpl(music);
	}
	private void SetMusicImpl(SoundDefinition music)
	{
		if(music != null)
		{
			// A null definition clears the clip and sets volume to 0 before the play state is
			// updated.
			backgroundMusic.clip = music.sound.Clip;
			backgroundMusic.volume = music.sound.Volume;
		}
		else 
		{
			backgroundMusic.clip = null;
			backgroundMusic.volume = 0.0f;
		}
		
		UpdateMusicImpl();
	}
	
	public static void UpdateMusic()
	{
		Instance.UpdateMusicImpl();
	}
	private void UpdateMusicImpl()
	{
		bool noMusic = false;
		
		// noMusic is always false here, so only the user setting decides.
		if(noMusic || UserSettingsManager.DisableBackgroundMusic == true)
		{
			backgroundMusic.Stop();
		}
		else 
		{
			// play if not playing
			if(backgroundMusic.isPlaying == false)
			{
				backgroundMusic.Play();
			}
		}
	}
	
	/// <summary>Pauses/unpauses the music globally.</summary>
	/// <param name="pause">If set to <c>true</c> pause.</param>
	public void PauseMusic(bool pause)
	{
		// if disable background music dont mind
		if(UserSettingsManager.DisableBackgroundMusic)
		{
			return;
		}
		
		if(pause) 
		{
			backgroundMusic.Pause();
		}
		else 
		{
			backgroundMusic.Play();
		}
	}
}
