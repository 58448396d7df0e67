using System;
using System.Collections;

public class CelebrationManager
{
	public string GetTitleFromRewardType(RewardType rewardType)
	{
		throw new NotImplementedException();
	}

	public string GetDescriptionFromRewardType(RewardType rewardType, string extra)
	{
		throw new NotImplementedException();
	}

	public string GetNameFromReward(string rewardKey)
	{
		throw new NotImplementedException();
	}

	public void AddRewardForCelebration(string rewardKey, int amount)
	{
		throw new NotImplementedException();
	}

	public void ShowCelebrationView(RewardType rewardType, bool replaceCurrentView)
	{
		throw new NotImplementedException();
	}

	public IEnumerator ShowCelebrationViewCr(RewardType rewardType, bool replaceCurrentView, params object[] extra)
	{
		throw new NotImplementedException();
	}
}
