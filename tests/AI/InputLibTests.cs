using System.Collections.Generic;
using InputLib;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using UnityEngine;
using Xunit;

namespace Tests.AI
{
	// The input library as the game starts it: PeripheralManager makes GameInput (which runs the
	// game's GameInputConfig) and hands it the factory's pad device; the engine's Input is fed by
	// the host, pad 1 being "<name>_1".
	public class InputLibTests : System.IDisposable
	{
		public InputLibTests()
		{
			EngineHost.Reset();
			GameEventManager.CreateInstance();
		}

		public void Dispose()
		{
			PeripheralManager.Destroy();
			GameEventManager.DestroyInstance();
			EngineHost.Reset();
		}

		internal static void StartInput(params string[] joysticks)
		{
			EngineHost.SetJoystickNames(joysticks);
			PeripheralManager.Destroy();
			PeripheralManager.Create();
			PeripheralManager.GetInstance().Init();
			PeripheralManager.GetInstance().ConfigureGamePeripherals();
			// A device made by an earlier test knows other joysticks: make it anew, as switching device does.
			GamePadDeviceFactory.GetInstance().SetDefaultDevice("InputManager");
			GameInput.Controller = GamePadDeviceFactory.GetInstance().GamePadDevice;
			// The singleton of an earlier test went with EngineHost.Reset; a new one takes its place.
			if (GameInput.instance == null)
			{
				new GameObject("GameInput").AddComponent<GameInput>();
			}
		}

		[Fact]
		public void NamedButtonsAndAxesReadThePadThroughItsStatesAndDeadZones()
		{
			StartInput("Controller (Xbox 360 For Windows)");
			GameInput.AddNamedAxis("LeftRight", LogicalInputs.Axes.AXIS0, 0.2f, 1.0f, false);
			GameInput.SetAxisDeadZone(0.15f);
			IPadState pad = GameInput.Controller.GetState(0);

			var states = new List<ButtonState>();
			var downs = new List<bool>();
			var ups = new List<bool>();
			foreach (bool held in new[] { false, true, true, false, false })
			{
				// "Start" is GameInputConfig's: Space or pad button 7.
				EngineHost.SetButton("button 7_1", held);
				EngineHost.Frame();
				states.Add(pad.Buttons.Start);
				downs.Add(GameInput.GetButtonDown("Start"));
				ups.Add(GameInput.GetButtonUp("Start"));
			}
			Assert.Equal(new[] { ButtonState.Released, ButtonState.Down, ButtonState.Pressed, ButtonState.Up, ButtonState.Released }, states);
			Assert.Equal(new[] { false, true, false, false, false }, downs);
			Assert.Equal(new[] { false, false, false, true, false }, ups);

			// A key goes down for the frame it is pressed in.
			EngineHost.SetKey(KeyCode.Space, true);
			Assert.True(GameInput.GetButtonDown("Start", SystemControllerIndex.Any));
			Assert.False(GameInput.GetButton("NextFrame"));

			// Below the device's dead zone the stick reads nothing; above it the named axis rises from
			// its own dead zone (0.2) to full; the pad's y axis reads up as positive.
			EngineHost.SetAxis("X axis_1", 0.1f);
			EngineHost.SetAxis("Y axis_1", -1f);
			EngineHost.Frame();
			Assert.Equal(0f, GameInput.GetAxis("LeftRight"));
			Assert.Equal(1f, pad.ThumbSticks.Left.Y);
			EngineHost.SetAxis("X axis_1", 0.6f);
			EngineHost.SetAxis("9th axis_1", 0.8f);
			EngineHost.Frame();
			Assert.Equal(0.5f, GameInput.GetAxis("LeftRight"), 4);
			Assert.Equal(0.8f, pad.Triggers.Left, 4);
			Assert.Equal(ButtonState.Down, pad.Buttons.L2);
			Assert.Equal(0f, GameInput.GetAxis("NoSuchAxis"));
		}

		[Fact]
		public void UnpluggingAndReplugginAPadIsReportedAsAPeripheralChange()
		{
			StartInput("Controller (Xbox 360 For Windows)", "Generic USB Joystick");
			var changes = new List<string>();
			GameEventManager.Instance.AddEventListener<PeripheralStatusChanged>(e => changes.Add(e.PeripheralIndex.SysIndex + ":" + e.IsConnected));
			EngineHost.Frame();
			Assert.Equal(2, GameInput.NumberOfControllers);

			// HID pads rotate the face buttons: raw button 1 is logical A.
			EngineHost.SetButton("button 1_2", true);
			EngineHost.Frame();
			Assert.Equal(ButtonState.Down, GameInput.Controller.GetState(1).Buttons.A);
			Assert.True(GameInput.GetButtonDown("ToggleDummyAI", new SystemControllerIndex(1)));
			Assert.False(GameInput.GetButtonDown("ToggleDummyAI", new SystemControllerIndex(0)));

			EngineHost.SetJoystickNames("", "Generic USB Joystick");
			EngineHost.Frame();
			Assert.False(GameInput.Controller.GetState(0).IsConnected);
			Assert.Equal(1, GameInput.NumberOfControllers);
			EngineHost.SetButton("button 7_1", true);
			EngineHost.Frame();
			Assert.False(GameInput.GetButton("Start"));

			EngineHost.SetJoystickNames("Controller (Xbox 360 For Windows)", "Generic USB Joystick");
			EngineHost.Frame();
			Assert.Equal(new[] { "0:False", "0:True" }, changes);
			Assert.True(GameInput.Controller.GetState(0).IsConnected);
			Assert.Null(GameInput.Controller.GetState(2));
		}
	}
}
