// Stand-in for the Android activity plugin's lifecycle events; the host raises them.
using System;

public static class ActivityManager
{
	public static event Action onResumeEvent;
	public static event Action<bool> onWindowFocusChangedEvent;

	/// <summary>Stand-in only: drops every subscriber, for a fresh start.</summary>
	public static void Reset()
	{
		onResumeEvent = null;
		onWindowFocusChangedEvent = null;
	}

	/// <summary>Stand-in only: the app came back to the foreground.</summary>
	public static void RaiseResume()
	{
		onResumeEvent?.Invoke();
	}

	/// <summary>Stand-in only: the window gained or lost focus.</summary>
	public static void RaiseWindowFocusChanged(bool focused)
	{
		onWindowFocusChangedEvent?.Invoke(focused);
	}
}
