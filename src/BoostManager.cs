using System;

public class BoostManager
{
	public Booster GetBoosterFromRewardString(string reward)
	{
		throw new NotImplementedException();
	}

	public void AddBooster(Booster booster, int amount)
	{
		throw new NotImplementedException();
	}
}
