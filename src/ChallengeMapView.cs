/*
 * Shows the challenge map: a scrollable panel of level dots, the player's avatar on the highest
 * unlocked level, and friends' avatars on their highest completed challenge level. ViewWillAppear
 * builds the scroll panel first, because dot, avatar and camera updates all read the dot pool and
 * avatar roots that InitializeScrollPanel creates. It also subscribes to sync events, which
 * ViewWillDisappear removes while stopping both fibers. After the view appears, StartupSequence
 * checks expiry and login, shows the tutorial on first access, and can start a requested level. A
 * dot click either starts a level or opens a gate view, and the map refreshes when that view
 * reports a change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fibers;
using UnityEngine;

public class ChallengeMapView : UIView
{
	public UIScrollablePanel scrollPanel;

	public MapAvatar avatar;

	public MapAvatar friendAvatarTemplate;

	public FlashAtCurrentLevel flashAtCurrentLevel;

	public UIInstantiator buttonLayer;

	public UITextureQuad leftSideEffect;

	public UITextureQuad rightSideEffect;

	/// <summary>
	/// -1 means no level was requested; any other value makes StartupSequence start that level
	/// directly.
	/// </summary>
	private int levelIdToShowAtStartup = -1;

	public ChallengeLevelDot levelDotPrefab;

	public ChallengeGateDot gateDotPrefab;

	/// <summary>
	/// Captured once in ViewLoad; when true, ViewWillAppear refreshes at once, and when false, the
	/// refresh waits for UserSettingsSyncedHandler.
	/// </summary>
	private bool hasLoggedIn;

	/// <summary>
	/// Clones of friendAvatarTemplate under friendAvatarRoot; each UpdateAvatarsFromFacebook call
	/// that gets past its session check destroys and rebuilds them.
	/// </summary>
	private List<MapAvatar> friendAvatars = new List<MapAvatar>();

	public GameObject topCloudsPivot;

	public GameObject levelDotsPivot;

	public int totalNumberOfLevels;

	public int numberOfLevelsPerStage;

	public List<MapTutorialStep> tutorial;

	private Fiber startupSequenceFiber = new Fiber();

	private bool showTutorial;

	private GameObject avatarRoot;

	private GameObject friendAvatarRoot;

	public int ExtraMapHeight = 200;

	/// <summary>
	/// Holds every Instantiator under levelDotsPivot, gates included; position lookups keep only
	/// non-gate dots, so a level index counts non-gate dots in hierarchy order.
	/// </summary>
	private List<Instantiator> levelDotsPool = new List<Instantiator>();

	private Fiber chestFiber = new Fiber();

	/// <summary>
	/// Static and shared by all instances; DotClicked sets it to 0 on entry and to a higher number
	/// after each step, so its value is the last step reached in the latest click.
	/// </summary>
	public static int checkCounter;

	/// <summary>
	/// Grows by 0.1 every LateUpdate, so the side textures keep scrolling even while the map is
	/// still.
	/// </summary>
	private float constantMove;

	public float SideOffsetSpeed = -0.0001f;

	protected override void ViewLoad(object[] parameters)
	{
		hasLoggedIn = FacebookUtils.IsLoggedInAndUserRegistered;
		// Example: parameters {5} gives 5, while an empty array or a null first element gives -1.
		levelIdToShowAtStartup = ((parameters.Length <= 0 || parameters[0] == null) ? (-1) : ((int)parameters[0]));
		// Every path in this class that leaves for MapView sets this back to false first.
		Director.ChallengeManager.PlayingChallengeLevel = true;
	}

	protected override void ViewWillAppear()
	{
		ScreenSizeChanged();
		Director.Session.SetState(GameSession.SessionState.InActive);
		InitializeScrollPanel();
		// Refresh only when the player was logged in at load; otherwise UserSettingsSyncedHandler
		// does it later.
		if (hasLoggedIn)
		{
			Director.SyncCloudClient();
			UpdateDots(true);
			UpdatePlayerAvatar();
			FocusCameraOnLevel();
		}
		Director.CloudClient.FriendsAndSettingsSynced += UpdateAvatarsFromFacebook;
		Director.UserSettingsManager.SettingsSynced += UserSettingsSyncedHandler;
		// The template stays hidden; UpdateAvatarsFromFacebook activates only its clones.
		friendAvatarTemplate.gameObject.SetActive(false);
	}

	protected override void ViewDidAppear()
	{
		startupSequenceFiber.Start(StartupSequence());
	}

	protected override void ViewWillDisappear()
	{
		Director.CloudClient.FriendsAndSettingsSynced -= UpdateAvatarsFromFacebook;
		Director.UserSettingsManager.SettingsSynced -= UserSettingsSyncedHandler;
		// Terminating here stops the startup sequence or an open gate coroutine from running on
		// after the view is gone.
		startupSequenceFiber.Terminate();
		chestFiber.Terminate();
	}

	public IEnumerator StartupSequence()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
		Director.SetMusic(Director.Sounds.menuMusic);
		// The challenge counts as over when the configured expiry for the current version is now
		// or past, or when the manager reports it unavailable.
		if (Director.ConfigurationManager.Config.Challenge.GetExpirationDateForVersion(Director.ChallengeManager.ChallengeVersion) <= DateTime.UtcNow || !Director.ChallengeManager.IsChallangeAvailable)
		{
			UIViewManager.UIViewState vs = Director.Views.ShowView<MessageBoxLargeView>(L.Get("Sorry!"), L.Get("The Challenge has ended! Check back for a new challenge, when the next update is released!"));
			yield return vs.WaitForClose();
			Director.ChallengeManager.PlayingChallengeLevel = false;
			Director.Views.FadeAndSwitchView<MapView>();
		}
		else
		{
			// Checks the live login state rather than hasLoggedIn; the player gets one chance in
			// the friends view, and is returned to the main map if still not logged in.
			if (!FacebookUtils.IsLoggedInAndUserRegistered)
			{
				UIViewManager.UIViewState vs = Director.Views.ShowView<PlayWithFriendsView>();
				yield return vs.WaitForClose();
				if (!FacebookUtils.IsLoggedInAndUserRegistered)
				{
					Director.ChallengeManager.PlayingChallengeLevel = false;
					Director.Views.FadeAndSwitchView<MapView>();
					yield break;
				}
			}
			// The accessed flag is persisted as soon as the tutorial is chosen, so the tutorial
			// shows only on the first visit.
			if (!Director.ChallengeManager.GetPersistedHasChallengeBeenAccessed())
			{
				showTutorial = true;
				Director.ChallengeManager.SetPersistedHasChallengeBeenAccessed(true);
			}
			Director.Views.ShowView<ChallengeMapViewButtons>();
			if (showTutorial && tutorial.Count > 0)
			{
				SetTutorialText();
				Director.Views.ShowView<MapTutorialMessage>(tutorial);
			}
			if (levelIdToShowAtStartup != -1)
			{
				// At zero or fewer lives, the out-of-lives flow replaces the requested level and
				// the sequence ends.
				if (Director.UserSettingsManager.Lives <= 0)
				{
					yield return HandleOutOfLives();
					yield break;
				}
				GameFlow.GameFlowData gameFlowData = new GameFlow.GameFlowData();
				gameFlowData.levelId = Director.Levels.GetChallengeLevelId(levelIdToShowAtStartup, Director.ConfigurationManager.Config.Challenge.PeriodId);
				// levelIndex keeps the map index, while levelId is resolved from that index and
				// the current challenge period.
				gameFlowData.levelIndex = levelIdToShowAtStartup;
				gameFlowData.titleText = string.Format(L.Get("Level {0}"), Director.Levels.GetLevelDisplayName(levelIdToShowAtStartup));
				gameFlowData.levelType = GameFlow.LevelType.Challenge;
				GameFlow.StartNewGameFlow(gameFlowData);
			}
		}
	}

	private void UserSettingsSyncedHandler(UserSettingsManager mgr)
	{
		// Only views opened without login refresh here; logged-in views refreshed in
		// ViewWillAppear and on FriendsAndSettingsSynced.
		if (!hasLoggedIn)
		{
			UpdateDots();
			UpdatePlayerAvatar();
		}
	}

	private void Update()
	{
		// Escape leaves the challenge the same way as the exit button.
		if (UIViewManager.Instance.IsEscapeKeyDownAndAvailable(base.gameObject.layer))
		{
			Director.ChallengeManager.PlayingChallengeLevel = false;
			Director.Views.FadeAndSwitchView<MapView>();
		}
	}

	private void LateUpdate()
	{
		constantMove += 0.1f;
		// Mathf.Sign moves the two sides in opposite directions. Example: with scroll y 100,
		// constantMove 10 and speed -0.0001, a left quad (x<0) gets 110*-1*-0.0001 = 0.011 and a
		// right quad gets -0.011.
		leftSideEffect.repeatOffset = new Vector2(leftSideEffect.repeatOffset.x, (scrollPanel.ScrollRoot.position.y + constantMove) * Mathf.Sign(leftSideEffect.transform.position.x) * SideOffsetSpeed);
		rightSideEffect.repeatOffset = new Vector2(rightSideEffect.repeatOffset.x, (scrollPanel.ScrollRoot.position.y + constantMove) * Mathf.Sign(rightSideEffect.transform.position.x) * SideOffsetSpeed);
	}

	/// <summary>
	/// The default also rebuilds friend avatars; CheckForNewUnlocks and the gate refresh pass false
	/// and only redraw the dots.
	/// </summary>
	public void UpdateDots(bool updateFromFacebook = true)
	{
		foreach (Instantiator levelDot in levelDotsPool)
		{
			levelDot.GetInstance<ChallengeLevelDot>().UpdateUI();
		}
		if (updateFromFacebook)
		{
			UpdateAvatarsFromFacebook();
		}
	}

	private void DotClicked(UIEvent e)
	{
		checkCounter = 0;
		// Lives are checked before the dot is inspected, so no dot responds at zero lives.
		if (Director.UserSettingsManager.Lives <= 0)
		{
			checkCounter = 1;
			FiberCtrl.Pool.Run(HandleOutOfLives());
			return;
		}
		checkCounter = 2;
		ChallengeLevelDot dot = e.sender.GetComponent<ChallengeLevelDot>();
		checkCounter = 3;
		// Only dots that are not completed and are either unlocked or gates respond; other clicks
		// are ignored without a sound.
		if ((dot.IsUnlocked || dot.IsGate) && !dot.IsCompleted)
		{
			checkCounter = 4;
			Director.Sounds.buttonTap.Play();
			checkCounter = 5;
			if (dot.IsGate)
			{
				checkCounter = 6;
				// The cast succeeds only if this dot is itself a ChallengeGateDot.
				chestFiber.Start(ChestClicked((ChallengeGateDot)dot));
			}
			else
			{
				checkCounter = 7;
				// dotId is the map index; it is turned into a level id for the current challenge
				// period.
				int dotId = dot.DotId;
				checkCounter = 8;
				Level level = Director.Levels.GetLevel(Director.Levels.GetChallengeLevelId(dotId, Director.ConfigurationManager.Config.Challenge.PeriodId));
				checkCounter = 9;
				GameFlow.GameFlowData gameFlowData = new GameFlow.GameFlowData();
				gameFlowData.levelId = Director.Levels.GetChallengeLevelId(dotId, Director.ConfigurationManager.Config.Challenge.PeriodId);
				gameFlowData.levelIndex = dotId;
				gameFlowData.titleText = string.Format(L.Get("Level {0}"), Director.Levels.GetLevelDisplayName(dotId));
				gameFlowData.levelType = GameFlow.LevelType.Challenge;
				GameFlow.StartNewGameFlow(gameFlowData);
				checkCounter = 10;
			}
		}
	}

	private IEnumerator ChestClicked(ChallengeGateDot dot)
	{
		// The gate view's callback sets the flag; the map refreshes only if that callback ran
		// before the view finished.
		bool update = false;
		yield return dot.ShowView(delegate
		{
			update = true;
		});
		if (update)
		{
			UpdateDots(false);
			UpdatePlayerAvatar();
		}
	}

	private IEnumerator HandleOutOfLives()
	{
		// Shows the optional ad first, then the no-lives view; waiting on WaitForClose keeps the
		// calling sequence paused until it closes.
		if (Director.DiscoDucksAdManager.showPlayDiscoDucks)
		{
			yield return Director.DiscoDucksAdManager.ShowDiscoDucksAd();
		}
		UIViewManager.UIViewState vs = Director.Views.ShowView<NoMoreLivesView>();
		yield return vs.WaitForClose();
	}

	public void CheckForNewUnlocks()
	{
		UpdateDots(false);
		UpdatePlayerAvatar();
	}

	private void UpdateAvatarsFromFacebook()
	{
		// Without a valid session, nothing changes and any existing friend avatars stay.
		if (!Director.FacebookClient.IsSessionValid)
		{
			return;
		}
		avatar.UpdateMe();
		foreach (MapAvatar friendAvatar in friendAvatars)
		{
			UnityEngine.Object.Destroy(friendAvatar.gameObject);
		}
		friendAvatars.Clear();
		List<CloudUser> facebookFriendsPlayingInTheChallenge = Director.ChallengeManager.GetFriendsPlayingInTheChallenge();
		if (facebookFriendsPlayingInTheChallenge == null)
		{
			return;
		}
		// Counts only placed friends, so each gets its own depth step. Example: the third placed
		// friend sits at z -0.3.
		int placedFriendCount = 0;
		foreach (CloudUser friend in facebookFriendsPlayingInTheChallenge)
		{
			PublicUserSettings settingsForCloudUser = Director.CloudClient.GetSettingsForCloudUser(friend);
			if (settingsForCloudUser == null)
			{
				continue;
			}
			Vector3 position = Vector3.zero;
			// Skips a friend whose highest completed level is negative or past the last non-gate
			// dot.
			if (TryGetMapPositionFromLevelId(settingsForCloudUser.HighestCompletedChallengeLevel, out position))
			{
				placedFriendCount++;
				MapAvatar mapAvatar = UnityEngine.Object.Instantiate(friendAvatarTemplate) as MapAvatar;
				mapAvatar.gameObject.SetLayerRecursively(base.gameObject.layer);
				mapAvatar.gameObject.SetActive(true);
				mapAvatar.transform.parent = friendAvatarRoot.transform;
				mapAvatar.transform.position = new Vector3(position.x, position.y, 0f) + Vector3.back * placedFriendCount * 0.1f;
				mapAvatar.portrait.Load(friend.FacebookId);
				mapAvatar.vipCrown.gameObject.SetActive(false);
				friendAvatars.Add(mapAvatar);
			}
		}
	}

	private void UpdatePlayerAvatar()
	{
		avatar.transform.parent = levelDotsPivot.transform;
		avatar.vipCrown.gameObject.SetActive(false);
		flashAtCurrentLevel.transform.parent = levelDotsPivot.transform;
		Vector3 avatarPosition = Vector3.zero;
		// Indexes non-gate dots only; -1 leaves the avatar and flash where they are.
		int highestLevelUnlocked = Director.ChallengeManager.State.HighestLevelUnlocked;
		List<Instantiator> levelDots = new List<Instantiator>();
		foreach (Instantiator levelDot in levelDotsPool)
		{
			if (!levelDot.GetInstance<ChallengeLevelDot>().IsGate)
			{
				levelDots.Add(levelDot);
			}
		}
		if (highestLevelUnlocked > -1)
		{
			avatarPosition = levelDots[highestLevelUnlocked].gameObject.transform.localPosition;
			avatarPosition.z = 0f;
			avatar.transform.localPosition = avatarPosition;
			// The flash is placed one unit back in z from the avatar, at z -1.
			flashAtCurrentLevel.transform.localPosition = avatarPosition - new Vector3(0f, 0f, 1f);
		}
	}

	private void FocusCameraOnLevel()
	{
		Vector3 position = Vector3.zero;
		if (TryGetMapPositionFromLevelId(Director.ChallengeManager.State.HighestLevelUnlocked, out position))
		{
			position.z = 0f;
			// Passes the negated position as the scroll value; z was zeroed first, so only x and y
			// affect it.
			scrollPanel.SetScroll(-(friendAvatarRoot.transform.localPosition + position), true);
		}
	}

	private bool TryGetMapPositionFromLevelId(int levelId, out Vector3 position)
	{
		position = Vector3.zero;
		// A quick bound against the whole pool, gates included; the non-gate check below is the
		// real limit. Example: 10 entries with 2 gates allow ids 0–7, and 8 fails only the second
		// check.
		if (levelId < 0 || levelId >= levelDotsPool.Count)
		{
			return false;
		}
		List<Instantiator> levelDots = new List<Instantiator>();
		foreach (Instantiator levelDot in levelDotsPool)
		{
			if (!levelDot.GetInstance<ChallengeLevelDot>().IsGate)
			{
				levelDots.Add(levelDot);
			}
		}
		if (levelId >= levelDots.Count)
		{
			return false;
		}
		// Returns a world position, whereas UpdatePlayerAvatar uses local positions under
		// levelDotsPivot.
		position = levelDots[levelId].transform.position;
		return true;
	}

	private void InitializeScrollPanel()
	{
		levelDotsPool.AddRange(levelDotsPivot.GetComponentsInChildren<Instantiator>());
		avatarRoot = new GameObject("AvatarRoot");
		avatarRoot.transform.parent = scrollPanel.transform;
		avatarRoot.transform.position = Vector3.zero;
		// The avatar and flash start under this root at local x -1000; UpdatePlayerAvatar later
		// moves them under levelDotsPivot.
		avatarRoot.transform.localPosition = new Vector3(-1000f, 0f, 0f);
		avatarRoot.gameObject.SetLayerRecursively(base.gameObject.layer);
		// Replaces the serialized reference with a clone, so all later avatar code works on the
		// instance.
		avatar = (MapAvatar)UnityEngine.Object.Instantiate(avatar);
		avatar.gameObject.transform.parent = avatarRoot.transform;
		avatar.gameObject.transform.position = Vector3.zero;
		avatar.gameObject.transform.localPosition = Vector3.zero;
		avatar.gameObject.SetLayerRecursively(base.gameObject.layer);
		flashAtCurrentLevel = (FlashAtCurrentLevel)UnityEngine.Object.Instantiate(flashAtCurrentLevel);
		flashAtCurrentLevel.gameObject.transform.parent = avatarRoot.transform;
		flashAtCurrentLevel.gameObject.transform.position = Vector3.zero;
		flashAtCurrentLevel.gameObject.transform.localPosition = Vector3.zero;
		flashAtCurrentLevel.gameObject.SetLayerRecursively(base.gameObject.layer);
		friendAvatarRoot = new GameObject("friendAvatarRoot");
		friendAvatarRoot.transform.parent = scrollPanel.transform;
		friendAvatarRoot.gameObject.transform.position = Vector3.zero;
		friendAvatarRoot.gameObject.transform.localPosition = Vector3.zero;
		friendAvatarRoot.gameObject.SetLayerRecursively(base.gameObject.layer);
		int mapWidth = 640;
		int count = GetComponentInChildren<MapLayouter>().coOpImages.Count;
		foreach (MapSegment mapSegment in GetComponentsInChildren<MapSegment>())
		{
			mapSegment.path = "MapSegments/ImagesAutoGenerated/";
		}
		// Each co-op image adds 640 units of height. Example: 4 images give 2560, and with the
		// default ExtraMapHeight the limit is 2760.
		int contentHeight = mapWidth * count;
		scrollPanel.SetTotalContentSize(mapWidth, contentHeight);
		scrollPanel.autoContentSizeLimits.height = contentHeight + ExtraMapHeight;
		scrollPanel.MoveChildrenToScrollRoot();
	}

	protected override void ScreenSizeChanged()
	{
		float heightToWidthRatio = (float)Screen.height / (float)Screen.width;
		// The side effects show only when the screen is at least as wide as it is tall: 1024x768
		// (ratio 0.75) shows them, 768x1024 (1.33) hides them.
		leftSideEffect.gameObject.SetActive(heightToWidthRatio <= 1f);
		rightSideEffect.gameObject.SetActive(heightToWidthRatio <= 1f);
	}

	private void SetTutorialText()
	{
		// Each index is guarded, so a shorter list gets only its first messages, and steps past
		// the fourth keep their own text.
		if (tutorial.Count > 0)
		{
			tutorial[0].message = L.Get("Bzzz! Ready for a buzzing challenge with brilliant rewards?");
		}
		if (tutorial.Count > 1)
		{
			tutorial[1].message = L.Get("There are four stages in the challenge. You have until the time runs out to get through all the levels!");
		}
		if (tutorial.Count > 2)
		{
			tutorial[2].message = L.Get("You can play through the first stage by yourself, but you need the help of your friends to unlock the next stages!");
		}
		if (tutorial.Count > 3)
		{
			tutorial[3].message = L.Get("And now I better get buzzing! Good luck in completing the challenge! Bzzz!");
		}
	}
}
