using UnityEngine;
using InputLib;

namespace PELRILOR
{
    /// <summary>
    /// Extension methods for the pitch, which is the XZ plane (y is height), for comparing floats
    /// with a tolerance and for reading a pad's sticks as pitch directions.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// The tolerance EqualsFloat uses when none is given.
        /// </summary>
        private const float FLOAT_TOLERANCE = 0.0001f;

        public static float DistXZ(this Vector3 a, Vector3 b)
        {
            return Mathf.Sqrt(DistXZSqr(a, b));
        }

        public static float DistXZSqr(this Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x;
            float dz = a.z - b.z;
            return dx * dx + dz * dz;
        }

        public static float MagXZ(this Vector3 v)
        {
            return Mathf.Sqrt(MagXZSqr(v));
        }

        public static float MagXZSqr(this Vector3 v)
        {
            return v.x * v.x + v.z * v.z;
        }

        /// <summary>
        /// True when the two points are within tolerance of each other on the pitch, whatever
        /// their heights.
        /// </summary>
        public static bool FlatEquals(this Vector3 a, Vector3 b, float tolerance)
        {
            return DistXZSqr(a, b) <= tolerance * tolerance;
        }

        /// <summary>
        /// The vector with its height taken away.
        /// </summary>
        public static Vector3 Flattened(this Vector3 v)
        {
            return new Vector3(v.x, 0f, v.z);
        }

        /// <summary>
        /// The pitch position (x, z) as a Vector2.
        /// </summary>
        public static Vector2 xz(this Vector3 v)
        {
            return new Vector2(v.x, v.z);
        }

        public static bool EqualsFloat(this float a, float b)
        {
            return EqualsFloat(a, b, FLOAT_TOLERANCE);
        }

        public static bool EqualsFloat(this float a, float b, float tolerance)
        {
            return Mathf.Abs(a - b) <= tolerance;
        }

        /// <summary>
        /// The left stick as a flat direction: stick right is +x, stick up is +z.
        /// </summary>
        public static Vector3 GetLeftAnalogV3(this IPadState state)
        {
            return new Vector3(state.ThumbSticks.Left.X, 0f, state.ThumbSticks.Left.Y);
        }

        public static Vector3 GetRightAnalogV3(this IPadState state)
        {
            return new Vector3(state.ThumbSticks.Right.X, 0f, state.ThumbSticks.Right.Y);
        }

        public static Vector2 GetLeftAnalogV2(this IPadState state)
        {
            return new Vector2(state.ThumbSticks.Left.X, state.ThumbSticks.Left.Y);
        }

        public static Vector2 GetRightAnalogV2(this IPadState state)
        {
            return new Vector2(state.ThumbSticks.Right.X, state.ThumbSticks.Right.Y);
        }
    }
}
