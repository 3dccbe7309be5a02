using UnityEngine;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby
{
    public class ScrumTunables : MonoBehaviour
    {
        [System.Serializable]
        public class DifficultyScrumTunables
        {
            public float OutsideScrumLineWaitingTimeNumber8Run;
            public float Number8RunBackRowEjectSpeed = 1.5f;
            public float ScrumPushModifierCPU = 0.1f;
            public float ScrumPushModifierHuman = 1.0f;
        }

        public DifficultyScrumTunables Easy;
        public DifficultyScrumTunables Medium;
        public DifficultyScrumTunables Hard;

        public bool ScrumAlwaysFullStamina;
        public bool ScrumDisablePush;
        public bool ScrumDisableRotation;
        public bool ScrumDisableVibration;

        public float AIScrumFeedDelay = 3.0f;
        public float ScrumForceFeedBallTimer = 10.0f;

        public float OutsideScrumLineWaitingTime = 0.2f;
        public float MiddleScrumLineWaitingTime = 1.2f;
        public float InsideScrumLineWaitingTime = 2.2f;
        public float ScrumLineWaitingTimeErrorTime = 0.5f;

        public float TeamScrumStatWeightStatWeight = 0.3f;
        public float TeamScrumStatScrummagingStatWeight = 0.4f;
        public float TeamScrumStatStrenghtStatWeight = 0.3f;

        public float TeamScrumStatFlankerPositionWeight = 0.08f;
        public float TeamScrumStatMiddlePositionWeight = 0.12f;
        public float TeamScrumStatPropPositionWeight = 0.2f;
        public float TeamScrumStatHookerPositionWeight = 0.15f;
        public float TeamScrumStaNumber8PositionWeight = 0.05f;
        public float TeamScrumStatMin = 10.0f;
        public float TeamScrumStatScale = 50.0f;

        public float TeamMomentumTimeBeforeTimerExpire = 2.0f;
        public float TeamMomentumDuration = 2.0f;
        public float TeamMomentumBonus = 1.1f;
        public float TeammomentumPushBonus = 0.5f;

        public float ChanceOfPenaltyForCollapsingScrum = 0.7f;

        public float IncidentalCollapseTimer = 2.0f;
        public float ChanceForIncidentalCollapse = 0.05f;

        public float ScrumHalfPositionOffset = 2.3f;

        public float ScrumFeedMinSpeed = 0.2f;
        public float ScrumFeedSpeed = 5.0f;

        public float ScrumHookForce = 1.0f;
        public float ScrumPushForce = 0.5f;

        public float ScrumBallInRangeHooking = 1.0f;

        public float ScrumBallInRangeNumber8 = 0.5f;

        public float ScrumBallInRange = 2;

        public float ScrumBallInRangeSH = 0.4f;

        public float ScrumHookTime = 1.0f;

        public float AttackHookSpeedEasy = 0.5f;
        public float AttackHookSpeedMedium = 0.75f;
        public float AttackHookSpeedHard = 0.9f;
        public float DefenseHookSpeedEasy = 0.9f;
        public float DefenseHookSpeedMedium = 0.95f;
        public float DefenseHookSpeedHard = 1.0f;

        public float CPUScrumHookingAttackMinTimeEasy = 0.2f;
        public float CPUScrumHookingAttackMaxTimeEasy = 1.1f;
        public float CPUScrumHookingAttackMinTimeMedium = 0.1f;
        public float CPUScrumHookingAttackMaxTimeMedium = 1.0f;
        public float CPUScrumHookingAttackMinTimeHard = 0.0f;
        public float CPUScrumHookingAttackMaxTimeHard = 0.9f;
        public float CPUScrumHookingDefenseMinTimeEasy = 0.8f;
        public float CPUScrumHookingDefenseMaxTimeEasy = 1.7f;
        public float CPUScrumHookingDefenseMinTimeMedium = 0.7f;
        public float CPUScrumHookingDefenseMaxTimeMedium = 1.6f;
        public float CPUScrumHookingDefenseMinTimeHard = 0.6f;
        public float CPUScrumHookingDefenseMaxTimeHard = 1.5f;

        public float ScrumOffenseStaminaThreshold = 5.0f;

        public float ScrumStaminaLossRatio = 2.0f;

        public float ScrumPushAngleThreshold = 5.0f;
        public float ScrumPushAngleVibrationThreshold = 89.0f;
        public float ScrumPushSameAngleModifier = 0.1f;
        public float ScrumPushMaxSpeed = 1.0f;

        public float StaminaLossBaseRate = 10.0f;
        public AnimationCurve PushAngleStaminaLossRate = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        public AnimationCurve StatStaminaLossRate = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

        public float Number8RunEndDelay = 0.3f;

        public float ScrumSweetSpotChangeTimerEasy = 2.0f;
        public float ScrumSweetSpotChangeTimerMedium = 1.0f;
        public float ScrumSweetSpotChangeTimerHard = 0.5f;

        public float ScrumSweetSpotChangeRateEasy = 1.0f;
        public float ScrumSweetSpotChangeRateMedium = 2.5f;
        public float ScrumSweetSpotChangeRateHard = 5.0f;

        public float ScrumMoveToSweetSpotRateEasy = 1.0f;
        public float ScrumMoveToSweetSpotRateMedium = 2.0f;
        public float ScrumMoveToSweetSpotRateHard = 3.0f;

        public float ScrumEnergyRangeGreen = 10.0f;
        public float ScrumEnergyRangeYellow = 30.0f;

        public float ScrumOpacityMin = 0.25f;
        public float ScrumOpacityMax = 1.0f;
        
        public float ScrumPowerModifierEasy = 10.0f;
        public float ScrumPowerModifierMedium = 25.0f;
        public float ScrumPowerModifierHard = 75.0f;
        public float CPUScrumPowerModifierEasy = 75.0f;
        public float CPUScrumPowerModifierMedium = 25.0f;
        public float CPUScrumPowerModifierHard = 10.0f;

        // the speed of the meter
        public float ScrumMeterSpeed = 100.0f;

        public float TimeLimitToPlayBall = 10.0f;  // failing to push the ball by this time will force a penalty

        // the fill rate of the tick meter OVER the sweet spot if the player is already in the sweet spot
        public float AutoFillRate = 1.0f;

        // the rate that the meter fades toward zero
        public float FadeMeterRate = 1.0f;

        // the rate that the sweet spot fades toward zero
        public float FadeSweetSpotRate = 2.5f;

        public static ScrumTunables GetInstance()
        {
            return TunablesManager.GetInstance().Scrum;
        }

        public DifficultyScrumTunables GetDifficultyTunables()
        {
            switch (GameManager.GetInstance().GetDifficulty())
            {
                case GameSettings.AIDifficulty.AI_DIFFICULTY_EASY:
                    return Easy;
                case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
                    return Medium;
                case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
                    return Hard;
            }

            return Easy;
        }
    }
}
