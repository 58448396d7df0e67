/*
 * Polls the view manager for screen size changes every frame and holds a shared current-touch
 * position.
 */
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
	}

	public static MouseOrTouch currentTouch = new MouseOrTouch();

	private void Update()
	{
		UIViewManager.Instance.CheckScreenSize();
	}
}
