/*
 * Fits a size to an aspect ratio by shrinking its longer side.
 */
using UnityEngine;

public static class UIUtility
{
	public static Vector2 CorrectSizeToAspect(Vector2 size, float aspect, AspectCorrection mode)
	{
		// For example, 200x100 with aspect 1 gives 100x100, and 100x200 gives 100x100.
		return size.x / size.y > aspect ? new Vector2(size.y * aspect, size.y) : new Vector2(size.x, size.x / aspect);
	}
}
