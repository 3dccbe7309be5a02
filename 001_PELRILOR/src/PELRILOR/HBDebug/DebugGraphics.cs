using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.HBDebug
{
    /// <summary>
    /// Debug lines the game logic asks for during a frame. They are queued and drawn (with
    /// Debug.DrawLine) when the replay manager calls DrawDebugGraphics, which then empties the
    /// queue.
    /// </summary>
    public static class DebugGraphics
    {
        public struct DebugLine
        {
            public Vector3 Start;
            public Vector3 End;
            public Color Color;
            public bool DepthTest;
        }

        private const int CIRCLE_SEGMENTS = 16;

        private static readonly List<DebugLine> lines = new List<DebugLine>();

        public static void DrawLine(Vector3 start, Vector3 end, Color color, bool depthTest)
        {
            lines.Add(new DebugLine { Start = start, End = end, Color = color, DepthTest = depthTest });
        }

        /// <summary>
        /// A flat circle on the pitch around centre, as CIRCLE_SEGMENTS lines.
        /// </summary>
        public static void DrawCircle(Vector3 centre, float radius, Color color, bool depthTest)
        {
            Vector3 previous = centre + new Vector3(0f, 0f, radius);
            for (int i = 1; i <= CIRCLE_SEGMENTS; ++i)
            {
                float angle = i * Mathf.PI * 2f / CIRCLE_SEGMENTS;
                Vector3 next = centre + new Vector3(Mathf.Sin(angle) * radius, 0f, Mathf.Cos(angle) * radius);
                DrawLine(previous, next, color, depthTest);
                previous = next;
            }
        }

        public static void DrawDebugGraphics()
        {
            for (int i = 0; i < lines.Count; ++i)
            {
                Debug.DrawLine(lines[i].Start, lines[i].End, lines[i].Color, 0f, lines[i].DepthTest);
            }
            lines.Clear();
        }
    }
}
