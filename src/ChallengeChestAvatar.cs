using UnityEngine;

public class ChallengeChestAvatar : MonoBehaviour
{
	public void UpdatePortrait(string facebookId)
	{
		throw new System.NotImplementedException();
	}
}
