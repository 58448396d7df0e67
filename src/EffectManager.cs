using System;
using UnityEngine;

public class EffectManager : MonoBehaviour
{
	public void Initialize(Director director)
	{
		throw new NotImplementedException();
	}

	public void SpawnFlowerExplosion(Vector3 pos, int layer)
	{
		throw new NotImplementedException();
	}

	public void SpawnBlast(Vector3 pos, int layer)
	{
		throw new NotImplementedException();
	}

	public void SpawnAwesomeMessage(Vector3 pos, int layer, string text)
	{
		throw new NotImplementedException();
	}

	public void SpawnPresentMessage(Vector3 pos, int layer, string title, string text)
	{
		throw new NotImplementedException();
	}

	public void SpawnDriftingLabel(Vector3 pos, int layer, int points)
	{
		throw new NotImplementedException();
	}

	public void SpawnSnotBlast(Vector3 pos, int layer)
	{
		throw new NotImplementedException();
	}

	public void SpawnHoneyBlast(Vector3 pos, int layer)
	{
		throw new NotImplementedException();
	}
}
