// Stand-in for the Fibers library's hidden updater: steps the Default bucket once a frame from a scene object.
using System.Collections.Generic;
using Fibers;
using UnityEngine;

internal class FiberUpdater : MonoBehaviour
{
	static FiberUpdater instance;
	readonly List<Fiber> fibers = new List<Fiber>();

	internal static void Add(Fiber fiber)
	{
		if (!instance)
		{
			instance = new GameObject("_FiberUpdater").AddComponent<FiberUpdater>();
		}
		if (!instance.fibers.Contains(fiber))
		{
			instance.fibers.Add(fiber);
		}
	}

	void Update()
	{
		foreach (Fiber f in fibers.ToArray())
		{
			if (!f.Step())
			{
				fibers.Remove(f);
			}
		}
	}

	void OnDestroy()
	{
		foreach (Fiber f in fibers)
		{
			f.Terminate();
		}
	}
}
