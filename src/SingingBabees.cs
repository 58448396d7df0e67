using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each Babee sings one voice of the multi-track on its own AudioSource; Babees beyond the track's
/// voices stay silent.
/// </summary>
public class SingingBabees : MonoBehaviour
{
	public int numBabees = 4;

	private MultiTrack track;
	private List<AudioSource> voices = new List<AudioSource>();

	public void SetMultiTrack(MultiTrack track)
	{
		this.track = track;
	}

	public void SetNumBabees(int n)
	{
		numBabees = n;
	}

	public void StartSinging()
	{
		StopSinging();
		for (int i = 0; i < numBabees && i < track.voices.Count; i++)
		{
			if (i == voices.Count)
			{
				GameObject babee = new GameObject("Babee" + (i + 1));
				babee.transform.parent = transform;
				voices.Add(babee.AddComponent<AudioSource>());
			}
			voices[i].clip = track.voices[i];
			voices[i].Play();
		}
	}

	public bool AnySinging()
	{
		return voices.Exists(v => v.isPlaying);
	}

	public void StopSinging()
	{
		foreach (AudioSource voice in voices)
		{
			voice.Stop();
		}
	}
}
