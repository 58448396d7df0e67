/*
 * Holds a bar's progress fraction; the setter clamps it to 0..1, so 1.5 is stored as 1.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
	[SerializeField]
	private float progress;

	public float Progress
	{
		set { progress = Mathf.Clamp(value, 0f, 1f); }
	}
}
