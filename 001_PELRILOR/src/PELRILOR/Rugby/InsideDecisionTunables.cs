using System;
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// The inside centre's choice with the ball in each half; each half's chances add up to 1.
    /// </summary>
    [Serializable]
    public class InsideDecisionTunables : MonoBehaviour
    {
        public float OppHalfRunChance = 0.4f;
        public float OppHalfPassChance = 0.5f;
        public float OppHalfCrossKickChance = 0.1f;
        public float OwnHalfRunChance = 0.4f;
        public float OwnHalfPassChance = 0.55f;
        public float OwnHalfCrossKickChance = 0.05f;
    }
}
