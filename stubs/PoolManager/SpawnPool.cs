// Stand-in for PathologicalGames SpawnPool: instances are parented under the pool and reused after Despawn.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpawnPool : MonoBehaviour, IEnumerable<Transform>
{
	public string poolName;
	readonly List<Transform> spawned = new List<Transform>();
	readonly List<(Transform prefab, Transform instance)> despawned = new List<(Transform, Transform)>();
	readonly Dictionary<Transform, Transform> prefabs = new Dictionary<Transform, Transform>(ReferenceEqualityComparer.Instance);

	public Transform Spawn(Transform prefab)
	{
		int i = despawned.FindIndex(d => ReferenceEquals(d.prefab, prefab) && d.instance);
		Transform t;
		if (i >= 0)
		{
			t = despawned[i].instance;
			despawned.RemoveAt(i);
		}
		else
		{
			t = (Transform)Instantiate(prefab);
			t.parent = transform;
			prefabs[t] = prefab;
		}
		t.gameObject.SetActive(true);
		spawned.Add(t);
		return t;
	}

	public void Despawn(Transform instance)
	{
		spawned.RemoveAll(t => ReferenceEquals(t, instance));
		instance.gameObject.SetActive(false);
		// This stub throws for an instance it never spawned and queues a twice-despawned instance
		// twice; PathologicalGames' SpawnPool logs an error and returns instead.
		despawned.Add((prefabs[instance], instance));
	}

	public IEnumerator<Transform> GetEnumerator()
	{
		return spawned.ToList().GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	void OnDestroy()
	{
		if (PoolManager.Pools.TryGetValue(poolName, out SpawnPool p) && ReferenceEquals(p, this))
		{
			PoolManager.Pools.Remove(poolName);
		}
	}
}
