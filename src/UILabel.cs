/*
 * Holds a label's text and colour in serialized fields; the view manager replaces the text with
 * its localized form when a view is created.
 */
using UnityEngine;

public class UILabel : MonoBehaviour
{
	[SerializeField]
	private string labelText = "";
	[SerializeField]
	private Color color = Color.white;

	public string text
	{
		get { return labelText; }
		set { labelText = value; }
	}

	public Color Color
	{
		get { return color; }
		set { color = value; }
	}
}
