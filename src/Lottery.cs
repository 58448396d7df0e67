/*
 * Picks items at random with chances in proportion to their weights, by walking the items with a
 * roll between 0 and the total weight.
 */
using System.Collections.Generic;
using UnityEngine;

public class Lottery<T>
{
	private readonly List<(float weight, T item)> items = new List<(float, T)>();
	private float totalWeight;

	public int Count
	{
		get { return items.Count; }
	}

	public void Add(float weight, T item)
	{
		items.Add((weight, item));
		totalWeight += weight;
	}

	public T PickRandomItem()
	{
		// An empty lottery returns default(T). With weights 1 and 3 and a roll of 2.5, the second
		// item is picked; a roll equal to the total picks the last item.
		T picked = default(T);
		float r = Random.value * totalWeight;
		foreach ((float weight, T item) in items)
		{
			picked = item;
			if (r < weight)
			{
				break;
			}
			r -= weight;
		}
		return picked;
	}
}
