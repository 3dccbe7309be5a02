using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Kick-off positions, from the centre spot: the default shape keeps the kicking team behind the ball and
    /// the other team ten metres away.
    /// </summary>
    public class KickoffPositionTunables : FullTeamPositionTunables
    {
        public static KickoffPositionTunables GetInstance()
        {
            return TunablesManager.GetInstance().KickoffPosition;
        }
    }
}
