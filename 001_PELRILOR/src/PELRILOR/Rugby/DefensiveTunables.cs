/*
 * A scene component, reached through TunablesManager, that holds the defensive numbers.
 * GetDifficultyTunables returns one of four sets, one for each difficulty. When the caller flags a
 * human-controlled team, it returns the Human set instead. GetTacticTunables indexes the tactic
 * shapes by the tactic's enum value. Awake sizes TacticTunables and fills its empty slots, so
 * Awake must run before GetTacticTunables.
 */
using PELRILOR.Rugby.Gameplay;
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Defence: the wall across the pitch and its spread, guards, the fullback's depth, breaks
    /// and chasing, the dummy pass; how quickly defenders react (by difficulty, and one set for a
    /// human-controlled team's players); and the wall and guard shapes of each defensive tactic.
    /// </summary>
    public class DefensiveTunables : MonoBehaviour
    {
        /// <summary>
        /// Every set starts with the same defaults and differs only as edited on the component.
        /// Reaction times come as a min and a max at the lowest and highest agility, with the
        /// agility bounds (40 and 90 by default) marking those two ends.
        /// </summary>
        [System.Serializable]
        public class DifficultyDefenseTunables
        {
            public float MinReactionTimeMinAgility = 0.3f;
            public float MaxReactionTimeMinAgility = 0.6f;
            public float MinReactionTimeMaxAgility = 0.1f;
            public float MaxReactionTimeMaxAgility = 0.3f;
            public float MinAgilityForReactionTime = 40.0f;
            public float MaxAgilityForReactionTime = 90.0f;
            /// <summary>
            /// The same four times again, smaller by default (0.05 to 0.4 against 0.1 to 0.6). They
            /// are paired with their own agility bounds and with NearFormationThreshold (5 by
            /// default).
            /// </summary>
            public float MinReactionTimeMinAgilityNearFormation = 0.2f;
            public float MaxReactionTimeMinAgilityNearFormation = 0.4f;
            public float MinReactionTimeMaxAgilityNearFormation = 0.05f;
            public float MaxReactionTimeMaxAgilityNearFormation = 0.2f;
            public float MinAgilityForReactionTimeNearFormation = 40.0f;
            public float MaxAgilityForReactionTimeNearFormation = 90.0f;
            public float NearFormationThreshold = 5.0f;

            /// <summary>
            /// Low-urgency times use the same layout of min and max by agility as the reaction
            /// times. LowUrgencyLevel and the open-play distance are their own thresholds.
            /// </summary>
            public float LowUrgencyLevel = 0.5f;
            public float MinLowUrgencyTimeMinAgility = 0.5f;
            public float MaxLowUrgencyTimeMinAgility = 1.0f;
            public float MinLowUrgencyTimeMaxAgility = 0.2f;
            public float MaxLowUrgencyTimeMaxAgility = 0.5f;
            public float MinAgilityForLowUrgencyTime = 40.0f;
            public float MaxAgilityForLowUrgencyTime = 90.0f;
            public float DistanceFromTargetForMaxUrgencyInOpenPlay = 10.0f;

            /// <summary>
            /// The target-delay defaults keep each min below its max: time 0.1 &lt; 0.4, multiplier
            /// 0.5 &lt; 1.5, cap 0.1 &lt; 0.8, and interpolation 0.2 &lt; 0.5.
            /// </summary>
            public float TargetDelayMinTime = 0.1f;
            public float TargetDelayMaxTime = 0.4f;
            public float TargetDelayMinMultiplier = 0.5f;
            public float TargetDelayMaxMultiplier = 1.5f;
            public float TargetDelayMinCap = 0.1f;
            public float TargetDelayMaxCap = 0.8f;
            public float TargetDelayCorridorWidthThreshold = 15.0f;
            public float TargetDelayDistanceThreshold = 2.0f;
            public float TargetDelayInterpolationMinTime = 0.2f;
            public float TargetDelayInterpolationMaxTime = 0.5f;

            public float DummyPassFallForScore = 50.0f;
            public float DummyPassMinFooledTime = 0.3f;
            public float DummyPassMaxFooledTime = 0.8f;

            public float MinGapSize = 5.0f;
            public float FullBackChaseDist = 15.0f;
        }

        /// <summary>
        /// These are four separate instances, so each can be tuned apart in the inspector. Human is
        /// returned for a human-controlled team whatever the game difficulty.
        /// </summary>
        public DifficultyDefenseTunables Easy = new DifficultyDefenseTunables();
        public DifficultyDefenseTunables Medium = new DifficultyDefenseTunables();
        public DifficultyDefenseTunables Hard = new DifficultyDefenseTunables();
        public DifficultyDefenseTunables Human = new DifficultyDefenseTunables();

        /// <summary>
        /// The wall and guard shapes of each defensive tactic, indexed by Team.DefensiveTactic.
        /// </summary>
        public TacticDefensiveTunables[] TacticTunables;

        /// <summary>
        /// These wall numbers are shared by every tactic. The shape of each tactic lives in
        /// TacticTunables.
        /// </summary>
        public float DefenseDefaultZOffset = 2.0f;
        public float WallDistMultiplier = 1.0f;
        public float WallMinOffsetMultiplier = 0.5f;
        public float WallMaxOffsetMultiplier = 1.5f;
        public float WallMiddleThreshold = 10.0f;
        public float WallFarThreshold = 20.0f;
        public float WallNoBlindThreshold = 5.0f;
        public float WallMiddleBlindProportion = 0.3f;
        public float WallFarBlindProportion = 0.2f;
        public float WallPlayerXThreshold = 1.0f;
        public float WallPlayerXClearance = 1.5f;
        public float WingerOutsideNextDefenderDist = 3.0f;

        public float MinDistanceBetweenGuards = 3.0f;
        public float GuardSwitchMarkDistanceThreshold = 2.0f;
        public float AngleOfConeForPlayerSwitching = 60.0f;

        public float FullbackDefenseOffset = 20.0f;
        public float FullbackOffenseOffset = 15.0f;
        public float FullbackDefenseBrokeGainLineThreshold = 5.0f;
        public float FullbackDefenseBallCarrierBrokeGainLineOffset = 10.0f;

        public float MinSpeedForBreakaway = 5.0f;
        public float MinDistancePastGainLineForBreakaway = 5.0f;
        public float MinDistancePastGainLineForOpenBreakaway = 10.0f;
        public float ScrumHalfDefenseBreakawayDistanceToChase = 10.0f;
        public float ScrumHalfDefenseDistanceToTryLineToChase = 22.0f;

        public float DummyPassResistanceAgilityWeight = 0.5f;
        public float DummyPassResistanceTacklingWeight = 0.5f;

        public static DefensiveTunables GetInstance()
        {
            return TunablesManager.GetInstance().Defensive;
        }

        /// <summary>
        /// Each tactic without a shape in the scene gets the defaults.
        /// </summary>
        private void Awake()
        {
            // The tactic count comes from the enum's names. GetTacticTunables casts the tactic to
            // int, so the index stays in range only while the enum's values run from 0 to count -
            // 1 with no gaps.
            int count = System.Enum.GetNames(typeof(Team.DefensiveTactic)).Length;
            // A missing or too-short array is replaced by a fresh one of count slots, so in that
            // case any shapes already assigned in the scene are dropped. A longer array is kept
            // whole.
            if (TacticTunables == null || TacticTunables.Length < count)
            {
                TacticTunables = new TacticDefensiveTunables[count];
            }
            for (int i = 0; i < count; i++)
            {
                if (TacticTunables[i] == null)
                {
                    // Each empty slot gets its own new component, added to this GameObject.
                    TacticTunables[i] = gameObject.AddComponent<TacticDefensiveTunables>();
                }
            }
        }

        /// <summary>
        /// The human flag takes precedence over difficulty. Any difficulty other than medium and
        /// hard, easy included, gives the Easy set.
        /// </summary>
        public DifficultyDefenseTunables GetDifficultyTunables(bool isHumanControlled = false)
        {
            if (isHumanControlled)
            {
                return Human;
            }
            switch (GameManager.GetInstance().GetDifficulty())
            {
                case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
                    return Medium;
                case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
                    return Hard;
            }

            return Easy;
        }

        public TacticDefensiveTunables GetTacticTunables(Team.DefensiveTactic tactic)
        {
            // Precondition: Awake has run, so the array has a filled slot for every tactic. A
            // value outside the array throws IndexOutOfRangeException.
            return TacticTunables[(int)tactic];
        }
    }
}
