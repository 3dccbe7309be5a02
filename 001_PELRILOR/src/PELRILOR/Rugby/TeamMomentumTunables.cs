/*
 * Holds team momentum category weights, yardage thresholds and bonuses, and score-difference
 * values on a component reached through TunablesManager's TeamMomemtum field.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
    public class TeamMomentumTunables : MonoBehaviour
    {
        /// <summary>
        /// Score0To6OnMomentum has no initializer and starts at zero; the banded values further
        /// down rise from 0.04 for 7 to 13 up to 0.5 for ScoreOver50nMomentum.
        /// </summary>
        public float Score0To6OnMomentum;
		/// <summary>
		/// The four category worths default to 0.25 each, which sums to 1.
		/// </summary>
		public float BaseMomentumCategoryWorth = 0.25f;
		public float PossessionMomentumCategoryWorth = 0.25f;
		public float YardageMomentumCategoryWorth = 0.25f;
		public float FieldPositionMomentumCategoryWorth = 0.25f;
		public float BaseHomeAdvantageMomentum = 5f;
		public float YardageGainLineDistance = 1f;
		public float YardageGainLineBonus = 10f;
		public float YardageConsecutiveGainLineBonus = 10f;
		public float YardageFailedGainLineBonus = 10f;
		public float YardageConsecutiveFailedGainLineBonus = 10f;
		/// <summary>
		/// The ground lost thresholds are negative (-10 small, -30 big) and mirror the gain
		/// thresholds of 10 and 30.
		/// </summary>
		public float YardageSmallGroundLost = -10f;
		public float YardageBigGroundLost = -30f;
		public float YardageBigLostBonus = 50f;
		public float YardageSmallLostBonus = 25f;
		public float YardageSmallGroundGain = 10f;
		public float YardageBigGroundGain = 30f;
		public float YardageBigGainBonus = 50f;
		public float YardageSmallGainBonus = 25f;

        public bool DisplayUI = false;

		public float CardsImpactOnMomentum = 0.1f;
        public float Score7To13OnMomentum = 0.04f;
        public float Score14To20OnMomentum = 0.09f;
        public float Score21To30OnMomentum = 0.15f;
        public float Score31To40OnMomentum = 0.25f;
        public float Score41To50OnMomentum = 0.38f;
        public float ScoreOver50nMomentum = 0.5f;

        public static TeamMomentumTunables GetInstance()
        {
            return TunablesManager.GetInstance().TeamMomemtum;
        }
    }
}
