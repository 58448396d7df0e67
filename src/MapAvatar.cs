/*
 * Loads the current Facebook user's portrait when UpdateMe is called.
 */
using UnityEngine;

public class MapAvatar : MonoBehaviour
{
	public FacebookPortrait portrait;
	public GameObject vipCrown;

	public void UpdateMe()
	{
		portrait.Load(Director.FacebookClient.CachedMe.Id);
	}
}
