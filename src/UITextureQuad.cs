/*
 * Stores a texture set through SetTexture, plus a settable repeatOffset vector.
 */
using UnityEngine;

public class UITextureQuad : MonoBehaviour
{
	[SerializeField]
	private Texture2D texture;

	public Vector2 repeatOffset { get; set; }

	public void SetTexture(Texture2D texture)
	{
		this.texture = texture;
	}
}
