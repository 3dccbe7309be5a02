/*
 * Turns requested world-space speeds and heading changes into normalized, damped parameters on a
 * PlayerAnimator, and converts those parameters back into world speeds. Move is the per-frame
 * entry point: it picks forward and side acceleration limits, derives damp times from them, writes
 * the speed and effort parameters, then lets the owned TurnManager try a turn before falling back
 * to a veer blend and a direct root rotation.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class MovementManager
    {
        /// <summary>
        /// The TurnManager is built with this instance, so it exists as soon as the constructor
        /// returns.
        /// </summary>
        public MovementManager(PlayerAnimator anim)
        {
            Animator = anim;
            TurnManager = new TurnManager(this);
        }

        public PlayerAnimator Animator { get; set; }
        public TurnManager TurnManager { get; set; }

        public bool CanMove
        {
            get { return Animator.IsInAnimState(PlayerAnimator.MovementState) || Animator.IsInTurnState() || Animator.IsInMovingPickupState(); }
        }

        private bool manualTurns = true;

        /// <summary>
        /// Animator speeds are fractions of PlayerMaxSpeed, so multiplying restores world units.
        /// </summary>
        public float GetExactForwardSpeed()
        {
            float speed = Animator.GetFloat(PlayerAnimator.Speed);
            return speed * MovementTunables.GetInstance().PlayerMaxSpeed;
        }

        public float GetExactSideSpeed()
        {
            float speed = Animator.GetFloat(PlayerAnimator.SideSpeed);
            return speed * MovementTunables.GetInstance().PlayerMaxSpeed;
        }

        /// <summary>
        /// Combines the two normalized axes by Pythagoras before scaling: forward 0.6 and side 0.8
        /// give 1.0 × PlayerMaxSpeed.
        /// </summary>
        public float GetExactTotalSpeed()
        {
            float forward = Animator.GetFloat(PlayerAnimator.Speed);
            float side = Animator.GetFloat(PlayerAnimator.SideSpeed);
            float speed = Mathf.Sqrt((forward * forward) + (side * side));
            return speed * MovementTunables.GetInstance().PlayerMaxSpeed;
        }

        /// <summary>
        /// angle and currentAngle are in radians, since angle is converted with Rad2Deg below and
        /// currentAngle is scaled by Rad2Deg when building the root rotation.
        /// </summary>
        public void Move(float zSpeed, float xSpeed, float maxSpeed, float currentActualSpeed, float currentAngle, float angle, float deltaTime)
        {
            float maxPlayerSpeed = MovementTunables.GetInstance().PlayerMaxSpeed;

            float animSpeed = zSpeed / maxPlayerSpeed;
            float animSideSpeed = xSpeed / maxPlayerSpeed;
            float animCurrentSpeed = currentActualSpeed / maxPlayerSpeed;
            // A rate of heading change: angle spread over the tuned response time, or over this
            // frame when that time is not positive.
            float animAngleResponseSpeed = MovementTunables.GetInstance().AnimationAngleResponseTime > 0 ? angle / MovementTunables.GetInstance().AnimationAngleResponseTime : angle / deltaTime;
            float maxSpeedEffort = maxSpeed > 0.0f ? zSpeed / maxSpeed : 0.0f;
            // Effort is how far the speed cap sits above the requested speed, scaled into the
            // headroom left below full speed. With PlayerMaxSpeed 8, maxSpeed 6 and zSpeed 4,
            // animSpeed is 0.5, maxSpeedEffort is 0.667 and effort is 0.333.
            float effort = animSpeed < 1.0f ? (maxSpeedEffort - animSpeed) / (1.0f - animSpeed) : 0.0f;
            float angleRatio = animAngleResponseSpeed / Mathf.PI * MovementTunables.GetInstance().TurnVeerMultiplier;
            

            float currentSpeed = Animator.GetFloat(PlayerAnimator.Speed);
            float currentSideSpeed = Animator.GetFloat(PlayerAnimator.SideSpeed);
            float maxAccel = MovementTunables.GetInstance().AnimationForwardSpeedMaxAccelerationNearZero;
            float maxSideAccel = MovementTunables.GetInstance().AnimationSideSpeedMaxAccelerationNearZero;

            // Determine what acceleration we should use.
            float requestedSpeedValue = Mathf.Abs(animSpeed);
            float currentSpeedValue = Mathf.Abs(currentSpeed);
            // Mathf.Sign returns 1 for zero, so a zero request against a negative current speed
            // counts as a direction change.
            bool isChangingDirections = Mathf.Sign(animSpeed) != Mathf.Sign(currentSpeed);
            // These two flags only hold while not slowing down: either starting from near
            // standstill or heading for a small target.
            bool currentSpeedIsAboutZero = (requestedSpeedValue >= currentSpeedValue) && (currentSpeedValue < MovementTunables.GetInstance().AnimationForwardSpeedNearZeroThreshold);
            bool requestedSpeedIsAboutZero = (requestedSpeedValue >= currentSpeedValue) && (requestedSpeedValue < MovementTunables.GetInstance().AnimationForwardSpeedNearZeroThreshold);
            // Reversing or moving near zero uses the near-zero limit; otherwise speeding up uses
            // the acceleration limit and slowing down uses the deceleration value.
            if (isChangingDirections || currentSpeedIsAboutZero || requestedSpeedIsAboutZero)
            {
                maxAccel = MovementTunables.GetInstance().AnimationForwardSpeedMaxAccelerationNearZero;
            }
            else if (requestedSpeedValue >= currentSpeedValue)
            {
                maxAccel = MovementTunables.GetInstance().AnimationForwardSpeedMaxAcceleration;
            }
            else
            {
                maxAccel = MovementTunables.GetInstance().AnimationForwardSpeedDeceleration;
            }

            float requestedSideSpeedValue = Mathf.Abs(animSideSpeed);
            float currentSideSpeedValue = Mathf.Abs(currentSideSpeed);
            bool isChangingSideDirections = Mathf.Sign(animSideSpeed) != Mathf.Sign(currentSideSpeed);
            bool currentSideSpeedIsAboutZero = (requestedSideSpeedValue >= currentSideSpeedValue) && (currentSideSpeedValue < MovementTunables.GetInstance().AnimationSideSpeedNearZeroThreshold);
            bool requestedSideSpeedIsAboutZero = (requestedSideSpeedValue >= currentSideSpeedValue) && (requestedSideSpeedValue < MovementTunables.GetInstance().AnimationSideSpeedNearZeroThreshold);
            if (isChangingSideDirections || currentSideSpeedIsAboutZero || requestedSideSpeedIsAboutZero)
            {
                maxSideAccel = MovementTunables.GetInstance().AnimationSideSpeedMaxAccelerationNearZero;
            }
            else if (requestedSideSpeedValue >= currentSideSpeedValue)
            {
                maxSideAccel = MovementTunables.GetInstance().AnimationSideSpeedMaxAcceleration;
            }
            else
            {
                maxSideAccel = MovementTunables.GetInstance().AnimationSideSpeedDeceleration;
            }

            // Damp time is the gap divided by the allowed rate: current 0.2, target 0.8 and limit
            // 2 give 0.3. A zero limit gives zero instead of dividing by zero.
            float delta = Mathf.Abs(currentSpeed - animSpeed);
            float sideDelta = Mathf.Abs(currentSideSpeed - animSideSpeed);
            float dampTime = Extensions.EqualsFloat(Mathf.Abs(maxAccel), 0.0f) ? 0.0f : delta / maxAccel;
            float sideDampTime = Extensions.EqualsFloat(Mathf.Abs(maxSideAccel), 0.0f) ? 0.0f : sideDelta / maxSideAccel;
            
            float newCurrentAngle = angle * Mathf.Rad2Deg;

            Animator.SetFloat(PlayerAnimator.Speed, animSpeed, dampTime, deltaTime);
            // Effort reuses the forward damp time.
            Animator.SetFloat(PlayerAnimator.Effort, effort, dampTime, deltaTime);
            Animator.SetFloat(PlayerAnimator.SideSpeed, animSideSpeed, sideDampTime, deltaTime);

            // The current speed is given the sign of the animator's forward speed, so backward
            // motion is reported as negative.
            bool turned = TurnManager.UpdateTurns(newCurrentAngle, currentAngle, animSpeed, animSideSpeed, animCurrentSpeed * Mathf.Sign(currentSpeed), deltaTime);
            // Only when no turn was triggered does the veer blend run and TurnAngle reset to zero.
            if (turned == false)
            {
                Animator.SetFloat(PlayerAnimator.Angle, angleRatio, MovementTunables.GetInstance().AnimationAngleDampTime, deltaTime);
                Animator.SetFloat(PlayerAnimator.TurnAngle, 0.0f);
                if (manualTurns)
                {
                    // Sets an absolute yaw: the current heading advanced by one frame of the angle
                    // rate, converted to degrees about the up axis.
                    Animator.Animator.rootRotation = Quaternion.AngleAxis(Mathf.Rad2Deg * (currentAngle + animAngleResponseSpeed * deltaTime), Vector3.up);
                }
            }
        }
    }
}
