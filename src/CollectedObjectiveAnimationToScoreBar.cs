using System;
using System.Collections;
using UnityEngine;

public class CollectedObjectiveAnimationToScoreBar : MonoBehaviour
{
	public static float zPoz;

	public IEnumerator Animate(CollectedObjectiveAnimationType type, Vector3 from, Vector3 to, CollectInfo info)
	{
		throw new NotImplementedException();
	}
}
