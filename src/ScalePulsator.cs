using UnityEngine;

public class ScalePulsator : MonoBehaviour
{
	public float speed;
	public Vector3 scaleInfluence;
}
