/*
 * Holds rule switches and tolerances, reached through the TunablesManager instance. They cover
 * forward-pass allowances and toggles for offside, knock-on, forward-pass, advantage, infringement
 * and kickoff checks. They also set ruck offside ranges, quick penalty and quick lineout windows,
 * advantage distance, and foot and head out-of-bounds probe sizes.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
	/// <summary>
	/// Rules tunables.
	/// </summary>
	public class RulesTunables : MonoBehaviour
	{
		/// <summary>
		/// No initializer, so it is false unless set on the component.
		/// </summary>
		public bool EnableRules;
		[Tooltip("This is the base allowance we give for forward passes for non-offloads")]
		public float PassForwardThreshold = 1.0f;

		[Tooltip("This is the (normalized) speed value above which we start to scale the forward pass allowance up")]
		public float PassForwardSpeedCutoff = 0.7f;

		[Tooltip("This is the largest allowance we give for a forward pass, when the passer is moving at his fastest")]
		public float PassForwardFastThreshold = 2.0f;

		[Tooltip("This is the extra allowance given for a human pass receiver")]
		public float ForwardPassHumanBonus = 0.5f;

        /// <summary>
        /// All seven toggles default to false, so each is off until a value is saved on the
        /// component.
        /// </summary>
        public bool CheckForOffsides = false;
        public bool EnforceOffsides = false;
        public bool KnockOns = false;
        public bool ForwardPass = false;
        public bool AwardAdvantage = false;
        public bool EnforceInfringements = false;
        public bool IllegalKickoffs = false;

        /// <summary>
        /// Human and CPU ruck offside radii are separate fields, 10 and 5 by default.
        /// </summary>
        public float RuckOffsideRadius = 10.0f;
        public float RuckOffsideRadiusCPU = 5.0f;
        public float RuckOffsideMinFacingAngle = 90.0f;
        
		public float QuickPenaltyDecisionWindow = 3.0f;
		public float QuickPenaltyValidRange = 5.0f;
								   
		public float QuickPenaltyPlayerRange = 3.0f;
		public float ImmidiateQuickPenaltyRange = 1.5f;
		public float QuickPenaltyFailSafeTime = 10.0f;

		public float QuickLineoutDecisionWindow = 1.5f;
		public float QuickLineoutTimeLimit = 3.0f;
		public float QuickLineoutValidBallRange = 5.0f;
		public float QuickLineoutValidPossesionRange = 20.0f;
		public float QuickLineoutValidOpposisionRange = 30.0f;
		public float QuickLineoutPlayerRange = 10.0f;

		public float AdvantageDistance = 30f;

        // Out of Bounds Calculations
        public float FootOutOfBoundsHeight = 0.1f;
        /// <summary>
        /// Foot checks default to a 0.05 radius at 0.1 height with a 0.15 toe offset, while the
        /// head has its own 0.1 radius.
        /// </summary>
        public float FootOutOfBoundsRadius = 0.05f;
		public float FootOutOfBoundsToeOffset = 0.15f;
        public float HeadOutOfBoundsRadius = 0.1f;
        
		/// <summary>
		/// Gets the instance of the rules tunables.
		/// </summary>
		/// <returns>Rules tunables</returns>
		public static RulesTunables GetInstance()
		{
			return TunablesManager.GetInstance().Rules;
		}
	}
}
