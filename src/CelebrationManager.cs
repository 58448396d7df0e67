/*
 * Gathers reward amounts by key, then passes them with the reward type and any extra values to a
 * CelebrationView opened either over the current view or in its place. Titles and descriptions
 * come from a fixed table per RewardType, run through L.Get. The coroutine finishes once the view
 * is gone.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Rewards added for celebration are gathered until the next celebration view shows them.
/// </summary>
public class CelebrationManager
{
	/// <summary>
	/// Index 0 is the title and index 1 the description; a RewardType missing here makes both
	/// getters throw. TournamentEnded's description carries {0} and {1} placeholders for the caller
	/// to fill.
	/// </summary>
	private static readonly Dictionary<RewardType, string[]> texts = new Dictionary<RewardType, string[]>
	{
		{ RewardType.Pack, new[] { "Pack received!", "Enjoy your new items!" } },
		{ RewardType.NotificationItemsGiven, new[] { "A gift for you!", "Here are some items to help you on your way." } },
		{ RewardType.ChallengeChestOpened, new[] { "Chest opened!", "Here is what you found in the chest." } },
		{ RewardType.LikeUsBooster, new[] { "Thanks for liking us!", "Here is a booster to say thank you." } },
		{ RewardType.BoosterUnlock, new[] { "New booster unlocked!", "A new booster is ready to use." } },
		{ RewardType.Song, new[] { "New song unlocked!", "A new song is waiting in the jukebox." } },
		{ RewardType.PresentOpened, new[] { "Present opened!", "Look what was inside!" } },
		{ RewardType.GateUnlock, new[] { "Gate unlocked!", "The road ahead is open." } },
		{ RewardType.VipProgramUnlocked, new[] { "Welcome, VIP!", "You have joined the VIP program." } },
		{ RewardType.DailyQuestsUnlocked, new[] { "Daily quests unlocked!", "Come back every day for a new quest." } },
		{ RewardType.TournamentUnlocked, new[] { "Tournaments unlocked!", "Compete with other players for great prizes." } },
		{ RewardType.TournamentEnded, new[] { "Tournament ended!", "You finished #{0} in the {1} tournament!" } },
		{ RewardType.FirstTimeFacebookLogin, new[] { "Connected!", "Thanks for connecting with Facebook!" } }
	};

	private Dictionary<string, int> rewards = new Dictionary<string, int>();

	public string GetTitleFromRewardType(RewardType rewardType)
	{
		return L.Get(texts[rewardType][0]);
	}

	/// <summary>
	/// The extra text, if any, goes on a line of its own after the description.
	/// </summary>
	public string GetDescriptionFromRewardType(RewardType rewardType, string extra)
	{
		string description = L.Get(texts[rewardType][1]);
		return string.IsNullOrEmpty(extra) ? description : description + "\n" + extra;
	}

	/// <summary>
	/// The prefab under Resources/CelebrationPrefabs is named after the reward key; coins have none.
	/// </summary>
	public string GetNameFromReward(string rewardKey)
	{
		return rewardKey == "Coins" ? string.Empty : rewardKey;
	}

	public void AddRewardForCelebration(string rewardKey, int amount)
	{
		int gathered;
		// A missing key leaves gathered at 0, so the first add stores the amount itself; Coins 50
		// then 20 gathers 70.
		rewards.TryGetValue(rewardKey, out gathered);
		rewards[rewardKey] = gathered + amount;
	}

	public void ShowCelebrationView(RewardType rewardType, bool replaceCurrentView)
	{
		// Runs the coroutine without extra parameters.
		FiberCtrl.Pool.Run(ShowCelebrationViewCr(rewardType, replaceCurrentView), true);
	}

	/// <summary>
	/// Hands the gathered rewards to the view and runs until it closes.
	/// </summary>
	public IEnumerator ShowCelebrationViewCr(RewardType rewardType, bool replaceCurrentView, params object[] extra)
	{
		// The view receives the gathered dictionary itself at index 0, the reward type as an int
		// at index 1, and the extras after them.
		List<object> parameters = new List<object> { rewards, (int)rewardType };
		parameters.AddRange(extra);
		// A new dictionary replaces the old one, so the view keeps the rewards it was given, and
		// rewards added while it is open wait for the next celebration.
		rewards = new Dictionary<string, int>();
		if (replaceCurrentView)
		{
			Director.Views.FadeAndSwitchView<CelebrationView>(parameters.ToArray());
		}
		else
		{
			Director.Views.ShowView<CelebrationView>(parameters.ToArray());
		}
		CelebrationView view = Director.Views.FindView<CelebrationView>();
		// Unity's bool test on an Object ends the wait once the view is destroyed, or at once if
		// none was found.
		while (view)
		{
			yield return null;
		}
	}
}
