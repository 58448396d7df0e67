/*
 * Once StartAnimation is called, moves and scales a coin from source to dest over duration
 * seconds, then destroys it.
 */
using UnityEngine;

/// <summary>
/// A coin that flies from source to dest while scaling, then destroys itself.
/// </summary>
public class CoinAnimation : MonoBehaviour
{
	public float duration = 0.5f;

	private Vector3 source;
	private Vector3 dest;
	private Vector3 scaleSource;
	private Vector3 scaleDest;
	/// <summary>
	/// -1 means not started, so Update does nothing until StartAnimation sets it to 0.
	/// </summary>
	private float elapsed = -1f;

	public void StartAnimation(Vector3 source, Vector3 dest, Vector3 scaleSource, Vector3 scaleDest)
	{
		this.source = source;
		this.dest = dest;
		this.scaleSource = scaleSource;
		this.scaleDest = scaleDest;
		elapsed = 0f;
		Move();
	}

	private void Update()
	{
		if (elapsed >= 0f)
		{
			elapsed += Time.deltaTime;
			Move();
			if (elapsed >= duration)
			{
				Destroy(gameObject);
			}
		}
	}

	private void Move()
	{
		// Clamping makes the last frame land exactly on dest: with duration 0.5 and elapsed 0.52,
		// t is 1.
		float t = Mathf.Min(1f, elapsed / duration);
		transform.position = FiberAnimation.LerpNoClamp(source, dest, t);
		transform.localScale = FiberAnimation.LerpNoClamp(scaleSource, scaleDest, t);
	}
}
