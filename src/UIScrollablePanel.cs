using UnityEngine;

public class UIScrollablePanel : MonoBehaviour
{
	public Rect autoContentSizeLimits;

	public Transform ScrollRoot
	{
		get { throw new System.NotImplementedException(); }
	}

	public void SetScroll(Vector3 scroll, bool immediate)
	{
		throw new System.NotImplementedException();
	}

	public void SetTotalContentSize(float width, float height)
	{
		throw new System.NotImplementedException();
	}

	public void MoveChildrenToScrollRoot()
	{
		throw new System.NotImplementedException();
	}
}
