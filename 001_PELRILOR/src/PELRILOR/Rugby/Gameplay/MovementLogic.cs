/*
 * Moves one rugby player each frame by turning a ground-plane Target into a move direction and
 * forward and side speeds, then applies the result to the player's transform. Update runs first
 * each frame: it computes urgency, any reaction wait and target delay, the approach speed and the
 * movement mode, and writes ForwardSpeed, SideSpeed, MoveVector and the facing angles.
 * OnAnimatorMove then places the player from root motion or, when IgnoreAnimationForMovement is
 * set, from those speeds. The coroutines only set Target, StopAtTarget, facing and pathfinding
 * level and then wait for arrival, so Update always does the actual moving. The prediction helpers
 * estimate future positions from the physics, animator or measured speed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.Gameplay
{
    public class MovementLogic
    {
        /// <summary>
        /// Used only in DecomposeMovementAndSetMovementSpeeds, where both ForwardSpeed and
        /// SideSpeed are clamped to ±5 while Player.UnrestrictedFreeMovement is false.
        /// </summary>
        public const float MaxSideSpeed = 5f;
        public const int DefaultPathfindingPriority = 0;
        /// <summary>
        /// Added to each obstruction's radius in DetermineValidTarget to form the exclusion
        /// distance; an obstruction of radius 0.5 keeps targets about 0.95 m away.
        /// </summary>
        const float PersonalSpace = 0.45f;

        public const float StoppedSpeed = 0.2f;
        /// <summary>
        /// Squared form (0.04) so IsStopped can compare TotalSpeedSquared without a square root.
        /// </summary>
        public const float StoppedSpeedSquared = StoppedSpeed * StoppedSpeed;
        /// <summary>
        /// CloseEnough returns 0.7 once the player counts as stopped and 0.3 while moving, so a
        /// stopped player accepts a looser arrival and does not restart for small corrections.
        /// </summary>
        public const float CloseEnoughMoving = 0.3f;
        public const float CloseEnoughStopped = 0.7f;

        /// <summary>
        /// Floor for the idle countdown in Update: when no delay is active, TargetDelay keeps
        /// falling by deltaTime each frame until it passes -1000, after which that branch stops
        /// running.
        /// </summary>
        const float MinTargetDelayValue = -1000f;
        const float DistToConsiderPathfinding = 5.0f; // meters that the player should be away from target to consider doing pathfinding

        /// <summary>
        /// Three nested rings used only when StopAtTarget is set: between 2.5 and 1.8 m the speed
        /// is capped at 4.8, between 1.8 and 1.1 m at 3.5, and inside 1.1 m at 2.0, never below
        /// 1.5. A player at 6 m/s and 2.0 m away gets max(1.5, min(6, 4.8)) = 4.8.
        /// </summary>
        public const float DecelerationRadius = 2.5f;
        public const float DecelerationRadius2 = 1.8f;
        public const float DecelerationRadius3 = 1.1f;

        const float DeceleratedSpeed = 4.8f;
        const float DeceleratedSpeed2 = 3.5f;
        const float DeceleratedSpeed3 = 2.0f;
        const float MinSpeedWhenNotCloseEnough = 1.5f;

        /// <summary>
        /// Shared between the MoveTo* setup methods and the Continue* loops: lookTarget is
        /// re-applied as the facing target every frame while useLookTarget is true, and
        /// enablePathfindingOnMoveComplete makes the loop restore AvoidAll on arrival.
        /// </summary>
        bool useLookTarget = false;
        Vector3 lookTarget = new Vector3();
        bool enablePathfindingOnMoveComplete = false;
        /// <summary>
        /// Facing point stored by MoveToPointThenFaceTargetNoCollisions and applied by
        /// ContinueMovementFaceAfterward only after the player reaches Target.
        /// </summary>
        Vector3 afterMovementFaceTarget;
        Vector3 shortTermTarget = new Vector3();

        /// <summary>
        /// Static, so one list is shared by every instance: each Start replaces it with a new list
        /// of capacity 29 and each OnDestroy clears and nulls it. DetermineValidTarget checks for
        /// null before reading it.
        /// </summary>
        static List<Obstruction> potentialObstacles;

        Player player;

        /// <summary>
        /// Starts at AvoidAll. PathFinding is created only when the factory exists; otherwise it
        /// stays null, PathFindingEnabled is false and SetupCollisionFlags returns at once.
        /// </summary>
        public MovementLogic(Player player, PlayerAnimator playerAnimator)
        {
            this.player = player;
            LevelOfPathfinding = PathfindingLevel.AvoidAll;
            MovementManager = new MovementManager(playerAnimator);
            IgnoreAnimationForMovement = false;

            if (PathFindingFactory.Exists())
            {
                PathFinding = PathFindingFactory.GetInstance().CreatePlayerObject(player);
            }
        }

        public Player Player { get { return player; } }
        public PlayerPathfinder PathFinding { get; private set; }

        /// <summary>
        /// Both a non-None level and an existing pathfinder are required, so setting a level has no
        /// effect without the factory.
        /// </summary>
        public bool PathFindingEnabled { get { return LevelOfPathfinding != PathfindingLevel.None && PathFinding != null; } }

        private Ball Ball { get { return Player.Ball; } }
        private Team Team { get { return Player.Team; } }

        public enum PathfindingLevel
        {
            None,
            AvoidProps,
            AvoidNonplayer,
            AvoidTeammates,
            AvoidOpponents,
            AvoidAll
        };

        float forwardSpeed;
        public float ForwardSpeed
        {
            get
            {
                return forwardSpeed;
            }
            set
            {
                forwardSpeed = value;
            }
        }

        float sideSpeed;
        public float SideSpeed
        {
            get
            {
                return sideSpeed;
            }
            set
            {
                sideSpeed = value;
            }
        }

        /// <summary>
        /// The setter keeps the sign and clamps the magnitude to the player's max speed: with a max
        /// of 8, setting -10 stores -8 and setting 6 stores 6.
        /// </summary>
        float desiredSpeed;
        public float DesiredSpeed
        {
            get
            {
                return desiredSpeed;
            }
            set
            {
                if (Mathf.Abs(value) > Player.Attributes.GetMaxSpeed())
                {
                    desiredSpeed = Mathf.Sign(value) * Player.Attributes.GetMaxSpeed();
                }
                else
                {
                    desiredSpeed = value;
                }
            }
        }

        Vector3 moveVector;
        /// <summary>
        /// The setter routes by state: Tackle and SpecialMove pass the raw, unnormalized value to
        /// those logics and leave moveVector unchanged; PickupBall always stores the normalized
        /// value; any other state stores it only while Player.CanMove. A zero vector normalizes to
        /// zero.
        /// </summary>
        public Vector3 MoveVector
        {
            get
            {
                return moveVector;
            }
            set
            {
                switch (Player.State)
                {
                    case Player.PlayerState.Tackle:
                        Player.TackleLogic.TackleSteerVector = value;
                        break;
                    case Player.PlayerState.SpecialMove:
                        Player.SpecialMoveLogic.SteerVector = value;
                        break;
                    case Player.PlayerState.PickupBall:
                        moveVector = value.normalized;
                        break;
                    default:
                        if (Player.CanMove)
                        {
                            moveVector = value.normalized;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Uses ForwardSpeed only, so any sideways component of a strafing player is left out of
        /// this velocity.
        /// </summary>
        public Vector3 Velocity
        {
            get
            {
                return MoveVector * ForwardSpeed;
            }
        }

        /// <summary>
        /// Magnitude of the forward and side components; forward 3 and side 4 give 5.
        /// </summary>
        public float TotalSpeed { get { return Mathf.Sqrt(ForwardSpeed * ForwardSpeed + SideSpeed * SideSpeed); } }

        float forcedAcceleration;
        public float ForcedAcceleration { get { return forcedAcceleration; } set { forcedAcceleration = value; } }
        bool useForcedAcceleration = false;
        public bool UseForcedAcceleration { get { return useForcedAcceleration; } set { useForcedAcceleration = value; } }

        public float TotalSpeedSquared { get { return ForwardSpeed * ForwardSpeed + SideSpeed * SideSpeed; } }

        public float AnimatorForwardSpeed
        {
            get
            {
                return MovementManager.GetExactForwardSpeed();
            }
        }

        public float AnimatorSideSpeed
        {
            get
            {
                return MovementManager.GetExactSideSpeed();
            }
        }

        public float AnimatorTotalSpeed
        {
            get
            {
                return MovementManager.GetExactTotalSpeed();
            }
        }

        /// <summary>
        /// IsStopped reads the speeds Update computed, while IsAnimatorStopped reads the speeds the
        /// animator actually reports; the two can disagree during blends.
        /// </summary>
        public bool IsStopped { get { return TotalSpeedSquared <= StoppedSpeedSquared; } }
        public bool IsAnimatorStopped { get { return AnimatorTotalSpeed <= StoppedSpeed; } }

        public float Urgency { get; set; }


        public float CloseEnough
        {
            get
            {
                if (IsStopped)
                    return CloseEnoughStopped;
                else
                    return CloseEnoughMoving;
            }
        }

        /// <summary>
        /// Set to a random radius by ChooseCloseEnoughPasslineRadius on Start and ResetPlayer.
        /// </summary>
        public float CloseEnoughPassline { get; set; }

        Vector3 target = new Vector3();
        public Vector3 Target
        {
            get
            {
                return target;
            }
            set
            {
                // Whatever y is passed is replaced by 0, so Target always lies on the ground plane
                // and distance checks in Update work in XZ.
                target = value;
                target.y = 0;
            }
        }

        public Vector3 ShortTermTarget
        {
            get { return shortTermTarget; }
            set { shortTermTarget = value; }
        }

        // If true the player should run towards the short term target before moving to the real target
        // This allows the player to face a certain direction before heading towards the main target
        public bool UseShortTermTarget { get; set; }

        public float ShortTermTargetAge { get; private set; }

        // If true then the player should use the escape as the target, rather than the passline logic modifying the target
        public bool UsingEscapeAsTarget { get; set; }

        public float EscapeTargetAge { get; set; }

        // If true the player will turn and move forwards with their side speed zero if the angular speed is below the free movement threshold
        public bool ForcingForwardMovement { get; set; }

        public Player SpeedMatch { get; set; }

        public PathfindingLevel LevelOfPathfinding { get; set; }
        /// <summary>
        /// Checks run in order, so a human player is always 3 even while tackling; an AI picking
        /// up, tackling, catching or intercepting is 2; one in a lineout, ruck or scrum is 1;
        /// everyone else is 0.
        /// </summary>
        public int PathFindingPriority
        {
            get
            {
                if (player.IsHuman)
                {
                    return 3;
                }

                if (player.State == Player.PlayerState.PickupBall ||
                    player.State == Player.PlayerState.PickupBallStanding ||
                    player.State == Player.PlayerState.Tackle ||
                    player.PassCatchLogic.IsCatching ||
                    player.PassCatchLogic.IsIntercepting)
                {
                    return 2;
                }

                if (player.State == Player.PlayerState.LineoutPlayer ||
                    player.State == Player.PlayerState.RuckPlayer ||
                    player.State == Player.PlayerState.ScrumPlayer)
                {
                    return 1;
                }

                return 0;
            }
        }
        public MovementManager MovementManager { get; set; }

        /// <summary>
        /// These facing properties forward to Player, which holds the actual angles; MovementLogic
        /// only reads and writes them.
        /// </summary>
        public float FacingDirectionRadians
        {
            get
            {
                return Player.FacingDirectionRadians;
            }
            set
            {
                Player.FacingDirectionRadians = value;
            }
        }
        public float TargetFacingDirectionRadians
        {
            get
            {
                return Player.TargetFacingDirectionRadians;
            }
            set
            {
                Player.TargetFacingDirectionRadians = value;
            }
        }

        public float ShortTermTargetFacingDirectionRadians
        {
            get { return Player.ShortTermTargetFacingDirectionRadians; }
            set { Player.ShortTermTargetFacingDirectionRadians = value; }
        }


        /// <summary>
        /// Scratch buffers reused by the distance and time estimators instead of allocating each
        /// call; those methods fill at most two slots and pass the filled count along.
        /// </summary>
        float[] tempSpeedThresholds = new float[4];
        float[] tempAccelerations = new float[4];

        public bool StopAtTarget { get; set; }
        public bool UsingFreeMovement { get; set; }
        bool ignoreAnimationForMovement;
        public bool IgnoreAnimationForMovement
        {
            get
            {
                return ignoreAnimationForMovement;
            }
            set
            {
                ignoreAnimationForMovement = value;
            }
        }

        /// <summary>
        /// ReactionTime and LowUrgencyTime are rolled by ChooseReactionTime; the matching Count
        /// values are timers that Update advances while WaitForReactionTime is set.
        /// </summary>
        public float ReactionTime { get; set; }
        public bool WaitForReactionTime { get; set; }
        public float ReactionTimeCount { get; set; }

        public float LowUrgencyTime { get; set; }
        public float LowUrgencyTimeCount { get; set; }

        /// <summary>
        /// DelayedTarget is the newest defensive target waiting to be applied; TargetDelay is the
        /// hold before moving toward it and TargetInterpolationDelay the time taken to slide Target
        /// onto it.
        /// </summary>
        public Vector3 DelayedTarget { get; set; }
        public float TargetDelay { get; set; }
        public float TargetInterpolationDelay { get; set; }

        /// <summary>
        /// Persistent offset used by DetermineValidTarget to push a target clear of obstructions;
        /// once its XZ length squared reaches 0.1 it is no longer re-rolled.
        /// </summary>
        public Vector3 TargetOffset { get; set; }

        public Vector3 Position { get { return Player.Position; } }

        public void OnDestroy()
        {
            // Releases the speed-match reference, the pathfinder and the shared obstacle list;
            // after this the instance holds no player and must not be updated again.
            DropPlayerReferences();
            player = null;
            MovementManager = null;

            if (potentialObstacles != null)
            {
                potentialObstacles.Clear();
            }

            if (PathFinding != null)
            {
                PathFinding.OnDestroy();
            }
            PathFinding = null;

            potentialObstacles = null;
            SpeedMatch = null;
        }

        public void Start()
        {
            // Start must run before DetermineValidTarget has a list to read, and before Update
            // relies on the reaction time it rolls here.
            potentialObstacles = new List<Obstruction>(29);

            SpeedMatch = null;

            WaitForReactionTime = false;
            // Both delays start at -1, which is not above 0, so Update begins in the idle
            // countdown branch rather than holding or interpolating a target.
            TargetDelay = -1f;
            TargetInterpolationDelay = -1f;
            ChooseReactionTime();
            ChooseCloseEnoughPasslineRadius();
        }

        public void ResetPlayer()
        {
            DropPlayerReferences();
            ForwardSpeed = 0f;
            SideSpeed = 0f;
            DesiredSpeed = 0f;
            // Target is snapped to the current position so the player stands still until a new
            // target arrives; the delays are set to 0, which also leaves Update in the idle
            // countdown branch.
            Target = Player.Position;
            ChooseCloseEnoughPasslineRadius();
            ChooseReactionTime();
            TargetDelay = 0f;
            TargetInterpolationDelay = 0f;
        }

        public void DropPlayerReferences()
        {
            SpeedMatch = null;
        }

        [System.Diagnostics.Conditional("DEBUGBUILD")]
        public void Log(string s)
        {
        }

        public void SetupCollisionFlags()
        {
            // Called from Update every frame before the obstacle query, so a change to
            // LevelOfPathfinding takes effect on the next Update; None falls to the default case
            // and turns every avoidance flag off.
            if (PathFinding == null)
            {
                return;
            }

            // props is true for every level except the default. AvoidOpponents and
            // AvoidTeammates differ only in which of teammates and opponents is set.
            switch (LevelOfPathfinding)
            {
                case PathfindingLevel.AvoidAll:
                    PathFinding.SetAvoidance(teammates: true, opponents: true, props: true, formations: true);
                    break;
                case PathfindingLevel.AvoidNonplayer:
                    PathFinding.SetAvoidance(teammates: false, opponents: false, props: true, formations: true);
                    break;
                case PathfindingLevel.AvoidOpponents:
                    PathFinding.SetAvoidance(teammates: false, opponents: true, props: true, formations: true);
                    break;
                case PathfindingLevel.AvoidTeammates:
                    PathFinding.SetAvoidance(teammates: true, opponents: false, props: true, formations: true);
                    break;
                case PathfindingLevel.AvoidProps:
                    PathFinding.SetAvoidance(teammates: false, opponents: false, props: true, formations: false);
                    break;
                default:
                    PathFinding.SetAvoidance(teammates: false, opponents: false, props: false, formations: false);
                    break;
            }
        }

        public void Update(float deltaTime)
        {
            // During a replay no urgency, delay or speed is computed, so the speeds from the last
            // live frame remain.
            if (ReplayManager.Exists() && ReplayManager.Instance.IsShowingReplay())
            {
                return;
            }

            // Urgency comes from the active behaviour node's delegate when one is set and is 1
            // otherwise, then it is clamped to 0..1 before any other use.
            if (Player.BehaviourLogic.CurrentBehaviourNode != null)
            {
                if (Player.BehaviourLogic.CurrentBehaviourNode.Urgency == null)
                {
                    Urgency = 1f;
                }
                else
                {
                    Urgency = Player.BehaviourLogic.CurrentBehaviourNode.Urgency(Player.BehaviourLogic.BehaviourTree.Context);
                }
            }
            else
            {
                Urgency = 1f;
            }
            Urgency = Mathf.Clamp(Urgency, 0f, 1f);

            // Wait the player's reaction time before moving
            if (Player.Team.IsDefense && WaitForReactionTime)
            {
                // Only defenders wait, in three phases: for ReactionTime seconds Update returns
                // here, changing no speeds; then for LowUrgencyTime seconds urgency is overridden
                // by the difficulty's low level; then the flag clears and both timers reset. With
                // 0.3 and 0.5, a defender freezes 0.3 s and moves slowly for 0.5 s.
                if (ReactionTimeCount < ReactionTime)
                {
                    ReactionTimeCount += deltaTime;
                    return;
                }
                else if (LowUrgencyTimeCount < LowUrgencyTime)
                {
                    LowUrgencyTimeCount += deltaTime;
                    Urgency = DefensiveTunables.GetInstance().GetDifficultyTunables(Player.Team.IsHumanControlled).LowUrgencyLevel;
                }
                else
                {
                    WaitForReactionTime = false;
                    ReactionTimeCount = 0f;
                    LowUrgencyTimeCount = 0f;
                }
            }

            // Update the target delay counter
            if (TargetDelay > 0f)
            {
                // While the hold runs, Target stays unchanged; interpolation only starts once
                // TargetDelay has reached 0 or below.
                TargetDelay -= deltaTime;
            }
            else if (TargetInterpolationDelay > 0f)
            {
                // Grab the difference between the old and new target
                Vector3 deltaPosition = DelayedTarget - Target;

                // Determine how much of the difference we want to travel this frame
                float deltaPercentage = deltaTime / TargetInterpolationDelay;
                // Each frame moves Target by the fraction deltaTime / remaining time of the
                // remaining gap, which gives a straight-line slide. A 6 m gap with 0.5 s left and
                // a 0.1 s frame moves 1.2 m; next frame 4.8 m remains with 0.4 s, again 1.2 m.
                Vector3 targetStep = Target + deltaPosition * deltaPercentage;

                TargetInterpolationDelay -= deltaTime;
                if (TargetInterpolationDelay <= 0f)
                {
                    // Snapping to DelayedTarget on the last step removes rounding error from the
                    // per-frame fractions.
                    Target = DelayedTarget;
                }
                else
                {
                    Target = targetStep;
                }
            }
            else if (TargetDelay > MinTargetDelayValue)
            {
                TargetDelay -= deltaTime;
                TargetInterpolationDelay -= deltaTime;
            }

            // Update to the desired speed (calculates the direction to move)
            Vector3 distVec = new Vector3();
            // When UseShortTermTarget is set the player heads for ShortTermTarget, and every
            // distance and speed check below uses that point instead of Target.
            if (UseShortTermTarget)
            {
                distVec = ShortTermTarget - Position;
            }
            else
            {
                distVec = Target - Position; // Vector from the player to the target
            }
            distVec.y = 0f; // players shouldn't move up and down
            float distXZ = distVec.magnitude;
            float myForwardSpeed = TotalSpeed;
            float myForwardAnimatorSpeed = AnimatorTotalSpeed;

            // nextToTarget and facingTarget feed the free-movement decisions below. The speed
            // threshold depends on the current mode: while ForcingForwardMovement is true the
            // forward-to-free threshold applies, otherwise the free-to-forward one, so switching
            // back uses a different speed than switching in.
            bool nextToTarget = distXZ <= MovementTunables.GetInstance().FreeMovementDistanceThreshold;
            bool facingTarget = Vector3.Angle(Player.Forward, Util.GetUnitVectorAtAngle(TargetFacingDirectionRadians)) < MovementTunables.GetInstance().FreeMovementTargetFacingThreshold;
            float speedThresholdForForced = ForcingForwardMovement ? MovementTunables.GetInstance().ForwardSpeedToFreeMovementThreshold : MovementTunables.GetInstance().FreeMovementToForwardSpeedThreshold;

            // If the player isn't at their target or their target is moving away
            if (distXZ > CloseEnough || (!StopAtTarget && !IsStopped))
            {
                // The player moves when farther than CloseEnough or, if not meant to stop there,
                // while still moving; a player inside the radius with StopAtTarget set drops to
                // the else branch and is halted.
                float desiredSpeed = DesiredSpeed;

                // A speed-match leader caps the desired speed at the leader's current total speed.
                if (!object.ReferenceEquals(SpeedMatch, null))
                {
                    if (desiredSpeed > SpeedMatch.MovementLogic.TotalSpeed)
                    {
                        desiredSpeed = SpeedMatch.MovementLogic.TotalSpeed;
                    }
                }

                // With urgency at 0.99 or above this scaling is skipped, so full-urgency movement
                // keeps DesiredSpeed unchanged.
                if (Urgency < 0.99f)
                {
                    // Urgency below 0.99 scales the speed between LowUrgencySpeed at urgency 0 and
                    // full max speed at urgency 1, and the lower of that and desiredSpeed is used.
                    float speedForUrgency = Util.ScaleToRange(Urgency, 0f, 1f, MovementTunables.GetInstance().LowUrgencySpeed, Player.Attributes.GetMaxSpeed(), true);
                    desiredSpeed = Mathf.Min(speedForUrgency, desiredSpeed);
                }

                // Inside the 2.5 m ring the desired speed is replaced outright rather than capped,
                // so a higher DesiredSpeed set by the caller does not apply here.
                if (distXZ <= DecelerationRadius)
                {
                    // If the player should come to a stop at the target, change their desired speed to match how far they are away
                    if (StopAtTarget)
                    {
                        // In the outer two rings a speed-match leader overrides the ring speed
                        // with the larger of the leader's speed and the player's current speed.
                        if (distXZ > DecelerationRadius2)
                        {
                            desiredSpeed = Mathf.Max(MinSpeedWhenNotCloseEnough, Mathf.Min(myForwardSpeed, DeceleratedSpeed));
                            if (!object.ReferenceEquals(SpeedMatch, null))
                            {
                                desiredSpeed = Mathf.Max(SpeedMatch.MovementLogic.TotalSpeed, myForwardSpeed);
                            }
                        }
                        else if (distXZ > DecelerationRadius3)
                        {
                            desiredSpeed = Mathf.Max(MinSpeedWhenNotCloseEnough, Mathf.Min(myForwardSpeed, DeceleratedSpeed2));
                            if (!object.ReferenceEquals(SpeedMatch, null))
                            {
                                desiredSpeed = Mathf.Max(SpeedMatch.MovementLogic.TotalSpeed, myForwardSpeed);
                            }
                        }
                        else
                        {
                            desiredSpeed = Mathf.Max(MinSpeedWhenNotCloseEnough, Mathf.Min(myForwardSpeed, DeceleratedSpeed3));
                            if (!object.ReferenceEquals(SpeedMatch, null))
                            {
                                myForwardSpeed = SpeedMatch.MovementLogic.TotalSpeed > 0.0f ? SpeedMatch.MovementLogic.TotalSpeed : myForwardSpeed;
                            }
                        }
                    }
                    else // called when we don't need the player to stop at the target
                    {
                        // The player free-moves when free movement is on and speed is below the
                        // threshold, when already near and facing the target, when facing it at
                        // low urgency, or when urgency is below the free-movement threshold.
                        bool shouldFreeMove = (UsingFreeMovement && myForwardSpeed < speedThresholdForForced) || (nextToTarget && facingTarget) || (facingTarget && Urgency < MovementTunables.GetInstance().UrgencyAlreadySquaredUpFreeMovementThreshold) || (Urgency < MovementTunables.GetInstance().UrgencyFreeMovementThreshold);
                        // Inside 1.1 m a speed-matching player keeps the lower of the leader's
                        // speed and its own, or its own when the leader is stopped; without a
                        // leader desiredSpeed keeps the value computed above.
                        if (distXZ <= DecelerationRadius3)
                        {
                            if (!object.ReferenceEquals(SpeedMatch, null))
                            {
                                desiredSpeed = SpeedMatch.MovementLogic.TotalSpeed > 0.0f ? Mathf.Min(SpeedMatch.MovementLogic.TotalSpeed, myForwardSpeed) : myForwardSpeed;
                            }
                        }
                        else if (distXZ < DecelerationRadius && shouldFreeMove && !object.ReferenceEquals(SpeedMatch, null) && (SpeedMatch.MovementLogic.TotalSpeed < speedThresholdForForced))
                        {
                            // Places the speed halfway between the leader's speed and the
                            // free-to-forward threshold: a leader at 1.0 with a threshold of 3.0
                            // gives 2.0.
                            desiredSpeed = SpeedMatch.MovementLogic.TotalSpeed + (MovementTunables.GetInstance().FreeMovementToForwardSpeedThreshold - SpeedMatch.MovementLogic.TotalSpeed) / 2;
                        }
                        else
                        {
                            // Otherwise the speed never falls below the player's current speed
                            // inside this ring, so a player not meant to stop keeps its momentum.
                            desiredSpeed = Mathf.Max(DesiredSpeed, myForwardSpeed);
                        }
                    }
                }
                // Speed up if our current speed is less than our desired speed
                if (TotalSpeed < desiredSpeed)
                {
                    // Acceleration is rate-limited but slowing is not: above the desired speed the
                    // value is clamped straight down. At 3 m/s with acceleration 4 and a 0.05 s
                    // frame the speed becomes 3.2, never passing desiredSpeed.
                    float acceleration = GetModifiedAcceleration();

                    myForwardSpeed = myForwardSpeed + acceleration * deltaTime;

                    myForwardSpeed = Mathf.Clamp(myForwardSpeed, 0f, desiredSpeed);
                }
                // Slow down if our current speed is greater than our desired speed
                else if (TotalSpeed > desiredSpeed)
                {
                    myForwardSpeed = Mathf.Clamp(myForwardSpeed, 0f, desiredSpeed);
                }

                // While catching, while a human performs a queued pass, or while the player cannot
                // move, no new speeds are written, so ForwardSpeed and SideSpeed keep last frame's
                // values.
                if (!Player.PassCatchLogic.IsCatching)
                {
                    if (!Player.PassCatchLogic.IsPerformingQueuedPass || !Player.IsHuman)
                    {
                        if (Player.CanMove) // Protect us from people calling moveVector during special moves!
                        {
                            // The pathfinder may bend the straight direction around obstacles and
                            // return a scale below 1, which then caps speed at max speed times
                            // that scale.
                            float pathfindingSpeedScale = 1f;
                            Vector3 pathfindVector = distVec.normalized;
                            if (PathFindingEnabled)
                            {
                                SetupCollisionFlags();
                                PathFinding.UpdateMoveVectorForObstacles(pathfindVector, out pathfindVector, out pathfindingSpeedScale);
                            }

                            // Assigned through the MoveVector setter, so the state rules there
                            // decide whether the new direction is stored.
                            MoveVector = pathfindVector;
                            // Move the player forward
                            myForwardSpeed = Mathf.Min(Player.Attributes.GetMaxSpeed() * pathfindingSpeedScale, myForwardSpeed);

                            // If we're near our target and they're supposed to stop there, we do a slanted movement approach to square up with the target
                            if ((UsingFreeMovement && (myForwardSpeed < speedThresholdForForced || myForwardAnimatorSpeed < speedThresholdForForced)) || (nextToTarget && facingTarget && StopAtTarget) || (facingTarget && Urgency < MovementTunables.GetInstance().UrgencyAlreadySquaredUpFreeMovementThreshold) || (Urgency < MovementTunables.GetInstance().UrgencyFreeMovementThreshold))
                            {
                                // Free movement strafes toward the target while turning toward
                                // TargetFacingDirectionRadians; the short-term facing is pinned to
                                // the target facing so the animator does not turn toward the
                                // travel direction.
                                ForcingForwardMovement = false;
                                ShortTermTargetFacingDirectionRadians = TargetFacingDirectionRadians;
                                UpdateMoveSpeedsFreeMovement(myForwardSpeed);
                            }
                            else if (UsingFreeMovement && Vector3.Angle(MoveVector, Player.Forward) > MovementTunables.GetInstance().FreeMovementTargetFacingThreshold && myForwardSpeed >= speedThresholdForForced && myForwardAnimatorSpeed >= speedThresholdForForced) // if we want to free move and are far from the target, turn towards the target first
                            {
                                // A fast free-moving player whose travel direction is off by more
                                // than the facing threshold first turns toward the move direction.
                                ForcingForwardMovement = true;
                                UpdateMoveSpeedsFreeToForwardMovement(myForwardSpeed);
                            }
                            else
                            {
                                // Falling through to forward movement while free movement is on
                                // sets ForcingForwardMovement, which swaps the threshold used on
                                // the next frame.
                                if (UsingFreeMovement)
                                {
                                    ForcingForwardMovement = true;
                                }
                                UpdateMoveSpeedsForwardMovement(myForwardSpeed);
                            }
                        }
                    }
                }
            }
            else // we are at the desired target and don't want to move
            {
                // Speeds are zeroed at once, but the facing is released to
                // TargetFacingDirectionRadians only after the animator itself reports a stop, so a
                // turn does not start mid-stride.
                ForwardSpeed = 0f;
                SideSpeed = 0f;

                if (IsAnimatorStopped)
                {
                    ShortTermTargetFacingDirectionRadians = TargetFacingDirectionRadians;
                }
            }
        }

        public void OnAnimatorMove()
        {
            // Picks the transform source by case: a free human not in a tackle uses root motion,
            // IgnoreAnimationForMovement integrates the computed speeds, and everyone else uses
            // root motion. The human case is checked first, so it wins even when
            // IgnoreAnimationForMovement is set.
            Animator animator = Player.Animator.Animator;

            Vector3 updatedPosition = Vector3.zero;
            Quaternion updatedRotation = Quaternion.identity;

            if (Player.State == Player.PlayerState.Free && Player.IsHuman && !Player.TackleLogic.IsTackling && !Player.TackleLogic.IsBeingTackled)
            {
                updatedPosition = animator.rootPosition;
                updatedRotation = animator.rootRotation;

                if (PathFindingEnabled)
                {
                    // The pathfinder can shift the root-motion position before it is applied.
                    updatedPosition = PathFinding.GetPlayerWarpPosition(updatedPosition);
                }
            }
            else if (IgnoreAnimationForMovement)
            {
                updatedPosition = Player.Position;
                updatedRotation = animator.rootRotation;

                // Integrates s = v·t + ½·a·t² along MoveVector with no pathfinder correction; at 4
                // m/s, acceleration 2 and a 0.02 s frame the step is 0.08 + 0.0004 m.
                if (UseForcedAcceleration)
                {
                    updatedPosition += MoveVector * TotalSpeed * Player.DeltaTime + MoveVector * 0.5f * ForcedAcceleration * Player.DeltaTime * Player.DeltaTime;
                }
                else
                {
                    updatedPosition += MoveVector * TotalSpeed * Player.DeltaTime;
                }
            }
            else
            {
                updatedPosition = animator.rootPosition;
                updatedRotation = animator.rootRotation;

                if (PathFindingEnabled)
                {
                    updatedPosition = PathFinding.GetPlayerWarpPosition(updatedPosition);
                }
            }

            Player.SetPositionAndRotation(updatedPosition, updatedRotation);
        }

        public void SetDefensiveTargetAndAssessDelay(Vector3 defensiveTarget, Vector3 facingTarget)
        {
            // Signed difference in x, so the delay below can start only when the ball's x exceeds
            // the player's by more than the corridor threshold, not when it lies the other way.
            float distFromCentrePost = Player.Ball.Position.x - Position.x;

            DefensiveTunables.DifficultyDefenseTunables difficultyTunables = DefensiveTunables.GetInstance().GetDifficultyTunables(Player.Team.IsHumanControlled);
            // While a delay or slide is running, the new target only replaces DelayedTarget, so
            // the slide ends on the latest target without restarting the timer.
            if (TargetDelay > 0f || TargetInterpolationDelay > 0f)
            {
                DelayedTarget = defensiveTarget;
            }
            else if (distFromCentrePost > difficultyTunables.TargetDelayCorridorWidthThreshold && Extensions.DistXZ(Target, defensiveTarget) > difficultyTunables.TargetDelayDistanceThreshold)
            {
                // Both multipliers grow with how far the ball is outside the corridor: at twice
                // the threshold the configured min and max multipliers are doubled, and the
                // resulting times are then capped.
                float minMltiplier = distFromCentrePost / difficultyTunables.TargetDelayCorridorWidthThreshold * difficultyTunables.TargetDelayMinMultiplier;
                float maxMltiplier = distFromCentrePost / difficultyTunables.TargetDelayCorridorWidthThreshold * difficultyTunables.TargetDelayMaxMultiplier;

                float minDelay = Mathf.Min(difficultyTunables.TargetDelayMinTime * minMltiplier, difficultyTunables.TargetDelayMinCap);
                float maxDelay = Mathf.Min(difficultyTunables.TargetDelayMaxTime * maxMltiplier, difficultyTunables.TargetDelayMaxCap);

                // A delay starts only when the target jumps by more than the distance threshold,
                // and the facing target is not applied in this branch.
                TargetDelay = UnityEngine.Random.Range(minDelay, maxDelay);
                TargetInterpolationDelay = UnityEngine.Random.Range(difficultyTunables.TargetDelayInterpolationMinTime, difficultyTunables.TargetDelayInterpolationMaxTime);
                DelayedTarget = defensiveTarget;
            }
            else
            {
                // Without a delay, the target and facing apply immediately.
                Target = defensiveTarget;
                SetFaceTarget(facingTarget);
            }
        }

        /// <summary>
        /// Every range is chosen by the player's agility through Util.ScaleToRange with clamping,
        /// so agility outside the configured band uses the band's end values.
        /// </summary>
        public void ChooseReactionTime(bool isNearFormation = false)
        {
            int agility = Player.Attributes.Agility;


            DefensiveTunables.DifficultyDefenseTunables difficultyTunables = DefensiveTunables.GetInstance().GetDifficultyTunables(Player.Team.IsHumanControlled);
            float minTime = Util.ScaleToRange(agility,
                difficultyTunables.MinAgilityForReactionTime,
                difficultyTunables.MaxAgilityForReactionTime,
                difficultyTunables.MinReactionTimeMinAgility,
                difficultyTunables.MinReactionTimeMaxAgility, true);

            float maxTime = Util.ScaleToRange(agility,
                difficultyTunables.MinAgilityForReactionTime,
                difficultyTunables.MaxAgilityForReactionTime,
                difficultyTunables.MaxReactionTimeMinAgility,
                difficultyTunables.MaxReactionTimeMaxAgility, true);

            // Near a formation both reaction bounds are replaced with the formation set; the
            // low-urgency window below always uses the normal set.
            if (isNearFormation)
            {
                minTime = Util.ScaleToRange(agility,
                difficultyTunables.MinAgilityForReactionTimeNearFormation,
                difficultyTunables.MaxAgilityForReactionTimeNearFormation,
                difficultyTunables.MinReactionTimeMinAgilityNearFormation,
                difficultyTunables.MinReactionTimeMaxAgilityNearFormation, true);

                 maxTime = Util.ScaleToRange(agility,
                    difficultyTunables.MinAgilityForReactionTimeNearFormation,
                    difficultyTunables.MaxAgilityForReactionTimeNearFormation,
                    difficultyTunables.MaxReactionTimeMinAgilityNearFormation,
                    difficultyTunables.MaxReactionTimeMaxAgilityNearFormation, true);
            }
            

            // Uniform random picks between the bounds give each player a different delay, and the
            // timers reset so the next wait starts from zero.
            ReactionTime = UnityEngine.Random.Range(minTime, maxTime);
            ReactionTimeCount = 0f;

            float minLowTime = Util.ScaleToRange(agility,
                difficultyTunables.MinAgilityForLowUrgencyTime,
                difficultyTunables.MaxAgilityForLowUrgencyTime,
                difficultyTunables.MinLowUrgencyTimeMinAgility,
                difficultyTunables.MinLowUrgencyTimeMaxAgility, true);

            float maxLowTime = Util.ScaleToRange(agility,
                difficultyTunables.MinAgilityForLowUrgencyTime,
                difficultyTunables.MaxAgilityForLowUrgencyTime,
                difficultyTunables.MaxLowUrgencyTimeMinAgility,
                difficultyTunables.MaxLowUrgencyTimeMaxAgility, true);

            LowUrgencyTime = UnityEngine.Random.Range(minLowTime, maxLowTime);
            LowUrgencyTimeCount = 0f;
        }

        /// <summary>
        /// Keeps the part of the target velocity along the current direction, clamped between 0 and
        /// the current speed, and moves from the target velocity toward that part by at most
        /// acceleration × deltaTime. With current (5,0,0), target (0,0,5) and a 2 m/s step
        /// allowance, the projection is zero and the result is (0,0,3).
        /// </summary>
        public Vector3 GetAccelerationLimitedVelocity(Vector3 currentVelocity, Vector3 targetVelocity, float deltaTime)
        {
            // Calculate how the max distance the velocity can change by based on acceleration and time
            float maxDeltaVelocity = GetModifiedAcceleration() * deltaTime;

            // Calculate the unit vector of the current velocity
            Vector3 currentUnitVelocity = currentVelocity.normalized;

            // Calculate the part of the velocity that is in the same direction as our current velocity
            Vector3 targetVelocityAlongCurrentUnitVelocity = currentUnitVelocity * Mathf.Clamp(Vector3.Dot(targetVelocity, currentUnitVelocity), 0f, currentVelocity.magnitude);

            // Find the position between the target velocity position along the current direction and the target velocity that is distance away
            return Vector3.MoveTowards(targetVelocity, targetVelocityAlongCurrentUnitVelocity, maxDeltaVelocity);
        }

        /// <summary>
        /// A random radius between agility-scaled bounds, stored in CloseEnoughPassline for the
        /// passline logic.
        /// </summary>
        public void ChooseCloseEnoughPasslineRadius()
        {
            int agility = Player.Attributes.Agility;

            PasslineTunables passlineTunables = PasslineTunables.GetInstance();
            float min = Util.ScaleToRange(agility,
                passlineTunables.MinAgilityRatingForCloseEnough,
                passlineTunables.MaxAgilityRatingForCloseEnough,
                passlineTunables.MinCloseEnoughRadiusMinAgility,
                passlineTunables.MinCloseEnoughRadiusMaxAgility, true);

            float max = Util.ScaleToRange(agility,
                passlineTunables.MinAgilityRatingForCloseEnough,
                passlineTunables.MaxAgilityRatingForCloseEnough,
                passlineTunables.MaxCloseEnoughRadiusMinAgility,
                passlineTunables.MaxCloseEnoughRadiusMaxAgility, true);

            CloseEnoughPassline = UnityEngine.Random.Range(min, max);
        }

        //Called after kick to help players get onside
        public IEnumerator SlowToStopAndWait()
        {
            // The stop point is chosen once along the current move direction at a random distance;
            // the loop then re-asserts it every frame, so for an AI player it never ends by itself
            // and the caller must stop it.
            StopAtTarget = true;
            Vector3 stopTarget = Position + MoveVector.normalized * UnityEngine.Random.Range(MovementTunables.GetInstance().SlowToStopMinDistance, MovementTunables.GetInstance().SlowToStopMaxDistance);
            while (true)
            {
                if (Player.IsHuman)
                {
                    yield break;
                }

                Target = stopTarget;
                yield return null;
            }
        }

        public IEnumerator MoveToLooseBall()
        {
            // Chases the ball's next bounce each frame and ends once within 0.1 m of the ball or
            // when someone holds it.
            while ((Player.Ball.Position - Position).magnitude > 0.1f && !Player.Ball.IsHeld)
            {
                Target = Player.Ball.GetNextBounce();
                StopAtTarget = true;
                yield return null;
            }
        }

        public void EnablePathfinding()
        {
            LevelOfPathfinding = PathfindingLevel.AvoidAll;
        }

        /// <summary>
        /// For each obstruction: when FlatEquals reports the target within PersonalSpace plus the
        /// obstruction's radius and TargetOffset is long enough, the target is pushed along
        /// TargetOffset with a growing multiplier until it is clear. When TargetOffset is too
        /// short, a random unit direction clamped to the given ranges is stored as the new offset
        /// for later calls.
        /// </summary>
        public void DetermineValidTarget(ref Vector3 currentTarget, float minXOffset, float maxXOffset, float minZOffset, float maxZOffset)
        {
            for (int i = 0; potentialObstacles != null && i < potentialObstacles.Count; ++i)
            {
                Obstruction item = potentialObstacles[i];
                if (object.ReferenceEquals(item, null))
                {
                    continue;
                }

                // The exclusion distance is recomputed per obstruction, so larger obstructions
                // push the target farther.
                float offset = PersonalSpace + item.Radius;
                // If the target is in an invalid position, choose a valid position instead
                if (currentTarget.FlatEquals(item.Position, offset) && TargetOffset.MagXZSqr() >= 0.1f)
                {
                    // The multiplier starts at 1 and grows by TargetOffsetMultiplierDelta each
                    // step, so the target moves out in whole offset steps rather than to the exact
                    // edge.
                    float multiplier = 1f;
                    Vector3 offsetTarget = currentTarget + TargetOffset * multiplier;
                    while (offsetTarget.FlatEquals(item.Position, offset))
                    {
                        multiplier += PathfindingTunables.GetInstance().TargetOffsetMultiplierDelta;
                        offsetTarget = currentTarget + TargetOffset * multiplier;
                    }
                    currentTarget = offsetTarget;
                }
                else if (TargetOffset.MagXZSqr() < 0.1f)
                {
                    // This branch runs whenever the offset is too short, whether or not this
                    // obstruction overlaps the target, and only stores the offset; the target
                    // itself is not moved here.
                    float angle = UnityEngine.Random.Range(0f, Mathf.PI * 2f);
                    Vector3 offset2 = Util.GetUnitVectorAtAngleFast(angle); // Save the random offset so we don't keep changing positions slightly every frame
                    // Clamping can shorten the vector: with z limited to [-1, 0], a direction
                    // pointing to +z ends with z = 0.
                    if (offset2.x < minXOffset)
                    {
                        offset2.x = minXOffset;
                    }
                    if (offset2.x > maxXOffset)
                    {
                        offset2.x = maxXOffset;
                    }
                    if (offset2.z < minZOffset)
                    {
                        offset2.z = minZOffset;
                    }
                    if (offset2.z > maxZOffset)
                    {
                        offset2.z = maxZOffset;
                    }
                    TargetOffset = offset2;
                }
            }
        }

        public void SetFaceTarget(Vector3 faceTarget)
        {
            SetFaceTarget(faceTarget, true);
        }

        /// <summary>
        /// A face point at the player's own XZ position leaves both facing angles unchanged.
        /// Without forceShortTerm only the long-term facing changes, so the animator keeps its
        /// current short-term heading.
        /// </summary>
        public void SetFaceTarget(Vector3 faceTarget, bool forceShortTerm)
        {
            Vector3 deltaVec = faceTarget - Player.Position;
            if (deltaVec.MagXZ() > 0)
            {
                float angle = Util.GetAngleOfVector(deltaVec);
                TargetFacingDirectionRadians = angle;

                if (forceShortTerm)
                {
                    ShortTermTargetFacingDirectionRadians = angle;
                }
            }
        }

        /// <summary>
        /// Has no yield, so the setup runs as soon as it is called and the returned
        /// ContinueMovement loop only waits for arrival; the same holds for the other setup methods
        /// that return a Continue* iterator.
        /// </summary>
        public IEnumerator MoveToPointAction(Vector3 target)
        {
            enablePathfindingOnMoveComplete = false;
            useLookTarget = false;

            LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;

            target.y = Position.y;
            UsingFreeMovement = false;
            Target = target;
            StopAtTarget = true;
            SetFaceTarget(target);
            return ContinueMovement();
        }


        /// <summary>
        /// StopAtTarget is false, so the loop ends on reaching CloseEnough while Update keeps the
        /// player moving past the target.
        /// </summary>
        public IEnumerator MoveToPointDontStop(Vector3 target)
        {
            enablePathfindingOnMoveComplete = false;
            useLookTarget = false;

            LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;

            target.y = Position.y;
            UsingFreeMovement = false;
            Target = target;
            StopAtTarget = false;
            SetFaceTarget(target);
            return ContinueMovement();
        }
        /// <summary>
        /// Each frame the target is the gap's midpoint, until no gap is available, the player has
        /// passed the midpoint in the attack direction, or the target is reached.
        /// </summary>
        public IEnumerator MoveThroughGap(Vector3 initialTarget)
        {
            useLookTarget = false;

            initialTarget.y = Position.y;
            UsingFreeMovement = false;
            Target = initialTarget;
            StopAtTarget = false;
            SetFaceTarget(Target);

            Defense.Gap gap = new Defense.Gap();
            Vector3 updatedTarget = initialTarget;
            float distanceFromGapAlongZ = 0f;
            bool isBetweenGapPosts = false;
            bool hasReachedTarget = false;
            while (!hasReachedTarget)
            {
                // The gap is re-queried every frame through the ref parameter, so a gap that
                // closes ends the run.
                if (!player.RunLogic.IsGapAvailable(ref gap))
                {
                    break;
                }
                else if (((player.Position.z - gap.MidPointOfGapZ) * player.TargetGoalDirection) > 0f)
                {
                    break;
                }


                distanceFromGapAlongZ = Mathf.Abs(gap.MidPointOfGapZ - player.Position.z);
                isBetweenGapPosts = player.Position.x > gap.NegativePost.x && player.Position.x < gap.PositivePost.x;
                
                // Within 5 m of the gap and between its posts, the target is pushed past the
                // midpoint so it stays 5 m ahead: 3 m short of the gap gives midpoint plus 2 m in
                // the attack direction.
                if (distanceFromGapAlongZ < 5f && isBetweenGapPosts)
                {
                    updatedTarget = new Vector3(gap.MidPointOfGapX, 0f, gap.MidPointOfGapZ + ((5f - distanceFromGapAlongZ) * player.TargetGoalDirection));
                }
                else
                {
                    updatedTarget = new Vector3(gap.MidPointOfGapX, 0f, gap.MidPointOfGapZ);    
                }

                Target = updatedTarget;
                SetFaceTarget(updatedTarget);


                // Arrival uses CloseEnough, so the looser stopped radius applies once the player
                // slows.
                hasReachedTarget = Player.Position.FlatEquals(updatedTarget, CloseEnough);

                yield return null;
            }
        }

        /// <summary>
        /// The player faces the move target while running and turns to faceTarget only after
        /// arrival; the coroutine ends when the facing angle matches according to EqualsFloat.
        /// </summary>
        public IEnumerator MoveToPointThenFaceTarget(Vector3 target, Vector3 faceTarget)
        {
            LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;

            target.y = Position.y;
            UsingFreeMovement = false;
            Target = target;
            StopAtTarget = true;
            SetFaceTarget(target);
            while (!Position.FlatEquals(Target, CloseEnough))
            {
                yield return null;
            }
            SetFaceTarget(faceTarget);
            // Waits on the Player's facing angle, so nothing here rotates the player; the turn
            // comes from the animator driven by the target facing.
            while (!FacingDirectionRadians.EqualsFloat(TargetFacingDirectionRadians))
            {
                yield return null;
            }
        }

        /// <summary>
        /// Free movement lets the player strafe while facing lookAt, which ContinueMovement
        /// re-applies every frame. It also turns on the player's unrestricted free movement, which
        /// this method does not turn off again.
        /// </summary>
        public IEnumerator MoveToPointFreeMovement(Vector3 target, Vector3 lookAt)
        {
            enablePathfindingOnMoveComplete = false;
            lookTarget = lookAt;
            useLookTarget = true;

            UsingFreeMovement = true;
            Player.UnrestrictedFreeMovement = true;

            LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;

            target.y = Position.y;
            Target = target;

            StopAtTarget = true;
            SetFaceTarget(lookAt);
            return ContinueMovement();
        }

        /// <summary>
        /// Target and facing are set together, and the loop ends only once the position is within
        /// CloseEnough and the facing matches.
        /// </summary>
        public IEnumerator FaceTargetThenMoveToPoint(Vector3 target, Vector3 lookAt)
        {
            LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;

            target.y = Position.y;
            UsingFreeMovement = false;
            Target = target;
            StopAtTarget = true;
            SetFaceTarget(lookAt);
            while (!Position.FlatEquals(Target, CloseEnough) || !FacingDirectionRadians.EqualsFloat(TargetFacingDirectionRadians))
            {
                yield return null;
            }
        }

        /// <summary>
        /// Avoids only non-player obstacles while moving, re-applies the face point each frame,
        /// snaps facing on arrival, and then sets AvoidAll whatever the level was before.
        /// </summary>
        public IEnumerator MoveToPointHighPriorityNoPathfinding(Vector3 target, Vector3 faceTarget)
        {
            LevelOfPathfinding = PathfindingLevel.AvoidNonplayer;

            target.y = Position.y;
            UsingFreeMovement = false;
            Target = target;
            StopAtTarget = true;
            SetFaceTarget(faceTarget);
            while (!Position.FlatEquals(Target, CloseEnough))
            {
                SetFaceTarget(faceTarget);
                yield return null;
            }
            FacingDirectionRadians = TargetFacingDirectionRadians;
            LevelOfPathfinding = PathfindingLevel.AvoidAll;
        }

        /// <summary>
        /// Unlike the method above, it restores the pathfinding level that was active on entry.
        /// </summary>
        public IEnumerator MoveToPointHighPriorityFreeNoPathfinding(Vector3 target, Vector3 faceTarget)
        {
            PathfindingLevel previousPathfindingSetting = LevelOfPathfinding;
            LevelOfPathfinding = PathfindingLevel.AvoidNonplayer;

            target.y = Position.y;
            UsingFreeMovement = true;
            Target = target;
            StopAtTarget = true;
            SetFaceTarget(faceTarget);
            while (!Position.FlatEquals(Target, CloseEnough))
            {
                SetFaceTarget(faceTarget);
                yield return null;
            }
            FacingDirectionRadians = TargetFacingDirectionRadians;
            LevelOfPathfinding = previousPathfindingSetting;
        }

        public IEnumerator MoveToPointNoCollisions(Vector3 target, Vector3 faceTarget)
        {
            // Records whether the player was at AvoidAll so that ContinueMovement can restore it
            // on arrival.
            enablePathfindingOnMoveComplete = LevelOfPathfinding == PathfindingLevel.AvoidAll;
            LevelOfPathfinding = PathfindingLevel.AvoidNonplayer;

            target.y = Position.y;
            lookTarget = faceTarget;
            useLookTarget = true;
            UsingFreeMovement = false;
            Target = target;
            StopAtTarget = true;
            SetFaceTarget(faceTarget);
            return ContinueMovement();
        }

        public IEnumerator MoveToPointNoCollisions(Vector3 target)
        {
            // Yields a TailCall wrapping the two-argument version, with the target used as its own
            // face point.
            yield return new TailCall(MoveToPointNoCollisions(target, target));
        }

        /// <summary>
        /// Faces the destination while moving and turns to faceTarget only after arrival, through
        /// ContinueMovementFaceAfterward.
        /// </summary>
        public IEnumerator MoveToPointThenFaceTargetNoCollisions(Vector3 target, Vector3 faceTarget)
        {
            enablePathfindingOnMoveComplete = LevelOfPathfinding == PathfindingLevel.AvoidAll;
            LevelOfPathfinding = PathfindingLevel.AvoidNonplayer;

            afterMovementFaceTarget = faceTarget;
            target.y = Position.y;
            UsingFreeMovement = false;
            Target = target;
            StopAtTarget = true;
            SetFaceTarget(target);
            return ContinueMovementFaceAfterward();
        }

        /// <summary>
        /// ContinueMovementTowardGoal may rewrite Target every frame while the player runs,
        /// steering around threats or toward the centre.
        /// </summary>
        public IEnumerator MoveToGoalOnBreak(Vector3 target)
        {
            enablePathfindingOnMoveComplete = false;
            useLookTarget = false;
            LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;

            target.y = Position.y;
            UsingFreeMovement = false;
            Target = target;
            StopAtTarget = true;

            SetFaceTarget(target);
            return ContinueMovementTowardGoal();
        }

        public IEnumerator MoveWhileLeavingOffTheBall(Vector3 target)
        {
            enablePathfindingOnMoveComplete = false;
            useLookTarget = false;
            LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;
            target.y = Position.y;
            UsingFreeMovement = false;
            Target = target;
            StopAtTarget = false;
            SetFaceTarget(target);

            // Prevent us from rejoining the passline while moving to the next passline spot
            Player.PasslineLogic.LeavePassline();
            // The player leaves the passline and then takes the best slot in the team's passline;
            // the time limit below ends the run even if the target is never reached.
            Player.Team.Passline.AddPlayerToBestSlot(Player);

            float timeToMove = OffTheBallTunables.GetInstance().TimeToContinueRunAfterPass;

            // A player who kicked the ball runs for the kick time limit instead of the pass time
            // limit.
            if (object.ReferenceEquals(Ball.KickedBy, Player))
            {
                timeToMove = OffTheBallTunables.GetInstance().TimeToContinueRunAfterKick;
            }

            return ContinueMovementWithTimeLimit(timeToMove);
        }

        public IEnumerator MoveForScissor()
        {
            // With no ball carrier there is nothing to loop around, so the scissor role is
            // released and the player returns to the passline.
            if (!Ball.IsHeld)
            {
                if (object.ReferenceEquals(Team.ScissorPlayer, Player))
                {
                    Team.ScissorPlayer = null;
                    Team.Passline.AddPlayerToBestSlot(Player);
                }
                yield break;
            }

            enablePathfindingOnMoveComplete = false;
            useLookTarget = false;
            LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;

            UsingFreeMovement = false;

            Vector3 offset = Vector3.zero;
            // x takes the side of the carrier relative to this player, with the tunable x as its
            // magnitude, and z points against the team's direction; the runner aims at carrier
            // position minus this offset.
            offset.x = OffTheBallTunables.GetInstance().ScissorTargetOffset.x * ((Ball.HoldingPlayer.Position.x - Position.x) / Mathf.Abs(Ball.HoldingPlayer.Position.x - Position.x));
            offset.z = OffTheBallTunables.GetInstance().ScissorTargetOffset.z * -Team.TargetDirection;

            Vector3 targetZone = Vector3.zero;
            Vector3 toTarget = Vector3.zero;
            Vector3 toTargetZ = Vector3.zero;

            // Records which side the run started on; it later decides the direction of the
            // sideways adjustments.
            float initialDirection = offset.x / Mathf.Abs(offset.x);
            float minDistanceToTarget = OffTheBallTunables.GetInstance().CloseEnoughToScissorTarget;
            bool hasReachedTarget = false;

            while (!hasReachedTarget && Ball.HoldingPlayer != null && object.ReferenceEquals(Team.ScissorPlayer, Player))
            {
                targetZone = Ball.HoldingPlayer.Position - offset;

                toTarget = targetZone - Player.Position;
                toTargetZ = new Vector3(Player.Position.x, 0f, targetZone.z) - Player.Position;
                float angleToTarget = Util.GetAngleBetweenVectors(toTargetZ, toTarget) * Mathf.Rad2Deg;
                // When the direct line is within MinAngleForScissorRunner of straight along z, or
                // the aim point lies on the starting side, x is moved to the player's x shifted
                // away from that side by sin(min angle) × the z distance. At 30° and 4 m that
                // shift is 2 m.
                if (angleToTarget < OffTheBallTunables.GetInstance().MinAngleForScissorRunner || ((targetZone.x - Player.Position.x) / initialDirection) > 0f)
                {
                    float sinToMinAngle = Mathf.Abs(Mathf.Sin(OffTheBallTunables.GetInstance().MinAngleForScissorRunner * Mathf.Deg2Rad));
                    float xOffsetToNewTarget = Mathf.Abs(sinToMinAngle * toTargetZ.z);

                    targetZone.x = Player.Position.x - (xOffsetToNewTarget * initialDirection);
                }

                Target = targetZone;
                StopAtTarget = false;

                // The run phase ends within CloseEnoughToScissorTarget, or earlier if the carrier
                // is lost or another player takes the scissor role.
                if (Extensions.DistXZSqr(Position, Target) <= minDistanceToTarget * minDistanceToTarget)
                {
                    hasReachedTarget = true;
                }

                yield return null;
            }

            float timeAtTarget = 0f;
            bool hasTimeElapsed = false;
            // For TimeToStayInPositionAfterScissor seconds the runner aims 5 m ahead in the goal
            // direction and sideways by sin(min angle) × 5 away from the starting side, recomputed
            // from its own position each frame.
            while (!hasTimeElapsed && Ball.HoldingPlayer != null && object.ReferenceEquals(Team.ScissorPlayer, Player))
            {
                timeAtTarget += Time.deltaTime;

                if (timeAtTarget >= OffTheBallTunables.GetInstance().TimeToStayInPositionAfterScissor)
                {
                    hasTimeElapsed = true;
                }
                else
                {
                    float sinToMinAngle = Mathf.Abs(Mathf.Sin(OffTheBallTunables.GetInstance().MinAngleForScissorRunner * Mathf.Deg2Rad));
                    float xOffsetToNewTarget = Mathf.Abs(sinToMinAngle * 5f);
                    targetZone = Player.Position;
                    targetZone.z += 5f * Player.TargetGoalDirection;
                    targetZone.x -= xOffsetToNewTarget * initialDirection;

                    Target = targetZone;
                    StopAtTarget = false;
                }

                yield return null;
            }

            // The role is released only if this player still holds it, so a role reassigned
            // meanwhile is left alone.
            if (object.ReferenceEquals(Team.ScissorPlayer, Player))
            {
                Team.ScissorPlayer = null;
                Team.Passline.AddPlayerToBestSlot(Player);
            }
        }

        /// <summary>
        /// Public so that setup methods can return it after storing afterMovementFaceTarget; it
        /// turns only after reaching CloseEnough.
        /// </summary>
        public IEnumerator ContinueMovementFaceAfterward()
        {
            while (!Position.FlatEquals(Target, CloseEnough))
            {
                yield return null;
            }

            SetFaceTarget(afterMovementFaceTarget);
            while (!FacingDirectionRadians.EqualsFloat(TargetFacingDirectionRadians))
            {
                yield return null;
            }
        }

        /// <summary>
        /// Waits on arrival within CloseEnough; the player keeps moving via Update, and this loop
        /// only refreshes the look target and restores pathfinding on completion.
        /// </summary>
        IEnumerator ContinueMovement()
        {
            while (!Player.Position.FlatEquals(Target, CloseEnough))
            {
                if (useLookTarget)
                {
                    SetFaceTarget(lookTarget);
                }
                yield return null;
            }
            if (enablePathfindingOnMoveComplete)
            {
                LevelOfPathfinding = PathfindingLevel.AvoidAll;
            }
        }

        /// <summary>
        /// Ends on arrival or after timeLimit seconds of Time.deltaTime, whichever comes first;
        /// with a 1.5 s limit the run stops after about 1.5 s even if far away.
        /// </summary>
        IEnumerator ContinueMovementWithTimeLimit(float timeLimit)
        {
            float timer = 0f;
            bool timeLimitReached = false;
            while (!Player.Position.FlatEquals(Target, CloseEnough) && !timeLimitReached)
            {
                if (useLookTarget)
                {
                    SetFaceTarget(lookTarget);
                }
                timer += Time.deltaTime;
                if (timer >= timeLimit)
                {
                    if (DebugFlags.GetInstance().MovementVerboseDebug)
                    {
                        Debug.Log("Reached time limit for moving to target");
                    }
                    timeLimitReached = true;
                }
                yield return null;
            }
            if (enablePathfindingOnMoveComplete)
            {
                LevelOfPathfinding = PathfindingLevel.AvoidAll;
            }
        }

        /// <summary>
        /// Each frame either steers away from threats or, with none found, drifts the target's x
        /// toward the centre line.
        /// </summary>
        IEnumerator ContinueMovementTowardGoal()
        {
            while (!Player.Position.FlatEquals(Target, CloseEnough))
            {
                if (!CheckForThreatsAndAdjustTarget())
                {
                    AdjustTargetTowardCentreOfGoal();
                }

                if (useLookTarget)
                {
                    SetFaceTarget(lookTarget);
                }
                yield return null;
            }
            if (enablePathfindingOnMoveComplete)
            {
                LevelOfPathfinding = PathfindingLevel.AvoidAll;
            }
        }

        /// <summary>
        /// Scans opponents once: one inside the immediate radius stops the scan and counts as an
        /// immediate threat, otherwise each opponent within the forward cone is marked as
        /// front-left or front-right. The target z is set past the goal line and x is shifted by
        /// one veer step.
        /// </summary>
        bool CheckForThreatsAndAdjustTarget()
        {
            float targetDepthIntoGoal = MovementTunables.GetInstance().TargetDepthIntoGoalOnBreakaway;
            // Sets a target depth past the goal line, signed by the player's goal direction.
            float targetZ = (FieldConstants.GoalLineZ + targetDepthIntoGoal) * player.TargetGoalDirection;
            float immediateThreatRadius = MovementTunables.GetInstance().ImmediateThreatRadiusOnBreakaway;
            float maxAngleForThreat = MovementTunables.GetInstance().MaxAngleForThreatOnBreakaway;
            float minDistanceFromTouchLine = MovementTunables.GetInstance().MinDistanceFromTouchLineOnBreakaway;
            float rateOfVeer = MovementTunables.GetInstance().RateOfVeerOnBreakaway;
            bool hasThreatInFrontLeft = false;
            bool hasThreatInFrontRight = false;
            bool hasImmediateThreat = false;
            bool hasAdjustedTarget = false;

            for (int i = 0; i < Player.Team.OtherTeam.Players.Length; ++i)
            {
                Player item = Player.Team.OtherTeam.Players[i];
                if (Extensions.DistXZSqr(item.Position, player.Position) <= immediateThreatRadius * immediateThreatRadius)
                {
                    hasImmediateThreat = true;
                    break;
                }
                float angleToItem = Util.GetAngleBetweenVectors(player.Forward, item.Position - player.Position) * Mathf.Rad2Deg;
                if (angleToItem <= maxAngleForThreat)
                {
                    // Left and right are relative to the attack direction: for a player attacking
                    // +z, an opponent with a smaller x is on the left.
                    if (((player.TargetGoalDirection > 0) && (item.Position.x < player.Position.x)) || ((player.TargetGoalDirection < 0) && (item.Position.x > player.Position.x)))
                    {
                        hasThreatInFrontLeft = true;
                    }
                    else
                    {
                        hasThreatInFrontRight = true;
                    }
                }
            }

            if (hasImmediateThreat || hasThreatInFrontLeft || hasThreatInFrontRight)
            {
                Vector3 adjustedTarget = Target;
                adjustedTarget.z = targetZ;

                // Threats on both sides, or one very close, move x one step toward the player's
                // own x; a single-sided threat moves x away from that side.
                if (hasImmediateThreat || (hasThreatInFrontLeft && hasThreatInFrontRight))
                {
                    if (adjustedTarget.x > player.Position.x)
                    {
                        adjustedTarget.x -= rateOfVeer;
                    }
                    else
                    {
                        adjustedTarget.x += rateOfVeer;
                    }
                }
                else if (hasThreatInFrontLeft)
                {
                    adjustedTarget.x += rateOfVeer;
                }
                else
                {
                    adjustedTarget.x -= rateOfVeer;
                }
                // The adjusted x is kept within ±MinDistanceFromTouchLineOnBreakaway.
                adjustedTarget.x = Mathf.Clamp(adjustedTarget.x, -minDistanceFromTouchLine, minDistanceFromTouchLine);
                Target = adjustedTarget;
                hasAdjustedTarget = true;
            }

            return hasAdjustedTarget;

        }
        /// <summary>
        /// Moves x toward zero by one veer step without crossing it: x = 0.3 with a step of 0.5
        /// gives -0.2, which the clamp turns into 0.
        /// </summary>
        void AdjustTargetTowardCentreOfGoal()
        {
            Vector3 adjustedTarget = Vector3.zero;
            float rateOfVeer = MovementTunables.GetInstance().RateOfVeerOnBreakaway;
            if (Mathf.Abs(Target.x) > 0)
            {
                adjustedTarget = Target;
                if (adjustedTarget.x > 0)
                {
                    adjustedTarget.x -= rateOfVeer;
                    adjustedTarget.x = Mathf.Clamp(adjustedTarget.x, 0f, adjustedTarget.x);
                }
                else
                {
                    adjustedTarget.x += rateOfVeer;
                    adjustedTarget.x = Mathf.Clamp(adjustedTarget.x, adjustedTarget.x, 0f);
                }
                Target = adjustedTarget;
            }
        }

        public IEnumerator GetOnside()
        {
            // Loops while the player is offside under the 10 m rule, offside outside open play, or
            // offside at a ruck during a ruck, and retargets every frame.
            while (Player.IsOffside10mRule || (Player.IsOffside && Player.Referee.State != Referee.GameState.OpenPlay) || (Player.RuckLogic.IsRuckOffside() && Player.Referee.State == Referee.GameState.Ruck))
            {
                float offsideZ = Player.Team.OffsideLine;
                Vector3 onsidePos = Position; //  behind their offside line
                // At a ruck, a player within the avoidance radius of the ruck's x is pushed out by
                // the full radius on its own side: with the ruck at 10, radius 3 and player at 11,
                // x becomes 14.
                if (Player.Referee.State == Referee.GameState.Ruck)
                {
                    float radius = PathfindingTunables.GetInstance().RuckAvoidanceRadius;
                    float posX = Ruck.GetInstance().RuckPosition.x;
                    if (onsidePos.x < posX + radius && onsidePos.x > posX - radius)
                    {
                        if (onsidePos.x >= posX)
                        {
                            onsidePos.x += radius;
                        }
                        else
                        {
                            onsidePos.x -= radius;
                        }
                    }
                }
                // The target sits one unit of the team's TargetDirection behind the offside line.
                onsidePos.z = offsideZ - Player.Team.TargetDirection;
                Vector3 target = onsidePos; // A target that won't be immediately infringed

                // The offset's z is zeroed and its random re-roll is limited to the side away from
                // the attack direction, so an obstruction push never moves the target back
                // offside.
                TargetOffset = new Vector3(TargetOffset.x, TargetOffset.y, 0f);
                float minZ = 0f;
                float maxZ = 0f;

                if(Player.TargetGoalDirection == 1)
                {
                    minZ = -1f;
                }
                else
                {
                    maxZ = 1f;
                }

                DetermineValidTarget(ref target, -1f, 1f, minZ, maxZ);

                Target = target;
                yield return null;
            }
        }

        /// <summary>
        /// The wall position keeps the player's current z, so the player moves only sideways until
        /// onside; the defensive delay logic decides when the target applies.
        /// </summary>
        public IEnumerator GetOnsideForwards()
        {
            UsingFreeMovement = true;
            Player.UnrestrictedFreeMovement = true;
            LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;

            StopAtTarget = true;
            while (Player.IsOffside)
            {
                Vector3 wallTarget = Player.Team.Defense.GetWallPosition(Player);

                wallTarget.z = Position.z;

                TargetOffset = new Vector3(TargetOffset.x, TargetOffset.y, 0f);

                float minZ = 0f;
                float maxZ = 0f;

                if(Player.TargetGoalDirection == 1)
                {
                    minZ = -1f;
                }
                else
                {
                    maxZ = 1f;
                }

                DetermineValidTarget(ref wallTarget, -1f, 1f, minZ, maxZ);
                SetDefensiveTargetAndAssessDelay(wallTarget, Player.Ball.Position);

                yield return null;
            }
        }

        public IEnumerator GetOnsideGuards()
        {
            UsingFreeMovement = true;
            Player.UnrestrictedFreeMovement = true;
            LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;

            // Target is rewritten with the player's y, which the Target setter then sets to 0.
            Vector3 target = Target;
            target.y = Position.y;
            Target = target;

            StopAtTarget = true;
            while (Player.IsOffside)
            {
                Vector3 guardTarget = Player.Team.Defense.GetGuardTarget(Player);
                Player mark = Player.Team.Defense.GetMarkee(Player);
                Vector3 facingTarget = mark != null ? mark.Position : Player.Ball.Position;
                // When the ball lies on the other side in z from the player's goal direction, the
                // player faces the ball instead of its mark; Mathf.Sign returns 1 for 0.
                if (Mathf.Sign(Player.Ball.Position.z - Position.z) != Mathf.Sign(Player.TargetGoalDirection))
                {
                    facingTarget = Player.Ball.Position;
                }
                // The guard target is moved onto the offside line itself in z.
                guardTarget.z = Player.Team.OffsideLine;

                TargetOffset = new Vector3(TargetOffset.x, TargetOffset.y, 0f);
                float minZ = 0f;
                float maxZ = 0f;

                if(Player.TargetGoalDirection == 1)
                {
                    minZ = -1f;
                }
                else
                {
                    maxZ = 1f;
                }

                DetermineValidTarget(ref guardTarget, -1f, 1f, minZ, maxZ);
                SetDefensiveTargetAndAssessDelay(guardTarget, facingTarget);

                yield return null;
            }
        }

        public IEnumerator GetOnsideFullback()
        {
            UsingFreeMovement = true;
            Player.UnrestrictedFreeMovement = true;
            LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;

            StopAtTarget = true;
            while (Player.IsOffside)
            {
                Vector3 fullbackPos = Player.Team.GetFullbackDefaultPosition();
                fullbackPos.z = Player.Team.OffsideLine;

                DetermineValidTarget(ref fullbackPos, -1f, 1f, -1f, 1f);
                Target = fullbackPos;
                Vector3 faceTarget = Player.Ball.Position;
                // DecelerationRadius (2.5) serves as the ball height above which the fullback
                // faces the next bounce; SetFaceTarget without forceShortTerm leaves the
                // short-term facing alone.
                if (Player.Ball.Position.y > DecelerationRadius)
                {
                    faceTarget = Player.Ball.GetNextBounce();
                }
                SetFaceTarget(faceTarget, false);

                yield return null;
            }
        }


        // Used to calculate where the player will be at the time in the physics tick that we will be re-targeting
        public Vector3 GetPositionAtTime(float time)
        {
            // A straight-line guess toward Target at ForwardSpeed, ignoring side speed and
            // acceleration; at the target the normalized vector is zero and the current position
            // is returned.
            Vector3 movePreview = (Target - Position).normalized * ForwardSpeed;
            Vector3 predictedPosition = Position + movePreview * time;
            return predictedPosition;
        }

        public bool IsAtLineUpPosition(Referee.GameState state, ref Vector3 refTarget)
        {
            Vector3 lineUpPosition = Player.Team.GetLineUpPosition(state, Player);

            // Are we already there?
            if (Position.FlatEquals(lineUpPosition, Player.MovementLogic.CloseEnough))
            {
                return true;
            }
            else
            {
                // On a miss the lineup position is written through the ref argument and stopping
                // is turned on, but Target itself is not set here.
                refTarget = lineUpPosition;
                Player.MovementLogic.StopAtTarget = true;
                return false;
            }
        }


        // Calculate how far a player will go in a time by using the animator's values for speed
        public float GetDistanceCoveredInTimeBasedOnAnimator(float intendedSpeed, float time)
        {
            // Starts from the animator's speed rather than the computed one, so the estimate
            // follows what the animation currently shows.
            float startingSpeed = AnimatorTotalSpeed;

            return GetDistanceCoveredInTime(intendedSpeed, startingSpeed, time);
        }
        // Calculate how far a player will go in a time by using the animator's values for speed
        public float GetDistanceCoveredInTimeBasedOnAnimator(float intendedSpeed, float time, out float finalSpeed)
        {
            float startingSpeed = AnimatorTotalSpeed;

            return GetDistanceCoveredInTime(intendedSpeed, startingSpeed, time, out finalSpeed);
        }

        // Calculate how far a player will go in a time by using their physics event value for speed
        public float GetDistanceCoveredInTime(float intendedSpeed, float time)
        {
            // Starts from TotalSpeed, the speed Update last computed.
            float startingSpeed = TotalSpeed;

            return GetDistanceCoveredInTime(intendedSpeed, startingSpeed, time);
        }

        /// <summary>
        /// Speeding up uses up to three acceleration phases split at PlateauStart and PlateauEnd
        /// times max speed; slowing uses the single animation deceleration. If those fractions were
        /// 0.25 and 0.75 with a max of 8, a start at 1 m/s passes thresholds 2 and 6, a start at 4
        /// only 6, and a start at 7 uses sprint acceleration throughout.
        /// </summary>
        private float GetDistanceCoveredInTime(float intendedSpeed, float totalSpeed, float time)
        {
            // If the player wants to go faster, calculate how far the player will go in our time frame, knowing that they can accelerate in increments
            if (intendedSpeed > totalSpeed)
            {
                int tempThresholdIndex = 0;
                int tempAccelerationIndex = 0;

                float playerAcceleration = Player.Attributes.GetAcceleration();
                // Each phase's acceleration is raised to at least
                // AnimationForwardSpeedMaxAcceleration.
                float initialAcceleration = Mathf.Max(playerAcceleration * MovementTunables.GetInstance().InitialAccelerationMultiplier, MovementTunables.GetInstance().AnimationForwardSpeedMaxAcceleration);
                float plateauAcceleration = Mathf.Max(playerAcceleration * MovementTunables.GetInstance().PlateauAccelerationMultiplier, MovementTunables.GetInstance().AnimationForwardSpeedMaxAcceleration);
                float sprintAcceleration = Mathf.Max(playerAcceleration * MovementTunables.GetInstance().SprintAccelerationMultiplier, MovementTunables.GetInstance().AnimationForwardSpeedMaxAcceleration);
                float initialSpeed = totalSpeed;
                float plateauStart = MovementTunables.GetInstance().PlateauStart * Player.Attributes.GetMaxSpeed();
                float plateauEnd = MovementTunables.GetInstance().PlateauEnd * Player.Attributes.GetMaxSpeed();

                if (totalSpeed > plateauEnd)
                {
                    return Util.GetDistanceCoveredInTime(initialSpeed, intendedSpeed, sprintAcceleration, time);
                }

                float currentAcceleration = plateauAcceleration;
                // Below the plateau the first phase uses the initial acceleration and the plateau
                // threshold is queued; the sprint threshold is always queued, and the index passes
                // the count filled.
                if (totalSpeed < plateauStart)
                {
                    tempSpeedThresholds[tempThresholdIndex++] = plateauStart;
                    tempAccelerations[tempAccelerationIndex++] = plateauAcceleration;
                    currentAcceleration = initialAcceleration;
                }
                tempSpeedThresholds[tempThresholdIndex++] = plateauEnd;
                tempAccelerations[tempAccelerationIndex++] = sprintAcceleration;
                return Util.GetDistanceCoveredInTime(initialSpeed, intendedSpeed, tempSpeedThresholds, currentAcceleration, tempAccelerations, time, tempThresholdIndex);
            }
            // When intendedSpeed is not above the current speed, this value is used as the
            // deceleration rate.
            float desiredSpeed = MovementTunables.GetInstance().AnimationForwardSpeedDeceleration;
            return Util.GetDistanceCoveredInTime(totalSpeed, intendedSpeed, desiredSpeed, time);
        }
        /// <summary>
        /// Same phase setup as the overload above, but also returns the speed reached at the end of
        /// the time.
        /// </summary>
        private float GetDistanceCoveredInTime(float intendedSpeed, float totalSpeed, float time, out float finalSpeed)
        {
            // If the player wants to go faster, calculate how far the player will go in our time frame, knowing that they can accelerate in increments
            if (intendedSpeed > totalSpeed)
            {
                int tempThresholdIndex = 0;
                int tempAccelerationIndex = 0;

                float playerAcceleration = Player.Attributes.GetAcceleration();
                float initialAcceleration = Mathf.Max(playerAcceleration * MovementTunables.GetInstance().InitialAccelerationMultiplier, MovementTunables.GetInstance().AnimationForwardSpeedMaxAcceleration);
                float plateauAcceleration = Mathf.Max(playerAcceleration * MovementTunables.GetInstance().PlateauAccelerationMultiplier, MovementTunables.GetInstance().AnimationForwardSpeedMaxAcceleration);
                float sprintAcceleration = Mathf.Max(playerAcceleration * MovementTunables.GetInstance().SprintAccelerationMultiplier, MovementTunables.GetInstance().AnimationForwardSpeedMaxAcceleration);
                float initialSpeed = totalSpeed;
                float plateauStart = MovementTunables.GetInstance().PlateauStart * Player.Attributes.GetMaxSpeed();
                float plateauEnd = MovementTunables.GetInstance().PlateauEnd * Player.Attributes.GetMaxSpeed();

                if (totalSpeed > plateauEnd)
                {
                    return Util.GetDistanceCoveredInTime(initialSpeed, intendedSpeed, sprintAcceleration, time, out finalSpeed);
                }

                float currentAcceleration = plateauAcceleration;
                if (totalSpeed < plateauStart)
                {
                    tempSpeedThresholds[tempThresholdIndex++] = plateauStart;
                    tempAccelerations[tempAccelerationIndex++] = plateauAcceleration;
                    currentAcceleration = initialAcceleration;
                }
                tempSpeedThresholds[tempThresholdIndex++] = plateauEnd;
                tempAccelerations[tempAccelerationIndex++] = sprintAcceleration;
                return Util.GetDistanceCoveredInTime(initialSpeed, intendedSpeed, tempSpeedThresholds, currentAcceleration, tempAccelerations, time, tempThresholdIndex, out finalSpeed);
            }
            float decelerationRate = MovementTunables.GetInstance().AnimationForwardSpeedDeceleration;
            return Util.GetDistanceCoveredInTime(totalSpeed, intendedSpeed, decelerationRate, time, out finalSpeed);
        }

        // Calculate how long a player will take to go a distance based on their current speed
        public float GetTimeToCoverDistance(float intendedSpeed, float distance)
        {
            // If the player wants to go faster, calculate how far the player will go in our time frame, knowing that they can accelerate in increments
            if (intendedSpeed > TotalSpeed)
            {
                // Mirrors the distance estimate, but solves for the time to cover distance
                // starting from TotalSpeed.
                int tempThresholdIndex = 0;
                int tempAccelerationIndex = 0;

                float playerAcceleration = Player.Attributes.GetAcceleration();
                float initialAcceleration = Mathf.Max(playerAcceleration * MovementTunables.GetInstance().InitialAccelerationMultiplier, MovementTunables.GetInstance().AnimationForwardSpeedMaxAcceleration);
                float plateauAcceleration = Mathf.Max(playerAcceleration * MovementTunables.GetInstance().PlateauAccelerationMultiplier, MovementTunables.GetInstance().AnimationForwardSpeedMaxAcceleration);
                float sprintAcceleration = Mathf.Max(playerAcceleration * MovementTunables.GetInstance().SprintAccelerationMultiplier, MovementTunables.GetInstance().AnimationForwardSpeedMaxAcceleration);
                float initialSpeed = TotalSpeed;
                float plateauStart = MovementTunables.GetInstance().PlateauStart * Player.Attributes.GetMaxSpeed();
                float plateauEnd = MovementTunables.GetInstance().PlateauEnd * Player.Attributes.GetMaxSpeed();

                if (TotalSpeed > plateauEnd)
                {
                    return Util.GetTimeToCoverDistance(initialSpeed, intendedSpeed, sprintAcceleration, distance);
                }

                float currentAcceleration = plateauAcceleration;
                if (TotalSpeed < plateauStart)
                {
                    tempSpeedThresholds[tempThresholdIndex++] = plateauStart;
                    tempAccelerations[tempAccelerationIndex++] = plateauAcceleration;
                    currentAcceleration = initialAcceleration;
                }
                tempSpeedThresholds[tempThresholdIndex++] = plateauEnd;
                tempAccelerations[tempAccelerationIndex++] = sprintAcceleration;
                return Util.GetTimeToCoverDistance(initialSpeed, intendedSpeed, tempSpeedThresholds, currentAcceleration, tempAccelerations, distance, tempThresholdIndex);
            }
            float decelerationRate = MovementTunables.GetInstance().AnimationForwardSpeedDeceleration;
            return Util.GetTimeToCoverDistance(TotalSpeed, intendedSpeed, decelerationRate, distance);
        }

        public float GetDistanceCoveredInTimeLinearAcceleration(float intendedSpeed, float acceleration, float time)
        {
            // Uses the measured average speed and one caller-given acceleration; slowing down
            // still uses the animation deceleration.
            if (intendedSpeed > Player.ActualAverageSpeed)
            {
                return Util.GetDistanceCoveredInTime(Player.ActualAverageSpeed, intendedSpeed, acceleration, time);
            }

            float decelerationRate = MovementTunables.GetInstance().AnimationForwardSpeedDeceleration;
            return Util.GetDistanceCoveredInTime(Player.ActualAverageSpeed, intendedSpeed, decelerationRate, time);
        }

        public float GetDistanceCoveredInTimeLinearAcceleration(float intendedSpeed, float acceleration, float time, out float finalSpeed)
        {
            if (intendedSpeed > Player.ActualAverageSpeed)
            {
                return Util.GetDistanceCoveredInTime(Player.ActualAverageSpeed, intendedSpeed, acceleration, time, out finalSpeed);
            }

            float decelerationRate = MovementTunables.GetInstance().AnimationForwardSpeedDeceleration;
            return Util.GetDistanceCoveredInTime(Player.ActualAverageSpeed, intendedSpeed, decelerationRate, time, out finalSpeed);
        }

        /// <summary>
        /// Assumes a start from rest, whatever the player's current speed.
        /// </summary>
        public float GetDistanceCoveredInTimeFromStoppedLinearAcceleration(float intendedSpeed, float acceleration, float time)
        {
            return Util.GetDistanceCoveredInTime(0f, intendedSpeed, acceleration, time);
        }

        public float GetDistanceCoveredInTimeFromStoppedLinearAcceleration(float intendedSpeed, float acceleration, float time, out float finalSpeed)
        {
            return Util.GetDistanceCoveredInTime(0f, intendedSpeed, acceleration, time, out finalSpeed);
        }

        /// <summary>
        /// Picks one multiplier by the fraction of max speed: below PlateauStart initial, up to
        /// PlateauEnd plateau, above that sprint. Unlike the estimators, no floor is applied here.
        /// </summary>
        public float GetModifiedAcceleration()
        {
            float acceleration = Player.Attributes.GetAcceleration();

            // A max speed of 0 gives a ratio of 0 and so the initial multiplier, which avoids
            // dividing by zero.
            float ratioOfMax = Player.Attributes.GetMaxSpeed() > 0 ? TotalSpeed / Player.Attributes.GetMaxSpeed() : 0;
            if (ratioOfMax < MovementTunables.GetInstance().PlateauStart)
            {
                acceleration *= MovementTunables.GetInstance().InitialAccelerationMultiplier;
            }
            else if (ratioOfMax <= MovementTunables.GetInstance().PlateauEnd)
            {
                acceleration *= MovementTunables.GetInstance().PlateauAccelerationMultiplier;
            }
            else
            {
                acceleration *= MovementTunables.GetInstance().SprintAccelerationMultiplier;
            }

            // A player one slot from the passline head gets the first-option boost, unless it is
            // the intended catcher of the current pass.
            if (Ball.PassInfo == null || Ball.PassInfo.IntendedCatcher != Player)
            {
                int passlineIndex = Team.Passline.GetPasslinePlayerIndex(Player);
                if (passlineIndex >= 0)
                {
                    int difference = Mathf.Abs(Team.Passline.HeadIndex - passlineIndex);
                    if (difference == 1)
                    {
                        acceleration *= PasslineTunables.GetInstance().FirstOptionAccelerationMultiplier;
                    }
                }
            }

            return acceleration;
        }

        /// <summary>
        /// Splits totalSpeed along Player.Forward and the perpendicular direction toward
        /// MoveVector, then signs each part. Facing +z and moving toward +x gives forward 0 and
        /// side +totalSpeed.
        /// </summary>
        public void DecomposeMovementAndSetMovementSpeeds(float totalSpeed)
        {
            Vector3 normal = Player.Forward;
            Vector3 tangent = MoveVector;
            // OrthoNormalize makes tangent perpendicular to forward, so the two projections split
            // MoveVector into forward and sideways parts.
            Vector3.OrthoNormalize(ref normal, ref tangent);

            Vector3 forwardNormal = Vector3.Project(MoveVector, normal);
            Vector3 sideTangent = Vector3.Project(MoveVector, tangent);

            float tempForwardSpeed = forwardNormal.magnitude * totalSpeed;
            float tempSideSpeed = sideTangent.magnitude * totalSpeed;

            // The forward sign comes from the dot product; the side sign comes from the 2D cross
            // term, so positive side speed is to the player's +x when facing +z.
            tempForwardSpeed *= Mathf.Sign(Vector3.Dot(Player.Forward, forwardNormal));
            tempSideSpeed *= Mathf.Sign(Player.Forward.x * -sideTangent.z + Player.Forward.z * sideTangent.x);

            ForwardSpeed = tempForwardSpeed;
            SideSpeed = tempSideSpeed;

            // Without unrestricted free movement, forward speed is clamped by MaxSideSpeed too,
            // not just side speed.
            if (!Player.UnrestrictedFreeMovement)
            {
                ForwardSpeed = Mathf.Clamp(ForwardSpeed, -MaxSideSpeed, MaxSideSpeed);
                SideSpeed = Mathf.Clamp(SideSpeed, -MaxSideSpeed, MaxSideSpeed);
            }
        }

        /// <summary>
        /// Turns toward the target facing unless the call is toForward.
        /// </summary>
        public void UpdateMoveSpeedsFreeMovement(float totalSpeed)
        {
            UpdateMoveSpeedsFreeMovement(totalSpeed, false);
        }

        // Handles cases of turning and standing still
        public void UpdateMoveSpeedsFreeMovement(float totalSpeed, bool toForward)
        {
            // The speed is capped by the global PlayerMaxSpeed tunable, not the player's own max
            // speed.
            float maxSpeed = MovementTunables.GetInstance().PlayerMaxSpeed;
            if (Mathf.Abs(totalSpeed) > maxSpeed)
            {
                totalSpeed = Mathf.Clamp(totalSpeed, -maxSpeed, maxSpeed);
            }

            // Rotation is left to the animator while it is in or entering a turn state, and is
            // skipped when called from the free-to-forward path.
            if (!Player.Animator.IsInTurnState() &&
                !Player.Animator.IsTransitioningToTurnState() &&
                !toForward)
            {
                float playerAngle = Util.GetAngleOfVector(Player.Forward);
                float angleToRotate = Util.NormalizeAngleRadiansPiMinusPi(TargetFacingDirectionRadians - playerAngle);

                // Turns at FreeToForwardAngularSpeed and snaps when the step would overshoot: 0.1
                // rad left at 3 rad/s over 0.05 s is a 0.15 step, so the facing snaps to the
                // target.
                if (!angleToRotate.EqualsFloat(0.0f))
                {
                    float angularSpeed = Mathf.Sign(angleToRotate) * MovementTunables.GetInstance().FreeToForwardAngularSpeed;
                    float rotationThisFrame = angularSpeed * Player.DeltaTime;

                    // If the angle overshoots our target, clamp it to the target
                    if (Mathf.Abs(rotationThisFrame) > Mathf.Abs(angleToRotate))
                    {
                        FacingDirectionRadians = TargetFacingDirectionRadians;
                    }
                    else
                    {
                        FacingDirectionRadians += rotationThisFrame;
                    }

                    ShortTermTargetFacingDirectionRadians = FacingDirectionRadians;
                }
            }

            DecomposeMovementAndSetMovementSpeeds(totalSpeed);
        }

        /// <summary>
        /// Rotates one fixed step toward MoveVector per call without an overshoot clamp; Update
        /// leaves this branch once the angle falls below FreeMovementTargetFacingThreshold.
        /// </summary>
        public void UpdateMoveSpeedsFreeToForwardMovement(float totalSpeed)
        {
            // We want to turn to our next target first and then move forwards, so check if we're turning or not
            if (!Player.Animator.IsInTurnState() && !Player.Animator.IsTransitioningToTurnState())
            {
                // The shortest turn comes from normalizing the difference to -π..π.
                float playerAngle = Util.GetAngleOfVector(Player.Forward);
                float targetAngle = Util.GetAngleOfVector(MoveVector);
                float angleToRotate = Util.NormalizeAngleRadiansPiMinusPi(targetAngle - playerAngle);

                float angularSpeed = Mathf.Sign(angleToRotate) * MovementTunables.GetInstance().FreeToForwardAngularSpeed;
                float rotationThisFrame = angularSpeed * Player.DeltaTime;
                // Setting the target facing to the new angle stops the free-movement turn from
                // steering elsewhere; passing toForward also skips that second rotation.
                FacingDirectionRadians = FacingDirectionRadians + rotationThisFrame;
                TargetFacingDirectionRadians = FacingDirectionRadians;
                ShortTermTargetFacingDirectionRadians = FacingDirectionRadians;

                // Don't worry about side speed since we'll be facing the correct vector soon
                UpdateMoveSpeedsFreeMovement(totalSpeed, true);
            }
            else
            {
                // During an animator turn the player simply moves forward at full speed.
                UpdateMoveSpeedsForwardMovement(totalSpeed);
            }
        }

        /// <summary>
        /// All speed goes forward with none sideways, capped by the global max.
        /// </summary>
        public void UpdateMoveSpeedsForwardMovement(float totalSpeed)
        {
            float maxSpeed = MovementTunables.GetInstance().PlayerMaxSpeed;
            if (Mathf.Abs(totalSpeed) > maxSpeed)
            {
                totalSpeed = Mathf.Clamp(totalSpeed, -maxSpeed, maxSpeed);
            }

            // A moving player's short-term facing follows the travel direction; a stopped one
            // falls back to the target facing.
            SideSpeed = 0f;
            ForwardSpeed = totalSpeed;

            // Update short term target facing direction to give the player more time to change direction later if required
            ShortTermTargetFacingDirectionRadians = totalSpeed > 0 ? Util.GetAngleOfVector(MoveVector) : TargetFacingDirectionRadians;
        }

        /// <summary>
        /// The prediction helpers below move along MoveVector, or a given direction, in a straight
        /// line. They differ in speed source: TotalSpeed here, the animator's speed in
        /// PredictPosition, and Player.ActualAverageSpeed in the ActualSpeed variants.
        /// </summary>
        public Vector3 PredictPositionIgnoreAnimation(float time)
        {
            float totalSpeed = TotalSpeed;

            return PredictPositionWithFixedSpeed(time, totalSpeed);
        }

        public Vector3 PredictPosition(float time)
        {
            float totalSpeed = AnimatorTotalSpeed;

            return PredictPositionWithFixedSpeed(time, totalSpeed);
        }

        public Vector3 PredictPosition(float time, Vector3 moveVector)
        {
            float totalSpeed = AnimatorTotalSpeed;

            return PredictPositionWithFixedSpeed(time, totalSpeed, moveVector);
        }

        // Predict with acceleration
        public Vector3 PredictPositionWithAcceleration(float time)
        {
            // When the desired speed differs from the animator's speed, the distance is estimated
            // with acceleration starting from TotalSpeed; otherwise a constant animator speed is
            // used.
            if (!DesiredSpeed.EqualsFloat(AnimatorTotalSpeed))
            {
                float distanceCovered = GetDistanceCoveredInTime(DesiredSpeed, time);
                return Position + MoveVector * distanceCovered;
            }

            return PredictPosition(time);
        }

        // Predict with acceleration
        public Vector3 PredictPositionWithAcceleration(float time, Vector3 moveVector)
        {
            if (!DesiredSpeed.EqualsFloat(AnimatorTotalSpeed))
            {
                float distanceCovered = GetDistanceCoveredInTime(DesiredSpeed, time);
                return Position + moveVector * distanceCovered;
            }

            return PredictPosition(time, moveVector);
        }

        // Predict with acceleration using the actual speed and a maximum speed
        public Vector3 PredictPositionActualSpeedLinearAcceleration(float time, float maxSpeed, float acceleration)
        {
            // Below maxSpeed the player accelerates from its measured speed; at or above it the
            // measured speed is held constant, even if it exceeds maxSpeed.
            float averageSpeed = Player.ActualAverageSpeed;

            if (Player.ActualAverageSpeed < maxSpeed)
            {
                float distanceCovered = GetDistanceCoveredInTimeLinearAcceleration(maxSpeed, acceleration, time);
                return Position + MoveVector * distanceCovered;
            }

            return PredictPositionWithFixedSpeed(time, averageSpeed);
        }

        // Predict with acceleration using the actual speed and a maximum speed
        public Vector3 PredictPositionActualSpeedLinearAcceleration(float time, float maxSpeed, float acceleration, Vector3 moveVector)
        {
            float averageSpeed = Player.ActualAverageSpeed;

            if (Player.ActualAverageSpeed < maxSpeed)
            {
                float distanceCovered = GetDistanceCoveredInTimeLinearAcceleration(maxSpeed, acceleration, time);
                return Position + moveVector * distanceCovered;
            }

            return PredictPositionWithFixedSpeed(time, averageSpeed, moveVector);
        }

        // Predict with acceleration using the actual speed and a maximum speed, also outputs the final speed reached
        public Vector3 PredictPositionActualSpeedLinearAcceleration(float time, float maxSpeed, float acceleration, Vector3 moveVector, out float finalSpeed)
        {
            float averageSpeed = Player.ActualAverageSpeed;

            if (Player.ActualAverageSpeed < maxSpeed)
            {
                float distanceCovered = GetDistanceCoveredInTimeLinearAcceleration(maxSpeed, acceleration, time, out finalSpeed);
                return Position + moveVector * distanceCovered;
            }

            // At or above maxSpeed no acceleration is modelled, so the reported final speed is the
            // measured speed.
            finalSpeed = averageSpeed;
            return PredictPositionWithFixedSpeed(time, averageSpeed, moveVector);
        }


        // Predict with acceleration using the actual speed and a maximum speed
        public Vector3 PredictPositionFromStoppedLinearAcceleration(float time, float maxSpeed, float acceleration)
        {
            // This overload moves along Player.Forward, the way a player starting from rest would
            // set off.
            float distanceCovered = GetDistanceCoveredInTimeFromStoppedLinearAcceleration(maxSpeed, acceleration, time);
            return Position + Player.Forward * distanceCovered;
        }

        // Predict with acceleration using the actual speed and a maximum speed
        public Vector3 PredictPositionFromStoppedLinearAcceleration(float time, float maxSpeed, float acceleration, Vector3 moveVector)
        {
            float distanceCovered = GetDistanceCoveredInTimeFromStoppedLinearAcceleration(maxSpeed, acceleration, time);
            return Position + moveVector * distanceCovered;
        }

        // Predict with acceleration using the actual speed and a maximum speed, also outputs the final speed reached
        public Vector3 PredictPositionFromStoppedLinearAcceleration(float time, float maxSpeed, float acceleration, Vector3 moveVector, out float finalSpeed)
        {
            float distanceCovered = GetDistanceCoveredInTimeFromStoppedLinearAcceleration(maxSpeed, acceleration, time, out finalSpeed);
            return Position + moveVector * distanceCovered;
        }

        public Vector3 PredictPositionActualSpeed(float time)
        {
            float averageSpeed = Player.ActualAverageSpeed;

            return PredictPositionWithFixedSpeed(time, averageSpeed);
        }

        public Vector3 PredictPositionActualSpeed(float time, Vector3 moveVector)
        {
            float averageSpeed = Player.ActualAverageSpeed;

            return PredictPositionWithFixedSpeed(time, averageSpeed, moveVector);
        }

        public Vector3 PredictPositionWithFixedSpeed(float time, float speed)
        {
            return PredictPositionWithFixedSpeed(time, speed, MoveVector);
        }

        /// <summary>
        /// Plain position + speed × time × direction; the direction is used as given, so a
        /// direction that is not unit length scales the distance.
        /// </summary>
        public Vector3 PredictPositionWithFixedSpeed(float time, float speed, Vector3 moveVector)
        {
            return Position + speed * time * moveVector;
        }

        public Vector3 PredictPositionActualSpeedWithAcceleration(float time)
        {
            float averageSpeed = Player.ActualAverageSpeed;
            // Compares the measured speed with DesiredSpeed, but the acceleration estimate then
            // starts from the animator's speed.
            if (!averageSpeed.EqualsFloat(DesiredSpeed))
            {
                float distanceCovered = GetDistanceCoveredInTimeBasedOnAnimator(DesiredSpeed, time);
                return Position + MoveVector * distanceCovered;
            }

            return PredictPositionActualSpeed(time);
        }

        public Vector3 PredictPositionActualSpeedWithAcceleration(float time, Vector3 moveVector)
        {
            float averageSpeed = Player.ActualAverageSpeed;
            if (!averageSpeed.EqualsFloat(DesiredSpeed))
            {
                float distanceCovered = GetDistanceCoveredInTimeBasedOnAnimator(DesiredSpeed, time);
                return Position + moveVector * distanceCovered;
            }

            return PredictPositionActualSpeed(time, moveVector);
        }

        public Vector3 PredictPositionActualSpeedWithAcceleration(float time, Vector3 moveVector, out float finalSpeed)
        {
            float averageSpeed = Player.ActualAverageSpeed;
            if (!averageSpeed.EqualsFloat(DesiredSpeed))
            {
                float distanceCovered = GetDistanceCoveredInTimeBasedOnAnimator(DesiredSpeed, time, out finalSpeed);
                return Position + moveVector * distanceCovered;
            }

            finalSpeed = averageSpeed;
            return PredictPositionActualSpeed(time, moveVector);
        }
    }
}
