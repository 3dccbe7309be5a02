using System;
using System.Collections.Generic;
using PELRILOR.Rugby;
using UnityEngine;

namespace InputLib
{
	/// <summary>
	/// Named buttons and axes over the keyboard and the pads of the current device (Controller),
	/// which it updates once a frame. A name may be bound several times, say to a key and to a pad
	/// button: a button reads as pressed when any of its bindings is, an axis as its strongest
	/// binding. Binding the same thing twice under one name keeps one binding.
	/// </summary>
	public class GameInput : MonoSingleton<GameInput>
	{
		static GamePadDevice controller;
		static float axisDeadZone;
		static GamePadState.OnDeviceStatusChanged deviceChangedCallback;
		static readonly Dictionary<string, NamedButton> namedButtons = new Dictionary<string, NamedButton>();
		static readonly Dictionary<string, List<AxisBinding>> namedAxes = new Dictionary<string, List<AxisBinding>>();

		class NamedButton
		{
			public readonly List<KeyCode> Keys = new List<KeyCode>();
			public readonly List<LogicalInputs.Button> Buttons = new List<LogicalInputs.Button>();
		}

		/// <summary>
		/// Read reads the keyboard when OnPad is false (and is given no pad), else the pad given.
		/// </summary>
		class AxisBinding
		{
			public string Id;
			public bool OnPad;
			public Func<GamePadState, float> Read;
		}

		/// <summary>
		/// The current device. Setting it hands on the axis dead zone and the device-changed callback.
		/// </summary>
		public static GamePadDevice Controller
		{
			get { return controller; }
			set
			{
				controller = value;
				if (controller != null)
				{
					controller.AxisDeadZone = axisDeadZone;
					controller.SetDeviceStatusChangedCallback(deviceChangedCallback);
				}
			}
		}

		/// <summary>
		/// Handed to the device at each update.
		/// </summary>
		public static DeadZone DeadZone { get; set; }

		public static int NumberOfControllers
		{
			get { return controller == null ? 0 : controller.NumberOfControllers; }
		}

		/// <summary>
		/// A raw stick reading below this magnitude reads as zero, on every pad.
		/// </summary>
		public static void SetAxisDeadZone(float deadZone)
		{
			axisDeadZone = deadZone;
			if (controller != null)
			{
				controller.AxisDeadZone = deadZone;
			}
		}

		/// <summary>
		/// Called with the controller index and whether it is now connected; kept across device changes.
		/// </summary>
		public static void RegisterDeviceChangedCallback(GamePadState.OnDeviceStatusChanged callback)
		{
			deviceChangedCallback = callback;
			if (controller != null)
			{
				controller.SetDeviceStatusChangedCallback(callback);
			}
		}

		public static void AddNamedButton(string name, KeyCode key)
		{
			NamedButton button = GetNamedButton(name);
			if (!button.Keys.Contains(key))
			{
				button.Keys.Add(key);
			}
		}

		public static void AddNamedButton(string name, LogicalInputs.Button padButton)
		{
			NamedButton button = GetNamedButton(name);
			if (!button.Buttons.Contains(padButton))
			{
				button.Buttons.Add(padButton);
			}
		}

		/// <summary>
		/// -1 while negative is held, 1 while positive is held.
		/// </summary>
		public static void AddNamedAxis(string name, KeyCode negative, KeyCode positive)
		{
			AddAxis(name, "keys " + negative + " " + positive, false,
				pad => (Input.GetKey(positive) ? 1f : 0f) - (Input.GetKey(negative) ? 1f : 0f));
		}

		public static void AddNamedAxis(string name, LogicalInputs.Button negative, LogicalInputs.Button positive)
		{
			AddAxis(name, "buttons " + negative + " " + positive, true,
				pad => (IsHeld(pad[positive]) ? 1f : 0f) - (IsHeld(pad[negative]) ? 1f : 0f));
		}

		/// <summary>
		/// The pad axis, inverted if asked, reads zero below deadZone and rises to full at saturation.
		/// </summary>
		public static void AddNamedAxis(string name, LogicalInputs.Axes axis, float deadZone, float saturation, bool invert)
		{
			AddAxis(name, "axis " + axis + " " + deadZone + " " + saturation + " " + invert, true,
				pad => Shape(pad[axis], deadZone, saturation, invert));
		}

		/// <summary>
		/// Two pad axes as one: the positive one less the negative one, each shaped as above.
		/// </summary>
		public static void AddNamedAxis(string name,
			LogicalInputs.Axes negative, LogicalInputs.Axes positive,
			float negativeDeadZone, float negativeSaturation, bool negativeInvert,
			float positiveDeadZone, float positiveSaturation, bool positiveInvert)
		{
			AddAxis(name, "axes " + negative + " " + negativeDeadZone + " " + negativeSaturation + " " + negativeInvert
				+ " " + positive + " " + positiveDeadZone + " " + positiveSaturation + " " + positiveInvert, true,
				pad => Shape(pad[positive], positiveDeadZone, positiveSaturation, positiveInvert)
					- Shape(pad[negative], negativeDeadZone, negativeSaturation, negativeInvert));
		}

		/// <summary>
		/// Between -1 and 1; 0 for a name never bound.
		/// </summary>
		public static float GetAxis(string name)
		{
			float value = 0f;
			List<AxisBinding> bindings;
			if (namedAxes.TryGetValue(name, out bindings))
			{
				foreach (AxisBinding binding in bindings)
				{
					if (!binding.OnPad)
					{
						value = Strongest(value, binding.Read(null));
						continue;
					}
					foreach (GamePadState pad in Pads(SystemControllerIndex.Any))
					{
						value = Strongest(value, binding.Read(pad));
					}
				}
			}
			return Mathf.Clamp(value, -1f, 1f);
		}

		/// <summary>
		/// Two named axes as a stick, each reading zero below deadZone and rising to full at saturation.
		/// </summary>
		public static Vector2 GetAxisPairRectangular(string xName, string yName, float deadZone, float saturation)
		{
			return new Vector2(Shape(GetAxis(xName), deadZone, saturation, false), Shape(GetAxis(yName), deadZone, saturation, false));
		}

		public static bool GetButton(string name)
		{
			return GetButton(name, SystemControllerIndex.Any);
		}

		/// <summary>
		/// Keys count for any controller index; pad buttons only on that pad (on every pad for Any).
		/// </summary>
		public static bool GetButton(string name, SystemControllerIndex index)
		{
			return AnyBinding(name, index, Input.GetKey, IsHeld);
		}

		public static bool GetButtonDown(string name)
		{
			return GetButtonDown(name, SystemControllerIndex.Any);
		}

		public static bool GetButtonDown(string name, SystemControllerIndex index)
		{
			return AnyBinding(name, index, Input.GetKeyDown, state => state == ButtonState.Down);
		}

		public static bool GetButtonUp(string name)
		{
			return GetButtonUp(name, SystemControllerIndex.Any);
		}

		public static bool GetButtonUp(string name, SystemControllerIndex index)
		{
			return AnyBinding(name, index, Input.GetKeyUp, state => state == ButtonState.Up);
		}

		/// <summary>
		/// Runs the game's default bindings: every IGameInputConfig in this assembly.
		/// </summary>
		public override void Init()
		{
			foreach (Type type in typeof(GameInput).Assembly.GetTypes())
			{
				if (typeof(IGameInputConfig).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract)
				{
					((IGameInputConfig)Activator.CreateInstance(type)).Init();
				}
			}
		}

		void Update()
		{
			if (controller != null)
			{
				controller.UpdateJoystickStatus();
				controller.UpdateStates(DeadZone);
			}
		}

		static NamedButton GetNamedButton(string name)
		{
			NamedButton button;
			if (!namedButtons.TryGetValue(name, out button))
			{
				button = new NamedButton();
				namedButtons.Add(name, button);
			}
			return button;
		}

		static void AddAxis(string name, string id, bool onPad, Func<GamePadState, float> read)
		{
			List<AxisBinding> bindings;
			if (!namedAxes.TryGetValue(name, out bindings))
			{
				bindings = new List<AxisBinding>();
				namedAxes.Add(name, bindings);
			}
			if (!bindings.Exists(b => b.Id == id))
			{
				bindings.Add(new AxisBinding { Id = id, OnPad = onPad, Read = read });
			}
		}

		static bool AnyBinding(string name, SystemControllerIndex index, Func<KeyCode, bool> keyTest, Func<ButtonState, bool> padTest)
		{
			NamedButton button;
			if (!namedButtons.TryGetValue(name, out button))
			{
				return false;
			}
			if (button.Keys.Exists(k => keyTest(k)))
			{
				return true;
			}
			foreach (GamePadState pad in Pads(index))
			{
				if (button.Buttons.Exists(b => padTest(pad[b])))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The connected pads of the device: the one at index, or all for Any.
		/// </summary>
		static IEnumerable<GamePadState> Pads(SystemControllerIndex index)
		{
			if (controller == null)
			{
				yield break;
			}
			for (int i = index == SystemControllerIndex.Any ? 0 : index.SysIndex; i >= 0; i++)
			{
				GamePadState pad = controller.GetState(i) as GamePadState;
				if (pad == null)
				{
					yield break;
				}
				if (pad.IsConnected)
				{
					yield return pad;
				}
				if (index != SystemControllerIndex.Any)
				{
					yield break;
				}
			}
		}

		static bool IsHeld(ButtonState state)
		{
			return state == ButtonState.Down || state == ButtonState.Pressed;
		}

		static float Strongest(float a, float b)
		{
			return Mathf.Abs(b) > Mathf.Abs(a) ? b : a;
		}

		static float Shape(float value, float deadZone, float saturation, bool invert)
		{
			if (invert)
			{
				value = -value;
			}
			float magnitude = Mathf.Abs(value);
			if (magnitude < deadZone)
			{
				return 0f;
			}
			if (saturation <= deadZone)
			{
				return Mathf.Sign(value);
			}
			return Mathf.Sign(value) * Mathf.Min(1f, (magnitude - deadZone) / (saturation - deadZone));
		}
	}
}
