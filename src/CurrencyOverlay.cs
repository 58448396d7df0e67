using UnityEngine;

public class CurrencyOverlay : UIView
{
	public GameObject icon;

	public void PrepareDisplayInfo(string spriteName)
	{
		throw new System.NotImplementedException();
	}

	public void AnimateCoins(int coins, string spriteName, bool b, float pitch)
	{
		throw new System.NotImplementedException();
	}
}
