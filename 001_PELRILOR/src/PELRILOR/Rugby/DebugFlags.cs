using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Switches for trying things out during development, there from the start (the replay manager
    /// records only the objects that register while they exist). The defaults are the
    /// game as it ships: replays, animator replays and hand IK on, everything else off. The
    /// referee turns player breath and particles on for night matches.
    /// </summary>
    public class DebugFlags
    {
        private static DebugFlags instance = new DebugFlags();

        public bool EnableReplays = true;
        public bool EnableMecanimReplays = true;
        public bool IKActive = true;

        public bool ShowPlayerBreath = false;
        public bool ShowPlayerParticles = false;

        public bool OverrideWindSpeed = false;
        public Vector3 OverrideWindVelocity = Vector3.zero;

        public bool ManualSprint = false;
        public bool AIDefenseDummyMode = false;
        public bool AIMaulDummyMode = false;
        public bool MaulsInsteadOfRucks = false;
        public bool LotsOfLineouts = false;
        public bool ForceQuickLineouts = false;

        public bool MovementVerboseDebug = false;
        public bool DelayedTargetVerbose = false;
        public bool DiveOnBallVerbose = false;

        public static DebugFlags GetInstance()
        {
            if (instance == null)
            {
                instance = new DebugFlags();
            }
            return instance;
        }

        public static bool Exists()
        {
            return instance != null;
        }
    }
}
