using UnityEngine;

/// <summary>
/// A reward shown on the celebration screen: its icon flies off to the currency display, the
/// amount label shows only once an amount is set.
/// </summary>
public class CelebrationItem : MonoBehaviour
{
	public GameObject icon;
	public UILabel amountLabel;
	public GameObject character;

	public void SetItemAmount(int amount)
	{
		amountLabel.text = "x" + amount;
		amountLabel.gameObject.SetActive(true);
	}

	/// <summary>
	/// data[0] names the icon's sprite.
	/// </summary>
	public void Init(object[] data)
	{
		icon.GetComponent<UISprite>().SpriteName = data[0].ToString();
	}

	public void SetCharacterActive()
	{
		character.SetActive(true);
	}
}
