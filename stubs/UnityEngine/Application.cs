// A plain stand-in for the Unity engine, not the real one: a Windows desktop player whose scene loads are recorded, not performed.
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
	}

	public enum LogType
	{
		Error = 0,
		Warning = 2,
		Log = 3,
		Exception = 4,
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback logCallback, threadedLogCallback;

		public static RuntimePlatform platform { get { return EngineHost.IsEditor ? RuntimePlatform.WindowsEditor : RuntimePlatform.WindowsPlayer; } }
		public static bool isEditor { get { return EngineHost.IsEditor; } }
		public static bool isPlaying { get { return true; } }
		public static bool isWebPlayer { get { return false; } }
		public static string unityVersion { get { return "4.6.0f1"; } }
		public static bool runInBackground { get; set; }

		/// <summary>A writable folder, created on first use: EngineHost.PersistentDataPath.</summary>
		public static string persistentDataPath { get { return Directory.CreateDirectory(EngineHost.PersistentDataPath).FullName; } }

		/// <summary>One callback at a time; null removes it.</summary>
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
		public static void RegisterLogCallbackThreaded(LogCallback handler) { threadedLogCallback = handler; }

		/// <summary>Scenes are not written: the request is recorded (EngineHost.LevelRequests) and finishes at the end of the frame,
		/// when, as in Unity, every object not kept with DontDestroyOnLoad is destroyed.</summary>
		public static AsyncOperation LoadLevelAsync(string levelName) { return EngineHost.RequestLevel(levelName, false); }

		/// <summary>Recorded and finished at the end of the frame; nothing is added.</summary>
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return EngineHost.RequestLevel(levelName, true); }

		/// <summary>Ends the host loop after this frame (EngineHost.QuitRequested).</summary>
		public static void Quit() { EngineHost.QuitRequested = true; }

		/// <summary>Nothing is rendered, so there is nothing to capture.</summary>
		public static void CaptureScreenshot(string filename) { }
	}
}
