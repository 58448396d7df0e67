using UnityEngine;

public static class UIExtensions
{
	public static UIElement GetElement(this Component c)
	{
		throw new System.NotImplementedException();
	}

	public static Vector2 GetElementSize(this Component c)
	{
		throw new System.NotImplementedException();
	}

	public static Vector2 GetElementSize(this GameObject go)
	{
		throw new System.NotImplementedException();
	}

	public static void SetLayerRecursively(this GameObject go, int layer)
	{
		throw new System.NotImplementedException();
	}
}
