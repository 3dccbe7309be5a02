using UnityEngine;

namespace PELRILOR.Rugby
{
    public class SpecialMoveTunables : MonoBehaviour
    {
        [System.Serializable]
        public class PerMoveTunables
        {
            public float AgilityWeight = 0.2f;
            public float AccelerationWeight = 0.2f;
            public float HealthWeight = 0.2f;

			public float PassingWeight = 0.0f; // unsure about the world "SkillWeight", since special move is not a skill as well as that would dublicate with HandlingWeight
			public float HandlingWeight = 0.0f;

            public float StrengthWeight = 0.2f;
            public float WeightWeight = 0.2f;

            public float DefenderMaxDistance = 3f;
            public float DefenderMinDistance = 2f;      // no point in doing a special move if a defender is between these distances in front of us

            public float DefenderAngleThreshold = 30f;  // if a defender is more than X degrees in front of us, we shouldn't do a special move

            public float ScoreThreshold = 80f;

            public float EasyScoreMultiplier = 1f;
            public float MediumScoreMultiplier = 1f;
            public float HardScoreMultiplier = 1f;

            public float LineBreakMultiplier = 1f;
            public float CentralMultiplier = 1f;
            public float WideMultiplier = 1f;

            [Tooltip("This is the time (in seconds) that the user has to cancel the move after it has started (negative value for no time limit).")]
            public float TimeLimitForCancel = -1.0f;

            [Tooltip("This is the time (in seconds) to use for the cross fade back into movement when cancelling a move.")]
            public float CrossFadeForCancel = 0.5f;

            [Tooltip("This is the time (in seconds) into the animation that the user can no longer steer the player during the begining of the move.")]
            public float SteeringWindowStopTimeOnEnter = 0.0f;

            [Tooltip("This is the time (in seconds) into the animation that the user can begin steering the player towards the end of the move.")]
            public float SteeringWindowStartTimeOnExit = 0.0f;

            [Tooltip("This is the maximum angle (in degress) that the user can affect the player's heading during the begining of the move.")]
            public float SteeringMaxAngleOfChangeOnEnter = 15.0f;

            [Tooltip("This is the maximum angle (in degress) that the user can affect the player's heading towards the end of the move.")]
            public float SteeringMaxAngleOfChangeOnExit = 45.0f;

            public float GetDifficultyScoreMultiplier()
            {
                switch (GameManager.GetInstance().GetDifficulty())
                {
                    case GameSettings.AIDifficulty.AI_DIFFICULTY_EASY:
                        return EasyScoreMultiplier;
                    case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
                        return MediumScoreMultiplier;
                    case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
                        return HardScoreMultiplier;
                }

                return EasyScoreMultiplier;
            }
        }

        public PerMoveTunables SideStep;
        public PerMoveTunables Handoff;
        public PerMoveTunables Spin;
        public PerMoveTunables ShoulderCharge;
        public PerMoveTunables DummyPass;

        public float DummyPassMinSuitability;

        public float CentralXDistance  = 15f;

		public float MinOpponentDistanceForLineBreak = 2f;
		public float MinOpponentDistanceInFrontForLineBreak = 8f;
		public float CorridorSizeForLineBreak = 5f;
		public float AngleInFrontForLineBreak = 45f;

        [Tooltip("A player has to be facing within this many degrees of 'forward' to be able to do a special move")]
        public float ForwardAngleLimitDegrees = 90f;

        public float EasyNoMoveScore = 40.0f;
        public float MediumNoMoveScore = 40.0f;
        public float HardNoMoveScore = 40.0f;

        public float SpecialMoveTimer = 1.5f;

        [Tooltip("After a player performs a special move he will not pass the ball for this long")]
        public float SpecialMoveNoPassTimer = 1.5f;

        public bool AllowExplicitCancel = true;

        public float DefaultCrossFadeForCancel = 0.4f;
        public float DefaultTimeLimitForCancel = -1.0f;
        public float MinAngleForDirectionalCancel = 90.0f;
        public bool AllowDirectionalCancel = false;

        [Tooltip("This is the time into the animation where the player starts to plant his foot and we want to slow down or pause the animation while we wait for further input.")]
        public float AdvancedJukePlantStartTime = 0.1f;

        [Tooltip("This is the speed that the animation will slow down to while the player is planting his foot waiting for the further input to finish the move.")]
        public float AdvancedJukePlantAnimSpeed = 0.05f;

        [Tooltip("This is the rate at which the animation will slow down each frame until it reaches the target speed.")]
        public float AdvancedJukePlantAnimSpeedRampDownRate = 0.05f;

        [Tooltip("This is the maximum amount of time that the player can hold with his foot planted before the move fails.")]
        public float AdvancedJukeMaxTimeForPlant = 2.0f;

        [Tooltip("This is the maximum bonus offset that the player can gain based on how long the foot plant was held.")]
        public float AdvancedJukeMaxBonusOffset = 0.5f;

        [Tooltip("This is the time after the foot plant over which to apply any bonus offset for the player as he finishes the move.")]
        public float AdvancedJukeTimeFrameForOffset = 0.2f;

        [Tooltip("This is the normalized speed at which the player will resume movement after a failed advanced juke.")]
        public float AdvancedJukePlayerSpeedAfterFailure = 0.5f;

        [Tooltip("This is the maximum amount of time the input can remain in the idle state when switching from the first direction to the second")]
        public float AdvancedJukeMaxTimeBetweenInput = 0.5f;

        [Tooltip("This is the minimum agility rating at which to allow a bonus on the advanced juke.")]
        public float MinAgilityForAdvancedJukeBonus = 40f;

        [Tooltip("This is the agility rating at which the bonus on the advanced juke is maxed out.")]
        public float MaxAgilityForAdvancedJukeBonus = 100f;

        public static SpecialMoveTunables GetInstance()
        {
            return TunablesManager.GetInstance().SpecialMove;
        }

        public float GetDifficultyNoMoveScore()
        {
            switch( GameManager.GetInstance().GetDifficulty() )
            {
                case GameSettings.AIDifficulty.AI_DIFFICULTY_EASY:
                    return EasyNoMoveScore;
                case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
                    return MediumNoMoveScore;
                case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
                    return HardNoMoveScore;
            }

            return EasyNoMoveScore;
        }
    }
}
