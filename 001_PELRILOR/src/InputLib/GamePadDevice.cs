using UnityEngine;

namespace InputLib
{
	/// <summary>
	/// A source of pads (GamePadDeviceFactory makes them). GameInput updates the current device
	/// once a frame and reads its pads by controller index.
	/// </summary>
	public abstract class GamePadDevice
	{
		/// <summary>
		/// The engine reports an unplugged joystick as an empty name (or drops it from the end).
		/// </summary>
		string[] joystickNames;

		protected GamePadDevice()
		{
			joystickNames = Input.GetJoystickNames();
		}

		public abstract string Name { get; }

		public abstract int NumberOfControllers { get; }

		public abstract float AxisDeadZone { get; set; }

		public abstract void UpdateStates(DeadZone deadZone);

		public abstract void UpdateAxisDataHighRes(long timeStamp);

		/// <summary>
		/// Null for a controller index the device has never had.
		/// </summary>
		public abstract IPadState GetState(int controllerIndex);

		public abstract void SetVibration(int controllerIndex, float leftMotor, float rightMotor);

		public abstract void SetDeviceStatusChangedCallback(GamePadState.OnDeviceStatusChanged onStatusChanged);

		/// <summary>
		/// Raised by UpdateJoystickStatus for each joystick slot plugged in or unplugged since the
		/// last call.
		/// </summary>
		protected event GamePadState.OnDeviceStatusChanged JoystickStatusChanged;

		/// <summary>
		/// Compares the engine's joystick names with the last ones seen.
		/// </summary>
		public void UpdateJoystickStatus()
		{
			string[] names = Input.GetJoystickNames();
			string[] previous = joystickNames;
			joystickNames = names;
			for (int i = 0; i < Mathf.Max(names.Length, previous.Length); i++)
			{
				bool wasConnected = i < previous.Length && !string.IsNullOrEmpty(previous[i]);
				bool isConnected = i < names.Length && !string.IsNullOrEmpty(names[i]);
				if (wasConnected != isConnected && JoystickStatusChanged != null)
				{
					JoystickStatusChanged(i, isConnected);
				}
			}
		}
	}
}
