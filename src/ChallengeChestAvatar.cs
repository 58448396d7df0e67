/*
 * Loads a friend's Facebook portrait onto a challenge chest avatar.
 */
using UnityEngine;

public class ChallengeChestAvatar : MonoBehaviour
{
	public FacebookPortrait portrait;

	public void UpdatePortrait(string facebookId)
	{
		portrait.Load(facebookId);
	}
}
