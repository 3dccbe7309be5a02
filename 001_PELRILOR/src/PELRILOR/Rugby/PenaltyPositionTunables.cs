/*
 * Penalty formation settings: the full-team position base plus a static accessor through
 * TunablesManager.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
	/// <summary>
	/// 	Penalty position tunables.
	/// </summary>
	public class PenaltyPositionTunables : FullTeamPositionTunables
	{
		public static PenaltyPositionTunables GetInstance()
		{
			return TunablesManager.GetInstance().PenaltyPosition;
		}
	}
}
