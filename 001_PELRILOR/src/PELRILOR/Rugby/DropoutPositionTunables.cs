using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// 22 drop-out positions, from the drop-out spot: the default shape keeps the kicking team behind the ball and
    /// the other team ten metres away.
    /// </summary>
    public class DropoutPositionTunables : FullTeamPositionTunables
    {
        public static DropoutPositionTunables GetInstance()
        {
            return TunablesManager.GetInstance().DropoutPosition;
        }
    }
}
