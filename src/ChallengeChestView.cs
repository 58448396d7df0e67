/*
 * Shows a challenge chest for one rank, either locked with its rewards listed or ready to claim.
 * ViewLoad reads the rank, the unlocked flag, the helping friends' IDs and a level number. It then
 * works out how many friends are needed and whether enough are available. ViewWillAppear adds
 * portrait slots, picks the locked or unlocked layout and sizes the reward bubble to the number of
 * rewards; ViewDidAppear fills in the portraits. ClaimReward grants each reward, records the
 * chest, unlocks the next level and opens CelebrationView with the rewards it recorded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class ChallengeChestView : UIView
{
	public UILabel lockedDescription;
	public UILabel unlockedDescription;
	public GameObject portraitPrefab;
	public UIFlowLayout avatarList;
	public GameObject pivotLocked;
	public GameObject pivotUnlocked;
	public GameObject rewardPrefab;
	public UIElement rewardBubble;
	public UIFlowLayout flowLayout;
	public GameObject askFriendsButton;
	public SkeletonAnimation chest;
	public UILabel eventTimer;
	
	private int requiredFriends = 0;
	private int rank = 0;
	private bool unlocked;
	private bool canBeOpened;
	private int numberOfRewards;
	
	private List<ChallengeChestAvatar> avatars = new List<ChallengeChestAvatar>();
	private Dictionary<string, int> rewards = new Dictionary<string, int>();
	private List<string> avatarIds = new List<string>();
	
	private int followsAfterLevel;

	/// <summary>
	/// Parameters are positional and optional; any missing one keeps its default (rank 0, locked,
	/// no friend IDs, level 0).
	/// </summary>
	protected override void ViewLoad(object[] parameters)
	{
		if(parameters.Length > 0)
			this.rank = (int)parameters[0];
		
		if(parameters.Length > 1)
			this.unlocked = (bool)parameters[1];
		
		if(parameters.Length > 2)
			this.avatarIds = (List<string>)parameters[2];
			
		if(parameters.Length > 3)
			this.followsAfterLevel = (int)parameters[3];
		
		this.requiredFriends = Director.ChallengeManager.GetRequiredFriendsForChestRank(this.rank);
		
		// The chest counts as openable when the available-friends query returns at least
		// requiredFriends IDs.
		this.canBeOpened = Director.ChallengeManager.GetRandomAvailableFriendsId(this.requiredFriends, this.followsAfterLevel).Count >= this.requiredFriends;
	}
	
	protected override void ViewWillAppear()
	{
		// One empty slot per required friend; when none are required, a single slot is added only
		// if there is exactly one friend ID.
		for(int i = 0; i < this.requiredFriends; i++)
			AddPortrait();
		
		if(this.requiredFriends == 0)
		{
			this.askFriendsButton.SetActive(false);
			
			if(this.avatarIds.Count == 1)
				AddPortrait();
		}
		
		// Locked unless the chest is both unlocked and openable; pivotUnlocked takes the opposite
		// state.
		this.pivotLocked.SetActive(!unlocked || unlocked && !canBeOpened);
		this.pivotUnlocked.SetActive(!this.pivotLocked.activeInHierarchy);
		this.rewards = Director.ChallengeManager.GetRewardsForChestRank(this.rank);
		
		this.numberOfRewards = 0;
		
		// Only rewards with a positive count are counted, shown and granted.
		foreach(var reward in this.rewards)
			if(reward.Value > 0)
				this.numberOfRewards++;
		
		if(!unlocked || unlocked && !canBeOpened)
		{
			// Padding is 40 divided by the reward count, at least 5: 4 rewards give 10, 10 rewards
			// give 5, and 1 reward gives 5.
			float padding = Mathf.Max(5.0f, this.numberOfRewards <= 1 ? 0.0f : 40.0f * (1.0f / this.numberOfRewards));
			this.flowLayout.padding = new Vector2(padding, 0.0f); //5 de minim
			// Width is count × (item width + 10) plus the padding between items; 4 rewards 100
			// wide with padding 10 give 440 + 30 = 470.
			this.rewardBubble.Size = new Vector2(rewardPrefab.GetElementSize().x * this.numberOfRewards + 10 * this.numberOfRewards + (flowLayout.padding.x * (this.numberOfRewards - 1)), rewardBubble.GetElementSize().y);
			this.flowLayout.GetElement().Size = new Vector2(rewardPrefab.GetElementSize().x * this.numberOfRewards + 10 * this.numberOfRewards + (flowLayout.padding.x * (this.numberOfRewards - 1)), this.flowLayout.GetElementSize().y);
			int i = 0;

			foreach(var reward in this.rewards)
			{
				if(reward.Value > 0)
				{
					GameObject go = (GameObject)Instantiate(this.rewardPrefab);
					
					go.GetComponent<TournamentReward>().Init(reward.Key, reward.Value);
					go.transform.parent = flowLayout.transform;
					go.transform.localPosition = Vector3.zero;
					go.SetLayerRecursively(go.transform.parent.gameObject.layer);
					go.name = i + "_Reward";
					i++;
				}
			}
			
			flowLayout.Layout();
			// Picks the chest skin by rank; Reset applies the new initial skin.
			this.chest.initialSkinName = "chest_" + this.rank;
			this.chest.Reset();
			
			if(this.requiredFriends > 0)
				this.lockedDescription.text = string.Format(L.Get("You need the help of {0} friend{1} to claim the reward and unlock the next levels!"), this.requiredFriends, this.requiredFriends <= 1 ? string.Empty : "s");
			else
				this.lockedDescription.text = L.Get("Complete the first four levels to claim your first reward!");
		}
		else
		{
			if(this.requiredFriends > 0)
				this.unlockedDescription.text = L.Get("Wow! You and your friends are brilliant! Get your reward here!");
			else
				this.unlockedDescription.text = L.Get("Wow! You are brilliant! Get your reward here!");
		}
	}
	
	protected override void ViewDidAppear()
	{
		if(this.unlocked)
		{
			// Portraits are matched by index, so there must be at least as many slots as friend
			// IDs.
			for(int i = 0; i < this.avatarIds.Count; i++)
				this.avatars[i].UpdatePortrait(this.avatarIds[i]);
		}
	}
	
	private void Update()
	{
		// The countdown is refreshed every frame only while the chest cannot be claimed.
		if(!this.unlocked || !this.canBeOpened)
			this.eventTimer.text = Director.ChallengeManager.GetTimeRemainingForChallengeAsString();
	}
	
	private void AddPortrait()
	{
		GameObject go = (GameObject) Instantiate(this.portraitPrefab);
		
		go.transform.parent = this.avatarList.transform;
		go.SetLayerRecursively(go.transform.parent.gameObject.layer);
		this.avatars.Add(go.GetComponent<ChallengeChestAvatar>());
		this.avatarList.Layout();
	}
	
	private void AskForHelp(UIEvent e)
	{
		Director.Views.ShowView<FacebookSelectFriendsAndRequestView>(FacebookSelectFriendsAndRequestView.RequestType.ChallengeHelp, false);
	}
	
	private void ClaimReward(UIEvent e)
	{
		if(this.avatarIds.Count > 0)
		{
			// A copy of the IDs is stored, so later changes to avatarIds do not affect the
			// recorded chest.
			List<string> localList = new List<string>();
			
			foreach(var friend in this.avatarIds)
				localList.Add(friend);
				
			Director.ChallengeManager.AddOpenedChestInfo(this.rank, localList);
		}
		
		Director.ChallengeManager.State.HighestChestOpened = this.rank;
		Director.ChallengeManager.UnlockNextLevel(this.followsAfterLevel);
		Director.Analytics.LogChallengeChestOpened(this.rank);
		
		if(this.numberOfRewards > 0)
		{
			foreach(var reward in this.rewards)
			{
				if(reward.Value > 0)
				{
					// Each reward is granted in one of three ways: as a booster, as tournament
					// tickets when the key minus "Ticket" names a TournamentRank, or otherwise as
					// bonus stars.
					if(Director.BoostManager.GetBoosterFromRewardString(reward.Key) != Booster.None)
					{
						Director.BoostManager.AddBooster(Director.BoostManager.GetBoosterFromRewardString(reward.Key), reward.Value);
					}
					else if(Enum.IsDefined(typeof(TournamentRank), reward.Key.Replace("Ticket", string.Empty)))
					{
						TournamentRank rewardedRank = (TournamentRank)Enum.Parse(typeof(TournamentRank), reward.Key.Replace("Ticket", string.Empty));
						Director.TournamentManager.AddTicketsToUser(rewardedRank, reward.Value);
					}
					else
					{
						Director.JukeboxManager.AddBonusStars(reward.Value);
					}
				
					Director.CelebrationManager.AddRewardForCelebration(reward.Key, reward.Value);
				}
			}
			
			// The celebration opens only when at least one reward was granted; the chest closes
			// with 1 in both cases.
			Director.CelebrationManager.ShowCelebrationView(RewardType.ChallengeChestOpened, false);
		}
		
		
		Close(1);
	}
	
	private void Dismiss(UIEvent e)
	{
		// Closes with 0, unlike the 1 used after claiming.
		Close(0);
	}
}
