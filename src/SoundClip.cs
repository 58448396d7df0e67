/*
 * An audio clip paired with the volume it plays at, 1 by default.
 */
using UnityEngine;

[System.Serializable]
public class SoundClip
{
	public AudioClip Clip;
	public float Volume = 1f;
}
