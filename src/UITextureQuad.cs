using UnityEngine;

public class UITextureQuad : MonoBehaviour
{
	public Vector2 repeatOffset { get; set; }

	public void SetTexture(Texture2D texture)
	{
		throw new System.NotImplementedException();
	}
}
