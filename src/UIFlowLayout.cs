/*
 * Lays out the active children in one horizontal row centred on the parent, padding.x apart,
 * keeping each child's y and z.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIFlowLayout : MonoBehaviour
{
	public Vector2 padding;

	public void Layout()
	{
		var children = new List<Transform>();
		// Starting at -padding.x cancels the gap added after the last child: widths 100 and 50
		// with padding 10 give 160, so x starts at -80 and the first centre lands at -30.
		float width = -padding.x;
		foreach (Transform child in transform)
		{
			if (child.gameObject.activeSelf)
			{
				children.Add(child);
				width += child.GetElementSize().x + padding.x;
			}
		}
		float x = -width / 2f;
		foreach (Transform child in children)
		{
			float w = child.GetElementSize().x;
			child.localPosition = new Vector3(x + w / 2f, child.localPosition.y, child.localPosition.z);
			x += w + padding.x;
		}
	}
}
