/*
 * Pulses the object's x and y scale around its starting scale with a sine wave of speed cycles per
 * second.
 */
using System;
using UnityEngine;

public class ScalePulsator : MonoBehaviour
{
	public float speed;
	public Vector2 scaleInfluence;

	private Vector3 baseScale;
	private float time;

	private void Awake()
	{
		baseScale = transform.localScale;
	}

	private void Update()
	{
		time += Time.deltaTime;
		float pulse = MathF.Sin(time * speed * 2f * MathF.PI);
		// A scaleInfluence.x of 0.1 swings x between 0.9 and 1.1 times its base; z never changes.
		transform.localScale = new Vector3(baseScale.x * (1f + pulse * scaleInfluence.x), baseScale.y * (1f + pulse * scaleInfluence.y), baseScale.z);
	}
}
