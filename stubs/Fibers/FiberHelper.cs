// Stand-in for the Fibers library's FiberHelper: waiting in game time, parallel and serial composition.
using System.Collections;
using System.Linq;
using Fibers;
using UnityEngine;

public static class FiberHelper
{
	public static IEnumerator Wait(float seconds)
	{
		for (float t = 0; t < seconds; t += Time.deltaTime)
		{
			yield return null;
		}
	}

	public static IEnumerator RunParallel(params IEnumerator[] routines)
	{
		Fiber[] fibers = routines.Select(r => new Fiber(r, FiberBucket.Manual)).ToArray();
		while (true)
		{
			bool running = false;
			foreach (Fiber f in fibers)
			{
				running |= f.Step();
			}
			if (!running)
			{
				yield break;
			}
			yield return null;
		}
	}

	public static IEnumerator RunSerial(params IEnumerator[] routines)
	{
		foreach (IEnumerator r in routines)
		{
			yield return r;
		}
	}
}
