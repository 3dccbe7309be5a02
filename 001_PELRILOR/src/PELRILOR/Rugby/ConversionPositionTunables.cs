using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Conversion positions, from the halfway line: the kicking team waits in its own half and
    /// the defending team behind its goal line.
    /// </summary>
    public class ConversionPositionTunables : FullTeamPositionTunables
    {
        public ConversionPositionTunables()
        {
            PossessionTeam = Shape(5.0f, 1.0f);
            OtherTeam = Shape(-50.0f, -0.2f);
        }

        public static ConversionPositionTunables GetInstance()
        {
            return TunablesManager.GetInstance().ConversionPosition;
        }
    }
}
