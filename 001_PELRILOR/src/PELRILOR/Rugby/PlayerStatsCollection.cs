/*
 * Keeps four rows of float stats, one per controller slot, each as long as the
 * PlayerStatData.Stats enum and zeroed when built. Every accessor picks the row by the
 * SystemControllerIndex's SysIndex and the column by an int stat index, with no range checks of
 * its own.
 */
using System.Collections.Generic;

namespace PELRILOR.Rugby {
	public class PlayerStatsCollection {

		private const int PLAYER_COUNT = 4;

		private List<float[]> playerStats;

		public PlayerStatsCollection() {
            playerStats = new List<float[]>(PLAYER_COUNT);
			for(int i=0; i<PLAYER_COUNT; i++) {
				float[] writablePlayerStats = new float[(int)PlayerStatData.Stats.Count];
				for(int j=0; j<(int)PlayerStatData.Stats.Count; j++) {
					writablePlayerStats[j] = 0.0f;
				}

                playerStats.Add(writablePlayerStats);
			}
        }

         
        public int GetStatsCount() {
            return playerStats.Count;
        }

        public float[] GetStatsArray(SystemControllerIndex sysControllerIndex) {
            // SysIndex must be 0 to 3. The array returned is the stored row itself, so writing
            // into it changes the collection.
            return playerStats[sysControllerIndex.SysIndex];
        }

        public float GetStat(SystemControllerIndex sysControllerIndex, int stat) {
            return playerStats[sysControllerIndex.SysIndex][stat];
        }

        public void SetStat(SystemControllerIndex sysControllerIndex, int stat, float value) {
            playerStats[sysControllerIndex.SysIndex][stat] = value;
        }

        public void IncrementStat(SystemControllerIndex sysControllerIndex, int stat, float incrementAmount = 1.0f) {
            playerStats[sysControllerIndex.SysIndex][stat] += incrementAmount;
        }
	}

}
