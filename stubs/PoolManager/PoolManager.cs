// Stand-in for PathologicalGames PoolManager: the named spawn pools.
using System.Collections.Generic;
using UnityEngine;

public static class PoolManager
{
	public static SpawnPoolsDict Pools { get; } = new SpawnPoolsDict();
}

public class SpawnPoolsDict : Dictionary<string, SpawnPool>
{
	public SpawnPool Create(string poolName, GameObject owner)
	{
		SpawnPool pool = owner.AddComponent<SpawnPool>();
		pool.poolName = poolName;
		return this[poolName] = pool;
	}
}
