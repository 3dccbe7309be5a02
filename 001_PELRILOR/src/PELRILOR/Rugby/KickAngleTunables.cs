using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Kick angles in degrees off the kicker's facing: the widest each kick may go (wider is
    /// clamped), and the angles at which the 45, 90 and 180 degree kick animations take over,
    /// half way between the animations. Also how long the kick power meter stays up.
    /// </summary>
    public class KickAngleTunables : MonoBehaviour
    {
        public float GrubberMaxAngle = 90.0f;
        public float Grubber45DegThreshold = 22.5f;
        public float ChipMaxAngle = 45.0f;
        public float Chip45DegThreshold = 22.5f;
        public float DropGoalMaxAngle = 90.0f;
        public float DropGoal45DegThreshold = 22.5f;
        public float DropGoal90DegThreshold = 67.5f;
        public float UpUnderMaxAngle = 90.0f;
        public float UpUnder90DegThreshold = 67.5f;
        public float Punt45DegThreshold = 22.5f;
        public float Punt90DegThreshold = 67.5f;
        public float Punt180DegThreshold = 135.0f;

        public float KickPowerMeterDisplayTime = 1.0f;

        public static KickAngleTunables GetInstance()
        {
            return TunablesManager.GetInstance().KickAngle;
        }
    }
}
