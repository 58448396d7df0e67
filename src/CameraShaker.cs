/*
 * Shakes the UI camera around its start position with an offset that shrinks linearly to zero over
 * the duration, then puts it back. isShaking is true while a shake runs.
 */
using System;
using System.Collections;
using UnityEngine;

public static class CameraShaker
{
	public static bool isShaking;

	public static IEnumerator ShakeDecreasing(float duration, float magnitude, float frequency, float x = 0f)
	{
		Transform camera = UIViewManager.Instance.GetCamera().transform;
		Vector3 origin = camera.localPosition;
		isShaking = true;
		for (float t = 0; t < duration; t += Time.deltaTime)
		{
			float angle = t * frequency * 2f * MathF.PI;
			// Halfway through, the offset is at most half the magnitude.
			camera.localPosition = origin + new Vector3(MathF.Sin(angle), MathF.Cos(angle * 1.3f), 0f) * (magnitude * (1f - t / duration));
			yield return null;
		}
		camera.localPosition = origin;
		isShaking = false;
	}
}
