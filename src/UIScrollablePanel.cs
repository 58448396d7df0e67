/*
 * Scrolls content by moving a ScrollRoot child that Awake creates; content has to be moved under
 * it with MoveChildrenToScrollRoot before SetScroll shifts it.
 */
using UnityEngine;

public class UIScrollablePanel : MonoBehaviour
{
	public Rect autoContentSizeLimits;

	private Vector2 totalContentSize;

	public Transform ScrollRoot { get; private set; }

	private void Awake()
	{
		ScrollRoot = new GameObject("ScrollRoot").transform;
		ScrollRoot.parent = transform;
		ScrollRoot.localPosition = Vector3.zero;
	}

	public void SetScroll(Vector3 scroll, bool immediate)
	{
		ScrollRoot.localPosition = scroll;
	}

	public void SetTotalContentSize(float width, float height)
	{
		totalContentSize = new Vector2(width, height);
	}

	public void MoveChildrenToScrollRoot()
	{
		foreach (Transform child in transform)
		{
			// ScrollRoot is a child too and must not be made its own parent.
			if (child != ScrollRoot)
			{
				child.parent = ScrollRoot;
			}
		}
	}
}
