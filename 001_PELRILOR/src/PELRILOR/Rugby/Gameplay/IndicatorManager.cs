/*
 * Refreshes the indicators of both teams on each call: human teams through their controller
 * manager, CPU teams through their CPU indicator when one exists.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay {
	public class IndicatorManager
	{
		public IndicatorManager()
		{
		}

		public void IndicatorManagerUpdate(Team homeTeam, Team awayTeam)
		{
			TeamIndicatorUpdate(homeTeam);
			TeamIndicatorUpdate(awayTeam);
		}
		
		private void TeamIndicatorUpdate(Team team)
		{	
			//update the indicators
			if (team.IsHumanControlled == true)
			{
				team.TeamControllerManager.IndicatorUpdate();
			}
			else if (team.CpuIndicator)
			{
				team.CpuIndicator.Update();
			}				
		}
	}
}
