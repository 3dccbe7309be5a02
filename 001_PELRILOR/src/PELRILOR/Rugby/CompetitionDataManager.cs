using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Keeps the settings of the competition being played (CompetitionData) and, while a custom
    /// cup's pools are drawn, the teams of its category not yet placed in a pool. Added by
    /// ManagerInitializer; the last one to wake is the instance.
    /// </summary>
    public class CompetitionDataManager : MonoBehaviour
    {
        private static CompetitionDataManager instance = null;

        private CompetitionData data = new CompetitionData();
        private List<TeamData> unusedTeams = new List<TeamData>();

        /// <summary>
        /// A tournament has at most as many pools as the fixtures screen lists (A to E), each of
        /// at most six teams.
        /// </summary>
        public int MaxNumberOfPools
        {
            get { return 5; }
        }

        public int MaxNumberOfTeamPerPool
        {
            get { return 6; }
        }

        public static CompetitionDataManager GetInstance()
        {
            return instance;
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public CompetitionData GetData()
        {
            return data;
        }

        public void SaveData(CompetitionData newData)
        {
            data = newData;
        }

        /// <summary>
        /// Back to a new custom cup's settings.
        /// </summary>
        public void ResetData()
        {
            data = new CompetitionData();
        }

        /// <summary>
        /// Forgets the drawn pools: every team of the competition's category is unused again.
        /// </summary>
        public void ResetTeams()
        {
            data.pools = null;
            CreateUnusedTeamList(data.teamCategory);
        }

        /// <summary>
        /// Every loaded team of the category becomes unused (none without a FrontEndDataManager).
        /// </summary>
        public void CreateUnusedTeamList(CompetitionData.TeamCategoryType category)
        {
            unusedTeams.Clear();
            if (FrontEndDataManager.Exists())
            {
                // INTERNATIONAL, the only category, is the league of the same name.
                unusedTeams.AddRange(FrontEndDataManager.GetInstance().GetTeamDataListForLeague(TeamData.LeagueInformation.INTERNATIONAL));
            }
        }

        /// <summary>
        /// Draws one unused team at random and marks it used; null once every team is used.
        /// </summary>
        public TeamData GetRandomUnusedTeam()
        {
            if (unusedTeams.Count == 0)
            {
                return null;
            }

            int index = Random.Range(0, unusedTeams.Count);
            TeamData team = unusedTeams[index];
            unusedTeams.RemoveAt(index);
            return team;
        }

        /// <summary>
        /// The loaded team with that id (FrontEndDataManager.GetTeamData), null without one.
        /// </summary>
        public TeamData GetTeam(int id)
        {
            if (!FrontEndDataManager.Exists())
            {
                return null;
            }
            return FrontEndDataManager.GetInstance().GetTeamData(id);
        }
    }
}
