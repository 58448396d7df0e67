using UnityEngine;

/// <summary>
/// The coin balance at the top of the screen, where celebrated rewards fly to. Coins still to be
/// shown are left out until AnimateCoins counts them in.
/// </summary>
public class CurrencyOverlay : UIView
{
	public GameObject icon;
	public UILabel coinsLabel;

	protected override void ViewLoad(object[] parameters)
	{
		coinsLabel.text = (Director.UserSettingsManager.Coins - Director.UserSettingsManager.CoinsLeftToShow).ToString();
	}

	/// <summary>
	/// The icon takes the look of the reward on its way; an empty name means coins.
	/// </summary>
	public void PrepareDisplayInfo(string spriteName)
	{
		icon.GetComponent<UISprite>().SpriteName = string.IsNullOrEmpty(spriteName) ? "Coin" : spriteName;
	}

	/// <summary>
	/// A reward has arrived: a sound at the given pitch, and with showCoins the balance shows coins.
	/// </summary>
	public void AnimateCoins(int coins, string spriteName, bool showCoins, float pitch)
	{
		PrepareDisplayInfo(spriteName);
		if (showCoins)
		{
			coinsLabel.text = coins.ToString();
		}
		Director.Sounds.buttonTap.Play().pitch = pitch;
	}
}
