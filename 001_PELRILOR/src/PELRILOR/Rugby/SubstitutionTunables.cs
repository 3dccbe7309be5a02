using UnityEngine;
using PELRILOR.Rugby;

namespace PELRILOR.Rugby
{
    public class SubstitutionTunables : MonoBehaviour
    {
        [Tooltip("This is the time into the game that the CPU will begin to consider making substitutions")]
        public double TimeThresholdToSubInMinutes = 40;

		[Tooltip("This is the time into the game that the CPU will prevent subbing out a kicker when trailing")]
		public double TimeThresholdToPreventKickerSubInMinutes = 65;

        [Tooltip("This is the minimum time that must pass between substutions")]
        public double MinTimeSinceLastSubInMinutes = 7;

		[Tooltip("This is the minimum score differential at which the CPU will sub a kicker when near the end of the game")]
		public int MinScoreDifferentialToSubKicker = 3;

        [Tooltip("This is the energy level at which the CPU will consider substituting a Forward")]
        public float EnergyThresholdToSubForward = 50.0f;

        [Tooltip("This is the energy level at which the CPU will consider substituting a Wing")]
        public float EnergyThresholdToSubWing = 40.0f;

        [Tooltip("This is the energy level at which the CPU will consider substituting a Centre")]
        public float EnergyThresholdToSubCentre = 35.0f;

        [Tooltip("This is the energy level at which the CPU will consider substituting a Half")]
        public float EnergyThresholdToSubHalf = 25.0f;

        [Tooltip("This is the energy level at which the CPU will consider substituting the Full Back")]
        public float EnergyThresholdToSubFullBack = 30.0f;

        [Tooltip("This is the chance that the CPU will make a substitution for a player that meets the criteria")]
        public float ChanceToSub = 0.8f;

        [Tooltip("This is the energy level at which the CPU will ignore other condition checks and force a substitution")]
        public float EnergyThresholdToForceSub = 20.0f;

        [Tooltip("This is the maximum number of substitutions that the CPU may do at one time")]
        public int MaxNumSubstitutionsAtOnce = 3;

        public static SubstitutionTunables GetInstance()
        {
            return TunablesManager.GetInstance().Substitution;
        }

    }
}
