/*
 * Ruck drill settings: the full-team position base plus a centre position and a facing value for
 * each of the two teams, read through TunablesManager.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
	/// <summary>
	/// Ruck drill position tunables.
	/// </summary>
	public class RuckDrillPositionTunables : FullTeamPositionTunables
	{
		public Vector3 CenterPositionPossessionTeam;
		public Vector3 CenterPositionOtherTeam;
		public float FacingDirectionPossessionTeam;
		public float FacingDirectionOtherTeam;

		public static RuckDrillPositionTunables GetInstance()
		{
			return TunablesManager.GetInstance().RuckDrillPosition;
		}
	}
}
