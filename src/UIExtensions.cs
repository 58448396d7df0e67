/*
 * Helpers that read the UIElement size of a component or GameObject and set one layer through a
 * whole hierarchy.
 */
using UnityEngine;

public static class UIExtensions
{
	public static UIElement GetElement(this Component c)
	{
		return c.GetComponent<UIElement>();
	}

	public static Vector2 GetElementSize(this Component c)
	{
		UIElement element = c.GetElement();
		// An object without a UIElement counts as zero size, so a flow layout gives it no width.
		return element != null ? element.Size : Vector2.zero;
	}

	public static Vector2 GetElementSize(this GameObject go)
	{
		return go.transform.GetElementSize();
	}

	public static void SetLayerRecursively(this GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
		{
			// Recurses into every child, active or not, so the whole subtree ends up on the same
			// layer.
			child.gameObject.SetLayerRecursively(layer);
		}
	}
}
