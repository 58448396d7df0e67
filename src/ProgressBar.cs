using UnityEngine;

public class ProgressBar : MonoBehaviour
{
	public float Progress
	{
		set { throw new System.NotImplementedException(); }
	}
}
