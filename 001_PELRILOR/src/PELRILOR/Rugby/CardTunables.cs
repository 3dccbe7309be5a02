/*
 * Holds inspector-tuned chances for each offence type: the chance a card is given, the chance it
 * is yellow, and three force flags. All are reached through GetInstance from TunablesManager.
 */
using UnityEngine;

namespace PELRILOR.Rugby {
	public class CardTunables : MonoBehaviour {
		/// <summary>
		/// These are public, so Unity serializes them even without SerializeField.
		/// </summary>
		public bool ForceReceivingCard;
		public bool ForceYellowCard;
		public bool ForceRedCard;

		[SerializeField]
		public float CardChanceCollapsingMaul = 0.1f;

		[SerializeField]
		public float CardChanceCollapsingScrum = 0.1f;

		[SerializeField]
		public float CardChanceDangerousTackle = 0.1f;

		[SerializeField]
		public float CardChanceFoulPlayRuck = 0.1f;

		[SerializeField]
		public float CardChanceHandlingBallInRuck = 0.1f;

		[SerializeField]
		public float CardChanceNotReleasingTackle = 0.1f;

		/// <summary>
		/// Defaults far below the other offences (0.001 against 0.1).
		/// </summary>
		[SerializeField]
		public float CardChanceIllegalRucking = 0.001f;

		[SerializeField]
		public float YellowCardChanceCollapsingMaul = 0.7f;

		[SerializeField]
		public float YellowCardChanceCollapsingScrum = 0.7f;

		[SerializeField]
		public float YellowCardChanceDangerousTackle = 0.7f;

		[SerializeField]
		public float YellowCardChanceFoulPlayRuck = 0.7f;

		[SerializeField]
		public float YellowCardChanceHandlingBallInRuck = 0.7f;

		[SerializeField]
		public float YellowCardChanceNotReleasingTackle = 0.7f;

		[SerializeField]
		public float YellowCardChanceIllegalRucking = 0.7f;

		public static CardTunables GetInstance() {
			return TunablesManager.GetInstance().Card;
		}
	}
}
