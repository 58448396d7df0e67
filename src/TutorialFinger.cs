using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialFinger : MonoBehaviour
{
	public bool paused;

	public void StartAnimation(List<Vector3> path)
	{
		throw new NotImplementedException();
	}

	public void StopAnimation()
	{
		throw new NotImplementedException();
	}
}
