using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Full lineout positions from the mark on the touch line, by formation slot: x infield from
    /// the touch line, z along it, positive towards the team's own goal. Slots 0 to 7 are the
    /// forwards in their pods, 1 the opposing hooker, 8 the scrum-half; ThrowingHooker is where
    /// the thrower stands. The five- and two-man lineouts use the same layout with fewer slots,
    /// the scrum-half's last (MaxIndex).
    /// </summary>
    public class LineoutPositionTunables : MonoBehaviour
    {
        public TunablePosition[] ThrowingTeam = Line(0.5f, 2.0f);
        public TunablePosition[] OtherTeam = Line(0.5f, 2.0f);
        public TunablePosition ThrowingHooker = new TunablePosition { X = -0.5f, Z = 0.0f };

        public int MaxIndex
        {
            get { return ThrowingTeam.Length - 1; }
        }

        private static TunablePosition[] Line(float z, float hookerZ)
        {
            return new TunablePosition[]
            {
                new TunablePosition { X = 5.0f, Z = z },
                new TunablePosition { X = 2.0f, Z = hookerZ },
                new TunablePosition { X = 7.0f, Z = z },
                new TunablePosition { X = 6.0f, Z = z },
                new TunablePosition { X = 10.0f, Z = z },
                new TunablePosition { X = 9.0f, Z = z },
                new TunablePosition { X = 11.0f, Z = z },
                new TunablePosition { X = 13.0f, Z = z },
                new TunablePosition { X = 10.0f, Z = 4.0f },
            };
        }

        public static LineoutPositionTunables GetInstance()
        {
            return TunablesManager.GetInstance().LineoutPosition;
        }
    }
}
