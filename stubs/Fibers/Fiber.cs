// Stand-in for the Fibers coroutine library: a Fiber runs an IEnumerator with nested IEnumerators as sub-coroutines.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fibers
{
	public enum FiberBucket
	{
		Default,
		Manual
	}

	/// <summary>`yield return null` waits a frame, a nested IEnumerator runs at once as a sub-coroutine,
	/// a WWW waits until it is done. Start runs a Default fiber's first step at once, then once a frame;
	/// a Manual one runs only at each Step().</summary>
	public class Fiber
	{
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		readonly FiberBucket bucket;
		WWW waiting;

		public Fiber() : this(FiberBucket.Default)
		{
		}

		public Fiber(FiberBucket bucket)
		{
			this.bucket = bucket;
		}

		public Fiber(IEnumerator routine, FiberBucket bucket) : this(bucket)
		{
			Start(routine);
		}

		public bool IsTerminated { get { return stack.Count == 0; } }

		public void Start(IEnumerator routine)
		{
			Terminate();
			stack.Push(routine);
			if (bucket == FiberBucket.Default)
			{
				FiberUpdater.Add(this);
				Step();
			}
		}

		public void Terminate()
		{
			stack.Clear();
			waiting = null;
		}

		public bool Step()
		{
			while (stack.Count > 0)
			{
				if (waiting != null && !waiting.isDone)
				{
					return true;
				}
				waiting = null;
				IEnumerator top = stack.Peek();
				bool more = top.MoveNext();
				if (stack.Count == 0 || !ReferenceEquals(stack.Peek(), top))
				{
					// The routine terminated or restarted this fiber from inside its own step.
					return stack.Count > 0;
				}
				if (!more)
				{
					stack.Pop();
					continue;
				}
				if (top.Current is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				waiting = top.Current as WWW;
				if (waiting == null || !waiting.isDone)
				{
					return true;
				}
			}
			return false;
		}
	}
}
