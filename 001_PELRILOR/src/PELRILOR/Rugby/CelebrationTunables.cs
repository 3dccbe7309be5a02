/*
 * Holds inspector-tuned ranges, distances, timing and chance values for celebrations, reached
 * through GetInstance from TunablesManager.
 */
using UnityEngine;

namespace PELRILOR.Rugby {
	public class CelebrationTunables : MonoBehaviour {
		[SerializeField]
		public int MinWalkingCelebrationChoice = 0;

		[SerializeField]
		public int MinJoggingCelebrationChoice = 0;

		[SerializeField]
		public int MaxWalkingCelebrationChoice = 6;

		[SerializeField]
		public int MaxJoggingCelebrationChoice = 6;

		[SerializeField]
		public float CelebrationRange = 15.0f;

		[SerializeField]
		public float CelebrationDelay = 2.0f;

		[SerializeField]
		public float CelebrationChance = 0.75f;

		/// <summary>
		/// Defaults to -1, below the 0 to 6 range of the walking and jogging choice bounds above.
		/// </summary>
		[SerializeField]
		public int TurnCelebrationChoice = -1;

		[SerializeField]
		public float ForceTurnCelebrationAngle = 45.0f;

		[SerializeField]
		public float ForceTurnCelebrationDistance = 5.0f;

		public static CelebrationTunables GetInstance() {
			return TunablesManager.GetInstance().Celebration;
		}
	}
}
