/*
 * Asset holding the game's named sound definitions and a list of victory multi-tracks, one of
 * which is handed out at random.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundDatabase : ScriptableObject
{
	public SoundDefinition menuMusic;
	public SoundDefinition resultScreenAfterStars;
	public SoundDefinition buttonTap;
	public SoundDefinition endChain;
	public SoundDefinition powerBeeCreate;
	public SoundDefinition punchlineBeedazzling;
	public SoundDefinition punchlineBeelicious;
	public SoundDefinition punchlineBeetastic;
	public SoundDefinition punchlineHiveFive;
	public SoundDefinition larvaPop;
	public SoundDefinition removeSnot;
	public SoundDefinition spawnBonusBuzz;
	public SoundDefinition gameComplete;
	public List<MultiTrack> victoryMultiTracks = new List<MultiTrack>();

	public MultiTrack GetRandomVictoryMultiTrack()
	{
		// The integer Random.Range excludes its maximum, so any index from 0 to Count-1 can come
		// out; with an empty list, index 0 makes the list indexer throw.
		return victoryMultiTracks[Random.Range(0, victoryMultiTracks.Count)];
	}
}
