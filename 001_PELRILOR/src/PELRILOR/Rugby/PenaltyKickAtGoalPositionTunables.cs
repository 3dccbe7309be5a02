/*
 * Adds penalty-kick-at-goal placement settings to the full-team position base: a stagger
 * threshold, a base ratio, range and spread for forwards and for backs, and a minimum distance
 * from the kick.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
    public class PenaltyKickAtGoalPositionTunables : FullTeamPositionTunables
    {
        public float StaggerPositionThreshold = 30.0f,
                     ForwardBaseRatio = 0.5f,
                     ForwardRange = 3.0f,
                     ForwardSpreadFactor = 1.65f,
                     BacksBaseRatio = 0.75f,
                     BacksRange = 3.0f,
                     BacksSpreadFactor = 1.9f,
                     MinDistFromKick = 10.0f;

        public static PenaltyKickAtGoalPositionTunables GetInstance()
        {
            return TunablesManager.GetInstance().PenaltyKickAtGoalPosition;
        }
    }
}
