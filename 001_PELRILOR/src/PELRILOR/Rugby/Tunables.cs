/*
 * Holds match-wide settings such as AI and referee delays, injury odds, catch and out-of-bounds
 * thresholds and ad board timing on a component reached through TunablesManager's CoreTunables
 * field. GetHomeTeamSupport maps a game type to one of two home support fractions, and Exists lets
 * callers test for the manager and component before using GetInstance.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
    public class Tunables : MonoBehaviour
    {
		/// <summary>
		/// The effect value is a separate field from this flag, so setting AdBoardEffect alone
		/// leaves OverrideAdBoardEffect at its default of false.
		/// </summary>
		public bool OverrideAdBoardEffect = false;
		public PELRILOR.Rugby.AdBoards.TransitionType AdBoardEffect = PELRILOR.Rugby.AdBoards.TransitionType.RANDOM;

		public float AIKickOffDelay = 2f;

		public float AIPlayPenaltyDelay = 3f;
		public float AIPenaltyDecisionDelay = 3f;
		public float HumanPenaltyDecisionDelay = 3f;

		public float DefaultRefereeMessageDisplaytime = 4f;
		public float PenaltyRefereeMessageDisplaytime = 2f;
		
		public float HighCatchStartThreshold = 1f;
		public float HighCatchTargetAssistSpeed = 2f;

		public float BallMinCatchRadius = 0.75f;

        public float MaxDrivePower = 5f;
        public float DrivePowerDecreaseRate = 5f;

        public float FootprintHeightThreshold = 0.5f;
        public float FootprintSpeedLowerThreshold = 4;
        public float FootprintSpeedUpperThreshold = 8;

        public float TouchDownForTryRange = 3f;
        public float ScoreTryTransitionDelay = 0.6f;
        public float ScoreTrySeconds = 5f;

        public float ScrumInfringementDelay = 2f;

        public float TacticsMenuTimer = 2.5f;
        public float IndicatorToggleAlphaTimer = 1f;
        public float ReplaySpeed = 1f;

        public float ChanceOfInjury = 0.001f;
        public float ChanceOfSeriousInjury = 0.7f;

        public float ShowMarkPromptRange = 15f; 
        public float DiveOnLooseBallTime = 1f;

        public float ForceTacticPlayTimeDifference = 1f;

		/// <summary>
		/// These limits are ints, unlike the float settings around them, so they hold whole-number
		/// counts.
		/// </summary>
		public int MaximumNumberOfInjuriesPerPhase = 1;
		public int MaximumNumberOfInjuriesAtOneTimePerTeam = 2;
		public int MaximumNumberOfCardsAtOneTimePerTeam = 2;
		
		public float SoftInjuryLikelihood = 0.5f;
		public float MildInjuryLikelihood = 0.34f; // MinorInjury
		public float ModerateInjuryLikelihood = 0.10f; // MediumInjury
		public float BadInjuryLikelihood = 0.05f; // MajorInjury
		public float SeriousInjuryLikelihood = 0.10f; // SeriousInjury

		public float ConversionKickCrossFadeNormalizedTime = 0.120f;
		public float ConversionKickPresentationTimeOut = 1.1f;

		public float ChooseMarkThreshold = 0.9f;
		
		public float LateGameNoMarkTime = 76f;
		public float ExtraTimeNoMarkTime = 105f;

		public float BallOutOfBoundsThreshold = 0.5f;
		public float BallVelocityToConsiderBouncingOutOfBounds = 0.2f;
		public float RadiusFromCenterOfField = 35f;

		// When the post-tackle sequence begins, the ball could be on or just off the field.
		// A buffer can be applied to help ensure the ball lands off the field
		public float KickForTouchDecisionBuffer = 2f;

		/// <summary>
		/// Range limits the Inspector control to 0 through 1, so these act as fractions; it does
		/// not stop code from writing other values.
		/// </summary>
		[Range(0.0f, 1.0f)]
		public float HomeSupportPercentFriendlyMatch = 0.6f;

		[Range(0.0f, 1.0f)]
		public float HomeSupportPercentTournament = 0.8f;

		// Ad Board Manager
		public float AdBoardHoldTime = 10.0f;
		public float AdBoardTransitionTime = 0.75f;
		
		/// <summary>
		/// Only FRIENDLY_MATCH returns the friendly value; the six tournament-style cases and the
		/// default all return the tournament value, so any other game type also gets 0.8 by
		/// default.
		/// </summary>
		public float GetHomeTeamSupport(GameData.GameType situation)
		{	
			switch (situation)
			{
				case GameData.GameType.FRIENDLY_MATCH:
				{
					return HomeSupportPercentFriendlyMatch;
				}
				case GameData.GameType.SEASON:
				case GameData.GameType.ROUND:
				case GameData.GameType.QUARTER_FINAL:
				case GameData.GameType.SEMI_FINAL:
				case GameData.GameType.BRONZE_FINAL:
				case GameData.GameType.FINAL:
				{
					return HomeSupportPercentTournament;
				}
				default:
				{
					return HomeSupportPercentTournament;
				}
			}
		}

        /// <summary>
        /// Reads CoreTunables straight from the manager with no check of its own.
        /// </summary>
        public static Tunables GetInstance()
        {
            return TunablesManager.GetInstance().CoreTunables;
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so the manager instance is only fetched after
        /// TunablesManager.Exists() succeeds.
        /// </summary>
        public static bool Exists()
        {
            if (TunablesManager.Exists() && TunablesManager.GetInstance().CoreTunables != null)
            {
                return true;
            }

            return false;
        }
    }
}
