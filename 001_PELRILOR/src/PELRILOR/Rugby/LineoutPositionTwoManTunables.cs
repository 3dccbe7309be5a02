/*
 * Gives the two-man lineout a five-slot default layout for both teams, assigned in the constructor
 * over the base arrays, so MaxIndex comes out as 4.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Two-man lineout positions: the entry before MaxIndex is the jumping lock and the last the
    /// scrum-half.
    /// </summary>
    public class LineoutPositionTwoManTunables : LineoutPositionTunables
    {
        public LineoutPositionTwoManTunables()
        {
            ThrowingTeam = Line();
            OtherTeam = Line();
        }

        /// <summary>
        /// Called once per team, so each team gets its own array and entries.
        /// </summary>
        private static TunablePosition[] Line()
        {
            return new TunablePosition[]
            {
                new TunablePosition { X = 5.0f, Z = 0.5f },
                new TunablePosition { X = 2.0f, Z = 2.0f },
                new TunablePosition { X = 6.5f, Z = 0.5f },
                new TunablePosition { X = 5.5f, Z = 0.5f },
                new TunablePosition { X = 8.0f, Z = 4.0f },
            };
        }

        /// <summary>
        /// Hides the base GetInstance and reads the two-man set from TunablesManager instead.
        /// </summary>
        public static new LineoutPositionTwoManTunables GetInstance()
        {
            return TunablesManager.GetInstance().LineoutPositionTwoMan;
        }
    }
}
