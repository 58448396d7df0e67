using UnityEngine;

public class Instantiator : MonoBehaviour
{
	public T GetInstance<T>() where T : Component
	{
		throw new System.NotImplementedException();
	}
}
