/*
 * Holds the movement settings as public fields on a Unity component, so each initializer is only a
 * default and a value saved with the component in a scene or prefab takes its place. The groups
 * cover animation input smoothing, player speeds, attribute bands per position group, sprint
 * acceleration phases, low-urgency free movement, urgency change and give-up rules, and breakaway
 * targeting. No field is read or changed here. Other code reaches the shared copy through
 * GetInstance, which asks TunablesManager for its Movement member on each call.
 */
using UnityEngine;

namespace PELRILOR.Rugby
{
    public class MovementTunables : MonoBehaviour
    {
        // animation inputs
        public float AnimationForwardSpeedMaxAcceleration = 10.0f;
        public float AnimationForwardSpeedDeceleration = 1.5f;
        public float AnimationForwardSpeedMaxAccelerationNearZero = 2.0f;
        public float AnimationForwardSpeedNearZeroThreshold = 0.1f;
        public float AnimationSideSpeedMaxAcceleration = 10.0f;
        public float AnimationSideSpeedDeceleration = 1.5f;
        public float AnimationSideSpeedMaxAccelerationNearZero = 2.0f;
        public float AnimationSideSpeedNearZeroThreshold = 0.1f;
        public float AnimationAngleDampTime = 0.2f;
        public float AnimationAngleResponseTime = 0.2f;
        /// <summary>
        /// This is a low-spec variant of the response time above, with a shorter default of 0.15
        /// against 0.2.
        /// </summary>
        public float AnimationAngleResponseTimeLowSpec = 0.15f;
        public float FreeToForwardAngularSpeed = 0.2f;

        // speeds
        public float PlayerMaxSpeed = 8.9f;
        public float HumanPlayerMaxSpeed = 8.9f;
        public float PlayerMinSpeed = 4.5f;
        public float PlayerWalkSpeed = 2.0f;
        public float PlayerSprintMultiplier = 1.1f;
        public float TurnVeerMultiplier = 0.5f;

        // speed bands
        public int ForwardsSpeedAttMin = 92;
        public int ForwardsSpeedAttMax = 95;
        public int BacksSpeedAttMin = 92;
        public int BacksSpeedAttMax = 95;
        public int WingersSpeedAttMin = 95;
        public int WingersSpeedAttMax = 100;

        public int ForwardsAccelerationAttMin = 90;
        public int ForwardsAccelerationAttMax = 95;
        public int BacksAccelerationAttMin = 95;
        public int BacksAccelerationAttMax = 100;
        public int WingersAccelerationAttMin = 100;
        public int WingersAccelerationAttMax = 100;

        // sprint  
        public float InitialAccelerationMultiplier = 1.0f;
        public float PlateauAccelerationMultiplier = 0.45f;
        public float SprintAccelerationMultiplier = 0.5f;
        public float PlateauStart = 0.7f;
        public float PlateauEnd = 0.85f;

        // low urgency movement
        public float LowUrgencySpeed = 2.5f;
        public float UrgencyFreeMovementThreshold = 0.25f;
        public float UrgencyAlreadySquaredUpFreeMovementThreshold = 0.5f;
        public float FreeMovementTargetFacingThreshold = 45.0f;
        public float FreeMovementDistanceThreshold = 4.5f;
        /// <summary>
        /// The two switch thresholds have different defaults, 6.5 for free-to-forward and 4.5 for
        /// forward-to-free, so they are not one shared value.
        /// </summary>
        public float FreeMovementToForwardSpeedThreshold = 6.5f;
        public float ForwardSpeedToFreeMovementThreshold = 4.5f;

        // urgency
        public float MaxUrgencyIncreaseRate = 10.0f;
        public float MaxUrgencyDecreaseRate = 3.0f;
        /// <summary>
        /// Each give-up and slow-to-stop setting is a Min and Max pair. The defaults keep Min below
        /// Max, for example 1 to 10 for the distances and 0.2 to 0.4 for urgency.
        /// </summary>
        public float DefenseUrgencyGiveUpMinMultiplier = 0.5f;
        public float DefenseUrgencyGiveUpMinGainLineDistance = 1.0f;
        public float DefenseUrgencyGiveUpMaxGainLineDistance = 10.0f;
        public float DefenseUrgencyGiveUpMinSelfDistance = 1.0f;
        public float DefenseUrgencyGiveUpMaxSelfDistance = 10.0f;
        public float OffenseGiveUpMultiplierPerSlot = 0.1f;
        public float OffenseMinGiveUpMultiplier = 0.5f;
        public float SlowToStopMinDistance = 2f;
        public float SlowToStopMaxDistance = 4f;
        public float SlowToStopMinUrgency = 0.2f;
        public float SlowToStopMaxUrgency = 0.4f;
        public float MinDistanceToStopAfterRunningPickup = 5.0f;

        // breakaway
        [Tooltip("This is the distance behind the goal that a player on a breakaway will use for his target, in metres.")]
        public float TargetDepthIntoGoalOnBreakaway = 4.5f;
        [Tooltip("This is the distance that an opponent must be for a player to consider him to be an immediate threat, in metres.")]
        public float ImmediateThreatRadiusOnBreakaway = 2f;
        [Tooltip("This is the angle that an opponent must be in relative to the player's movement direction to be considered a future threat, in degrees.")]
        public float MaxAngleForThreatOnBreakaway = 60f;
        [Tooltip("This is the rate at which a player on a breakway will veer towards the centre of the goal or away from approaching oppoents, in meters.")]
        public float RateOfVeerOnBreakaway = 0.2f;
        [Tooltip("This is the minimum distance from the touch line that the player will use as a target when veering while on a breakaway.")]
        public float MinDistanceFromTouchLineOnBreakaway = 5.0f;

        public static MovementTunables GetInstance()
        {
            return TunablesManager.GetInstance().Movement;
        }
    }
}
