/*
 * Picks a turn animation from a fixed table by requested angle and speed and drives a turn through
 * the player animator reached via MovementManager. UpdateTurns is meant to be called each frame
 * and moves through three phases: idle, triggered while waiting for the animator to enter a turn
 * state, and playing until the animator is back in MovementState or the turn is canceled. It
 * returns true while a turn is triggered or playing. HardCancelTurn forces the animator back to
 * MovementState and restores the idle flags, and is also used when the waiting phase times out.
 */
namespace PELRILOR.Rugby.Gameplay
{
    using UnityEngine;
    public class TurnManager
    {
        /// <summary>
        /// One table row: an inclusive angle window in degrees, the angle the animation itself
        /// rotates, and an inclusive speed window; fields left out of an initializer default to 0
        /// or false.
        /// </summary>
        private class TurnAnimData
        {
            public string Name;
            public float MinTurnAngle;
            public float MaxTurnAngle;
            public float ActualTurnAngle;
            public float MinIncomingSpeed;
            public float MaxIncomingSpeed;
            public bool CanBeCanceled;
        }
        /// <summary>
        /// Rows are searched in order and the first match wins, so at a speed of exactly 0.7 and
        /// 160 degrees the 180 jog row is chosen over the run row. No row covers speeds between 0.1
        /// and 0.4 or angles between 45 and 112.5 degrees in magnitude, so those inputs trigger no
        /// turn.
        /// </summary>
        private static TurnAnimData[] TurnAnims = new TurnAnimData[]
        {
            new TurnAnimData()
            {
                Name            = "Turn135_StandToJog_Left",
                MinTurnAngle    = -147.5f,
                MaxTurnAngle    = -112.5f,
                ActualTurnAngle = -135.0f,
                MaxIncomingSpeed = 0.1f
            },
            new TurnAnimData()
            {
                Name            = "Turn135_StandToJog_Right",
                MinTurnAngle    = 112.5f,
                MaxTurnAngle    = 147.5f,
                ActualTurnAngle = 135.0f,
                MaxIncomingSpeed = 0.1f
            },
            new TurnAnimData()
            {
                Name            = "Turn135_Jog_Right",
                MinTurnAngle    = 112.5f,
                MaxTurnAngle    = 147.5f,
                ActualTurnAngle = 135.0f,
                MinIncomingSpeed = 0.4f,
                MaxIncomingSpeed = 100.0f,
                CanBeCanceled = true
            },

            new TurnAnimData()
            {
                Name            = "Turn135_Jog_Left",
                MinTurnAngle    = -147.5f,
                MaxTurnAngle    = -112.5f,
                ActualTurnAngle = -135.0f,
                MinIncomingSpeed = 0.4f,
                MaxIncomingSpeed = 100.0f,
                CanBeCanceled = true
            },

            new TurnAnimData()
            {
                Name            = "Turn180_StandToJog_Right",
                MinTurnAngle    = 147.5f,
                MaxTurnAngle    = 180.0f,
                ActualTurnAngle = 180.0f,
                MaxIncomingSpeed = 0.1f
            },
            new TurnAnimData()
            {
                Name            = "Turn180_StandToJog_Left",
                MinTurnAngle    = -180.0f,
                MaxTurnAngle    = -147.5f,
                ActualTurnAngle = -180.0f,
                MaxIncomingSpeed = 0.1f
            },

            new TurnAnimData()
            {
                Name            = "Turn180_Jog_Right",
                MinTurnAngle    = 147.5f,
                MaxTurnAngle    = 180.0f,
                ActualTurnAngle = 180.0f,
                MinIncomingSpeed = 0.4f,
                MaxIncomingSpeed = 0.7f,
                CanBeCanceled = true
            },
            new TurnAnimData()
            {
                Name            = "Turn180_Jog_Left",
                MinTurnAngle    = -180.0f,
                MaxTurnAngle    = -147.5f,
                ActualTurnAngle = -180.0f,
                MinIncomingSpeed = 0.4f,
                MaxIncomingSpeed = 0.7f,
                CanBeCanceled = true
            },

            new TurnAnimData()
            {
                Name            = "Turn180_Run_Left",
                MinTurnAngle    = -180.0f,
                MaxTurnAngle    = -147.5f,
                ActualTurnAngle = -180.0f,
                MinIncomingSpeed = 0.7f,
                MaxIncomingSpeed = 100.0f,
                CanBeCanceled = true
            },
            new TurnAnimData()
            {
                Name            = "Turn180_Run_Right",
                MinTurnAngle    = 147.5f,
                MaxTurnAngle    = 180.0f,
                ActualTurnAngle = 180.0f,
                MinIncomingSpeed = 0.7f,
                MaxIncomingSpeed = 100.0f,
                CanBeCanceled = true
            },
        };

        /// <summary>
        /// A side speed above this blocks any turn search.
        /// </summary>
        private const float MaxSideSpeed             = 0.2f;
        /// <summary>
        /// Angles with a magnitude below this skip the table search entirely.
        /// </summary>
        private const float SkipTurnCheckAngleThreshold = 45.0f;
        /// <summary>
        /// While a cancelable turn plays, a remaining angle with a magnitude below this cancels it.
        /// </summary>
        private const float CancelTurnThreshold         = 20.0f;
        /// <summary>
        /// Time, in the units of deltaTime, that a triggered turn may wait for the animator before
        /// being hard-canceled.
        /// </summary>
        private const float TimeSinceTriggeredLimit = 5.0f;

        public MovementManager MovementManager { get; set; }
        public bool CanCancelTurn { get; set; }
        public bool IsPivotComplete { get; set; }

        /// <summary>
        /// Accumulates only while a turn is triggered but not yet playing.
        /// </summary>
        private float timeSinceTriggered;
        private bool turnTriggered;

        public bool TurnTriggered
        {
            get { return turnTriggered; }
            set
            {
                turnTriggered = value;
            }
        }
        public bool TurnPlaying { get; set; }
        public bool OverrideDisableTurns { get; set; }
        public bool CanCurrentTurnBeCanceled { get; set; }
        /// <summary>
        /// Values chosen at trigger time, re-applied to the animator every frame while waiting for
        /// the turn state.
        /// </summary>
        public float CachedTurnAngle { get; set; }
        public float CachedSpeed { get; set; }
        public TurnManager(MovementManager movementManager)
        {
            MovementManager = movementManager;

            CanCancelTurn = true;
            IsPivotComplete = false;

            TurnTriggered = false;
            TurnPlaying = false;
            CanCurrentTurnBeCanceled = false;

            OverrideDisableTurns = false;

            timeSinceTriggered = 0.0f;
        }

        /// <summary>
        /// Both the actual and the intended speed must fall inside the same row's speed window. For
        /// 160 degrees with both speeds at 0.5 the 180 jog row matches; with an actual speed of
        /// 0.05 and an intended speed of 0.5 no row matches, since the standing rows cap both at
        /// 0.1.
        /// </summary>
        private bool FindTurn(float angleInDegrees, float normalizedSpeed, float normalizedIntendedSpeed, float normalizedSideSpeed, ref TurnAnimData turnAnimData)
        {
            if (Mathf.Abs(angleInDegrees) < SkipTurnCheckAngleThreshold || normalizedSideSpeed > MaxSideSpeed)
            {
                return false;
            }

            for (int i = 0; i < TurnAnims.Length; ++i)
            {
                if (angleInDegrees >= TurnAnims[i].MinTurnAngle &&
                    angleInDegrees <= TurnAnims[i].MaxTurnAngle &&
                    normalizedSpeed >= TurnAnims[i].MinIncomingSpeed &&
                    normalizedSpeed <= TurnAnims[i].MaxIncomingSpeed &&
                    normalizedIntendedSpeed >= TurnAnims[i].MinIncomingSpeed &&
                    normalizedIntendedSpeed <= TurnAnims[i].MaxIncomingSpeed)
                {
                    // The static shared row instance is handed out, not a copy.
                    turnAnimData = TurnAnims[i];
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Turns are refused only while the animator reports the pickup state.
        /// </summary>
        public bool StateAllowsTurn()
        {
            if (MovementManager.Animator.IsInPickupState())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// currentAngle is in radians, since radian offsets are added to it; angleInDegrees is the
        /// remaining angle to the wanted heading. Returns true while a turn is triggered or
        /// playing.
        /// </summary>
        public bool UpdateTurns(
            float angleInDegrees, 
            float currentAngle, 
            float normalizedSpeed, 
            float normalizedSideSpeed, 
            float normalizedCurrentActualSpeed,
            float deltaTime)
        {
            if (OverrideDisableTurns)
            {
                return false;
            }

            // Starting a turn needs no turn in progress; the timer is reset even if no row
            // matches.
            if (!TurnTriggered && StateAllowsTurn())
            {
                timeSinceTriggered = 0.0f;

                TurnAnimData turnAnim = null;
                bool canDoTurn = FindTurn(angleInDegrees,
                    normalizedCurrentActualSpeed, // the speed when starting a turn is our current, not desired speed
                    normalizedSpeed, // the speed we're intending to be in in a little bit
                    normalizedSideSpeed, ref turnAnim);


                if (canDoTurn)
                {
                    CachedTurnAngle = turnAnim.ActualTurnAngle;
                    CachedSpeed = normalizedCurrentActualSpeed;

                    MovementManager.Animator.SetFloat(PlayerAnimator.TurnAngle, turnAnim.ActualTurnAngle);
                    MovementManager.Animator.SetFloat(PlayerAnimator.Speed, normalizedCurrentActualSpeed);

                    // Pre-rotates the root by the gap between the requested and the animated angle
                    // so the animation ends on the requested heading: 160 requested with a 180
                    // animation gives -20 degrees, added to currentAngle.
                    float remainingAngleInDegrees = angleInDegrees - turnAnim.ActualTurnAngle;
                    float remainingAngleInRads = remainingAngleInDegrees * Mathf.Deg2Rad;
                    float rotationInRads = currentAngle + remainingAngleInRads;
                    // Rotation is about the world up axis, converting the radian sum back to
                    // degrees.
                    MovementManager.Animator.Animator.rootRotation = Quaternion.AngleAxis(Mathf.Rad2Deg * rotationInRads, Vector3.up);

                    IsPivotComplete = false;

                    CanCurrentTurnBeCanceled = turnAnim.CanBeCanceled;
                    // Whether this turn may be canceled comes from the chosen row.
                    CanCancelTurn = CanCurrentTurnBeCanceled;
                    TurnTriggered = true;
                }
            }
            else if (TurnTriggered && !TurnPlaying)
            {
                // If the animator has not reached a turn state within the limit, the turn is
                // abandoned and false is returned right away.
                timeSinceTriggered += deltaTime;
                if (timeSinceTriggered > TimeSinceTriggeredLimit)
                {
                    HardCancelTurn();
                    return false;
                }

                // Keeps feeding the trigger-time values rather than the current inputs.
                MovementManager.Animator.SetFloat(PlayerAnimator.TurnAngle, CachedTurnAngle);
                MovementManager.Animator.SetFloat(PlayerAnimator.Speed, CachedSpeed);

                // Entering or transitioning into a turn state moves the turn into the playing
                // phase.
                if (MovementManager.Animator.IsInTurnState() || MovementManager.Animator.IsTransitioningToTurnState())
                {
                    TurnPlaying = true;
                }
            }
            else if (TurnPlaying)
            {
                // The timer matters only in the waiting phase, so it is held at zero while
                // playing.
                timeSinceTriggered = 0.0f;

                if (MovementManager.Animator.IsInTurnState())
                {
                    // Once inside the turn state, the speed parameter follows the intended speed
                    // instead of the cached one.
                    MovementManager.Animator.SetFloat(PlayerAnimator.Speed, normalizedSpeed);
                }

                if (IsPivotComplete)
                {
                    MovementManager.Animator.SetFloat(PlayerAnimator.TurnAngle, 0.0f);

                    float angleInRadsLeft = angleInDegrees * Mathf.Deg2Rad;
                    // After the pivot, the root is turned toward the target at remaining-angle
                    // over response time: 30 degrees (0.5236 rad) with a response time of 0.25
                    // gives 2.094 rad/s, or about 2.4 degrees at a deltaTime of 0.02. A response
                    // time of zero or less covers the whole remaining angle in one frame.
                    float speed = MovementTunables.GetInstance().AnimationAngleResponseTime > 0 ? angleInRadsLeft / MovementTunables.GetInstance().AnimationAngleResponseTime : angleInRadsLeft / deltaTime;
                    MovementManager.Animator.Animator.rootRotation = Quaternion.AngleAxis(Mathf.Rad2Deg * (currentAngle + (speed * deltaTime)), Vector3.up);
                }

                if (CanCancelTurn)
                {
                    // A cancelable turn that has come within 20 degrees of the target is ended
                    // early through the CancelTurn trigger, with the turn angle parameter zeroed.
                    if (Mathf.Abs(angleInDegrees) < CancelTurnThreshold)
                    {
                        MovementManager.Animator.SetFloat(PlayerAnimator.TurnAngle, 0.0f);
                        MovementManager.Animator.SetTrigger(PlayerAnimator.CancelTurn);
                        TurnTriggered = false;
                        TurnPlaying = false;
                    }
                }

                // The turn counts as finished once layer 0 is in MovementState and not
                // mid-transition.
                if (MovementManager.Animator.IsInAnimState(PlayerAnimator.MovementState) && !MovementManager.Animator.IsInTransition(0))
                {
                    TurnTriggered = false;
                    TurnPlaying = false;
                }
            }
             
            return TurnTriggered || TurnPlaying;
        }

        /// <summary>
        /// Resets every flag the constructor sets except OverrideDisableTurns; the timer is left as
        /// is and is cleared on the next trigger attempt.
        /// </summary>
        public void HardCancelTurn()
        {
            MovementManager.Animator.Play(PlayerAnimator.MovementState);
            MovementManager.Animator.SetFloat(PlayerAnimator.TurnAngle, 0.0f);
            CanCancelTurn = true;
            IsPivotComplete = false;
            TurnTriggered = false;
            TurnPlaying = false;
            CanCurrentTurnBeCanceled = false;
        }
    }
} 
