using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Health and energy (fatigue): what each event costs or gives back, the energy bands and the
    /// stats a tired player loses.
    /// </summary>
    public class HealthTunables : MonoBehaviour
    {
        public int StaminaMin = 40;
        public int StaminaMax = 90;
        public float MinEnergyModifierValue = 0.5f;
        public float MaxEnergyModifierValue = 1.5f;

        /// <summary>
        /// Energy as a share of health (0 to 1) above which a player is in each band.
        /// </summary>
        public float VeryHighEnergy = 0.9f;
        public float HighEnergy = 0.7f;
        public float MediumEnergy = 0.4f;

        /// <summary>
        /// Health lost per second of play in each energy band: the more tired, the faster.
        /// </summary>
        public float VeryHighEnergyRate = -0.01f;
        public float HighEnergyRate = -0.02f;
        public float MediumEnergyRate = -0.05f;
        public float LowEnergyRate = -0.1f;

        public float HalftimeHealthModifier = 10.0f;
        public float FulltimeHealthModifier = 20.0f;
        public float OvertimeHealthModifier = 5.0f;

        public float GetTackledHealthModifier = -5.0f;
        public float MakeTackleHealthModifier = -5.0f;
        public float LineoutJumpHealthModifier = -2.0f;
        public float LineoutLiftHealthModifier = -2.0f;
        public float MaulingHealthModifier = -2.0f;
        public float RuckingHealthModifier = -3.0f;
        public float ScrummagingHealthModifier = -3.0f;

        /// <summary>
        /// Energy per second: running above RunningSpeed (a share of top speed) costs up to
        /// MovingHealthModifier, moving slower gives as much back, and standing gives energy back.
        /// </summary>
        public float MovingHealthModifier = -2.0f;
        public float RunningSpeed = 0.5f;
        public float StandingHealthModifier = 2.0f;

        public float ExhaustedRunningThreshold = 20.0f;
        public float ExhaustedRunningSpeedPercentage = 30.0f;

        public float StatHandlingReductionMax = 20.0f;
        public float StatPassingReductionMax = 20.0f;
        public float StatKickingReductionMax = 20.0f;
        public float StatGoalKickingReductionMax = 20.0f;
        public float StatTacklingingReductionMax = 20.0f;
        public float StatRuckingReductionMax = 20.0f;
        public float StatScrummagingReductionMax = 20.0f;
        public float StatHookingReductionMax = 20.0f;
        public float StatLineoutsReductionMax = 20.0f;

        /// <summary>
        /// How fast the HUD's stamina and health bars move to a new value.
        /// </summary>
        public float UpdateSpeed = 1.0f;

        public static HealthTunables GetInstance()
        {
            return TunablesManager.GetInstance().Health;
        }
    }
}
