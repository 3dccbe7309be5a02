/*
 * Holds the maul's default values: three DifficultyMaulTunables sets, one per AI difficulty and
 * picked at run time from the GameManager's current difficulty, plus flat fields. Many flat fields
 * come in Easy, Medium and Hard triplets that their callers choose between. GetInstance reaches
 * the shared copy held by TunablesManager. Nothing here validates the values.
 */
using PELRILOR.Rugby.Gameplay;
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Maul tunables: forming, pushing, stamina, the meters and the scrum-half's part, laid out
    /// like ScrumTunables; the per-difficulty set is chosen by GetDifficultyTunables.
    /// </summary>
    public class MaulTunables : MonoBehaviour
    {
        /// <summary>
        /// Serializable, so each set shows and saves as a nested group in the inspector. The three
        /// fields start out identical, so any difference between difficulties comes only from
        /// edited data.
        /// </summary>
        [System.Serializable]
        public class DifficultyMaulTunables
        {
            /// <summary>
            /// Each Min/Max pair bounds a range, 0.2 to 0.6 for the thresholds and 2 to 4 for the
            /// player counts, with min at or below max.
            /// </summary>
            public float AddPlayerMinOffenseThreshold = 0.2f;
            public float AddPlayerMaxOffenseThreshold = 0.6f;
            public float AddPlayerMinDefenseThreshold = 0.2f;
            public float AddPlayerMaxDefenseThreshold = 0.6f;
            public int MinImmediatePlayersOffense = 2;
            public int MaxImmediatePlayersOffense = 4;
            public int MinImmediatePlayersDefense = 2;
            public int MaxImmediatePlayersDefense = 4;
            /// <summary>
            /// By default a CPU side pushes at a tenth of the human modifier.
            /// </summary>
            public float MaulPushModifierCPU = 0.1f;
            public float MaulPushModifierHuman = 1.0f;
            public float ScrumHalfRunBackRowEjectDelay = 0.3f;
            public float ScrumHalfRunBackRowEjectSpeed = 1.5f;
        }

        public DifficultyMaulTunables Easy = new DifficultyMaulTunables();
        public DifficultyMaulTunables Medium = new DifficultyMaulTunables();
        public DifficultyMaulTunables Hard = new DifficultyMaulTunables();

        public bool AllowMaulsInOpenPlay = true;
        public float ChanceOfOpenPlayMauls = 0.3f;
        public float PlayerRadius = 3.0f;
        public float MaulClosestPlayerSearchRange = 10.0f;
        /// <summary>
        /// The defaults allow mauls of 3 to 8 players.
        /// </summary>
        public int MaxMaulPlayers = 8;
        public int MinimumMaulPlayers = 3;

        public float TeamMaulStatMin = 10.0f;
        /// <summary>
        /// A player's maul power is these weights times his weight, scrummaging and strength (each
        /// 0 to 100) over 100, so they add up to 100; the skill bonus is whole points.
        /// </summary>
        public float StrengthWeight = 30.0f;
        /// <summary>
        /// Worked example: with weight 80, scrummaging 50 and strength 60, the power is 30×80/100 +
        /// 40×50/100 + 30×60/100 = 24 + 20 + 18 = 62.
        /// </summary>
        public float WeightWeight = 30.0f;
        public float ScrummagingWeight = 40.0f;
        public int MaulSkillBonus = 10;

        /// <summary>
        /// The human and CPU boosts are mirror images: human boosts fall from Easy to Hard (0.3,
        /// 0.2, 0.1) while CPU boosts rise (0.1, 0.2, 0.3).
        /// </summary>
        public float HumanAttackBoostEasy = 0.3f;
        public float HumanAttackBoostMedium = 0.2f;
        public float HumanAttackBoostHard = 0.1f;
        public float CPUAttackBoostEasy = 0.1f;
        public float CPUAttackBoostMedium = 0.2f;
        public float CPUAttackBoostHard = 0.3f;
        // One entry per maul size past MinimumMaulPlayers (MaulTeam.GetEnergyBoost).
        public float[] AttackingPlayerBoost = { 10.0f, 10.0f, 10.0f, 10.0f, 10.0f };
        /// <summary>
        /// Has five entries, like AttackingPlayerBoost; with MinimumMaulPlayers 3 and
        /// MaxMaulPlayers 8 that is one entry per maul size from 4 to 8.
        /// </summary>
        public float[] DefensePlayerBoost = { 10.0f, 10.0f, 10.0f, 10.0f, 10.0f };
        public float MaulStartBoostDuration = 1.0f;

        public float ChanceOfPenaltyForCollapsingMaul = 0.7f;
        public float IncidentalCollapseTimer = 2.0f;
        public float ChanceForIncidentalCollapse = 0.05f;

        public float PossessionTeamGateOffset = 1.0f;
        public float DefendingTeamGateOffset = 1.0f;

        public float MaulPushAngleThreshold = 5.0f;
        public float MaulPushAngleVibrationThreshold = 89.0f;
        public float MaulPushSameAngleModifier = 0.1f;
        public float MaulPushMaxSpeed = 1.0f;
        public float MaulRotationAngle = 1.0f;

        public float MaulStallTime = 5.0f;
        public float MaulStallTimeToPlayOut = 3.0f;
        public float MaulReleaseThreshold = 5.0f;

        public float MaxiumEnergy = 100.0f;
        public float StaminaLossBaseRate = 10.0f;
        /// <summary>
        /// Both curves start as the straight line from (0,0) to (1,1), so an input between 0 and 1
        /// maps to the same value until the curve is edited.
        /// </summary>
        public AnimationCurve PushAngleStaminaLossRate = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        public AnimationCurve StatStaminaLossRate = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

        /// <summary>
        /// From Easy to Hard the sweet spot's change timer shortens while its change and move rates
        /// rise, so the target moves sooner, faster and is chased faster.
        /// </summary>
        public float MaulSweetSpotChangeTimerEasy = 2.0f;
        public float MaulSweetSpotChangeTimerMedium = 1.0f;
        public float MaulSweetSpotChangeTimerHard = 0.5f;
        public float MaulSweetSpotChangeRateEasy = 1.0f;
        public float MaulSweetSpotChangeRateMedium = 2.5f;
        public float MaulSweetSpotChangeRateHard = 5.0f;
        public float MaulMoveToSweetSpotRateEasy = 1.0f;
        public float MaulMoveToSweetSpotRateMedium = 2.0f;
        public float MaulMoveToSweetSpotRateHard = 3.0f;
        public float MaulEnergyRangeGreen = 10.0f;
        public float MaulEnergyRangeYellow = 30.0f;
        public float MaulOpacityMin = 0.25f;
        public float MaulOpacityMax = 1.0f;
        public float MaulFadeRate = 2.5f;
        public float MaulMeterSpeed = 100.0f;
        /// <summary>
        /// The human power modifiers rise with difficulty (10, 25, 75), and the CPU ones are the
        /// same numbers in reverse.
        /// </summary>
        public float MaulPowerModifierEasy = 10.0f;
        public float MaulPowerModifierMedium = 25.0f;
        public float MaulPowerModifierHard = 75.0f;
        public float CPUMaulPowerModifierEasy = 75.0f;
        public float CPUMaulPowerModifierMedium = 25.0f;
        public float CPUMaulPowerModifierHard = 10.0f;

        public float ScrumHalfBaseOffset = 1.0f;
        public float ScrumHalfOffsetForFirstRow = 1.0f;
        public float ScrumHalfOffsetForSecondRow = 1.0f;
        public float ScrumHalfPickupOffset = 0.5f;
        public float ScrumHalfRunEndDelay = 0.3f;

        public static MaulTunables GetInstance()
        {
            return TunablesManager.GetInstance().Maul;
        }

        /// <summary>
        /// Medium and Hard return their own sets; Easy and any other difficulty value fall through
        /// to Easy.
        /// </summary>
        public DifficultyMaulTunables GetDifficultyTunables()
        {
            switch (GameManager.GetInstance().GetDifficulty())
            {
                case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
                    return Medium;
                case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
                    return Hard;
            }

            return Easy;
        }
    }
}
