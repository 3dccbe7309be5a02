/*
 * Static pass-through to InputLib's controller object. Each method first checks that
 * InputLib.GameInput.Controller is not null; if it is null, the controller count is 0, the pad
 * state is null and vibration does nothing.
 */
using PELRILOR.Rugby;

namespace PELRILOR.Rugby
{
	/** A wrapper class for InputLibs GamePad.
	*/
	public class GamePad
	{
		public static int GetNumberOfConnectedControllers()
		{
			if (!object.ReferenceEquals(InputLib.GameInput.Controller, null))
		    {
		        return InputLib.GameInput.Controller.NumberOfControllers;
		    }

		    return 0;
		}

		/**
		 * Gets InputLibs IPadState for the given system controller index.
		 */
		public static InputLib.IPadState GetState(SystemControllerIndex sysIdx)
		{
			if (!object.ReferenceEquals(InputLib.GameInput.Controller, null))
		    {
		        return InputLib.GameInput.Controller.GetState(sysIdx.SysIndex);
		    }
		    return null;
		}

		/**
		 * Set the vibration for the given gamepad.
		 */
		public static void SetVibration(SystemControllerIndex controllerIndex, float leftMotor, float rightMotor)
		{
			// Vibration also needs a GameManager whose game options have vibration on.
			if (!object.ReferenceEquals(InputLib.GameInput.Controller, null)
			 &&  GameManager.Exists()
			 && GameManager.GetInstance().GetGameOptions().VibrationEnabled)
			{
				// ControlTunables can only turn vibration off, and only when it exists; without it
				// the game option alone decides.
				if (!ControlTunables.Exists() || ControlTunables.GetInstance().VibrationEnabled)
				{
					InputLib.GameInput.Controller.SetVibration(controllerIndex.SysIndex, leftMotor, rightMotor);

				}
			}
		}
	}
}
