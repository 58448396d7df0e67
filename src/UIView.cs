/*
 * Base for screens and overlays: UIViewManager drives the lifecycle hooks that subclasses
 * override, and Close, ObtainOverlay and ReleaseOverlay forward to the manager.
 */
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
		UIViewManager.Instance.Close(this, result);
	}

	public T ObtainOverlay<T>() where T : UIView
	{
		return UIViewManager.Instance.ObtainOverlay<T>();
	}

	public void ReleaseOverlay<T>() where T : UIView
	{
		UIViewManager.Instance.ReleaseOverlay<T>();
	}

	internal void Appear(object[] parameters)
	{
		// ViewLoad receives the parameters first, and both appear hooks then run straight away
		// within the same call.
		ViewLoad(parameters);
		ViewWillAppear();
		ViewDidAppear();
	}

	internal void Disappear()
	{
		ViewWillDisappear();
		// Destroy takes effect only at the end of the frame, so ViewDidDisappear still runs on a
		// live object.
		Destroy(gameObject);
		ViewDidDisappear();
	}

	internal void ScreenResized()
	{
		ScreenSizeChanged();
	}
}
