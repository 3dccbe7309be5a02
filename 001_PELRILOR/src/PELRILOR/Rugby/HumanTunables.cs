using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// The human-controlled player's speed while reading the play in defence, and while coming
    /// under a high ball.
    /// </summary>
    public class HumanTunables : MonoBehaviour
    {
        public float DefensiveVisionMovementScalarDefault = 1.0f;
        public float DefensiveVisionMovementScalarForHighCatch = 0.8f;

        public static HumanTunables GetInstance()
        {
            return TunablesManager.GetInstance().Human;
        }
    }
}
