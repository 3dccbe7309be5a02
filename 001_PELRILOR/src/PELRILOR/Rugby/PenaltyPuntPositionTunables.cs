/*
 * Penalty punt formation settings: the full-team position base plus a static accessor through the
 * TunablesManager instance.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// 	Penalty Punt position tunables.
    /// </summary>
    public class PenaltyPuntPositionTunables : FullTeamPositionTunables
    {
        public static PenaltyPuntPositionTunables GetInstance()
        {
            return TunablesManager.GetInstance().PenaltyPuntPosition;
        }
    }
}
