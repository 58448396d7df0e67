using System.Collections.Generic;
using UnityEngine;

public class LevelScoreListBase : MonoBehaviour
{
	public List<GameFlow.LevelType> leaderboardTypeTags;

	public void Initialize(int levelIndex)
	{
		throw new System.NotImplementedException();
	}

	public void StopFibers()
	{
		throw new System.NotImplementedException();
	}
}
