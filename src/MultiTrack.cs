using UnityEngine;

public class MultiTrack : ScriptableObject
{
	[SerializeField] private string id;
	public float frequency;
	public float jukeboxBounceX;
	public float jukeboxBounceY;

	public string Id { get { return id; } }
}
