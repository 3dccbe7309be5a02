/*
 * Stores an X and Z value, each with its own range.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
    [System.Serializable]
    public class TunablePosition
    {
        public float X;
        public float Z;
        public float XRange;
        public float ZRange;
    }
}
