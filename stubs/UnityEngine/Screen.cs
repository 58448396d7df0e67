// Stand-in for Unity's Screen, SleepTimeout, ScreenOrientation and Application.
using System;
using System.IO;

namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 960;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; }
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; }
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "UnityStandIn");

		/// <summary>
		/// Only prints the address here, unlike Unity, which opens it in the browser or a matching
		/// handler.
		/// </summary>
		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL " + url);
		}
	}
}
