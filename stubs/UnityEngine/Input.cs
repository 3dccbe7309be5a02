// A plain stand-in for the Unity engine, not the real one: no device; everything reads idle unless the host feeds it (EngineHost.SetKey...).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Return = 13,
		Escape = 27,
		Space = 32,
		BackQuote = 96,
		B = 98,
		C = 99,
		L = 108,
		N = 110,
		R = 114,
		X = 120,
		Delete = 127,
		Keypad1 = 257,
		Keypad3 = 259,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		PageUp = 280,
		PageDown = 281,
		F10 = 291,
		F11 = 292,
		F12 = 293,
		LeftShift = 304,
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly HashSet<string> namedButtons = new HashSet<string>();
		internal static string[] joystickNames = new string[0];

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

		// No mouse and no touch screen.
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static Vector3 mousePosition { get { return Vector3.zero; } }

		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new System.ArgumentOutOfRangeException("index"); }

		/// <summary>
		/// An axis or button name that is not set up reads 0 or false here, while Unity throws an
		/// ArgumentException for a name missing from its input settings.
		/// </summary>
		public static float GetAxisRaw(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
		public static bool GetButton(string buttonName) { return namedButtons.Contains(buttonName); }
		public static string[] GetJoystickNames() { return (string[])joystickNames.Clone(); }

		/// <summary>Down and Up last one frame.</summary>
		internal static void EndFrame()
		{
			keysDown.Clear();
			keysUp.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			keys.Clear();
			axes.Clear();
			namedButtons.Clear();
			joystickNames = new string[0];
		}
	}
}
