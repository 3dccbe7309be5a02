using UnityEngine;

namespace PELRILOR.Rugby
{
    public class KickoffPositionTunables : FullTeamPositionTunables
    {
        public static KickoffPositionTunables GetInstance()
        {
            return TunablesManager.GetInstance().KickoffPosition;
        }
    }
}
