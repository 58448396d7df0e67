// Stand-in for the Fibers library's FiberCtrl: a pool of fire-and-forget fibers in the Default bucket.
using System.Collections;
using Fibers;

public static class FiberCtrl
{
	public static FiberPool Pool { get; } = new FiberPool();
}

public class FiberPool
{
	/// <summary>Starts the routine on a new Default fiber; its first step comes with the next frame unless runImmediately.</summary>
	public void Run(IEnumerator routine, bool runImmediately = false)
	{
		new Fiber(runImmediately ? routine : NextFrame(routine), FiberBucket.Default);
	}

	static IEnumerator NextFrame(IEnumerator routine)
	{
		yield return null;
		yield return routine;
	}
}
