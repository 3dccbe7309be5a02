/*
 * Holds the tackle, fumble, struggle, dive and intercept numbers as fields on a Unity component,
 * so they are set in the Inspector rather than in code. Values that vary by difficulty sit in
 * three DifficultyTackleTunables objects. GetDifficultyTunables picks one of them from the game's
 * current difficulty each time it is called. The static GetInstance reaches the component through
 * TunablesManager's Tackle field, and Exists lets a caller test that both the manager and that
 * field are present before using it.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
	public class TackleTunables : MonoBehaviour {

		/// <summary>
		/// Each of the three is a separate serialized object edited in the Inspector; the field
		/// initializers inside DifficultyTackleTunables only give the defaults for a fresh one.
		/// </summary>
		public DifficultyTackleTunables Easy;
		public DifficultyTackleTunables Medium;
		public DifficultyTackleTunables Hard;

		/// <summary>
		/// Fumble values come as min/max pairs: force 2 to 7, angle 0 to 45 (FumbleMinAngle has no
		/// initializer, so it starts at zero) and angular velocity 2 to 4.
		/// </summary>
		public float FumbleMinForce = 2f;
		public float FumbleMaxForce = 7f;
		
		public float FumbleMinAngle;
		public float FumbleMaxAngle = 45f;
		
		public float FumbleMinAngularVelocity = 2f;
		public float FumbleMaxAngularVelocity = 4f;
		
		/// <summary>
		/// Three angle steps with ascending defaults of 10, 30 and 60, each paired with one
		/// momentum drop for the tacklee-dominant case and one for the tackler-dominant case; at
		/// every step the tackler-dominant default is larger, and both shrink as the angle grows
		/// (0.55/0.7, then 0.3/0.4, then 0.1/0.2).
		/// </summary>
		public float counterAngle1 = 10f;
		public float counterMomentum1DropTackleeDominant = 0.55f;
		public float counterMomentum1DropTacklerDominant = 0.7f;
		
		public float counterAngle2 = 30f;
		public float counterMomentum2DropTackleeDominant = 0.3f;
		public float counterMomentum2DropTacklerDominant = 0.4f;
		
		public float counterAngle3 = 60f;
		public float counterMomentum3DropTackleeDominant = 0.1f;
		public float counterMomentum3DropTacklerDominant = 0.2f;

		public float struggleEscapeTestFrequency = 0.5f;

		public float struggleChanceMultiplier = 6f;
		public float struggleChanceTacklerDominantMultiplier = 1f; 
		
		public float struggleNearSidelineDistance = 5f;
		
		/// <summary>
		/// As dot products of unit vectors these are cosines of the angle between them: -0.707 is
		/// about 135 degrees apart and -0.5 is 120 degrees, so the tackler-dominant value marks the
		/// wider angle.
		/// </summary>
		public float struggleTacklerDominantDotProduct = -0.707f;
		public float struggleEndDotProduct = -0.5f;
		
		public float minStruggleTime = 0.8f;
		public float maxStruggleTime = 1.5f;
		public float struggleTurnMultiplier = 3f;
		
		public float diveTackleForwardDistance = 2.2f;
		public float diveTackleSidwaysDistance = 1.5f;
		public float diveTackleCorrectionAngleDegrees = 45f;
		public float diveTackleCorrectionSpeed = 10f;

		public float rightStickSpecialMoveInputTimeout = 0.2f;

		public float tackleVariationIncentiveMultiplier = 0.1f;

		public float maxSpeedIncrease = 1.5f;
		public bool useSpeedNormalization = true;
		public float maxTimeSkip = 0.3f;
		public float DiveTackleMinDist = 2.5f;
		public float DiveTackleMaxDist = 1f;
		
		public float maxTackleTimeAfterBallLoss = 0.5f;
		public float SpecialMoveMaxQueueTime = 0.5f;

		/// <summary>
		/// A step of 0.025 means 40 steps cover one unit of time, so halving it doubles the number
		/// of steps over the same span.
		/// </summary>
		public float InterceptTimeStep = 0.025f;
		public float InterceptSpeedSlow= 2f;
		public float InterceptSpeedFast = 8f;
		
		/// <summary>
		/// The eight limits below form a grid of slow or fast against head-on or chase; defaults
		/// match across it except fast chase, which allows 0.2 time and 0.9 distance instead of 0.1
		/// and 0.6 or 0.7.
		/// </summary>
		public float InterceptMaxTimeSlowHeadOn = 0.1f;
		public float InterceptMaxTimeFastHeadOn = 0.1f;
		public float InterceptMaxTimeSlowChase = 0.1f;
		public float InterceptMaxTimeFastChase = 0.2f;
		
		public float InterceptMinDistanceSlowHeadOn = 0.6f;
		public float InterceptMinDistanceFastHeadOn = 0.7f;
		public float InterceptMinDistanceSlowChase = 0.6f;
		public float InterceptMinDistanceFastChase = 0.9f;

		#region Desperation dive code

		[Tooltip("This is the minimum time that must pass between times where the player considers to make a desperation dive")]
		public float DesperationDiveTimer = 10f;

		[Tooltip("This is the distance that the ball carrier must be within of the goal line for the player to make a desperation dive")]
		public float DistanceToGoalForDesperationDive = 15f;

		[Tooltip("This is the distance within which the player must be from the ball carrier for the player to make a desperation dive")]
		public float DistanceToBallCarrierForDesperationDive = 10f;

		[Tooltip("This is the angle to the ball carrier relative to the ball carrier's facing angle that the player must be over, in degrees")]
		public float MinAngleToBallCarrierFacingForDesperationDive = 60f;

		/// <summary>
		/// The dive chance spans ChanceForDesperationDiveAtMinRating, which has no initializer and
		/// starts at zero, to ChanceForDesperationDiveAtMaxRating of 100 across ratings 40 to 90;
		/// these defaults use a 0 to 100 scale, unlike the 0 to 1 chances in
		/// DifficultyTackleTunables.
		/// </summary>
		[Tooltip("This is the tackle rating at which the unmodified chance of a desperation tackle is at it's minimum")]
		public float MinTackleRatingForDesperationDive = 40f;

        [Tooltip("This is the tackle rating at which the unmodified chance of a desperation tackle is at it's maximum")]
        public float MaxTackleRatingForDesperationDive = 90f;

		[Tooltip("This is the max chance of a player choosing to do a desperation tackle based on their tackling skill")]
		public float ChanceForDesperationDiveAtMaxRating = 100f;

		[Tooltip("This is the min chance of a player choosing to do a desperation tackle based on their tackling skill")]
		public float ChanceForDesperationDiveAtMinRating;

		#endregion

		[Tooltip("This is the time after the last tackle break that the consecuctive break counter will reset (in seconds)")]
		public float ConsecutiveBreakResetTime = 15f;

		/// <summary>
		/// Serializable lets Unity store these fields inside each TackleTunables component and show
		/// them as a foldout for each of Easy, Medium and Hard.
		/// </summary>
		[System.Serializable]
		public class DifficultyTackleTunables
		{
            /// <summary>
            /// The break chance default at the minimum tackler OVR end (0.3) is larger than at the
            /// maximum end (0.05).
            /// </summary>
            public float baseBreakChanceMinTacklerOVR = 0.3f;
            public float baseBreakChanceMaxTacklerOVR = 0.05f;
			public float baseBreakChanceHealthMultiplier = 1.2f;
			public float shoulderChargeBonusBreakChance = 0.4f;
			public float sideStepBonusBreakChance = 0.2f;
			public float spinMoveBonusBreakChance = 0.2f;
			public float armBarBonusBreakChance = 0.3f;
			[Tooltip("This is the penalty to the break chance for each previous successful break in the current sequence.")]
			public float consecutiveBreakPenalty = 0.2f;
			[Tooltip("This is the maximum tackle break bonus achievable though the advanced juke move.")]
			public float AdvancedJukeMaxBonusBreakChance = 0.5f;
			/// <summary>
			/// Human and AI fumble blocks are parallel and have identical defaults, so differences
			/// between the sides only appear once tuned; each block's two Min chance fields have no
			/// initializer and start at zero, giving a default span of 0 to 0.025.
			/// </summary>
			public float HumanTeamFumbleMinStrength = 40f;
			public float HumanTeamFumbleMaxStrength = 100f;
			public float HumanTeamFumbleMaxChanceOnStrength = 0.025f;
			public float HumanTeamFumbleMinHandling = 40f;
			public float HumanTeamFumbleMaxHandling = 100f;
			public float HumanTeamFumbleMaxChanceOnHandling = 0.025f;
			public float HumanTeamFumbleMinChanceOnStrength;
			public float HumanTeamFumbleMinChanceOnHandling;
			public float AITeamFumbleMinStrength = 40f;
			public float AITeamFumbleMaxStrength = 100f;
			public float AITeamFumbleMaxChanceOnStrength = 0.025f;
			public float AITeamFumbleMinHandling = 40f;
			public float AITeamFumbleMaxHandling = 100f;
			public float AITeamFumbleMaxChanceOnHandling = 0.025f;
			public float AITeamFumbleMinChanceOnStrength;
			public float AITeamFumbleMinChanceOnHandling;

			[Tooltip("The maximum distance that the ballcarrier can gain if a pushback is chosen. 0 = no gain, it must be a stand-up or a pushback.  Higher than 0 will allow tackle pairs that allow for slight gains by the offensive player.")]
			public float PushbackMaxDistance;

			[Tooltip("The minimum tackle rating for pushback logic near the goal line. Tackle ratings lower than this will be treated as this.")]
			public float PushbackNearGoalLineMinTackleRating = 40f;

			[Tooltip("The maximum tackle rating for pushback logic near the goal line. Tackle ratings higher than this will be treated as this.")]
			public float PushbackNearGoalLineMaxTackleRating = 100f;
			
			/// <summary>
			/// Near the goal line the default pushback chance spans 0.4 to 0.8 over ratings 40 to
			/// 100, while the scrum half run block below spans 0.3 to 0.5 over the same ratings.
			/// </summary>
			[Tooltip("The chance (from 0.0 to 1.0) of a pushback at the minimum tackle rating (above).")]
			public float PushbackNearGoalLineMinChance = 0.4f;
			
			[Tooltip("The chance (from 0.0 to 1.0) of a pushback at the maximum tackle rating (above).")]
			public float PushbackNearGoalLineMaxChance = 0.8f;

			/// <summary>
			/// CPU and human tacklers have separate thresholds, 100 and 28 by default.
			/// </summary>
			[Tooltip("The distance from centre that CPU team tacklers will check for applying pushback logic. Less than this distance from centre, pushback logic will never be used.")]
			public float CPUPushbackNearEndZoneLine = 100f;

			[Tooltip("The distance from centre that human team tacklers will check for applying pushback logic. Less than this distance from centre, pushback logic will never be used.")]
			public float HumanPushbackNearEndZoneLine = 28f;
			
			/// <summary>
			/// For example, a near-goal chance of 0.8 times the default 1.1 gives 0.88.
			/// </summary>
			[Tooltip("In situations that are near the goal line where the ballcarrier is also doing a scrum half run, this multiplier will be applied to the chances above, rather than applying the chances separately.")]
			public float PushbackNearGoalLineScrumHalfRunBonusMultiplier = 1.1f;
			
			[Tooltip("The minimum tackle rating for pushback logic when the ballcarrier is doing a scrum half run (anywhere but near the goal line).")]
			public float PushbackOnScrumHalfRunMinTackleRating = 40f;
			
			[Tooltip("The maximum tackle rating for pushback logic when the ballcarrier is doing a scrum half run (anywhere but near the goal line).")]
			public float PushbackOnScrumHalfRunMaxTackleRating = 100f;
			
			[Tooltip("The chance (from 0.0 to 1.0) of a pushback at the minimum tackle rating (above).")]
			public float PushbackOnScrumHalfRunMinChance = 0.3f;
			
			[Tooltip("The chance (from 0.0 to 1.0) of a pushback at the maximum tackle rating (above).")]
			public float PushbackOnScrumHalfRunMaxChance = 0.5f;
			
			[Tooltip("The maximum amount of time that the ballcarrier can have had possession of the ball for the scrum half run pushback logic to apply.  Longer than this and the pushback logic will no longer be considered.")]
			public float PushbackOnScrumHalfAllowedTimeThreshold = 5f;

			[Tooltip("The maximum distance that the ballcarrier can gain if a pushback is chosen. 0 = no gain, it must be a stand-up or a pushback.  Higher than 0 will allow tackle pairs that allow for slight gains by the offensive player.")]
			public float PushbackOnScrumHalfRunMaxDistance;

			/// <summary>
			/// Controls how desperation dive tackles should be handled
			/// </summary>
			[Tooltip("This value is used to modify the chance that a player will decide to make a desperation dive tackle when the ball carrier is near the goal line")]
			public float ChanceForDesperationDiveTackle = 0.8f;
        }

		/// <summary>
		/// Reads the difficulty from GameManager on every call, so a change takes effect on the
		/// next call, and any value outside the three cases falls back to Easy. The result is a
		/// reference to the serialized object, so a caller that writes to it changes the values for
		/// every other reader.
		/// </summary>
		public DifficultyTackleTunables GetDifficultyTunables()
		{
			switch(GameManager.GetInstance().GetDifficulty())
			{
			case GameSettings.AIDifficulty.AI_DIFFICULTY_EASY:
				return Easy;
			case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
				return Medium;
			case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
				return Hard;
			default:
				return Easy;
			}
		}

        /// <summary>
        /// Does no check of its own; it reads TunablesManager's Tackle field directly.
        /// </summary>
        public static TackleTunables GetInstance()
        {
            return TunablesManager.GetInstance().Tackle;
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so the manager instance is only fetched after
        /// TunablesManager.Exists() is true, and the result is true only when Tackle is also
        /// assigned.
        /// </summary>
        public static bool Exists()
        {
            if (TunablesManager.Exists() && TunablesManager.GetInstance().Tackle != null)
            {
                return true;
            }
            return false;
        }
    }
}
