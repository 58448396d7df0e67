/*
 * Plays its clip through a static pool of AudioSources shared by every definition, reusing an idle
 * source or creating a new one when all are busy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SoundDefinition
{
	private static readonly List<AudioSource> pool = new List<AudioSource>();

	public SoundClip sound;

	public AudioSource Play()
	{
		// Drops sources whose objects were destroyed, since Unity's overloaded bool test is false
		// for them.
		pool.RemoveAll(s => !s);
		AudioSource source = pool.Find(s => !s.isPlaying);
		if (source == null)
		{
			source = new GameObject("_sound").AddComponent<AudioSource>();
			pool.Add(source);
		}
		source.clip = sound.Clip;
		source.volume = sound.Volume;
		source.pitch = 1f;
		source.Play();
		return source;
	}
}
