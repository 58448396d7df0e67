using System.Collections.Generic;
using UnityEngine;

public class BoosterDatabase : ScriptableObject
{
	/// <summary>
	/// A new player's stock, indexed by the Booster value.
	/// </summary>
	public List<int> startingStock;
}
