// A plain stand-in for the Unity engine, not the real one: game time, advanced by the stand-in's host loop (EngineHost).
namespace UnityEngine
{
	public static class Time
	{
		internal static float frameTime, frameDeltaTime, fixedTime;
		internal static bool inFixedStep;

		/// <summary>Game time in seconds; during FixedUpdate, the time of the fixed step.</summary>
		public static float time { get { return inFixedStep ? fixedTime : frameTime; } }

		/// <summary>The frame's seconds (capped at maximumDeltaTime, times timeScale); during FixedUpdate, fixedDeltaTime.</summary>
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDeltaTime; } }

		public static float fixedDeltaTime { get; set; }
		public static float maximumDeltaTime { get; set; }
		public static float timeScale { get; set; }

		/// <summary>The host's unscaled seconds since it started (or since EngineHost.Reset).</summary>
		public static float realtimeSinceStartup { get; internal set; }

		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			frameTime = frameDeltaTime = fixedTime = 0f;
			inFixedStep = false;
			fixedDeltaTime = 0.02f;
			maximumDeltaTime = 1f / 3f;
			timeScale = 1f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
		}

		static Time() { Reset(); }
	}
}
