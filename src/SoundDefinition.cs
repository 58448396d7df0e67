using System;
using UnityEngine;

[Serializable]
public class SoundDefinition
{
	public SoundClip sound;

	public AudioSource Play()
	{
		throw new NotImplementedException();
	}
}
