using System;
using System.Collections.Generic;
using PELRILOR;
using UnityEngine;
using Xunit;

namespace Tests.Presentation
{
	// The debug readouts as a scene holds them: the error overlay, the FPS counter and the
	// system-info text, each on its own object.
	public class DebugToolTests : IDisposable
	{
		public DebugToolTests()
		{
			EngineHost.Reset();
		}

		public void Dispose()
		{
			EngineHost.Reset();
		}

		static bool Drawn(string start)
		{
			foreach (string text in DrawnText.LastFrame)
			{
				if (text.StartsWith(start, StringComparison.Ordinal))
				{
					return true;
				}
			}
			return false;
		}

		[Fact]
		public void ErrorOverlayShowsTheLatestErrorsWithHowOftenEachCameUp()
		{
			GlobalExceptionHandler overlay = new GameObject("Debug").AddComponent<GlobalExceptionHandler>();
			overlay.ShowErrors = true;

			// The same exception, as the engine logs one a script throws every frame, counts up in
			// the top slot.
			Exception lost = new InvalidOperationException("ball lost");
			for (int i = 0; i < 3; i++)
			{
				Debug.LogException(lost);
			}
			EngineHost.Frame();
			Assert.True(Drawn("System.InvalidOperationException: ball lost"));
			Assert.Contains("3", DrawnText.LastFrame);

			// With one exception on screen, an error goes in the second slot; a log line is not shown.
			for (int i = 0; i < 2; i++)
			{
				Debug.LogError("texture missing");
			}
			Debug.Log("kick-off");
			EngineHost.Frame();
			Assert.True(Drawn("texture missing"));
			Assert.Contains("2", DrawnText.LastFrame);
			Assert.False(Drawn("kick-off"));

			// A second kind of exception pushes the others down and the error off the screen.
			Debug.LogException(new ArgumentException("bad pass"));
			EngineHost.Frame();
			Assert.True(Drawn("System.ArgumentException: bad pass"));
			Assert.False(Drawn("texture missing"));
		}

		[Fact]
		public void FpsAndSystemInfoReadoutsWriteTheirText()
		{
			GameObject fpsObject = new GameObject("FPS");
			GUIText fpsText = fpsObject.AddComponent<GUIText>();
			// The frame-time list the counter's inspector holds.
			fpsObject.AddComponent<FPSCounter>().frameTimes = new List<float>();
			GameObject infoObject = new GameObject("SystemInfo");
			GUIText infoText = infoObject.AddComponent<GUIText>();
			infoObject.AddComponent<ShowSystemInfo>();

			EngineHost.RunFrames(30, 0.02f);

			Assert.StartsWith("Current FPS: 50.00\nRolling Average: 0.02", fpsText.text);
			Assert.Contains("Best Frames: \n 0.02", fpsText.text);
			Assert.Contains("Worst Frames: \n 0.02", fpsText.text);
			Assert.StartsWith("OS: " + SystemInfo.operatingSystem, infoText.text);
			Assert.Contains("\nProcessor Count: " + SystemInfo.processorCount, infoText.text);
		}
	}
}
