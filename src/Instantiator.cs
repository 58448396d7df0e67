/*
 * On Awake, spawns one copy of the prefab as a child at the local origin; GetInstance reads
 * components from that copy and works only after Awake has run.
 */
using UnityEngine;

public class Instantiator : MonoBehaviour
{
	public GameObject prefab;

	private GameObject instance;

	private void Awake()
	{
		instance = (GameObject)Instantiate(prefab);
		instance.transform.parent = transform;
		instance.transform.localPosition = Vector3.zero;
	}

	public T GetInstance<T>() where T : Component
	{
		return instance.GetComponent<T>();
	}
}
