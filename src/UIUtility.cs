using UnityEngine;

public static class UIUtility
{
	public static Vector2 CorrectSizeToAspect(Vector2 size, float aspect, AspectCorrection mode)
	{
		throw new System.NotImplementedException();
	}
}
