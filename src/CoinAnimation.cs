using UnityEngine;

public class CoinAnimation : MonoBehaviour
{
	public void StartAnimation(Vector3 source, Vector3 dest, Vector3 scaleSource, Vector3 scaleDest)
	{
		throw new System.NotImplementedException();
	}
}
