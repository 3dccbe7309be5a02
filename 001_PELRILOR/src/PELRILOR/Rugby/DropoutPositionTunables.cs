using UnityEngine;

namespace PELRILOR.Rugby
{
    public class DropoutPositionTunables : FullTeamPositionTunables
    {
        public static DropoutPositionTunables GetInstance()
        {
            return TunablesManager.GetInstance().DropoutPosition;
        }
    }
}
