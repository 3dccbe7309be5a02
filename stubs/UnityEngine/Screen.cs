// A plain stand-in for the Unity engine, not the real one: a fixed-size screen that nothing is drawn on.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static bool fullScreen { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		internal static void Reset() { SetResolution(1280, 720, false); }

		static Screen() { Reset(); }
	}
}
