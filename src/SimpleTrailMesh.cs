using System;
using UnityEngine;

public class SimpleTrailMesh : MonoBehaviour
{
	public void Clear()
	{
		throw new NotImplementedException();
	}

	public void AddPoint(Vector3 p)
	{
		throw new NotImplementedException();
	}
}
