using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Pad control: vibration, the sticks' dead zones, the scissor button, the HUD's input scale,
    /// and the debug switches that hand a side (or both) to the pads or to the CPU.
    /// </summary>
    public class ControlTunables : MonoBehaviour
    {
        public bool VibrationEnabled = true;
        public bool AIvsAI;
        public bool ControlHomeTeam;
        public bool ControlAwayTeam;

        public float LeftAnalogDeadZone = 0.2f;
        public float RightAnalogDeadZone = 0.2f;
        public float ScissorButtonMaxTimeHeld = 0.3f;
        public float GameHUDInputScalar = 2.0f;

        public static ControlTunables GetInstance()
        {
            return TunablesManager.GetInstance().Control;
        }

        public static bool Exists()
        {
            return TunablesManager.Exists() && TunablesManager.GetInstance().Control != null;
        }

        public float GetLeftAnalogDeadZone()
        {
            return LeftAnalogDeadZone;
        }

        public float GetRightAnalogDeadZone()
        {
            return RightAnalogDeadZone;
        }
    }
}
