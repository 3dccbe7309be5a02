using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Five-man lineout positions, laid out as LineoutPositionTunables: slots 0 to 5 are the
    /// forwards in the line and the last entry (MaxIndex) is the scrum-half.
    /// </summary>
    public class LineoutPositionFiveManTunables : MonoBehaviour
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
                new TunablePosition { X = 8.0f, Z = 0.5f },
                new TunablePosition { X = 9.0f, Z = 0.5f },
                new TunablePosition { X = 6.0f, Z = 0.5f },
                new TunablePosition { X = 10.0f, Z = 0.5f },
                new TunablePosition { X = 9.0f, Z = 4.0f },
            };
        }

        public static LineoutPositionFiveManTunables GetInstance()
        {
            return TunablesManager.GetInstance().LineoutPositionFiveMan;
        }
    }
}
