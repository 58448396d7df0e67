using System.Collections.Generic;
using UnityEngine;

public class MapViewSetup : ScriptableObject
{
	/// <summary>Level nrs after which a gate stands.</summary>
	public List<int> gateLevels = new List<int>();
}
