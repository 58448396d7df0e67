using UnityEngine;

public class UIFlowLayout : MonoBehaviour
{
	public Vector2 padding;

	public void Layout()
	{
		throw new System.NotImplementedException();
	}
}
