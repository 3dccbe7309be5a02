using System;
using System.IO;
using System.Linq;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Gameplay;
using Tests.Match;
using Tests.AI;
using UnityEngine;
using Xunit;

namespace Tests.Presentation
{
	// The match's screen recorder with its screenshot maker, set (as in its scene) to take PNG
	// shots of the active camera; F10 takes one.
	public class ScreenshotTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "presentation-shots-" + Guid.NewGuid());
		readonly string savedDirectory = Directory.GetCurrentDirectory();

		public ScreenshotTests()
		{
			EngineHost.Reset();
			Directory.CreateDirectory(folder);
			// Shots go to a folder beside the game, relative to where it runs.
			Directory.SetCurrentDirectory(folder);
		}

		public void Dispose()
		{
			EngineHost.Reset();
			PeripheralManager.Destroy();
			GameEventManager.DestroyInstance();
			// Free flight turns the teams' pad controls off for every later match.
			TeamControllerManager.disableControls = false;
			Directory.SetCurrentDirectory(savedDirectory);
			Directory.Delete(folder, true);
		}

		// The input and the match camera that the scene holds.
		static GameObject MatchCamera()
		{
			GameEventManager.CreateInstance();
			InputLibTests.StartInput();
			GameObject cameraObject = new GameObject("Main Camera");
			CameraManager cameras = cameraObject.AddComponent<CameraManager>();
			cameras.SelectableCameras = new System.Collections.Generic.List<Camera> { cameraObject.AddComponent<Camera>() };
			cameras.SpecialCameras = new System.Collections.Generic.List<Camera>();
			return cameraObject;
		}

		[Fact]
		public void F10WritesAShotOfTheActiveCameraToAFile()
		{
			GameObject cameraObject = MatchCamera();

			GameObject recorderObject = new GameObject("ScreenRecorder");
			recorderObject.SetActive(false);
			recorderObject.AddComponent<ScreenshotCreator>();
			ScreenRecorder recorder = recorderObject.AddComponent<ScreenRecorder>();
			Tests.FrontEnd.FrontEndWorld.Bind(recorder, "screenSize", new Vector2(64f, 32f));
			Tests.FrontEnd.FrontEndWorld.Bind(recorder, "format", ScreenshotCreator.EncodeFormat.PNG);
			recorderObject.SetActive(true);
			EngineHost.Frame();

			EngineHost.SetKey(KeyCode.F10, true);
			EngineHost.Frame();
			EngineHost.SetKey(KeyCode.F10, false);
			EngineHost.Frame();

			string shot = Directory.GetFiles(folder, "*.png", SearchOption.AllDirectories).Single();
			Assert.Contains("Screenshot-", shot);
			byte[] png = File.ReadAllBytes(shot);
			Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4).ToArray());
			// IHDR: the width and height asked for.
			Assert.Equal(64, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
			Assert.Equal(32, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);
			Assert.Contains(DrawnText.LastFrame, text => text.StartsWith("Screenshot saved to '", StringComparison.Ordinal));
		}

		[Fact]
		public void F11FliesOnFromTheViewOfTheMatchCamera()
		{
			GameObject cameraObject = MatchCamera();
			// Looking down and to the right of the pitch's length.
			cameraObject.transform.position = new Vector3(10f, 5f, -20f);
			cameraObject.transform.rotation = Quaternion.Euler(20f, 30f, 0f);
			GameObject flight = new GameObject("FreeFlightCamera");
			flight.AddComponent<Camera>();
			FreeFlightCameraController free = flight.AddComponent<FreeFlightCameraController>();
			new GameObject("ScreenRecorder").AddComponent<ScreenRecorder>();
			EngineHost.Frame();

			EngineHost.SetKey(KeyCode.F11, true);
			EngineHost.Frame();
			EngineHost.SetKey(KeyCode.F11, false);
			EngineHost.Frame();

			Assert.True(free.enabled);
			Assert.True(Vector3.Angle(cameraObject.transform.forward, flight.transform.forward) < 0.5f);
		}
	}
}
