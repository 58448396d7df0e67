using System.Collections;
using UnityEngine;

/// <summary>
/// A collected objective (a cleared honey cell) flying to the score bar; it is gone when it arrives.
/// zPoz lifts each one that is in flight at once a little further to the front.
/// </summary>
public class CollectedObjectiveAnimationToScoreBar : MonoBehaviour
{
	public static float zPoz;

	public UISprite sprite;

	public IEnumerator Animate(CollectedObjectiveAnimationType type, Vector3 from, Vector3 to, CollectInfo info)
	{
		sprite.SpriteName = type.ToString();
		Vector3 lift = Vector3.back * zPoz;
		yield return FiberAnimation.Animate(info.duration, null, f => transform.position = FiberAnimation.LerpNoClamp(from, to, f) + lift);
		Destroy(gameObject);
	}
}
