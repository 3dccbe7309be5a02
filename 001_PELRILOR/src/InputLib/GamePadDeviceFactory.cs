using System.Collections.Generic;

namespace InputLib
{
	/// <summary>
	/// Makes the pad devices by name. The only device here reads the engine's Input Manager
	/// (Unity3D.GamePad, "InputManager"); it is the default.
	/// </summary>
	public class GamePadDeviceFactory
	{
		static GamePadDeviceFactory instance;

		string defaultDevice = Unity3D.GamePad.name;
		GamePadDevice device;

		GamePadDeviceFactory()
		{
		}

		public static GamePadDeviceFactory GetInstance()
		{
			if (instance == null)
			{
				instance = new GamePadDeviceFactory();
			}
			return instance;
		}

		/// <summary>
		/// The default device, made on first use with the joysticks connected then.
		/// </summary>
		public GamePadDevice GamePadDevice
		{
			get
			{
				if (device == null)
				{
					device = Create(defaultDevice);
				}
				return device;
			}
		}

		/// <summary>
		/// The names of the devices that can be made; returns how many.
		/// </summary>
		public int EnumerateControllers(out List<string> deviceNames)
		{
			deviceNames = new List<string> { Unity3D.GamePad.name };
			return deviceNames.Count;
		}

		/// <summary>
		/// An unknown name is ignored. A known one makes the device anew, so it finds the joysticks
		/// connected now.
		/// </summary>
		public void SetDefaultDevice(string deviceName)
		{
			GamePadDevice newDevice = Create(deviceName);
			if (newDevice != null)
			{
				defaultDevice = deviceName;
				device = newDevice;
			}
		}

		static GamePadDevice Create(string deviceName)
		{
			if (deviceName == Unity3D.GamePad.name)
			{
				return new Unity3D.GamePad();
			}
			return null;
		}
	}
}
