/*
 * Holds plain default values for lineout throws and the play around them, with no logic beyond
 * GetInstance, which reads the shared copy from TunablesManager. Nothing here checks the values,
 * so each range below holds only as long as the data keeps it.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Lineout throws (speed, height and delay to the front, middle and back, and for the five-
    /// and two-man lineouts), the CPU's timing and jumps, and the play after the catch.
    /// </summary>
    public class LineoutTunables : MonoBehaviour
    {
        /// <summary>
        /// Speeds rise from the front of the line to the back (10, 12, 14 for the full lineout).
        /// The five-man lineout has its own middle and back values, and the two-man lineout has a
        /// single value.
        /// </summary>
        public float LineoutFrontBallSpeed = 10.0f;
        public float LineoutMiddleBallSpeed = 12.0f;
        public float LineoutBackBallSpeed = 14.0f;
        public float LineoutMiddleBallSpeedFiveMan = 12.0f;
        public float LineoutBackBallSpeedFiveMan = 13.0f;
        public float LineoutBallSpeedTwoMan = 10.0f;

        /// <summary>
        /// Heights follow the same front, middle and back pattern as the speeds: 3.5, 4.0 and 4.5.
        /// </summary>
        public float LineoutFrontThrowHeight = 3.5f;
        public float LineoutMiddleThrowHeight = 4.0f;
        public float LineoutBackThrowHeight = 4.5f;
        public float LineoutMiddleThrowHeightFiveMan = 4.0f;
        public float LineoutBackThrowHeightFiveMan = 4.5f;
        public float LineoutThrowHeightTwoMan = 3.5f;

        /// <summary>
        /// Delays also lengthen towards the back of the line, from 0.3 to 0.5, and the two-man
        /// delay equals the front one.
        /// </summary>
        public float LineoutThrowFrontDelay = 0.3f;
        public float LineoutThrowMiddleDelay = 0.4f;
        public float LineoutThrowBackDelay = 0.5f;
        public float LineoutThrowMiddleDelayFiveMan = 0.4f;
        public float LineoutThrowBackDelayFiveMan = 0.5f;
        public float LineoutThrowDelayTwoMan = 0.3f;

        public float LineoutAllowAIThrowTimer = 1.5f;
        public float LineoutForceThrowTimer = 8.0f;
        public float LineoutCursorVisibilityTimer = 2.0f;
        public float LineoutBackCatchAnimationChance = 0.5f;
        public float LineoutPassTapSpeed = 8.0f;

        /// <summary>
        /// Only Easy and Medium have a correct-jump chance. The jump time windows narrow and move
        /// earlier from Easy (0.6 to 1.2) to Hard (0.2 to 0.8), and each pair keeps its min below
        /// its max.
        /// </summary>
        public float CPUDefendCorrectJumpChanceEasy = 0.2f;
        public float CPUDefendCorrectJumpChanceMedium = 0.4f;
        public float CPUDefendJumpMinTimeEasy = 0.6f;
        public float CPUDefendJumpMaxTimeEasy = 1.2f;
        public float CPUDefendJumpMinTimeMedium = 0.4f;
        public float CPUDefendJumpMaxTimeMedium = 1.0f;
        public float CPUDefendJumpMinTimeHard = 0.2f;
        public float CPUDefendJumpMaxTimeHard = 0.8f;

        public float ScrumHalfCatchDistanceThreshold = 3.0f;
        public float ScrumHalfPassToFlyHalfChance = 0.7f;
        public float ForwardsPostLineoutSupportBonus = 1.0f;
        public float ForwardsPostLineoutPasslinePenalty = 1.0f;

        public static LineoutTunables GetInstance()
        {
            return TunablesManager.GetInstance().Lineout;
        }
    }
}
