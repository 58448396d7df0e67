using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The line drawn through the cells of the chain being dragged (world positions).
/// </summary>
public class SimpleTrailMesh : MonoBehaviour
{
	public List<Vector3> points = new List<Vector3>();

	public void Clear()
	{
		points.Clear();
	}

	public void AddPoint(Vector3 p)
	{
		points.Add(p);
	}
}
