/*
 * Gives the five-man lineout its own default layout. The constructor swaps both teams' nine-slot
 * arrays for seven-slot ones, so MaxIndex, taken from ThrowingTeam's length, comes out as 6, while
 * ThrowingHooker keeps the base value.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Five-man lineout positions: slots 0 to 5 are the forwards in the line and the last the
    /// scrum-half.
    /// </summary>
    public class LineoutPositionFiveManTunables : LineoutPositionTunables
    {
        /// <summary>
        /// The base field initialisers run before this body, so their nine-slot arrays are built
        /// first and then replaced here.
        /// </summary>
        public LineoutPositionFiveManTunables()
        {
            ThrowingTeam = Line();
            OtherTeam = Line();
        }

        private static TunablePosition[] Line()
        {
            return new TunablePosition[]
            {
                new TunablePosition { X = 5.0f, Z = 0.5f },
                new TunablePosition { X = 2.0f, Z = 2.0f },
                new TunablePosition { X = 8.0f, Z = 0.5f },
                new TunablePosition { X = 9.0f, Z = 0.5f },
                new TunablePosition { X = 6.0f, Z = 0.5f },
                new TunablePosition { X = 10.0f, Z = 0.5f },
                new TunablePosition { X = 9.0f, Z = 4.0f },
            };
        }

        /// <summary>
        /// Hides the base GetInstance; a call made through the base type still returns the full
        /// lineout's set.
        /// </summary>
        public static new LineoutPositionFiveManTunables GetInstance()
        {
            return TunablesManager.GetInstance().LineoutPositionFiveMan;
        }
    }
}
