using System;
using System.Collections;
using UnityEngine;

public class UIViewManager
{
	public class UIViewState
	{
		public object ClosingResult { get; private set; }

		public IEnumerator WaitForClose()
		{
			throw new System.NotImplementedException();
		}
	}

	public static UIViewManager Instance { get; private set; }

	public UIOrientation CurrentOrientation
	{
		get { throw new System.NotImplementedException(); }
	}

	public static void CreateInstance(Func<string, string> localize)
	{
		throw new System.NotImplementedException();
	}

	public UIViewState ShowView<T>(params object[] parameters) where T : UIView
	{
		throw new System.NotImplementedException();
	}

	public void FadeAndSwitchView<T>(params object[] parameters) where T : UIView
	{
		throw new System.NotImplementedException();
	}

	public T FindView<T>() where T : UIView
	{
		throw new System.NotImplementedException();
	}

	public bool IsEscapeKeyDownAndAvailable(int layer)
	{
		throw new System.NotImplementedException();
	}

	public Camera GetCamera()
	{
		throw new System.NotImplementedException();
	}
}
