/*
 * Shows a reward celebration and, when OK is pressed, plays the queued reward animations before
 * closing. ViewLoad reads the reward dictionary, the reward type and any extra parameters, then
 * sets the title and description. ViewWillAppear branches on the reward type: it spawns item
 * prefabs under objPivot and queues coroutines in rewardSequence. Nothing in the queue runs until
 * OkClicked starts OkClickedCr, which runs the steps one after another and then closes.
 * rewardObjects, targetPos, willGiveCoins and soundPitch carry state from setup into those steps.
 * The currency overlay taken in SetCurrencyOverlay is released when the view disappears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CelebrationView : UIView
{
	
	public List<SkeletonAnimation> characterSpines = new List<SkeletonAnimation>();
	public Transform panel;
	public UILabel title;
	public UILabel description;
	public UIInstantiator okButton;
	public GameObject shareButton;
	public ParticleSystem particles;
	public ParticleSystem starStream;
	public Transform sunRays;
	public Transform objPivot;
	public GameObject thumbsUp;
	public Transform songTargetPosition;
	
	private Transform targetPos;
	private Transform characterPivot;
	/// <summary>
	/// Iterator bodies do not run until enumerated, so adding SlidePanelOutOfView() here only
	/// records the step; it starts when OkClickedCr runs the list in insertion order.
	/// </summary>
	private List<IEnumerator> rewardSequence = new List<IEnumerator>();
	/// <summary>
	/// Reward name to count; the "Coins" key is counted and laid out differently from the other
	/// rewards.
	/// </summary>
	private Dictionary<string, int> rewards = new Dictionary<string, int>();
	/// <summary>
	/// Icon objects of the spawned items, in placement order; AnimateReward uses an object's index
	/// here to find the last one.
	/// </summary>
	private List<GameObject> rewardObjects = new List<GameObject>();
	/// <summary>
	/// Parameters after index 1, kept in order; their meaning depends on the reward type (a string
	/// at 0 for BoosterUnlock, strings at 1 and 2 for Song, an int at 0 for TournamentEnded).
	/// </summary>
	private List<object> otherParameters = new List<object>();
	/// <summary>
	/// Raised by 0.2 after each reward lands, so successive overlay sounds rise in pitch: 1.0, 1.2,
	/// 1.4 and so on.
	/// </summary>
	private float soundPitch = 1.0f;
	private CurrencyOverlay currencyOverlay;
	
	public CoinAnimation coinAnimationPrefab;
	public Transform rewardSpawnPos;
	public Transform rewardTargetPos;
	public AnimationCurve yCurve;
	
	private RewardType rewardType;
	/// <summary>
	/// Set when AnimateCoins is queued; it stops the last AnimateReward from shrinking objPivot and
	/// sunRays, because AnimateCoins does that itself at the very end.
	/// </summary>
	private bool willGiveCoins = false;
	
	protected override void ViewLoad(object[] parameters)
	{
		// parameters[0] must be the reward dictionary and parameters[1] a boxed int; either cast
		// throws on any other type.
		this.rewards = (Dictionary<string, int>)parameters[0];
		this.rewardType = (RewardType)((int)parameters[1]);
		
		if(parameters.Length > 2)
		{
			for(int i = 2; i < parameters.Length; i++)
			{
				this.otherParameters.Add(parameters[i]);
			}
		}
		
		thumbsUp.SetActive(false);
	
		this.title.text = Director.CelebrationManager.GetTitleFromRewardType(this.rewardType);

		// Default description with no argument; some cases in ViewWillAppear replace it once the
		// extra parameters are known.
		this.description.text = Director.CelebrationManager.GetDescriptionFromRewardType(this.rewardType, string.Empty);
		
		if(this.rewardType == RewardType.BoosterUnlock)
			this.description.text = Director.CelebrationManager.GetDescriptionFromRewardType(this.rewardType, string.Empty);
	}
	
	private void SetCurrencyOverlay()
	{
		// When an overlay is obtained, its icon becomes rewardTargetPos. Each case calls this
		// before copying rewardTargetPos into targetPos, so rewards fly to the overlay icon rather
		// than the inspector position.
		if( Director.CurrencySystemManager.UseCurrencySystem )
		{
			this.currencyOverlay = this.ObtainOverlay<CurrencyOverlay>();
			if( this.currencyOverlay != null )
				this.rewardTargetPos = this.currencyOverlay.icon.transform;
		}
	}
	
	protected override void ViewWillAppear()
	{
		this.shareButton.SetActive(false);
		
		// Reward types whose case queues nothing, such as VipProgramUnlocked, only show a
		// background item; pressing OK then closes at once.
		switch(this.rewardType)
		{
			case RewardType.Pack:
			case RewardType.NotificationItemsGiven:
			case RewardType.ChallengeChestOpened:
				SetCurrencyOverlay();
				// PrepareItems must run before GetRewardsAsIEnumerators, which builds one
				// animation per entry of rewardObjects.
				this.PrepareItems();
				this.rewardSequence.Add(SlidePanelOutOfView());
				this.rewardSequence.AddRange(GetRewardsAsIEnumerators());
				this.targetPos = rewardTargetPos;
				
				// Coins are not flown as items. A coin stack is shown instead, and AnimateCoins(5)
				// sprays five coins after the item animations.
				if(rewards.ContainsKey("Coins"))
				{
					this.PrepareBackgroundItem("CoinStack", true, false);
					willGiveCoins = true;
					this.rewardSequence.Add(AnimateCoins(5));
				}
			break;
			case RewardType.LikeUsBooster:
				SetCurrencyOverlay();
				thumbsUp.SetActive(true);
				this.PrepareItems();
				this.rewardSequence.Add(SlidePanelOutOfView());
				this.rewardSequence.AddRange(GetRewardsAsIEnumerators());
				this.targetPos = rewardTargetPos;
			break;
			case RewardType.BoosterUnlock:
				SetCurrencyOverlay();
				// The second argument marks the last placed item with its character.
				this.PrepareItems(true, true);
				this.rewardSequence.Add(SlidePanelOutOfView());
				this.rewardSequence.AddRange(GetRewardsAsIEnumerators());
				this.targetPos = rewardTargetPos;
				
				if(this.otherParameters.Count > 0)
					this.description.text = Director.CelebrationManager.GetDescriptionFromRewardType(this.rewardType, (string)(this.otherParameters[0]));
			break;
			case RewardType.Song:
				SetCurrencyOverlay();
				this.PrepareItems();
				this.rewardSequence.Add(SlidePanelOutOfView());
				this.rewardSequence.AddRange(GetRewardsAsIEnumerators());
				this.targetPos = rewardTargetPos;
				
				if(this.otherParameters.Count > 0)
					this.description.text = string.Format(L.Get("{0} As performed By: {1}"), ((string)(this.otherParameters[2])) + "\n", ((string)(this.otherParameters[1])));
			break;
			case RewardType.PresentOpened:
				SetCurrencyOverlay();
				this.PrepareItems(false);
				// PrepareBackgroundItem runs now, while arguments are evaluated, so the present is
				// visible at once. At OK it is hidden, particles play, and the first item hidden
				// by PrepareItems(false) appears with a 0.25 s pause.
				this.rewardSequence.Add(SetObjectActiveStatus(this.PrepareBackgroundItem("Present", true, true), false, 0.0f, 0.0f));
				this.rewardSequence.Add(PlayParticles());
				this.rewardSequence.Add(SetObjectActiveStatus(this.rewardObjects[0], true, 0.0f, 0.25f));
				this.rewardSequence.Add(SlidePanelOutOfView());
				this.rewardSequence.AddRange(GetRewardsAsIEnumerators());
				this.targetPos = rewardTargetPos;
			break;
			case RewardType.GateUnlock:
				// Both gate objects are made now; at OK the locked one is hidden and the unlocked
				// one shown, followed by a 1 s wait. No panel slide or item flight is queued.
				this.rewardSequence.Add(SetObjectActiveStatus(this.PrepareBackgroundItem("GateLocked", true, true), false, 0.0f, 0.0f));
				this.rewardSequence.Add(PlayParticles());
				this.rewardSequence.Add(SetObjectActiveStatus(this.PrepareBackgroundItem("GateUnlocked", false, true), true, 0.0f, 1.0f));
			break;
			case RewardType.VipProgramUnlocked:
				this.PrepareBackgroundItem("VipProgramUnlocked", true, true);
			break;
			case RewardType.DailyQuestsUnlocked:
				this.PrepareBackgroundItem("DailyQuestsUnlocked", true, true);
			break;
			case RewardType.TournamentUnlocked:
				SetCurrencyOverlay();
				this.targetPos = rewardTargetPos;
				this.PrepareItems();
				// objPivot is hidden so that every item appears together once the trophy is
				// hidden.
				objPivot.gameObject.SetActive(false);
				this.rewardSequence.Add(SetObjectActiveStatus(this.PrepareBackgroundItem("Trophy", true, true), false, 0.0f, 0.0f));
				this.rewardSequence.Add(PlayParticles());
				this.rewardSequence.Add(SetObjectActiveStatus(objPivot.gameObject, true, 0.0f, 0.25f));
				this.rewardSequence.Add(SlidePanelOutOfView());
				this.rewardSequence.AddRange(GetRewardsAsIEnumerators());
			break;
			case RewardType.TournamentEnded:
				// Sharing is offered only to users logged in and registered through FacebookUtils.
				this.shareButton.SetActive(FacebookUtils.IsLoggedInAndUserRegistered);
				SetCurrencyOverlay();
				
				// The int in otherParameters[0] fills {0} and the current rank's name fills {1}.
				if(this.otherParameters.Count > 0)
					this.description.text = string.Format(Director.CelebrationManager.GetDescriptionFromRewardType(RewardType.TournamentEnded, string.Empty), (int)(this.otherParameters[0]), Director.TournamentManager.GetRankAsString(Director.TournamentManager.GetCurrentRank()));
				
				this.targetPos = rewardTargetPos;
				this.PrepareItems();
				objPivot.gameObject.SetActive(false);
				this.rewardSequence.Add(SetObjectActiveStatus(this.PrepareBackgroundItem("Trophy", true, true), false, 0.0f, 0.0f));
				this.rewardSequence.Add(PlayParticles());
				this.rewardSequence.Add(SetObjectActiveStatus(objPivot.gameObject, true, 0.0f, 0.25f));
				this.rewardSequence.Add(SlidePanelOutOfView());
				this.rewardSequence.AddRange(GetRewardsAsIEnumerators());
			break;
		case RewardType.FirstTimeFacebookLogin:
				SetCurrencyOverlay();
				this.PrepareItems();
				this.rewardSequence.Add(SlidePanelOutOfView());
				this.rewardSequence.AddRange(GetRewardsAsIEnumerators());
				this.targetPos = rewardTargetPos;
				
				if(rewards.ContainsKey("Coins"))
				{
					this.PrepareBackgroundItem("CoinStack", true, false);
					willGiveCoins = true;
					this.rewardSequence.Add(AnimateCoins(5));
				}
			break;
		}
	}
	
	protected override void ViewDidDisappear()
	{
		// Released only if SetCurrencyOverlay actually obtained one.
		if( this.currencyOverlay != null )
		{
			this.ReleaseOverlay<CurrencyOverlay>();
		}
	}
	
	/// <summary>
	/// Returns null when no prefab exists under CelebrationPrefabs with this name. The local z of
	/// -1 is set while parented to objPivot; re-parenting keeps the world position. The object then
	/// sits outside objPivot, so it is not detached or shrunk with it.
	/// </summary>
	private GameObject PrepareBackgroundItem(string name, bool show = true, bool slideWithPanel = true)
	{
		GameObject prefab = GetIconicPrefab(name);
		GameObject background = null;
		
		if(prefab != null)
		{
			background = (GameObject)Instantiate(prefab);
			background.transform.parent = this.objPivot;
			background.gameObject.SetLayerRecursively(base.gameObject.layer);
			background.transform.localPosition = Vector3.forward * -1.0f;
			if(slideWithPanel)
			background.transform.parent = this.objPivot.transform.parent;
			background.SetActive(show);
			
			// When extra parameters exist, argument 0 sets the item amount and argument 1
			// initialises it.
			if(background.GetComponent<CelebrationItem>() != null)
			{
				if(this.otherParameters.Count > 0)
				{
					background.GetComponent<CelebrationItem>().SetItemAmount((int)this.otherParameters[0]);
					background.GetComponent<CelebrationItem>().Init(new []{this.otherParameters[1]});
				}
			}
		}
		
		return background;
	}
	
	/// <summary>
	/// Counts reward units; above 7 it spawns one item per type with an amount label, otherwise one
	/// item per unit. Item i sits at (shift - 15i, -shift + 15i) with z rising by 0.1, so 3 units
	/// land at (15,-15), (0,0) and (-15,15).
	/// </summary>
	private void PrepareItems(bool makeFirstItemVisible = true, bool showCharacter = false)
	{
		float zOffset = -3.0f;
		float itemsBetween = 15.0f;
		float i = 0.0f;

		int numberOfRewardsTotal = 0;
		int maxRewardsShownAtSameTime = 7;
		bool showAsStacks = false;
		
		foreach(var reward in this.rewards)
		{
			string prefabName = Director.CelebrationManager.GetNameFromReward(reward.Key);
			
			// Coins with no prefab name do not count toward the 7-item limit.
			if(string.IsNullOrEmpty(prefabName) && reward.Key == "Coins")
				continue;
			
			numberOfRewardsTotal += reward.Value;
			
		}
		
		showAsStacks = numberOfRewardsTotal > maxRewardsShownAtSameTime;
		
		if(showAsStacks)
		{
			// Centres on the entries shown, so Coins, which is skipped below, is not counted. With
			// 3 shown entries the offset is 15.
			float shiftValue = (itemsBetween * (this.rewards.Count - (this.rewards.ContainsKey("Coins") ? 2 : 1))) * 0.5f; //to center them
			foreach(var reward in this.rewards)
			{
				if(reward.Key == "Coins")
					continue;
				
				// With a single reward type the spacing and shift drop to zero, putting the item
				// at the centre.
				if(i == 0 && this.rewards.Count == 1)
				{
					itemsBetween = 0.0f;
					shiftValue = 0.0f;
				}
				
				string prefabName = Director.CelebrationManager.GetNameFromReward(reward.Key);
				GameObject prefab = GetIconicPrefab(prefabName);
				
				if(prefab != null)
				{
					GameObject item = (GameObject)Instantiate(prefab);
					item.transform.parent = this.objPivot;
					item.gameObject.SetLayerRecursively(base.gameObject.layer);
					item.transform.localPosition = new Vector3(shiftValue - itemsBetween * i, -shiftValue + itemsBetween * i, zOffset);
					this.rewardObjects.Add(item.GetComponent<CelebrationItem>().icon);
					
					// The character goes on the item whose index equals the number of reward types
					// minus one.
					if(showCharacter && i == this.rewards.Count - 1)
						item.GetComponent<CelebrationItem>().SetCharacterActive();
					
					item.GetComponent<CelebrationItem>().SetItemAmount(reward.Value);
					zOffset += 0.1f;
					i++;
				}
			}
		}
		else
		{
			int totalRewards = 0;
			
			// Only units whose prefab loads are counted, so the centring matches what is actually
			// spawned.
			foreach(var reward in this.rewards)
				if(GetIconicPrefab(Director.CelebrationManager.GetNameFromReward(reward.Key)) != null)
					totalRewards += reward.Value;
	
			// The offset here counts shown units, not types. For example, with 4 units it is 15 * 3 *
			// 0.5 = 22.5, and the items run from +22.5 to -22.5.
			float shiftValue = (itemsBetween * (totalRewards - 1)) * 0.5f; //to center them
			foreach(var reward in this.rewards)
			{
				// A single unit is placed at the centre.
				if(i == 0 && totalRewards == 1)
				{
					itemsBetween = 0.0f;
					shiftValue = 0.0f;
				}
				
				string prefabName = Director.CelebrationManager.GetNameFromReward(reward.Key);
				GameObject prefab = GetIconicPrefab(prefabName);
				
				if(prefab != null)
				{
					for(int j = 0; j < reward.Value; j++)
					{
						GameObject item = (GameObject)Instantiate(prefab);
						item.transform.parent = this.objPivot;
						item.gameObject.SetLayerRecursively(base.gameObject.layer);
						item.transform.localPosition = new Vector3(shiftValue - itemsBetween * i, -shiftValue + itemsBetween * i, zOffset);
						this.rewardObjects.Add(item.GetComponent<CelebrationItem>().icon);
						
						if(showCharacter && i == totalRewards - 1)
							item.GetComponent<CelebrationItem>().SetCharacterActive();
						
						zOffset += 0.1f;
						i++;
					}
				}
			}
		}
		
		// PresentOpened passes false so that its queued step reveals the first item later.
		if(this.rewardObjects.Count > 0)
			this.rewardObjects[0].SetActive(makeFirstItemVisible);
	}
	
	private GameObject GetIconicPrefab(string name)
	{
		return Resources.Load<GameObject>("CelebrationPrefabs/" + name);
	}
	
	/// <summary>
	/// objPivot and sunRays move to the panel's parent so they stay on screen while the panel
	/// slides away.
	/// </summary>
	private void OkClicked(UIEvent e)
	{
		this.okButton.GetInstance<UIButton>().gameObject.SetActive(false);
		this.thumbsUp.SetActive(false);
		
		if(this.rewards.Count > 0)
		{
			objPivot.parent = this.panel.transform.parent;
			sunRays.parent = this.panel.transform.parent;
		}
		
		FiberCtrl.Pool.Run(OkClickedCr(), false);
	}
	
	private IEnumerator OkClickedCr()
	{
		starStream.Stop();
		
		// Runs every queued step in order, then closes with 1.
		yield return FiberHelper.RunSerial(this.rewardSequence.ToArray());
		
		this.Close(1);
	}
	
	private void ShareButtonClicked(UIEvent e)
	{
		Director.SocialShareManager.ShareTournamentCompleted((int)otherParameters[0],
			Director.TournamentManager.GetCurrentRank(),
			true,
			(r) => {
				if (r) {
					this.shareButton.SetActive(false);
					Director.Views.ShowView<MessageBoxView>("Brilliant!", "Thanks for sharing!");
				}
			});
	}
	
	private IEnumerator SlidePanelOutOfView()
	{
		// Moves the panel 1000 units down over 0.5 s on the slide-out curve, then deactivates it.
		yield return FiberAnimation.MoveLocalTransform(panel, panel.localPosition, panel.localPosition + Vector3.up * -1000.0f, Director.CurvesDatabase.viewSlideOut, 0.5f);
		this.panel.gameObject.SetActive(false);
	}
	
	private List<IEnumerator> GetRewardsAsIEnumerators()
	{
		List<IEnumerator> seq = new List<IEnumerator>(); 
		
		// Every animation gets the same multiplier of 0.8 raised to the number of objects. With 3
		// objects that is 0.512, so each waits 0.256 s and flies for 0.512 s.
		float delta = 0.50f;
		float maxExponential = 1.0f;
		Dictionary<string, float> exponential = new Dictionary<string, float>();
		
		foreach(GameObject go in this.rewardObjects)
		{
			if(!exponential.ContainsKey(go.name))
				exponential.Add(go.name, maxExponential);
			else
				exponential[go.name] *= 0.75f;
			
			maxExponential *= 0.8f;
		}

		foreach(GameObject go in this.rewardObjects)
		{
			seq.Add(AnimateReward(go, delta, maxExponential));
		}
		
		return seq;
	}
	
	/// <summary>
	/// Waits, sets the active state, then waits again, so it can both time and toggle a step in the
	/// sequence.
	/// </summary>
	private IEnumerator SetObjectActiveStatus(GameObject item, bool status, float waitTimePre, float waitTimePost)
	{
		yield return FiberHelper.Wait(waitTimePre);
		item.SetActive(status);
		yield return FiberHelper.Wait(waitTimePost);
	}
	
	private IEnumerator PlayParticles()
	{
		// Unity's object truthiness skips the step when no particle system is assigned.
		if(this.particles)
			this.particles.Play();
			
		yield break;
	}
	
	/// <summary>
	/// Unparenting keeps the world position and frees the item from objPivot, which may be scaled
	/// to zero. The flight lerps from the current position each frame, with yCurve adding a
	/// vertical arc, and shrinks the item to 0.4 in parallel.
	/// </summary>
	private IEnumerator AnimateReward(GameObject reward, float waitTime, float multiplier)
	{
		reward.SetActive(true);
		
		yield return FiberHelper.Wait(waitTime * multiplier);

		List<IEnumerator> defferedList = new List<IEnumerator>();
		
		reward.transform.parent = null;
		
		string spriteName = "none";
		
		if( this.currencyOverlay != null )
		{
			// The item's sprite name tells the overlay which icon to display; "none" is used when
			// the item has no sprite.
			UISprite sprite = reward.GetComponentInChildren<UISprite>();
			
			if( sprite != null )
				spriteName = sprite.SpriteName;
			
			this.currencyOverlay.PrepareDisplayInfo( spriteName );
		}
		
		defferedList.Add(FiberAnimation.Animate(1.0f * multiplier, null, t => reward.transform.position = FiberAnimation.LerpNoClamp(reward.transform.position, targetPos.position + Vector3.forward * -5.0f, t) + Vector3.up * yCurve.Evaluate(t)));
		defferedList.Add(FiberAnimation.ScaleTransform(reward.transform, reward.transform.localScale, Vector3.one * 0.4f, null, 0.5f * multiplier));
		
		// After the last reward, with no coins to follow, the pivot and sun rays shrink away
		// alongside the flight.
		if(this.rewardObjects.IndexOf(reward) == this.rewardObjects.Count - 1 && !willGiveCoins)
		{
			defferedList.Add(FiberHelper.RunParallel(FiberAnimation.ScaleTransform(this.objPivot, this.objPivot.localScale, Vector3.zero, null, 0.2f),
			FiberAnimation.ScaleTransform(this.sunRays, this.sunRays.localScale, Vector3.zero, null, 0.25f)));
		}
		
		yield return FiberHelper.RunParallel(defferedList.ToArray());

		// Once the item lands, the overlay animates the stored coin total; the pitch rises even
		// with no overlay.
		if( this.currencyOverlay != null )
		{
			this.currencyOverlay.AnimateCoins( Director.UserSettingsManager.Coins, spriteName, false, this.soundPitch );
		}
			soundPitch += 0.2f;
		
		Destroy(reward);
	}
	
	private IEnumerator AnimateCoins(int numCoins)
	{
		// Both ends are pulled 3 units toward the camera so the coins draw in front.
		Vector3 sourcePos = this.objPivot.position;
		Vector3 destPos = this.targetPos.position;
		sourcePos.z -= 3.0f;
		destPos.z -= 3.0f;
		Vector3 scaleSource = new Vector3(0.5f, 0.5f, 1.0f);
		Vector3 scaleDest = new Vector3(1.0f, 1.0f, 1.0f);
		
		if( this.currencyOverlay != null )
		{
			this.currencyOverlay.PrepareDisplayInfo(string.Empty);
		}

		for(int i = 0; i < numCoins; i++)
		{
			CoinAnimation coin = (CoinAnimation)Instantiate(this.coinAnimationPrefab);
			coin.transform.parent = null;
			coin.gameObject.SetLayerRecursively(base.gameObject.layer);
			coin.GetComponent<CoinAnimation>().StartAnimation(sourcePos, destPos, scaleSource, scaleDest);
			// Coins launch 0.1 s apart, so five coins take about 0.5 s to spawn.
			yield return FiberHelper.Wait(0.1f);
		}
		
		yield return FiberHelper.Wait(0.1f);
		
		if( this.currencyOverlay != null )
		{
			this.currencyOverlay.AnimateCoins( Director.UserSettingsManager.Coins, string.Empty, true, this.soundPitch );
		}
		
		// Resets CoinsLeftToShow to zero after the overlay has animated the coin total.
		Director.UserSettingsManager.CoinsLeftToShow = 0;
		
		yield return FiberHelper.RunParallel(
			FiberAnimation.ScaleTransform(this.objPivot, this.objPivot.localScale, Vector3.zero, null, 0.2f),
			FiberAnimation.ScaleTransform(this.sunRays, this.sunRays.localScale, Vector3.zero, null, 0.25f));
	}
	
}
