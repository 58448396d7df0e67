// Stand-in for the Fibers library's FiberAnimation: tweens over game time; a zero duration completes at once.
using System;
using System.Collections;
using UnityEngine;

public static class FiberAnimation
{
	public static IEnumerator Animate(float duration, Action<float> setter)
	{
		return Animate(duration, null, setter);
	}

	/// <summary>Calls setter each frame with the elapsed fraction (0..1), mapped through curve when given, ending with the value at 1.</summary>
	public static IEnumerator Animate(float duration, AnimationCurve curve, Action<float> setter)
	{
		for (float t = 0; t < duration; t += Time.deltaTime)
		{
			setter(curve != null ? curve.Evaluate(t / duration) : t / duration);
			yield return null;
		}
		setter(curve != null ? curve.Evaluate(1) : 1);
	}

	public static IEnumerator MoveLocalTransform(Transform t, Vector3 from, Vector3 to, AnimationCurve curve = null, float duration = 0.3f)
	{
		return Animate(duration, curve, f => t.localPosition = LerpNoClamp(from, to, f));
	}

	public static IEnumerator ScaleTransform(Transform t, Vector3 from, Vector3 to, AnimationCurve curve = null, float duration = 0.3f)
	{
		return Animate(duration, curve, f => t.localScale = LerpNoClamp(from, to, f));
	}

	public static IEnumerator RotateTransform(Transform t, Vector3 from, Vector3 to, AnimationCurve curve, float duration)
	{
		return Animate(duration, curve, f =>
		{
			Vector3 e = LerpNoClamp(from, to, f);
			t.localRotation = Quaternion.Euler(e.x, e.y, e.z);
		});
	}

	public static Vector3 LerpNoClamp(Vector3 from, Vector3 to, float t)
	{
		return from + (to - from) * t;
	}
}
