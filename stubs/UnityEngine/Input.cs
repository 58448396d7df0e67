// Stand-in for UnityEngine.Input; the host sets the pointer and presses buttons and keys for one frame.
namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27
	}

	public static class Input
	{
		static int buttonDown = -1;
		static KeyCode? keyDown;

		public static bool multiTouchEnabled { get; set; }
		public static Vector3 mousePosition { get; set; }

		public static bool GetMouseButtonDown(int button) { return buttonDown == button; }
		public static bool GetKeyDown(KeyCode key) { return keyDown == key; }

		/// <summary>Stand-in only: the button counts as pressed down during the next frame.</summary>
		public static void PressMouseButton(int button) { buttonDown = button; }

		/// <summary>Stand-in only: the key counts as pressed down during the next frame.</summary>
		public static void PressKey(KeyCode key) { keyDown = key; }

		internal static void EndFrame()
		{
			buttonDown = -1;
			keyDown = null;
		}
	}
}
