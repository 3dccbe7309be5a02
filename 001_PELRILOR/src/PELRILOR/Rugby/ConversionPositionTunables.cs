using UnityEngine;

namespace PELRILOR.Rugby
{
    public class ConversionPositionTunables : FullTeamPositionTunables
    {
        public static ConversionPositionTunables GetInstance()
        {
            return TunablesManager.GetInstance().ConversionPosition;
        }
    }
}
