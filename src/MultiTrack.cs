using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One song split into voices that the Babees sing together, one voice each.
/// </summary>
public class MultiTrack : ScriptableObject
{
	[SerializeField] private string id = null;
	public float frequency;
	public float jukeboxBounceX;
	public float jukeboxBounceY;
	public List<AudioClip> voices = new List<AudioClip>();

	public string Id { get { return id; } }
}
