/*
 * Holds per-difficulty run settings, namely a gap-check zone and a tackle-fear distance. It
 * returns the set for the current GameManager difficulty and falls back to Easy for any value
 * outside the three cases.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace PELRILOR.Rugby
{
    public class RunTunables : MonoBehaviour
    {
        /* Tunables Per Difficulty */
        public DifficultyRunTunables Easy,
            Medium,
            Hard;
        /// <summary>
        /// [Serializable] lets Unity save each nested set as the Easy, Medium and Hard fields.
        /// GapCheckZoneZMin has no initializer, so the default zone spans 0 to 7 on Z against -7 to
        /// 7 on X.
        /// </summary>
        [Serializable]
        public class DifficultyRunTunables
        {
            /* Gap Checking */
            public float GapCheckZoneZMin,
                GapCheckZoneXMin = -7.0f,
                GapCheckZoneXMax = 7.0f,
                GapCheckZoneZMax = 7.0f;

            /* CPU Carrier Planning */
            public float FearTackleDistance = 1.5f;
        }
                
        public RunTunables.DifficultyRunTunables GetDifficultyTunables()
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
		/// Gets the instance of the run tunables.
		/// </summary>
		/// <returns>Run tunables</returns>
        public static RunTunables GetInstance()
        {
            return TunablesManager.GetInstance().Run;
        }
    }
}
