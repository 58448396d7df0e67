using UnityEngine;

public class UIView : MonoBehaviour
{
	protected virtual void ViewLoad(object[] parameters)
	{
	}

	protected virtual void ViewWillAppear()
	{
	}

	protected virtual void ViewDidAppear()
	{
	}

	protected virtual void ViewWillDisappear()
	{
	}

	protected virtual void ViewDidDisappear()
	{
	}

	protected virtual void ScreenSizeChanged()
	{
	}

	public void Close(object result)
	{
		throw new System.NotImplementedException();
	}

	public T ObtainOverlay<T>() where T : UIView
	{
		throw new System.NotImplementedException();
	}

	public void ReleaseOverlay<T>() where T : UIView
	{
		throw new System.NotImplementedException();
	}
}
