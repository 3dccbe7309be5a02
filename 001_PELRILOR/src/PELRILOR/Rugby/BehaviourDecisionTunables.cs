
/*
 * Holds three sets of AI decision thresholds, one for each difficulty, and returns the set for the
 * difficulty GameManager reports. Each set holds creativity bounds, winning and losing score
 * margins, match time thresholds and a quick lineout abort range.
 */
using UnityEngine;

using AIDifficulty = PELRILOR.Rugby.GameSettings.AIDifficulty;

namespace PELRILOR.Rugby {
	public class BehaviourDecisionTunables : MonoBehaviour {
		[SerializeField] public DifficultyBehaviourDecisionTunables Easy;
		[SerializeField] public DifficultyBehaviourDecisionTunables Medium;
		[SerializeField] public DifficultyBehaviourDecisionTunables Hard;
        
		[System.Serializable]
		public class DifficultyBehaviourDecisionTunables {
			[SerializeField] public int CreativityLow = 30;
			[SerializeField] public int CreativityHigh = 70;

			[SerializeField] public float PitchCentral = 20f;

			/// <summary>
			/// Winning margins ascend 1, 4, 8, 14 and losing margins 3, 8, 14, 15 by default, so
			/// the two scales are tuned separately.
			/// </summary>
			[SerializeField] public int WinningScoreTight = 1;
			[SerializeField] public int WinningScoreClose = 4;
			[SerializeField] public int WinningScoreMedium = 8;
			[SerializeField] public int WinningScoreHigh = 14;

			[SerializeField] public int LosingScoreTight = 3;
			[SerializeField] public int LosingScoreClose = 8;
			[SerializeField] public int LosingScoreMedium = 14;
			[SerializeField] public int LosingScoreHigh = 15;

			[SerializeField] public float MatchTimeMedium = 30f;
			[SerializeField] public float MatchTimeLate = 60f;
			[SerializeField] public float MatchTimeAdded = 80f;

			[SerializeField] public float AbortQuickLineoutRange = 15;
		}

		public static BehaviourDecisionTunables GetInstance() {
			return TunablesManager.GetInstance().BehaviourDecision;
		}

		/// <summary>
		/// Reads the difficulty on every call, so a change in GameManager takes effect at the next
		/// call. Any difficulty outside the three cases gets the Easy set.
		/// </summary>
		public DifficultyBehaviourDecisionTunables GetDifficultyTunables() {
			switch (GameManager.GetInstance().GetDifficulty()) {
				case AIDifficulty.AI_DIFFICULTY_EASY: {
					return Easy;
				}
				case AIDifficulty.AI_DIFFICULTY_MEDIUM: {
					return Medium;
				}
				case AIDifficulty.AI_DIFFICULTY_HARD: {
					return Hard;
				}
				default: {
					return Easy;
				}
			}
		}
	}
}
