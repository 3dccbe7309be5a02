using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Where each player of the two teams stands at a stoppage, by original role (index = role -
    /// 1), relative to the stoppage's centre: x across the pitch and z along it, positive z
    /// towards the goal of the team in possession. BallHolder is the spot of the player who takes
    /// the ball. The default is a set-piece shape: the possession team's pack round the ball and
    /// its backs in a line behind it, the other team ten metres back.
    /// </summary>
    public class FullTeamPositionTunables : MonoBehaviour
    {
        private static readonly float[,] DefaultShape =
        {
            { -3.0f, 3.0f }, { 0.0f, 3.0f }, { 3.0f, 3.0f }, { -2.0f, 5.0f }, { 2.0f, 5.0f },
            { -5.0f, 5.0f }, { 5.0f, 5.0f }, { 0.0f, 7.0f }, { 0.0f, 2.0f }, { 6.0f, 8.0f },
            { -20.0f, 14.0f }, { 12.0f, 10.0f }, { 18.0f, 12.0f }, { 25.0f, 14.0f }, { 0.0f, 25.0f },
        };

        public TunablePosition[] PossessionTeam = Shape(0.0f, 1.0f);
        public TunablePosition[] OtherTeam = Shape(-8.0f, -1.0f);
        public TunablePosition BallHolder = new TunablePosition { X = 0.0f, Z = 0.5f };

        /// <summary>
        /// The default shape moved zOffset along z, z scaled by zSign.
        /// </summary>
        protected static TunablePosition[] Shape(float zOffset, float zSign)
        {
            TunablePosition[] positions = new TunablePosition[DefaultShape.GetLength(0)];
            for (int i = 0; i < positions.Length; i++)
            {
                positions[i] = new TunablePosition { X = DefaultShape[i, 0], Z = zOffset + zSign * DefaultShape[i, 1], XRange = 1.0f, ZRange = 1.0f };
            }
            return positions;
        }
    }
}
