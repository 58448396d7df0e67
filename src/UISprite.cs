/*
 * Holds a sprite's name and tint colour in serialized fields; pieces such as Rock change the name
 * to change their look.
 */
using UnityEngine;

public class UISprite : MonoBehaviour
{
	[SerializeField]
	private string spriteName;
	[SerializeField]
	private Color color = Color.white;

	public string SpriteName
	{
		get { return spriteName; }
		set { spriteName = value; }
	}

	public Color Color
	{
		get { return color; }
		set { color = value; }
	}
}
