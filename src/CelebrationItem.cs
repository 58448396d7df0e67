using UnityEngine;

public class CelebrationItem : MonoBehaviour
{
	public GameObject icon;

	public void SetItemAmount(int amount)
	{
		throw new System.NotImplementedException();
	}

	public void Init(object[] data)
	{
		throw new System.NotImplementedException();
	}

	public void SetCharacterActive()
	{
		throw new System.NotImplementedException();
	}
}
