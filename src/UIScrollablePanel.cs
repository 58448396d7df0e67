using UnityEngine;

public class UIScrollablePanel : MonoBehaviour
{
	public Rect autoContentSizeLimits;

	[SerializeField]
	private Transform scrollRoot;
	private Vector2 totalContentSize;

	public Transform ScrollRoot
	{
		get { return scrollRoot; }
	}

	private void Awake()
	{
		if (scrollRoot == null)
		{
			scrollRoot = new GameObject("ScrollRoot").transform;
			scrollRoot.parent = transform;
			scrollRoot.localPosition = Vector3.zero;
			scrollRoot.gameObject.layer = gameObject.layer;
		}
	}

	public void SetScroll(Vector3 scroll, bool immediate)
	{
		scrollRoot.localPosition = scroll;
	}

	public void SetTotalContentSize(float width, float height)
	{
		totalContentSize = new Vector2(width, height);
	}

	public void MoveChildrenToScrollRoot()
	{
		foreach (Transform child in transform)
		{
			if (child != scrollRoot)
			{
				child.parent = scrollRoot;
			}
		}
	}
}
