/*
 * Holds a pass length and speed range, plus per-axis minimum and maximum angular velocity as
 * Vector3 values.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
    [System.Serializable]
    public class TunablePassLength
    {
		[Tooltip("UNUSED - DO NOT TUNE")]
        public float Length;
		[Tooltip("UNUSED - DO NOT TUNE")]
        public float MinSpeed;
		[Tooltip("UNUSED - DO NOT TUNE")]
        public float MaxSpeed;
		
        public Vector3 MinAngularVelocity;
        public Vector3 MaxAngularVelocity;
    }
}
