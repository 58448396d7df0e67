using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the chain to drag by moving along its cells, over and over, unless paused.
/// </summary>
public class TutorialFinger : MonoBehaviour
{
	const float SECONDS_PER_CELL = 0.3f;

	public bool paused;

	private List<Vector3> path;
	private float time;

	public void StartAnimation(List<Vector3> path)
	{
		this.path = path;
		time = 0f;
		gameObject.SetActive(true);
	}

	public void StopAnimation()
	{
		path = null;
	}

	void Update()
	{
		if (path == null || paused || path.Count == 0)
		{
			return;
		}
		transform.position = path[(int)(time / SECONDS_PER_CELL) % path.Count];
		time += Time.deltaTime;
	}
}
