using PELRILOR.Rugby.Gameplay;
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// How far off target the CPU's drop goals and conversion kicks go, by difficulty: a random
    /// sideways error (on the unit kick direction) up to the accuracy modifier shaped by the accuracy curve, and the kicker's goal
    /// kicking stat (0 to 1) mapped through the stat curve.
    /// </summary>
    public class KickCurvesTunables : MonoBehaviour
    {
        [System.Serializable]
        public class DifficultyKickCurvesTunables
        {
            public float CPUDropGoalAccuracyModifier = 0.1f;
            public AnimationCurve CPUDropGoalAccuracyCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            public AnimationCurve CPUDropGoalStatCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
            public float CPUConversionKickAccuracyModifier = 0.1f;
            public AnimationCurve CPUConversionKickAccuracyCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            public AnimationCurve CPUConversionKickStatCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
        }

        public DifficultyKickCurvesTunables Easy = new DifficultyKickCurvesTunables();
        public DifficultyKickCurvesTunables Medium = new DifficultyKickCurvesTunables { CPUDropGoalAccuracyModifier = 0.07f, CPUConversionKickAccuracyModifier = 0.07f };
        public DifficultyKickCurvesTunables Hard = new DifficultyKickCurvesTunables { CPUDropGoalAccuracyModifier = 0.04f, CPUConversionKickAccuracyModifier = 0.04f };

        public static KickCurvesTunables GetInstance()
        {
            return TunablesManager.GetInstance().KickCurves;
        }

        public DifficultyKickCurvesTunables GetDifficultyTunables()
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
