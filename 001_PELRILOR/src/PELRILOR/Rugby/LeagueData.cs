/*
 * Holds league information together with a team data list that starts null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby {

	public class LeagueData {
		public TeamData.LeagueInformation League;
		public List<TeamData> TeamDataList = null;
	}
}
