/*
 * Singleton that creates views from prefabs in Resources/Views, named after the view's type, and
 * stacks them by layer. ShowView puts each new view one layer above the highest open view, at
 * layer 10 or higher, while Close removes a view, records its result and destroys it; a caller can
 * wait on UIViewState.WaitForClose. Overlays share one instance per type, counted by holders, on
 * layers counting down from 31. The UICamera created in the constructor polls the screen size
 * every frame and tells every view and overlay when it changes. CreateInstance must set Instance
 * before anything uses it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIViewManager
{
	public class UIViewState
	{
		internal UIView view;

		public object ClosingResult { get; internal set; }

		public IEnumerator WaitForClose()
		{
			// Unity's overloaded bool turns false once the view's object is destroyed, which ends
			// the wait; Close sets ClosingResult before that.
			while (view)
			{
				yield return null;
			}
		}
	}

	private readonly Func<string, string> localize;
	private readonly Camera camera;
	private readonly List<UIViewState> views = new List<UIViewState>();
	private readonly Dictionary<Type, (UIView view, int holders)> overlays = new Dictionary<Type, (UIView, int)>();
	private (int, int) screenSize = (Screen.width, Screen.height);

	private UIViewManager(Func<string, string> localize)
	{
		this.localize = localize;
		var go = new GameObject("UICamera");
		camera = go.AddComponent<Camera>();
		go.AddComponent<UICamera>();
	}

	public static UIViewManager Instance { get; private set; }

	public UIOrientation CurrentOrientation
	{
		// A square screen counts as landscape.
		get { return Screen.height > Screen.width ? UIOrientation.Portrait : UIOrientation.Landscape; }
	}

	public static void CreateInstance(Func<string, string> localize)
	{
		Instance = new UIViewManager(localize);
	}

	public UIViewState ShowView<T>(params object[] parameters) where T : UIView
	{
		int layer = 10;
		foreach (UIViewState s in views)
		{
			// Open views on layers 10 and 11 put the new view on 12; with none open it gets 10.
			layer = Mathf.Max(layer, s.view.gameObject.layer + 1);
		}
		var state = new UIViewState { view = Create<T>(layer) };
		views.Add(state);
		state.view.Appear(parameters);
		return state;
	}

	public void FadeAndSwitchView<T>(params object[] parameters) where T : UIView
	{
		// Copied first because Close removes entries from views; the views close from the top
		// down.
		UIViewState[] open = views.ToArray();
		for (int i = open.Length - 1; i >= 0; i--)
		{
			Close(open[i].view, null);
		}
		ShowView<T>(parameters);
	}

	public T FindView<T>() where T : UIView
	{
		// Picks the most recently shown view of that type, or null.
		return views.FindLast(s => s.view is T)?.view as T;
	}

	/// <summary>
	/// The escape key goes to the topmost view; the challenge map's buttons bar passes it to the map below.
	/// </summary>
	public bool IsEscapeKeyDownAndAvailable(int layer)
	{
		UIViewState top = views.FindLast(s => !(s.view is ChallengeMapViewButtons));
		// The key counts only for the view on the given layer, so each view passes its own layer.
		return Input.GetKeyDown(KeyCode.Escape) && top != null && top.view.gameObject.layer == layer;
	}

	public Camera GetCamera()
	{
		return camera;
	}

	internal void Close(UIView view, object result)
	{
		// An unknown or already closed view is ignored, so closing it a second time does nothing.
		UIViewState state = views.Find(s => ReferenceEquals(s.view, view));
		if (state != null)
		{
			views.Remove(state);
			state.ClosingResult = result;
			view.Disappear();
		}
	}

	internal T ObtainOverlay<T>() where T : UIView
	{
		if (!overlays.TryGetValue(typeof(T), out (UIView view, int holders) overlay))
		{
			// Layers follow the number of overlays open now: the first type gets 31 and the next
			// 30.
			overlay.view = Create<T>(31 - overlays.Count);
			overlay.view.Appear(new object[0]);
		}
		// A new entry starts from the default tuple with zero holders, so the first caller brings
		// the count to 1.
		overlays[typeof(T)] = (overlay.view, overlay.holders + 1);
		return (T)overlay.view;
	}

	internal void ReleaseOverlay<T>() where T : UIView
	{
		(UIView view, int holders) overlay = overlays[typeof(T)];
		overlays[typeof(T)] = (overlay.view, overlay.holders - 1);
		// overlay still holds the count from before the decrement, so 1 means the last holder has
		// just let go; releasing a type never obtained throws because the indexer finds no entry.
		if (overlay.holders == 1)
		{
			overlays.Remove(typeof(T));
			overlay.view.Disappear();
		}
	}

	internal void CheckScreenSize()
	{
		if (screenSize != (Screen.width, Screen.height))
		{
			screenSize = (Screen.width, Screen.height);
			// Loops over copies, so a handler may open or close views without breaking the loop.
			foreach (UIViewState s in views.ToArray())
			{
				s.view.ScreenResized();
			}
			foreach ((UIView view, int holders) in new List<(UIView, int)>(overlays.Values))
			{
				view.ScreenResized();
			}
		}
	}

	private T Create<T>(int layer) where T : UIView
	{
		// The path is Views/ plus the class name, so PlayWithFriendsView loads
		// Views/PlayWithFriendsView.
		var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Views/" + typeof(T).Name, typeof(GameObject)));
		go.SetLayerRecursively(layer);
		// Each label's stored text is used as the key and is localized once for every new
		// instance.
		Localize(go.transform);
		return go.GetComponent<T>();
	}

	private void Localize(Transform t)
	{
		UILabel label = t.GetComponent<UILabel>();
		if (label != null)
		{
			label.text = localize(label.text);
		}
		foreach (Transform child in t)
		{
			Localize(child);
		}
	}
}
