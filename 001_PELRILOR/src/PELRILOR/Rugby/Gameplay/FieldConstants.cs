using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// Fixed places on the pitch: the goal posts (as obstructions the players avoid) and the spots
    /// players take round a scrum. The posts stand 2.8 m either side of x = 0 on the goal lines at
    /// z = ±49.82. Built by Initialize, dropped by Release.
    /// </summary>
    public static class FieldConstants
    {
        public const float GoalLineZ = 49.82f;
        public const float GoalPostX = 2.8f;
        public const float GoalPostRadius = 0.3f;
        public const float CrossbarHeight = 3.0f;

        public class FieldStructures
        {
            public Vector3 GoalPostPlusPlus = new Vector3(GoalPostX, 0.0f, GoalLineZ);
            public Vector3 GoalPostMinusPlus = new Vector3(-GoalPostX, 0.0f, GoalLineZ);
            public Vector3 GoalPostPlusMinus = new Vector3(GoalPostX, 0.0f, -GoalLineZ);
            public Vector3 GoalPostMinusMinus = new Vector3(-GoalPostX, 0.0f, -GoalLineZ);

            public Obstruction[] GoalPostObstructions;

            /// <summary>
            /// Offsets from the scrum's mark by role (index = role - 1): x across the pitch, z back
            /// from the mark towards the team's own goal.
            /// </summary>
            public Vector3[] ScrumPositions = new Vector3[]
            {
                new Vector3(-0.7f, 0.0f, 1.0f),   // LooseheadProp
                new Vector3(0.0f, 0.0f, 1.0f),    // Hooker
                new Vector3(0.7f, 0.0f, 1.0f),    // TightheadProp
                new Vector3(-0.35f, 0.0f, 2.0f),  // Number4Lock
                new Vector3(0.35f, 0.0f, 2.0f),   // Number5Lock
                new Vector3(-1.0f, 0.0f, 2.2f),   // BlindsideFlanker
                new Vector3(1.0f, 0.0f, 2.2f),    // OpensideFlanker
                new Vector3(0.0f, 0.0f, 3.0f),    // NumberEight
                new Vector3(0.0f, 0.0f, 0.5f),    // ScrumHalf
                new Vector3(6.0f, 0.0f, 6.0f),    // FlyHalf
                new Vector3(-10.0f, 0.0f, 12.0f), // LeftWing
                new Vector3(11.0f, 0.0f, 8.0f),   // InsideCentre
                new Vector3(16.0f, 0.0f, 10.0f),  // OutsideCentre
                new Vector3(22.0f, 0.0f, 13.0f),  // RightWing
                new Vector3(5.0f, 0.0f, 25.0f),   // FullBack
            };

            /// <summary>
            /// The defending scrum-half's spot beside the scrum, z as in ScrumPositions.
            /// </summary>
            public Vector3 ScrumHalfScrumPosition = new Vector3(1.0f, 0.0f, 0.5f);

            public FieldStructures()
            {
                GoalPostObstructions = new Obstruction[]
                {
                    new Obstruction(GoalPostPlusPlus, GoalPostRadius, ObstructionObjectType.Goalpost),
                    new Obstruction(GoalPostMinusPlus, GoalPostRadius, ObstructionObjectType.Goalpost),
                    new Obstruction(GoalPostPlusMinus, GoalPostRadius, ObstructionObjectType.Goalpost),
                    new Obstruction(GoalPostMinusMinus, GoalPostRadius, ObstructionObjectType.Goalpost),
                };
            }
        }

        public static FieldStructures Structures { get; private set; }

        public static void Initialize()
        {
            Structures = new FieldStructures();
        }

        public static void Release()
        {
            Structures = null;
        }
    }
}
