/*
 * Keeps a pool's team ids together with a separate count. AddTeam and RemoveTeam keep the two in
 * step, while the setters replace either one alone.
 */
using System.Collections.Generic;

namespace PELRILOR.Rugby {
    public class PoolData {
        private int teamsInPool;
        public PoolData() {
        }

        private List<int> teamIDs = new List<int>( );

        public int TeamsInPool {
            get { return teamsInPool; }
            set { teamsInPool = value; }
        }

        public List<int> TeamIDs {
            get { return teamIDs; }
            set { teamIDs = value; }
        }

        public void AddTeam(int teamID) {
            // Duplicate ids are kept and counted, and each RemoveTeam call drops one occurrence.
            teamsInPool++;
            teamIDs.Add(teamID);
        }

        public void RemoveTeam(int teamID) {
            if (teamIDs.Remove(teamID)) {
                teamsInPool--;
            }
        }
    }
}
