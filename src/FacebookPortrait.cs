using UnityEngine;

public class FacebookPortrait : MonoBehaviour
{
	public void Load(string facebookId)
	{
		throw new System.NotImplementedException();
	}
}
