/*
 * Holds inspector-tuned bounds for kick power and accuracy attributes, their modifiers and kick
 * error ranges, reached through GetInstance from TunablesManager.
 */
using UnityEngine;

namespace PELRILOR.Rugby {
	public class AttributesTunables : MonoBehaviour {
		/// <summary>
		/// Values come in minimum and maximum pairs; nothing here checks that a minimum stays below
		/// its maximum.
		/// </summary>
		[SerializeField]
		public int MinimumKickPower = 40;

		[SerializeField]
		public int MaximumKickPower = 100;

		[SerializeField]
		public int MinimumKickAccuracy = 40;

		[SerializeField]
		public int MaximumKickAccuracy = 100;

		[SerializeField]
		public int MinimumGoalKickPower = 40;

		[SerializeField]
		public int MaximumGoalKickPower = 100;

		[SerializeField]
		public float MinimumKickPowerModifier = 0.5f;

		[SerializeField]
		public float MaximumKickPowerModifier = 1.0f;

		[SerializeField]
		public float MinimumKickAccuracyModifier = 0.6f;

		[SerializeField]
		public float MaximumKickAccuracyModifier = 1.0f;

		[SerializeField]
		public float MinimumGoalKickPowerModifier = 0.5f;

		[SerializeField]
		public float MaximumGoalKickPowerModifier = 1.0f;

		/// <summary>
		/// The direction error Minus defaults are negative, while the strength error Minus defaults
		/// below are positive, so keep each field's sign when retuning.
		/// </summary>
		[SerializeField]
		public float KickDirectionErrorMinPlus = 0.05f;

		[SerializeField]
		public float KickDirectionErrorMinMinus = -0.3f;

		[SerializeField]
		public float KickDirectionErrorMaxPlus = 0.05f;

		[SerializeField]
		public float KickDirectionErrorMaxMinus = -0.05f;

		[SerializeField]
		public float KickDirectionAccuracyChanceMin = 0.5f;

		[SerializeField]
		public float KickDirectionAccuracyChanceMax = 1.0f;

		[SerializeField]
		public float KickStrengthErrorMinPlus = 0.3f;

		[SerializeField]
		public float KickStrengthErrorMaxPlus = 0.3f;

		[SerializeField]
		public float KickStrengthErrorMaxMinus = 0.05f;

		[SerializeField]
		public float KickStrengthErrorMinMinus = 0.05f;

		[SerializeField]
		public float KickStrengthAccuracyChanceMin = 0.6f;

		[SerializeField]
		public float KickStrengthAccuracyChanceMax = 1.0f;

		[SerializeField]
		public float KickMinAccuracy = 0.7f;

		[SerializeField]
		public int MaxWeight = 286;

		[SerializeField]
		public float KickPowerHealthModifier = 2.0f;

		/// <summary>
		/// Returns the Attributes component held by the TunablesManager instance; no lookup happens
		/// in this class.
		/// </summary>
		public static AttributesTunables GetInstance() {
			return TunablesManager.GetInstance().Attributes;
		}
	}
}
