/*
 * Shows one reward: rewardKey names the icon sprite and is also the localized word after the
 * amount.
 */
using UnityEngine;

public class TournamentReward : MonoBehaviour
{
	public UISprite icon;
	public UILabel amountLabel;

	public void Init(string rewardKey, int amount)
	{
		icon.SpriteName = rewardKey;
		amountLabel.text = amount + " " + L.Get(rewardKey);
	}
}
