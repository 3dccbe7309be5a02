/*
 * Holds ruck settings. A serializable set per difficulty covers ruck power, sweet-spot timing,
 * human steal time, CPU steal and secure times and possession power boosts; GetDifficultyTunables
 * picks one set from the GameManager difficulty. Shared fields cover ruck size, steal meter ranges
 * and feedback, player weighting, exit and play-the-ball timers, scrum-half offsets and offside
 * buffers. The shared instance is reached through TunablesManager.
 */
using System;
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// 	Gameplay tunables for rucking.
    /// </summary>
    public class RuckTunables : MonoBehaviour
    {
        /* Tunables Per Difficulty */
        public DifficultyRuckTunables Easy,
            Medium,
            Hard;
        /// <summary>
        /// [Serializable] lets Unity save each nested set as the Easy, Medium and Hard fields.
        /// </summary>
        [Serializable]
        public class DifficultyRuckTunables
        {
            /* Ruck Power */
            public float RuckPowerModifier = 10.0f,
                RuckSweetSpotChangeTimerMin = 2.0f,
                RuckSweetSpotChangeTimerMax = 3.0f,
                RuckSweetSpotChangeRateMin = 1.0f,
                RuckSweetSpotChangeRateMax = 2.0f;

            /* Steal Time */
            public float HumanStealTime = 8.0f,
                CPUStealTimeMin = 4.0f,
                CPUStealTimeMax = 6.0f,
                CPUSecureTimeMin = 4.0f,
                CPUSecureTimeMax = 6.0f,
                CPURuckPowerModifier = 75.0f;

            /// <summary>
            /// Human-side and CPU-side possession boosts are separate fields, 20 and 50 by default,
            /// alongside CPURuckPowerModifier at 75 against RuckPowerModifier at 10.
            /// </summary>
            public float RuckPossessionTeamPowerIncrease = 20.0f;

            public float CPURuckPossessionTeamPowerIncrease = 50.0f;

            public float ReleaseTimePenalty = 3.0f;
        }
        
        /* Ruck Participants */
        public int MaxRuckSize = 3,
            MinRuckSize = 3;

        /* Steal */
        public float RuckStealRangeGreen = 10.0f,
                     RuckStealRangeYellow = 30.0f,
                     RuckMinPenaltyChance = 0.3f,
                     RuckStealYellowVibration = 0.5f,
                     RuckStealGreenVibration = 0.7f,
                     RuckStealOpacityMin = 0.25f,
                     RuckStealOpacityMax = 1.0f,
                     RuckStealOpacityBeforeBallRelase = 0.25f,
                     RuckDecideFadeMeterDelay = 0.5f,
                     RuckDecidedFadeMeterRate = 1.0f,
                     RuckDecidedFadeSweetSpotRate = 2.5f,
                     RuckPreferOffsidePlayer = 1.5f,
                     RuckGateOffset = 2.0f,
                     PreRuckGateOffsetScaleZ = 2.0f,
                     PreRuckGateOffsetScaleX = 6.0f,
                     OffsetFromTargetToFaceForward = 4.0f;

        /* Player Weight */
        public int MaxWeight = 286,
                   RuckingWeight = 65,
                   StrengthWeight = 20,
                   AggressionWeight = 10,
                   WeightWeight = 5,
                   TacklerBallWinnerBonus = 50,
                   RuckPlayerBallWinnerBonus = 50;

        /// <summary>
        /// Both momentum bonuses default to 0.25. StealTimeModifierRed has no initializer, so it is
        /// 0 unless saved on the component, against 0.5 for yellow and 1.0 for green.
        /// </summary>
        public float RuckMomentumMinBonus = 0.25f,
                     RuckMomentumMaxBonus = 0.25f,
                     StealTimeModifierYellow = 0.5f,
                     StealTimeModifierGreen = 1.0f,
                     StealTimeModifierRed;

        /* Ruck Engaged */
        public float RuckPowerWinThreshold = 10.0f,
                     RuckStealMeterSpeed = 100.0f,
                     RuckLoserMeterDecaySpeed = 2.0f,
                     ReleaseTimeAddPlayerIncrease = 0.5f,
                     HoldBallTimerSlowDown = 0.5f;

        public bool DisplayRuckPowerInformation = false;

        /// <summary>
        /// Both penalty switches have no initializer, so they are false unless set on the
        /// component.
        /// </summary>
        public bool RuckStealPenaltiesEnabled;

        public bool RuckNotReleasingPenaltiesEnabled;


        /* Ruck End */
        public float RuckPlayerExitTimeMin = 1.0f,
                     RuckPlayerExitTimeVariation = 0.25f,
                     RuckPlayerExitTimeAdditionalTime = 0.5f;

        /* Playing the Ball */
        public float CPURuckPlayBallDelay = 2.0f,
                     HumanRuckPlayBallDelay = 2.0f;
        public float MinDistanceToPassLineSlot = 5.0f;

        public float RuckMaxTime = 7.0f;
        
        /* Aligning for scrum */
        public float ScrumHalfPreSecureOffset = 2.4f;
        /// <summary>
        /// All four scrum-half offsets default to 2.4, so any difference between attacking and
        /// defending scrum-half, or before and after securing, comes only from saved values.
        /// </summary>
        public float ScrumHalfPostSecureOffset = 2.4f;
        public float DefScrumHalfPreSecureOffset = 2.4f;
        public float DefScrumHalfPostSecureOffset = 2.4f;
        public float BallPostSecureOffset = 1.25f;
        public float BallRollSpeed = 1.0f;
        public float ScrumHalfMinDistanceFromSideline = 1.0f;
        

        /// <summary>
        /// Human and CPU offside buffers are separate fields, 0.4 and 3.0 by default.
        /// </summary>
        public float OffsideBuffer = 0.4f,
                     OffsideBufferCPU = 3.0f,
                     OffsideOffset = 1.5f;
        public float TimeLimitToPlayBall = 10.0f;
        public float DistanceThresholdForChoosingScrumHalf = 15.0f;
        public float ReassessDistanceThreshold = 3.0f;
        public float FakeRuckingTimer = 0.5f;
        public float FakeRuckingLerpRate = 1.5f;
        
        /// <summary>
        /// Reads the Ruck reference from the TunablesManager instance.
        /// </summary>
        public static RuckTunables GetInstance()
        {
            return TunablesManager.GetInstance().Ruck;
        }

        /// <summary>
        /// Reads the difficulty on each call; a value outside the three cases falls back to Easy.
        /// </summary>
        public DifficultyRuckTunables GetDifficultyTunables()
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
