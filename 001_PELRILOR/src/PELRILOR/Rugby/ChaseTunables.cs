using PELRILOR.Rugby.Gameplay;
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Chasing the ball carrier, by difficulty: how a chaser's weight falls with distance and
    /// with the angle between the carrier's run and the chaser (0 degrees is running at him),
    /// when a player joins or leaves the chasers, and how he closes in.
    /// </summary>
    public class ChaseTunables : MonoBehaviour
    {
        [System.Serializable]
        public class DifficultyChaseTunables
        {
            public float DistFactorMultiplier = 1.0f;
            public float MoveVectorAngleThreshold = 90.0f;
            public float MoveVector0Weight = 10.0f;
            public float MoveVectorThresholdWeight = 5.0f;
            public float MoveVector180Weight = 1.0f;
            public float MinChaseWeightToJoinChasers = 0.5f;
            public float MinChaseWeightToLeaveChasers = 0.25f;
            public float ChaseLeadTime = 0.5f;
            public float FacePreyDistance = 3.0f;
            public float MaxForwardAngleToCloseDistance = 45.0f;
            public float MinAgilityForChaseDelay = 40.0f;
            public float MaxAgilityForChaseDelay = 90.0f;
            public float ChaseDelayMinAgilityMinTime = 0.2f;
            public float ChaseDelayMinAgilityMaxTime = 0.5f;
            public float ChaseDelayMaxAgilityMinTime = 0.0f;
            public float ChaseDelayMaxAgilityMaxTime = 0.2f;
            public float AggressivenessTackleRatingModifier = 1.0f;
        }

        public DifficultyChaseTunables Easy = new DifficultyChaseTunables();
        public DifficultyChaseTunables Medium = new DifficultyChaseTunables();
        public DifficultyChaseTunables Hard = new DifficultyChaseTunables();

        public static ChaseTunables GetInstance()
        {
            return TunablesManager.GetInstance().Chase;
        }

        public DifficultyChaseTunables GetDifficultyTunables()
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
