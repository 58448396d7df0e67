/*
 * Shows a user's Facebook picture, fetched by id, on its quad.
 */
using Facebook;
using UnityEngine;

public class FacebookPortrait : MonoBehaviour
{
	public UITextureQuad picture;

	public void Load(string facebookId)
	{
		picture.SetTexture(FB.GetPicture(facebookId));
	}
}
