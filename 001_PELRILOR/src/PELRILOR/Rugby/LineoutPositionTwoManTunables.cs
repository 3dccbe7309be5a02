using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Two-man lineout positions, laid out as LineoutPositionTunables: the entry before MaxIndex
    /// is the jumping lock and the last (MaxIndex) the scrum-half.
    /// </summary>
    public class LineoutPositionTwoManTunables : MonoBehaviour
    {
        public TunablePosition[] ThrowingTeam = Line();
        public TunablePosition[] OtherTeam = Line();
        public TunablePosition ThrowingHooker = new TunablePosition { X = -0.5f, Z = 0.0f };

        public int MaxIndex
        {
            get { return ThrowingTeam.Length - 1; }
        }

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

        public static LineoutPositionTwoManTunables GetInstance()
        {
            return TunablesManager.GetInstance().LineoutPositionTwoMan;
        }
    }
}
