using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// 	Pathfinding tunables.
    /// </summary>
    public class PathfindingTunables : MonoBehaviour
    {
        /* Obstacles */
        public float ObstacleContactLinearRadius;

        /* Player Colliders */
        public float PlayerColliderHeight = 1.0f;
        /// <summary>
        /// Values saved on the component override these initializers. ObstacleContactLinearRadius
        /// has none, so it stays 0 until set there.
        /// </summary>
        public Vector3 PlayerColliderCenter = new Vector3(0.0f, 1.0f, 0.0f);
        public float PlayerColliderRadius = 0.45f;

        /* Influence and Contact Ranges */
        public float ObstacleInfluenceFixedRadius = 2.5f,
            ObstacleInfluenceLinearRadius = 0.5f,
            ObstacleContactFixedRadius = 0.5f,
            PlayerInfluenceRadius = 4.0f,
            PlayerInfluenceFollowRadius = 2.0f,
            PlayerContactRadius = 1.0f,
            PlayerWarpRadius = 0.5f,
            RuckInfluenceRadius = 5.0f,
            RuckContactRadius = 3.0f,
            MaulInfluenceRadius = 5.0f,
            MaulContactRadius = 3.0f,
            ScrumInfluenceRadius = 5.0f,
            ScrumContactRadius = 3.0f,
            GoalpostInfluenceRadius = 4.0f,
            GoalpostContactRadius = 1.0f,
            GoalpostWarpRadius = 0.5f,
            RelativeWarpRadius = 0.8f;

        /* Obstacle Avoidance */
        public bool ObstacleAvoidanceIncludeGoalposts = true;
        public bool ObstacleAvoidanceIncludePlayers = true;
        public bool ObstacleAvoidanceIncludeFormations = true;
        public bool ObstacleAvoidanceAllowWarping = true;
        public bool ObstacleDebugShowPlayers = true;
        public bool ObstacleDebugShowFormations = true;
        public bool ObstacleDebugShowOther = true;
        public bool ObstacleDebugShowPlayerFormations = true;

        /* Target Offset */
        // How far away from the target position and speed are the VIPs
        public float VipSpeedThreshold = 1.0f,
            VipInterpolateRange = 1.0f,
            VipBallCarrierDistance = 5.0f,
            VipBallCarrierFarOffset = 2.0f,
            VipBallCarrierNearOffset = 1.0f,
            VipHumanDistance = 2.5f,
            VipHumanFarOffset = 1.5f,
            VipHumanNearOffset = 1.0f;

        // Toggle for this feature
        public bool VipBallCarrierEnabled = true,
            VipHumanEnabled = true;

        /* Velocity Offset */
        // Maximum adjustment amount based on relative speed
        public float ObstacleRelativeMaxEffectSpeed = 0.5f;

        // Minimum speed when one agent is near another
        public float ObstacleMinimumRelativeSpeed = 0.1f;

        // Buffer around player agents in cases where there is an additional need for clearance
        public float PlayerColliderRadiusBuffer = 0.05f;

        // How fast does the target offset multiplier shift when an offset is chosen
        public float TargetOffsetMultiplierDelta = 0.1f;

        /* Rucking */
        public float RuckColliderRadius = 1.7f;
        /// <summary>
        /// As with the influence and contact radii, where each influence value defaults above its
        /// contact value (4.0 against 1.0 for players, 5.0 against 3.0 for rucks), this avoidance
        /// radius defaults above the collider radius.
        /// </summary>
        public float RuckAvoidanceRadius = 3.0f;

        /// <summary>
        /// Assumes TunablesManager exists; use Exists first where it may not.
        /// </summary>
        public static PathfindingTunables GetInstance()
        {
            return TunablesManager.GetInstance().Pathfinding;
        }

        /// <summary>
        /// &amp;&amp; short-circuits, so GetInstance is only called once the manager is known to
        /// exist. The result is true only if the Pathfinding component is also set.
        /// </summary>
        public static bool Exists()
        {
            return TunablesManager.Exists() == true && TunablesManager.GetInstance().Pathfinding != null;
        }
    }
}
