// Stand-in for SgLib's list helpers.
using System.Collections.Generic;

namespace SgLib
{
	public static class ListExtensions
	{
		public static T GetRandom<T>(this List<T> list)
		{
			return list[UnityEngine.Random.Range(0, list.Count)];
		}
	}
}
