using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// Rolls injuries from tackles and, after the match, how long a serious one keeps the player
    /// out. The chances and the likelihood of each grade (soft, mild, moderate, bad, serious) are
    /// in Tunables; ParseInjuryData turns the grades into the table the rolls read.
    /// </summary>
    public class InjuryManager
    {
        private class InjuryGrade
        {
            public float Likelihood;
            public int WeeksOut;
        }

        private static InjuryManager instance;

        private readonly List<InjuryGrade> grades = new List<InjuryGrade>();

        public static InjuryManager GetInstance
        {
            get { return instance; }
        }

        public static void CreateInstance()
        {
            if (instance == null)
            {
                instance = new InjuryManager();
            }
        }

        public static void DestroyInstance()
        {
            instance = null;
        }

        /// <summary>
        /// One grade per likelihood in Tunables, from soft (back for the next match) to serious.
        /// </summary>
        public void ParseInjuryData()
        {
            grades.Clear();
            if (!Tunables.Exists())
            {
                return;
            }
            Tunables tunables = Tunables.GetInstance();
            float[] likelihoods =
            {
                tunables.SoftInjuryLikelihood, tunables.MildInjuryLikelihood, tunables.ModerateInjuryLikelihood,
                tunables.BadInjuryLikelihood, tunables.SeriousInjuryLikelihood
            };
            int[] weeksOut = { 0, 1, 2, 4, 8 };
            for (int i = 0; i < likelihoods.Length; i++)
            {
                grades.Add(new InjuryGrade { Likelihood = likelihoods[i], WeeksOut = weeksOut[i] });
            }
        }

        /// <summary>
        /// A tackled player is hurt with ChanceOfInjury; of those, ChanceOfSeriousInjury cannot
        /// play on.
        /// </summary>
        public Player.PlayerInjuryTypes CheckForInjury(Player player)
        {
            Tunables tunables = Tunables.GetInstance();
            if (Random.value >= tunables.ChanceOfInjury)
            {
                return Player.PlayerInjuryTypes.None;
            }
            return Random.value < tunables.ChanceOfSeriousInjury ? Player.PlayerInjuryTypes.Permanent : Player.PlayerInjuryTypes.Temporary;
        }

        /// <summary>
        /// Grades each seriously injured player's injury and writes it to the squad: a soft
        /// injury heals by the next match, any other keeps the player out. The list is emptied.
        /// </summary>
        public void DetermineAndCommitInjury(ref List<Player> injuredPlayers)
        {
            if (grades.Count == 0)
            {
                ParseInjuryData();
            }

            foreach (Player player in injuredPlayers)
            {
                int rosterIndex = player.Team.Data.Roster.FindPlayerIndex(player.PlayerId);
                if (rosterIndex < 0 || rosterIndex >= player.Team.Data.Roster.Count)
                {
                    continue;
                }
                InjuryGrade grade = RollGrade();
                player.Team.Data.Roster[rosterIndex].player.Injured = grade != null && grade.WeeksOut > 0;
            }
            injuredPlayers.Clear();
        }

        private InjuryGrade RollGrade()
        {
            float total = 0.0f;
            foreach (InjuryGrade grade in grades)
            {
                total += grade.Likelihood;
            }
            float roll = Random.value * total;
            foreach (InjuryGrade grade in grades)
            {
                if (roll <= grade.Likelihood)
                {
                    return grade;
                }
                roll -= grade.Likelihood;
            }
            return grades.Count > 0 ? grades[grades.Count - 1] : null;
        }
    }
}
