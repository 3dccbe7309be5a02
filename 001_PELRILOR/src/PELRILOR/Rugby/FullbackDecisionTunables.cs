using System;
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// The fullback's choice with the ball in his own half and in his own 22; each zone's chances
    /// add up to 1.
    /// </summary>
    [Serializable]
    public class FullbackDecisionTunables : MonoBehaviour
    {
        public float OwnHalfDownfieldCornerChance = 0.3f;
        public float OwnHalfDownfieldChance = 0.3f;
        public float OwnHalfRunChance = 0.4f;
        public float Own22ForTouchChance = 0.6f;
        public float Own22DownfieldChance = 0.4f;
    }
}
