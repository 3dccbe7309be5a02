/*
 * Holds AI penalty choice chances in three serializable per-difficulty sets and returns the set
 * matching the current GameManager difficulty. Each set groups chances by field zone and by
 * special case. Each group's defaults add up to 1, for example 0.6 + 0.25 + 0.15 for the first
 * choice in the opponent 22.
 */
using System;
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// 	The tunables for determining the human's penalty choice
    /// 				and the AI's penalty options.
    /// </summary>
    public class PenaltyChoiceTunables : MonoBehaviour
    {
        /* Tunables Per Difficulty */
        public DifficultyPenaltyChoiceTunables Easy,
            Medium,
            Hard;
        /// <summary>
        /// [Serializable] lets Unity show and save each nested set in the Inspector as the Easy,
        /// Medium and Hard fields.
        /// </summary>
        [Serializable]
        public class DifficultyPenaltyChoiceTunables
        {
            /* Opp 22 */
            public float Opp22Choice1KickAtGoalChance = 0.6f,
                Opp22Choice1RunChance = 0.25f,
                Opp22Choice1ScrumChance = 0.15f,
                Opp22Choice2RunChance = 0.65f,
                Opp22Choice2ScrumChance = 0.35f;

            /* Opp Half */
            public float OppHalfChoice1KickAtGoalChance = 0.6f,
                OppHalfChoice1RunChance = 0.15f,
                OppHalfChoice1ScrumChance = 0.1f,
                OppHalfChoice1PuntChance = 0.15f,
                OppHalfChoice2KickAtGoalChance = 0.05f,
                OppHalfChoice2RunChance = 0.55f,
                OppHalfChoice2ScrumChance = 0.15f,
                OppHalfChoice2PuntChance = 0.25f;

            /* Own Half */
            public float OwnHalfChoice1PuntChance = 0.25f,
                OwnHalfChoice1RunChance = 0.75f;

            /* Own 22 */
            public float Own22Choice1PuntChance = 0.5f,
                Own22Choice1RunChance = 0.5f;

            /* Late Game Losing */
            public float LateGameLosingScrumChance = 0.4f,
                LateGameLosingRunChance = 0.6f;

            /* Free Kick */
            public float FreeKickRunChance = 0.5f,
                FreeKickScrumChance = 0.5f;
        }
        
        /// <summary>
        /// Reads the difficulty afresh on each call. Any value outside the three cases falls back
        /// to Easy, so a new difficulty level uses Easy values until a case is added.
        /// </summary>
        public DifficultyPenaltyChoiceTunables GetDifficultyTunables()
        {
            switch (GameManager.GetInstance().GetDifficulty())
            {
                case GameSettings.AIDifficulty.AI_DIFFICULTY_EASY:
                    return Easy;

                case GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM:
                    return Medium;

                case GameSettings.AIDifficulty.AI_DIFFICULTY_HARD:
                    return Hard;
            }
            
            return Easy;
        }

		/// <summary>
		/// Gets the instance of the Penalty Choice tunables.
		/// </summary>
		/// <returns>Penalty Choice tunables</returns>
        public static PenaltyChoiceTunables GetInstance()
        {
            // Goes through the TunablesManager instance rather than a static of its own.
            return TunablesManager.GetInstance().PenaltyChoice;
        }
    }
}
