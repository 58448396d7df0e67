/*
 * Holds a UI element's serialized size; SetSizeAndDoLayout also reruns a UIFlowLayout on the same
 * object when there is one.
 */
using UnityEngine;

public class UIElement : MonoBehaviour
{
	[SerializeField]
	private Vector2 size;

	public Vector2 Size
	{
		get { return size; }
		set { size = value; }
	}

	public void SetSizeAndDoLayout(Vector2 size)
	{
		Size = size;
		UIFlowLayout layout = GetComponent<UIFlowLayout>();
		if (layout != null)
		{
			layout.Layout();
		}
	}
}
