using System;

/// <summary>
/// The player's booster stock, kept per Booster name in the user settings; a booster the player has
/// no entry for yet starts at the BoosterDatabase's starting stock.
/// </summary>
public class BoostManager
{
	public int GetBoosterAmount(Booster booster)
	{
		int amount;
		return Director.UserSettingsManager.Boosters.TryGetValue(booster.ToString(), out amount) ? amount : Director.Boosters.startingStock[(int)booster];
	}

	/// <summary>
	/// A negative amount uses boosters up.
	/// </summary>
	public void AddBooster(Booster booster, int amount)
	{
		Director.UserSettingsManager.Boosters[booster.ToString()] = GetBoosterAmount(booster) + amount;
		Director.UserSettingsManager.Save();
	}

	public Booster GetBoosterFromRewardString(string reward)
	{
		return Enum.IsDefined(typeof(Booster), reward) ? (Booster)Enum.Parse(typeof(Booster), reward) : Booster.None;
	}
}
