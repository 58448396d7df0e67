/*
 * Spawns named, short-lived effect objects under one Effects root, which is parented to the
 * director's transform, and destroys each one after effectDuration seconds. Initialize must run
 * before any spawn, since Spawn parents every effect to effectsRoot. Effects given text get a
 * UILabel showing it; the others are bare GameObjects with only a name, position and layer.
 */
using System.Collections;
using UnityEngine;

public class EffectManager : MonoBehaviour
{
	public float effectDuration = 1f;

	private GameObject effectsRoot;

	public void Initialize(Director director)
	{
		effectsRoot = new GameObject("Effects");
		effectsRoot.transform.parent = director.transform;
	}

	public void SpawnFlowerExplosion(Vector3 pos, int layer)
	{
		Spawn("FlowerExplosion", pos, layer, null);
	}

	public void SpawnBlast(Vector3 pos, int layer)
	{
		Spawn("Blast", pos, layer, null);
	}

	public void SpawnAwesomeMessage(Vector3 pos, int layer, string text)
	{
		Spawn("AwesomeMessage", pos, layer, text);
	}

	public void SpawnPresentMessage(Vector3 pos, int layer, string title, string text)
	{
		// Title and text are joined with one space into a single label.
		Spawn("PresentMessage", pos, layer, title + " " + text);
	}

	public void SpawnDriftingLabel(Vector3 pos, int layer, int points)
	{
		Spawn("DriftingLabel", pos, layer, points.ToString());
	}

	public void SpawnSnotBlast(Vector3 pos, int layer)
	{
		Spawn("SnotBlast", pos, layer, null);
	}

	public void SpawnHoneyBlast(Vector3 pos, int layer)
	{
		Spawn("HoneyBlast", pos, layer, null);
	}

	private void Spawn(string effectName, Vector3 pos, int layer, string text)
	{
		GameObject effect = new GameObject(effectName);
		effect.transform.parent = effectsRoot.transform;
		effect.transform.position = pos;
		effect.layer = layer;
		if (text != null)
		{
			effect.AddComponent<UILabel>().text = text;
		}
		// Each effect gets its own coroutine on the shared pool, so overlapping effects end
		// independently.
		FiberCtrl.Pool.Run(DestroyAfterCr(effect));
	}

	private IEnumerator DestroyAfterCr(GameObject effect)
	{
		yield return FiberHelper.Wait(effectDuration);
		Destroy(effect);
	}
}
