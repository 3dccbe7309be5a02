using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Where players walk to at the end of a half and at the end of the game: x across the pitch,
    /// z along it, with separate z ranges for the home and away teams (each near its own
    /// touchline tunnel end).
    /// </summary>
    public class EndOfHalfTunables : MonoBehaviour
    {
        public float EndOfHalfPositionMinX = -30.0f;
        public float EndOfHalfPositionMaxX = -20.0f;
        public float HomeEndOfHalfPositionMinZ = -10.0f;
        public float HomeEndOfHalfPositionMaxZ = -2.0f;
        public float AwayEndOfHalfPositionMinZ = 2.0f;
        public float AwayEndOfHalfPositionMaxZ = 10.0f;

        public float EndOfGamePositionMinX = -10.0f;
        public float EndOfGamePositionMaxX = 10.0f;
        public float HomeEndOfGamePositionMinZ = -15.0f;
        public float HomeEndOfGamePositionMaxZ = -5.0f;
        public float AwayEndOfGamePositionMinZ = 5.0f;
        public float AwayEndOfGamePositionMaxZ = 15.0f;

        public static EndOfHalfTunables GetInstance()
        {
            return TunablesManager.GetInstance().EndOfHalf;
        }
    }
}
