/*
 * Pre-game lineup settings: the full-team position base plus a centre position and a facing value
 * for the possession team and for the other team, read through TunablesManager.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
	/// <summary>
	/// Pre-game lineup position tunables.
	/// </summary>
	public class PreGameLineupPositionTunables : FullTeamPositionTunables
	{
		public Vector3 CenterPositionPossessionTeam;
		public Vector3 CenterPositionOtherTeam;
		public float FacingDirectionPossessionTeam;
		public float FacingDirectionOtherTeam;

		public static PreGameLineupPositionTunables GetInstance()
		{
			return TunablesManager.GetInstance().PreGameLineupPosition;
		}
	}
}
