/*
 * Chooses how a player gets a loose ball, either by a running or standing pickup, a catch of a
 * ball in the air, or a dive, and then moves the player and ball through that move frame by frame.
 * QueryPickupAnimation matches the tagged pickup animations against the player's normalized
 * forward speed and a projection of where the ball will be, then records the chosen animation,
 * speed, body target and contact time. PickupBall and PickupBallIfAble route that result to an
 * immediate hold, the IdlePickupBall coroutine or the RunToPickupBall coroutine, and the dive
 * coroutines start through InitiateDive. Each coroutine claims the ball through
 * Ball.WillBePickedUpByPlayer, sets the player's state and waits frame by frame until
 * ShouldHoldBall is set or the state changes. UpdatePickup counts down the shared timers and
 * OnAnimatorMove reads them to steer the player and ball, so Start must run before any query and
 * UpdatePickup must run every frame while a move is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PELRILOR.Rugby.AnimationTagging;
using PELRILOR.Rugby.GameEvents;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay  
{
    public class PickupLogic
    {
        /// <summary>
        /// Has several uses: it is the nominal speed of the standing pickup, the lowest allowed
        /// pickup speed, the horizontal ball speed above which the ball's path is projected, the
        /// contact time when no fallback tag exists, and the crossfade time in DiveOnBallForTry.
        /// </summary>
        private const float IDLE_VELOCITY = 0.1f;
        /// <summary>
        /// Marks "no animation chosen". QueryPickupAnimation returns it on failure, and
        /// RunToPickupBall exits at once when it receives it.
        /// </summary>
        private const int INVALID_ANIM_ID = -1;
        /// <summary>
        /// Largest distance the ball may be from the player during a standing pickup, after the
        /// idle tag's reach is subtracted. If the ball goes further, IdlePickupBall abandons the
        /// pickup.
        /// </summary>
        private const float IdlePickupSanityDistance = 4;

        private Player player;
        /// <summary>
        /// Set by BreakOutOfPickupForDive and checked on each frame of the RunToPickupBall loop,
        /// which either hands it to the player or drops it.
        /// </summary>
        private PlayerAction pendingDiveAction;

        /// <summary>
        /// Where the player should end up. RunToPickupBall sets it from the chosen avatar target
        /// and InitiateDive sets it to the projected ball point, and OnAnimatorMove steers or lerps
        /// the player toward it.
        /// </summary>
        private Vector3 targetPlayerLocation = Vector3.zero;
        /// <summary>
        /// Projected ball point that OnAnimatorMove lerps the ball toward. It is also the point
        /// that RunToPickupBall uses to decide between two players who both claim the ball.
        /// </summary>
        private Vector3 targetBallLocation = Vector3.zero;
        /// <summary>
        /// Only InitiateDive sets this, so the dive lerp in OnAnimatorMove always starts from where
        /// the player stood when the dive began.
        /// </summary>
        private Vector3 initialPlayerLocation = Vector3.zero;
        /// <summary>
        /// QueryPickupAnimation stores it flattened, while InitiateDive stores the raw ball
        /// position. The lerp keeps the ball's current height in either case.
        /// </summary>
        private Vector3 initialBallLocation = Vector3.zero;
        /// <summary>
        /// Facing captured by RunToPickupBall just before the player enters the PickupBall state.
        /// </summary>
        private Vector3 lockedForward = Vector3.zero;
        /// <summary>
        /// Scales how far the ball is projected along its velocity. For example, a ball at 10
        /// units/s with a contact time of 0.6 is projected 10 * 0.45 * 0.6 = 2.7 units ahead.
        /// </summary>
        private float ballSlowdownRate = 0.45f;
        /// <summary>
        /// Full length of the current approach. OnAnimatorMove divides timeRemaining by it to get
        /// how far through the approach the player is.
        /// </summary>
        private float targetTimeOffset;

        /// <summary>
        /// UpdatePickup only decrements it while it is positive, so it stops no lower than zero
        /// minus one frame's DeltaTime. Both the RunToPickupBall loop and CheckAndInterruptPickup
        /// compare it against small negative limits.
        /// </summary>
        private float timeRemaining;
        /// <summary>
        /// Time left during which a pending dive can still interrupt a running pickup. It starts at
        /// the chosen animation's diveBreakThreshold.
        /// </summary>
        private float diveThresholdTimer;

        /// <summary>
        /// Tag for the quick sprint scoop state, or null if the pickup tag list has no such state.
        /// QueryPickupAnimation's fallback branch works in both cases.
        /// </summary>
        IAnimationTag fallbackAnimationTag;
        /// <summary>
        /// Tag for the standing pickup state. IdlePickupBall reads its root offset and state hash
        /// without a null check.
        /// </summary>
        private IAnimationTag idlePickupTag;
        /// <summary>
        /// Keyed by animator state hash. Tags whose hash is not a key are ignored by
        /// QueryPickupAnimation.
        /// </summary>
        private Dictionary<int, PickupInfo> pickupInfoTable;

        /// <summary>
        /// Every animation tag filed under the pickup category. Their order decides which one wins
        /// when more than one matches.
        /// </summary>
        private List<IAnimationTag> pickupTags;
        /// <summary>
        /// Result of the public QueryPickupAnimation, which PickupBall consumes later.
        /// </summary>
        private PickupChoice pickupChoice;
        /// <summary>
        /// Set when a pickup or dive starts and cleared by FinalizePickupBall or
        /// FinalizeDiveOnBall. Other players' CanStartPickup and CanDiveOnBall read it to see
        /// whether this player is contesting the ball.
        /// </summary>
        private bool isTryingToGetBall;

        /// <summary>
        /// Tuning for one pickup animation. The speed fields are in normalized forward speed
        /// (ForwardSpeed divided by PlayerMaxSpeed), range is the largest allowed distance between
        /// ball and hand point, and diveBreakThreshold is the dive window in seconds.
        /// </summary>
        private struct PickupInfo
        {
            internal int animationId;
            internal float minSpeed;
            internal float maxSpeed;
            internal float nominalSpeed;
            internal float range;
            internal float diveBreakThreshold;
        }


        /// <summary>
        /// Holds the standing pickup state hash after initialization. The query matches against it
        /// to offer that tag as a wider-range fallback when the player is too fast for it.
        /// </summary>
        private int fallbackInfoId = INVALID_ANIM_ID;
        /// <summary>
        /// Hash of the quick sprint scoop. When it is chosen, RunToPickupBall forces the hold on
        /// the first loop pass instead of waiting for the animation.
        /// </summary>
        private int fallbackAnimationId = INVALID_ANIM_ID;
        /// <summary>
        /// Only creates empty containers. The table and tags stay unfilled until Start runs
        /// InitializePickups.
        /// </summary>
        public PickupLogic( Player player )
        {
            this.player = player;
            pickupInfoTable = new Dictionary<int, PickupInfo>();
            pickupChoice = new PickupChoice();
        }

        public void Start()
        {
            InitializePickups();
        }

        /// <summary>
        /// Drops the references held by this object and clears the table. After this, any query or
        /// pickup call will dereference null.
        /// </summary>
        public void OnDestroy()
        {
            player = null;
            pendingDiveAction = null;
            if ( pickupInfoTable != null )
            {
                pickupInfoTable.Clear();
                pickupInfoTable = null;
            }

            pickupChoice.OnDestroy();
            pickupChoice = null;
        }

        /// <summary>
        /// Calls to this method are removed at compile time unless the DEBUGBUILD symbol is
        /// defined, and the body is empty anyway.
        /// </summary>
        [Conditional("DEBUGBUILD")]
        public void Log( string s )
        {
        }

        /// <summary>
        /// Reads the pickup tags from the shared tag collection, finds the fallback and standing
        /// tags in that list, and fills the speed-band table. Tunables are read once here, so later
        /// changes to them have no effect until this method runs again.
        /// </summary>
        private void InitializePickups()
        {
            AnimationTagCollection atColl = AnimationTagCollection.instance;
            pickupTags = atColl.GetTagList( PlayerAnimator.PickupBall );
            fallbackInfoId = PlayerAnimator.PickupStandBHState;
            fallbackAnimationId = Animator.StringToHash( "Pickup.PickupScoopSprintQuick" );

            IEnumerable<IAnimationTag> feasibleTags = pickupTags.Where( t => t.StateHash == fallbackAnimationId );
            // Takes the first tag whose state hash matches, or null when the list has none.
            fallbackAnimationTag = ( feasibleTags != null && feasibleTags.Count() > 0 ) ? feasibleTags.First() : null;

            feasibleTags = pickupTags.Where( t => t.StateHash == PlayerAnimator.PickupStandBHState );
            idlePickupTag = ( feasibleTags != null && feasibleTags.Count() > 0 ) ? feasibleTags.First() : null;


            // Populate lookup table
            pickupInfoTable[ PlayerAnimator.PickupStandBHState ] = new PickupInfo
            {
                minSpeed = float.MinValue,
                maxSpeed = PickupTunables.GetInstance().PickupStandingMaxSpeed,
                nominalSpeed = IDLE_VELOCITY,
                range = PickupTunables.GetInstance().PickupHoldThreshold * 0.75f,
                animationId = PlayerAnimator.PickupStandBHState
            };
            // The four entries split normalized speed into bands: standing (up to
            // PickupStandingMaxSpeed), jog (up to 0.65), run (up to 0.75) and sprint (above that).
            // The lower bound is exclusive and the upper bound inclusive, so a speed of exactly
            // 0.65 counts as jog. The standing entry sets no diveBreakThreshold, so that value is
            // zero.
            pickupInfoTable[ PlayerAnimator.PickupScoopJogState ] = new PickupInfo
            {
                minSpeed = PickupTunables.GetInstance().PickupStandingMaxSpeed,
                maxSpeed = 0.65f,
                nominalSpeed = 0.5f,
                range = PickupTunables.GetInstance().PickupHoldThreshold * 0.75f,
                animationId = PlayerAnimator.PickupScoopJogState,
                diveBreakThreshold = 1.71f

            };
            // Reach grows with speed: standing and jog get 0.75 of PickupHoldThreshold, run gets
            // the full value and sprint gets 1.1 times it. With a threshold of 1.0 that gives
            // 0.75, 0.75, 1.0 and 1.1.
            pickupInfoTable[ PlayerAnimator.PickupScoopRunState ] = new PickupInfo
            {
                minSpeed = 0.65f,
                maxSpeed = 0.75f,
                nominalSpeed = 0.75f,
                range = PickupTunables.GetInstance().PickupHoldThreshold,
                animationId = PlayerAnimator.PickupScoopRunState,
                diveBreakThreshold = 0.37f
            };
            pickupInfoTable[ PlayerAnimator.PickupScoopSprintState ] = new PickupInfo
            {
                minSpeed = 0.75f,
                maxSpeed = float.MaxValue,
                nominalSpeed = 1,
                range = PickupTunables.GetInstance().PickupHoldThreshold * 1.1f,
                animationId = PlayerAnimator.PickupScoopSprintState,
                diveBreakThreshold = 0.26f
            };
        }

        /// <summary>
        /// Must be called before PickupBall, which reads only the stored choice. A failed query
        /// still overwrites the stored choice with the default values.
        /// </summary>
        public bool QueryPickupAnimation()
        {
            // Queries the animation logic to pick the appropriate
            // state and populated out parameters
            return QueryPickupAnimation( out pickupChoice.animId, out pickupChoice.animSpeed,
                out pickupChoice.targetTime, out pickupChoice.avatarTarget, out pickupChoice.tag,
                out pickupChoice.diveBreakThreshold );
        }

        /// <summary>
        /// Walks the pickup tags and keeps the first one whose speed band holds the current speed
        /// and whose warped hand point lands within range of the projected ball. If none fits, the
        /// standing tag may still qualify as a wider fallback. As side effects it writes
        /// initialBallLocation and targetBallLocation, which OnAnimatorMove uses later.
        /// </summary>
        private bool QueryPickupAnimation(out int animId, out float speed, out float targetTime, out Vector3 avatarTarget, out IAnimationTag animationTag, out float diveBreakThreshold)
        {
            // These defaults are what a failed query returns: an invalid id, zero speed and time,
            // and the player's own position as the target.
            speed = 0.0f;
            animId = INVALID_ANIM_ID;
            avatarTarget = player.Position;
            targetTime = 0.0f;
            animationTag = null;

            diveBreakThreshold = 0.0f;

            bool hasFoundAppropriatePickup = false;
            // Signed yaw of the move vector from world forward. The sign is taken from the x
            // component, so moving left gives a negative angle. It rotates each tag's root offset
            // onto the player's heading.
            float movementDirection_AngleToForward = Vector3.Angle( Vector3.forward, player.MovementLogic.MoveVector ) * Mathf.Sign( player.MovementLogic.MoveVector.x );
            float motionClamp = MovementTunables.GetInstance().PlayerMaxSpeed;
            // For example, a ForwardSpeed of 6 with a maximum of 8 gives 0.75, which falls in the
            // run band (0.65 to 0.75].
            float currentNormalizedMotion = player.MovementLogic.ForwardSpeed / motionClamp;
            // This is reassigned inside the loop and never reset. Later tags, and the final
            // targetBallLocation, use the last projection computed.
            Vector3 ballProjection = player.Ball.Position;


            initialBallLocation = ballProjection.Flattened();
            Vector3 ballVelocity = player.Ball.Velocity.Flattened();
            // Horizontal speed of the ball. When it is at or below IDLE_VELOCITY the ball is
            // treated as still and is not projected.
            float vMag = ballVelocity.MagXZ();
            Quaternion rotation_DirectionOfBallAtMe = Quaternion.Euler( new Vector3( 0, movementDirection_AngleToForward, 0 ) );
            // Once a tag has been chosen, later in-band tags are still evaluated and still assign
            // targetTime, but no other output is changed.
            for ( int idx = 0; idx < pickupTags.Count; idx++ )
            {
                IAnimationTag tag = pickupTags[idx];
                PickupInfo info;
                if ( pickupInfoTable.TryGetValue( tag.StateHash, out info ) )
                {

                    // The tag's root offset plus its transform position, flattened. Its length is
                    // the base reach radius before speed warping.
                    Vector3 rootPosition = ( tag.rootPosition + tag.Transform.position ).Flattened();
                    float radius = rootPosition.magnitude;
                    Vector3 pickupPosition = rotation_DirectionOfBallAtMe * tag.rootPosition.Flattened();

                    // If the motion speed is within the ranges of this animation
                    if ( currentNormalizedMotion > info.minSpeed && currentNormalizedMotion <= info.maxSpeed )
                    {
                        // The nominal pickup speed is always considered relative to the min/max clamps
                        //   on the move state
                        float pickupSpeed = Mathf.Clamp( info.nominalSpeed, info.minSpeed, info.maxSpeed );

                        // However, we never allow it set lower than the minimum locomotion idle speed
                        if ( pickupSpeed < IDLE_VELOCITY )
                        {
                            pickupSpeed = IDLE_VELOCITY;
                        }
                        // Scales the reach and timing by how fast the player is going compared
                        // with the animation's nominal speed. For example, in the run band at
                        // speed 0.7, the pickup speed is 0.75, so the warp is 0.7 / 0.75 ≈ 0.93
                        // and both the radius and the contact time shrink to about 93%.
                        float warpAmount = ( 1.0f / pickupSpeed ) * currentNormalizedMotion;
                        radius *= warpAmount;
                        pickupPosition = pickupPosition.normalized * radius;

                        // Project the path the ball will take
                        targetTime = tag.NormalizedTimeStamp * tag.Length * warpAmount;
                        if ( vMag > IDLE_VELOCITY )
                        {
                            // The projected distance uses the slowed ball speed over the contact
                            // time, along the ball's horizontal heading, starting from the ball's
                            // current position.
                            float scalarMagnitude = vMag * ballSlowdownRate * targetTime;
                            ballProjection = player.Ball.Position + ( ballVelocity.normalized * scalarMagnitude );
                        }

                        // If the ball position at the projected time-of-contact is within the version of our animation root where the ball would be
                        Vector3 potentialTargetBallPosition = ( player.Position + pickupPosition );
                        // Squared horizontal distance between the projected ball and the warped
                        // hand point, compared with the squared range so no square root is needed.
                        float distanceMagnitudeSquared = ( ballProjection - potentialTargetBallPosition ).MagXZSqr();
                        float rangeMagnitudeSquared = info.range * info.range;
                        if ( distanceMagnitudeSquared < rangeMagnitudeSquared )
                        {
                            // Rotate the arm reach vector to point at the ball at speed
                            float angleAmount = Vector3.Angle( tag.rootPosition.Flattened(), rootPosition );
                            Quaternion rotation_Relative_To_Ball_Target = Quaternion.Euler( new Vector3( 0, -angleAmount, 0 ) );
                            Vector3 vectorToBallTarget = ( ballProjection - player.Position ).Flattened();
                            Vector3 ballGrabPath = rotation_Relative_To_Ball_Target * vectorToBallTarget;

                            if ( !hasFoundAppropriatePickup )
                            {
                                animId = tag.StateHash;
                                speed = currentNormalizedMotion;
                                // Body target for the approach. RunToPickupBall later copies it
                                // into targetPlayerLocation.
                                avatarTarget = player.Position + ballGrabPath;
                                targetBallLocation = ballProjection.Flattened();

                                animationTag = tag;

                                diveBreakThreshold = info.diveBreakThreshold;


                                hasFoundAppropriatePickup = true;
                            }
                        }
                    }
                    else if ( tag.StateHash == fallbackInfoId && !hasFoundAppropriatePickup )
                    {
                        // Use the idle animation as a fallback
                        float distSqr = ( ballProjection - ( player.Position + pickupPosition ) ).sqrMagnitude;
                        // The fallback accepts 1.25 times the standing range. With a range of
                        // 0.75, that means distances under about 0.94. This check uses the full 3D
                        // squared length, so height counts too, unlike the horizontal check above.
                        float rangeMagnitudeSquared = 1.25f * 1.25f;
                        float rangeMagnitudeSquared2 = ( info.range * info.range ) * rangeMagnitudeSquared;
                        if ( distSqr < rangeMagnitudeSquared2 )
                        {

                            Vector3 ballGrabPath;
                            float angleAmount = 0;
                            // With no quick scoop tag, the player aims straight at the ball, the
                            // contact time is IDLE_VELOCITY, and the tag returned is null.
                            if ( fallbackAnimationTag == null )
                            {
                                rootPosition = ( ballProjection - player.Position ).Flattened();
                                pickupPosition = rootPosition;
                                targetTime = IDLE_VELOCITY;

                                ballGrabPath = ( ballProjection - player.Position ).Flattened();
                            }
                            else
                            {
                                // The fallback contact time is not warped by speed, unlike the
                                // band tags.
                                targetTime = fallbackAnimationTag.NormalizedTimeStamp * fallbackAnimationTag.Length;
                                if ( vMag > IDLE_VELOCITY )
                                {
                                    float scalarMagnitude = vMag * ballSlowdownRate * targetTime;
                                    ballProjection = player.Ball.Position + ( ballVelocity.normalized * scalarMagnitude );
                                }
                                ballGrabPath = ( ballProjection - player.Position ).Flattened();
                                // Keeps the quick scoop tag's reach direction but stretches it to
                                // the distance to the projected ball, before the hand-offset angle
                                // is measured.
                                Vector3 simulatedBallPosition_2 = fallbackAnimationTag.rootPosition.Flattened().normalized * ballGrabPath.magnitude;

                                rootPosition = ( simulatedBallPosition_2 + fallbackAnimationTag.Transform.position ).Flattened();
                                pickupPosition = rotation_DirectionOfBallAtMe * rootPosition.Flattened();
                                angleAmount = Vector3.Angle( simulatedBallPosition_2, rootPosition );
                            }
                            animationTag = fallbackAnimationTag;
                            // Rotate the arm reach vector to point at the ball at speed
                            Quaternion rotation_Relative_To_Ball_Target = Quaternion.Euler( new Vector3( 0, -angleAmount, 0 ) );
                            Vector3 ballGrabPath_2 = rotation_Relative_To_Ball_Target * ballGrabPath;

                            // The animation id is always the quick scoop hash here, even when its
                            // tag is null. That is the case RunToPickupBall turns into a forced
                            // hold.
                            animId = fallbackAnimationId;
                            speed = currentNormalizedMotion;
                            avatarTarget = player.Position + ballGrabPath_2;
                            targetBallLocation = ballProjection.Flattened();
                            hasFoundAppropriatePickup = true;
                        }
                    }
                }
            }

            // When nothing matched, the query still succeeds if the ball is within
            // PickupHoldThreshold horizontally. Setting targetTime to zero makes PickupBall and
            // PickupBallIfAble call HoldBallAfterPickup(true) at once, with animId left at -1.
            if ( !hasFoundAppropriatePickup )
            {
                hasFoundAppropriatePickup = player.Ball.Position.DistXZ( player.Position ) <= PickupTunables.GetInstance().PickupHoldThreshold;
                targetBallLocation = ballProjection.Flattened();
                targetTime = 0.0f;
            }

            return hasFoundAppropriatePickup;
        }

        /// <summary>
        /// True only when the player may start a pickup this frame. The first check covers the
        /// player's own blocking flags, and the later checks cover the ball and any other claimant.
        /// </summary>
        public bool CanStartPickup()
        {
            // Interruption barriers
            if ( player.KickLooseBall || player.PreventPickUps || player.IsInjured )
            {
                return false;
            }

            // ability barriers
            bool isBallHeld = player.Ball.IsHeld;
            // A ball whose KickedBy is this player counts as being kicked, so the last kicker
            // cannot pick it up while that field still names them.
            bool isBallBeingKicked = player.Ball.IsBeingKicked || player.Ball.KickedBy == player;

            float allowBufferTime = 15.0f;
            // The buffer is 15 frames' worth of the current DeltaTime. At 60 fps that is 15 / 60 =
            // 0.25 s after any kick.
            bool wasKickedTooRecently = ( player.Ball.KickedBy != null ) && ( player.Ball.TimeSinceKicked < allowBufferTime * player.DeltaTime );
            // Blocks a new pickup while a pickup animation is still playing but the player's state
            // has already left both pickup states.
            bool isInPickupState = player.Animator.IsInPickupState() && player.State!=Player.PlayerState.PickupBall && player.State!=Player.PlayerState.PickupBallStanding;
            // Another player who holds the claim and is actively trying, animating a pickup, or
            // diving blocks this one. A claimant who is doing none of these does not block.
            bool isBallBeingPickedUp = ( player.Ball.WillBePickedUpByPlayer != null ) && ( player.Ball.WillBePickedUpByPlayer != player ) && ( player.Ball.WillBePickedUpByPlayer.PickupLogic.isTryingToGetBall || player.Ball.WillBePickedUpByPlayer.Animator.IsInPickupState() || player.Ball.WillBePickedUpByPlayer.Animator.IsTransitioningToPickupState() || player.Ball.WillBePickedUpByPlayer.Animator.IsInDiveOnBallState() || player.Ball.WillBePickedUpByPlayer.Animator.IsTransitioningToDiveOnBallState() );
            // A player whose raw ForwardSpeed is above 1 in either direction uses
            // PickupStartThreshold, and a slower player uses PickupStandingThreshold.
            bool isDistanceToBallAcceptable = Mathf.Abs( player.MovementLogic.ForwardSpeed ) > 1 ? player.Ball.Position.DistXZ( player.Position ) <= PickupTunables.GetInstance().PickupStartThreshold : player.Ball.Position.DistXZ( player.Position ) <= PickupTunables.GetInstance().PickupStandingThreshold;
            // The height limit is never below 0.2, even if PickupBallLevel is tuned lower.
            bool isBallAppropriatelyLow = player.Ball.Position.y < Mathf.Max( 0.2f, PickupTunables.GetInstance().PickupBallLevel );
            bool isDoingOtherPickupStuff = player.Animator.IsInDiveOnBallState() || player.Animator.IsTransitioningToDiveOnBallState();

            return isBallHeld == false && isBallBeingKicked == false && wasKickedTooRecently == false && isInPickupState == false 
                && isBallBeingPickedUp == false && isDoingOtherPickupStuff == false && isDistanceToBallAcceptable && isBallAppropriatelyLow;
        }

        /// <summary>
        /// OnAnimatorMove calls this every frame the player is not diving, and a true result frees
        /// the player. The pickup ends once the timer is more than 0.1 s past zero or the ball is
        /// above PickupBallLevel.
        /// </summary>
        public bool CheckAndInterruptPickup()
        {
            const float minTimeAllowed = -0.1f;
            bool shouldBail = timeRemaining < minTimeAllowed;
            bool isBallHigh = player.Ball.Position.y > PickupTunables.GetInstance().PickupBallLevel;
            bool shouldInterrupt = shouldBail || isBallHigh;
            return shouldInterrupt;
        }

        /// <summary>
        /// Gives the ball to the player when forced, or when the ball is within PickupHoldThreshold
        /// of the right hand in 3D. It then clears the pass direction, frees the player and makes
        /// them head of the pass line.
        /// </summary>
        private void HoldBallAfterPickup( bool forcePickup )
        {
            if ( forcePickup || ( player.Ball.Position - player.RightHand.position ).magnitude < PickupTunables.GetInstance().PickupHoldThreshold )
            {
                player.HoldBall( false );
                player.Ball.LastPassDirection = PassCatchLogic.PassDirection.None;
                player.State = Player.PlayerState.Free;
                player.Team.Passline.SetHeadPlayer( player );
            }
        }

        /// <summary>
        /// Claims or contests the ball, turns on the chosen animation, sets the timers that
        /// OnAnimatorMove steers by, then loops each frame until the hold happens, the state
        /// changes or time runs out. The claim is released on exit.
        /// </summary>
        public IEnumerator RunToPickupBall( int animId, float speed, float targetTime, Vector3 pickupTargetRoot, IAnimationTag tag, float diveBreakThreshold )
        {
            if ( player.Ball.IsHeld )
            {
                yield break;
            }

            if ( animId == -1 )
            {
                yield break;
            }

            // When someone else already claims the ball, the player horizontally closer to this
            // player's projected ball point takes over. For example, if this player is 2 units
            // away (4 squared) and the claimant is 3 units away (9 squared), this player wins.
            if ( player.Ball.WillBePickedUpByPlayer == null )
            {
                player.Ball.WillBePickedUpByPlayer = player;
            }
            else
            {
                // Check to see whose pickup is most compatible with this move
                float thisToBallTarget = ( player.Position - targetBallLocation ).MagXZSqr();
                float playerToBallTarget = ( player.Ball.WillBePickedUpByPlayer.Position - targetBallLocation ).MagXZSqr();
                if ( thisToBallTarget < playerToBallTarget )
                {
                    player.Ball.WillBePickedUpByPlayer = player;
                }
            }

            // Waits one frame after claiming before acting on the claim.
            yield return null;

            // Slow approaches first walk to the target with collisions off, and this coroutine
            // waits until that walk is done.
            if ( speed < PickupTunables.GetInstance().PickupStandingMaxSpeed )
            {
                yield return player.MovementLogic.MoveToPointNoCollisions( pickupTargetRoot );
            }

            // Sanity check to make sure that we are really able to try to pick this up...
            if ( player.Ball.WillBePickedUpByPlayer != null && player.Ball.WillBePickedUpByPlayer != player )
            {
                // If the other player is really trying to pick us up, quit now..
                if ( player.Ball.WillBePickedUpByPlayer.Animator.IsTransitioningToPickupState() ||
                     player.Ball.WillBePickedUpByPlayer.Animator.IsInPickupState() || player.Ball.IsHeld )
                {
                    yield break;
                }
                else // otherwise, we want to take the pickup
                {
                    player.Ball.WillBePickedUpByPlayer = player;
                }
            }

            // Cleared so the loop below runs until something sets it to true again.
            player.ShouldHoldBall = false;

            // Transition towards the new animation
            if ( animId != INVALID_ANIM_ID )
            {
                player.Animator.CrossFadeNormalizedTransition( animId, 0.0f );
            }

            // From here, UpdatePickup counts timeRemaining and the dive window down, and
            // OnAnimatorMove moves the player toward targetPlayerLocation over targetTimeOffset
            // seconds.
            targetPlayerLocation = pickupTargetRoot;
            timeRemaining = targetTime;
            targetTimeOffset = targetTime;
            diveThresholdTimer = diveBreakThreshold;

            Vector3 pickupVector = ( targetPlayerLocation - player.Position ).Flattened();
            // Facing is only checked when the target is more than 0.5 units away (0.25 squared).
            if ( pickupVector.sqrMagnitude > 0.25f )
            {
                float dot = Vector3.Dot( player.Forward, ( pickupVector.normalized ) );
                if ( dot < 0 )
                {
                    player.Forward = pickupVector; // If they are streaking away into a back-pedal in reverse, face them that way (immediately).
                }
            }

            lockedForward = player.Forward;
            player.State = Player.PlayerState.PickupBall;


            // Set only by the reverse or fallback exit below. It lets HoldBallAfterPickup skip its
            // hand-distance test.
            bool forcePickup = false;
            const float minTimeAllowed = -0.05f;
            // The loop allows 0.05 s past zero on the timer, which is tighter than the 0.1 s bail
            // in CheckAndInterruptPickup.
            while ( !player.ShouldHoldBall && player.State == Player.PlayerState.PickupBall && timeRemaining > minTimeAllowed )
            {
                // A dive asked for during the window replaces the pickup and exits without
                // releasing the claim. A dive asked for after the window is dropped, and the
                // pickup carries on.
                if ( pendingDiveAction != null )
                {
                    if ( diveThresholdTimer > 0.0f )
                    {
                        LogDiveOnBallVerbose( "breaking out of pickup into a dive" );
                        player.SetNextAction( pendingDiveAction );
                        pendingDiveAction = null;
                        yield break;
                    }
                    else
                    {
                        LogDiveOnBallVerbose( "tried to trigger a dive too late into a pickup" );
                        pendingDiveAction = null;
                    }
                }

                // The ball has been caught while time remains: this player gives up any claim and
                // blends back to movement.
                if ( player.Ball.IsHeld && timeRemaining > 0.0f )
                {
                    if ( player.Ball.WillBePickedUpByPlayer == player )
                    {
                        player.Ball.WillBePickedUpByPlayer = null;
                    }

                    player.State = Player.PlayerState.Free;
                    player.Animator.CrossFadeAbsoluteTransition( PlayerAnimator.MovementState, PickupTunables.GetInstance()
                        .PickupTransitionOutTimeSeconds );
                    yield break;
                }


                // A dot product below -0.7 means the ball is more than about 134 degrees from the
                // player's facing.
                const float REVERSE_THRESHOLD = -0.7f;
                Vector3 ballTarget = ( player.Ball.Position - player.Position ).Flattened().normalized;
                float angle = Vector3.Dot( player.Forward, ballTarget );
                // The ball is behind the player, or the quick scoop was chosen: force the hold
                // after the loop and re-claim the ball.
                if ( angle < REVERSE_THRESHOLD ||
                    animId == fallbackAnimationId )
                {
                    player.ShouldHoldBall = true;
                    forcePickup = true;
                    player.Ball.WillBePickedUpByPlayer = player;
                    break;// impossible to check for controller letting go. wait for natural interruptus via early bail.
                }

                yield return null;
            }

            // Only the claimant finishes the pickup. The hold is attempted only if the player is
            // still in the PickupBall state, and the claim is released either way.
            if ( player.Ball.WillBePickedUpByPlayer == player )
            {
                if ( player.State == Player.PlayerState.PickupBall )
                {
                    HoldBallAfterPickup( forcePickup );
                }

                player.Ball.WillBePickedUpByPlayer = null;
            }

            player.State = Player.PlayerState.Free;
        }

        /// <summary>
        /// Runs its own query and routes the same way as PickupBall, with one extra rule: during a
        /// quick lineout, a player who is further toward their target goal than the ball uses the
        /// standing pickup.
        /// </summary>
        public IEnumerator PickupBallIfAble()
        {
            int animId = INVALID_ANIM_ID;
            float animSpeed = 0;
            Vector3 avatarTarget = Vector3.zero;
            float targetTime;
            IAnimationTag tag;
            float diveBreakThreshold;
            if ( QueryPickupAnimation( out animId, out animSpeed, out targetTime, out avatarTarget, out tag, out diveBreakThreshold ) )
            {
                // Point MinDistanceToStopAfterRunningPickup beyond the ball along the approach.
                // When it falls outside the fixed x or z limits, the standing pickup is used
                // instead of a running one.
                Vector3 pickupPath = ( player.Ball.Position - player.Position ).Flattened().normalized
                    * MovementTunables.GetInstance().MinDistanceToStopAfterRunningPickup;
                Vector3 positionAfterPickup = player.Ball.Position + pickupPath;
                bool isPositionAfterPickupOutOfBounds
                    = Mathf.Abs( positionAfterPickup.x ) >= 31.82f
                      || Mathf.Abs( positionAfterPickup.z ) >= 64.15f;

                isTryingToGetBall = true;

                // Zero time only comes from the query's no-match branch, where the ball was
                // already within hold range, so the ball is taken at once.
                if ( targetTime.EqualsFloat( 0 ) )
                {
                    HoldBallAfterPickup( true );
                }
                else if ( animSpeed < PickupTunables.GetInstance().PickupStandingMaxSpeed
                    || isPositionAfterPickupOutOfBounds
                    || ( player.Referee.State == Referee.GameState.QuickLineout
                    && ( player.Position.z * player.TargetGoalDirection > player.Ball.Position.z * player.TargetGoalDirection ) ) )
                {
                    yield return IdlePickupBall();
                }
                else
                {
                    yield return RunToPickupBall( animId, animSpeed, targetTime, avatarTarget, tag, diveBreakThreshold );
                }
            }
        }

        /// <summary>
        /// Uses the choice stored by the last call to the public QueryPickupAnimation, so that call
        /// must come first. Unlike PickupBallIfAble, it has no quick lineout rule.
        /// </summary>
        public IEnumerator PickupBall()
        {
            Vector3 pickupPath = ( player.Ball.Position - player.Position ).Flattened().normalized
                * MovementTunables.GetInstance().MinDistanceToStopAfterRunningPickup;
            Vector3 positionAfterPickup = player.Ball.Position + pickupPath;
            bool isPositionAfterPickupOutOfBounds
                = Mathf.Abs( positionAfterPickup.x ) >= 31.82f
                  || Mathf.Abs( positionAfterPickup.z ) >= 64.15f;

            isTryingToGetBall = true;

            if ( pickupChoice.targetTime.EqualsFloat( 0 ) )
            {
                HoldBallAfterPickup( true );
            }
            else if ( pickupChoice.animSpeed < PickupTunables.GetInstance().PickupStandingMaxSpeed || isPositionAfterPickupOutOfBounds )
            {
                yield return IdlePickupBall();
            }
            else
            {
                yield return RunToPickupBall( pickupChoice.animId, pickupChoice.animSpeed, pickupChoice.targetTime, pickupChoice.avatarTarget,
                    pickupChoice.tag, pickupChoice.diveBreakThreshold );
            }
        }

        /// <summary>
        /// Walks to the point where the standing pickup's reach meets the ball, re-checks the
        /// claim, plays the standing pickup and waits. It abandons the pickup if the ball is caught
        /// or drifts away.
        /// </summary>
        public IEnumerator IdlePickupBall()
        {
            if ( player.Ball.IsHeld )
            {
                yield break;
            }

            if ( player.Ball.WillBePickedUpByPlayer == null )
            {
                // The ball is stopped only when this player makes a fresh claim, not when it takes
                // over from a rival.
                player.Ball.WillBePickedUpByPlayer = player;                            // claim the ball
                player.Ball.Velocity = Vector3.zero;
            }

            Vector3 toBall = player.Ball.Position - player.Position;
            // The walk stops short of the ball by the idle tag's horizontal reach. For example,
            // with the ball 3 units away and a reach of 0.6, the player walks 2.4 units. A ball
            // closer than the reach gives a negative distance and a point on the far side from the
            // ball.
            float pickupOffset = idlePickupTag.rootPosition.MagXZ();
            float dist = toBall.MagXZ() - pickupOffset;
            Vector3 target = player.Position + ( toBall.normalized * dist );

            yield return player.MovementLogic.MoveToPointNoCollisions( target );

            // Sanity check to make sure that we are really able to try to pick this up...
            if ( player.Ball.WillBePickedUpByPlayer != null && player.Ball.WillBePickedUpByPlayer != player )
            {
                // If the other player is really trying to pick us up, quit now..
                if ( player.Ball.WillBePickedUpByPlayer.Animator.IsTransitioningToPickupState() ||
                     player.Ball.WillBePickedUpByPlayer.Animator.IsInPickupState() || player.Ball.IsHeld )
                {
                    // Unlike RunToPickupBall, this path also frees the player before exiting.
                    player.State = Player.PlayerState.Free;
                    yield break;
                }
                else // otherwise, we want to take the pickup
                {
                    player.Ball.WillBePickedUpByPlayer = player;
                }
            }

            player.ShouldHoldBall = false;
            player.State = Player.PlayerState.PickupBallStanding;
            player.Animator.CrossFadeNormalizedTransition( idlePickupTag.StateHash, 0.0f );

            bool abandonPickup = false;
            // Each frame, the pickup is abandoned if anyone holds the ball or the ball is more
            // than IdlePickupSanityDistance beyond reach. With a reach of 0.6, a ball 4.8 away
            // gives 4.2, so the pickup is abandoned.
            while ( !player.ShouldHoldBall && player.State == Player.PlayerState.PickupBallStanding )
            {
                if ( player.Ball.IsHeld )
                {
                    abandonPickup = true;
                }

                if ( !abandonPickup )
                {
                    Vector3 toBall_dynamic = player.Ball.Position - player.Position;
                    float dist_dynamic = toBall_dynamic.MagXZ() - pickupOffset;
                    if ( dist_dynamic > IdlePickupSanityDistance )
                    {
                        abandonPickup = true;
                    }
                }

                if ( abandonPickup )
                {
                    player.State = Player.PlayerState.Free;
                    yield break;
                }

                yield return null;
            }

            // On success the player is halted, the animator's movement floats are zeroed and any
            // turn is cancelled before the ball is held. That way the player stands still holding
            // it.
            if ( player.Ball.WillBePickedUpByPlayer == player )
            {
                player.StopDead();
                player.Animator.SetFloat( PlayerAnimator.Speed, 0.0f );
                player.Animator.SetFloat( PlayerAnimator.SideSpeed, 0.0f );
                player.Animator.SetFloat( PlayerAnimator.TurnAngle, 0.0f );
                player.MovementLogic.MovementManager.TurnManager.HardCancelTurn();
                player.HoldBall( false );
                player.Team.Passline.SetHeadPlayer( player );
                player.Ball.WillBePickedUpByPlayer = null;
            }

            player.State = Player.PlayerState.Free;
        }


        /// <summary>
        /// Catches a ball in the air on the spot. It works only when the player is on the field and
        /// nobody has claimed the ball, and the claim is released once HoldBall has been called.
        /// </summary>
        public void PickupAirball()
        {
            if ( !player.IsRemovedFromField && player.Ball.WillBePickedUpByPlayer == null )
            {
                player.Ball.WillBePickedUpByPlayer = player;

                int directionFlipSign = 1;
                // The catch direction is -1 when the ball is horizontally behind the player's
                // facing.
                if ( Vector3.Dot( player.Forward.normalized, ( player.Ball.Position - player.Position ).Flattened().normalized ) < 0 )
                {
                    directionFlipSign = -1;
                }

                // The catch animation is chosen from the ball's height and the player's average
                // speed, then a catch trigger fires on animator layer 2 at full weight.
                CatchInfo info = player.PassCatchLogic.CatchAnimationDatabase.ChooseCatch( player.Ball.Position.y, player.ActualAverageSpeed );

                player.Animator.SetInteger( PlayerAnimator.CatchChoice, info.ChoiceIndex );
                player.Animator.SetInteger( PlayerAnimator.CatchDirection, directionFlipSign );
                player.Animator.SetLayerWeight( 2, 1.0f );
                player.Animator.SetTrigger( PlayerAnimator.MaskCatch );
                player.HoldBall( false );

                if ( player != null && player.Ball != null )
                {
                    player.Ball.WillBePickedUpByPlayer = null;
                }
            }
        }

        /// <summary>
        /// Must run every frame for the pickup and dive timers to advance. Each timer stops once it
        /// is no longer positive.
        /// </summary>
        public void UpdatePickup()
        {
            if ( timeRemaining > 0.0f )
            {
                timeRemaining -= player.DeltaTime;
            }

            if ( diveThresholdTimer > 0.0f )
            {
                diveThresholdTimer -= player.DeltaTime;
            }
        }

        /// <summary>
        /// Handles movement for a pickup or dive. While a dive has time left, the player and ball
        /// are lerped. A running pickup is steered at a speed that arrives as the timer ends. In
        /// every other case the animator's root motion moves the player.
        /// </summary>
        public void OnAnimatorMove()
        {
            if ( player.State == Player.PlayerState.DivingOnBall )
            {
                if ( timeRemaining > 0.0f && player.Ball.WillBePickedUpByPlayer == player )
                {
                    // Fraction of the approach done. For example, with a duration of 0.5 and 0.2
                    // left, it is 1 - 0.4 = 0.6.
                    float interpolationNormalized = 1.0f - ( timeRemaining / targetTimeOffset );

                    Vector3 result = Vector3.Lerp( initialBallLocation, targetBallLocation, interpolationNormalized );
                    result.y = player.Ball.Position.y;
                    player.Ball.Position = result;
                    Vector3 velocity = player.Ball.Velocity;
                    velocity.Set( 0, player.Ball.rigidbody.velocity.y, 0 );

                    // The dive lerp moves the player whether or not the ball has reached its
                    // target point.
                    result = Vector3.Lerp( initialPlayerLocation, targetPlayerLocation, interpolationNormalized );
                    player.Position = result;
                }
                else
                {
                    // Dives with no time left, or dives by a player without the claim, follow the
                    // animation's root motion.
                    Animator targetAnimator = player.Animator.Animator;
                    player.SetPositionAndRotation( targetAnimator.rootPosition, targetAnimator.rootRotation );
                }
            }
            else if ( CheckAndInterruptPickup() )
            {
                player.State = Player.PlayerState.Free;
                return;
            }
            else if ( timeRemaining > 0.0f )
            {
                Vector3 deltaPosition = ( targetPlayerLocation - player.Position ).Flattened();
                float mag = deltaPosition.magnitude;
                if ( mag > 0.0f )
                {
                    if ( player.Ball.WillBePickedUpByPlayer == player )
                    {
                        // Only the claiming player drags the ball toward its projected point.
                        // Other players are still steered.
                        float interpolationNormalized = 1.0f - ( timeRemaining / targetTimeOffset );

                        Vector3 result = Vector3.Lerp( initialBallLocation, targetBallLocation, interpolationNormalized );
                        result.y = player.Ball.Position.y;
                        player.Ball.Position = result;
                        // Horizontal ball velocity is zeroed while the ball is dragged, so physics
                        // does not fight the lerp, and vertical motion is kept.
                        player.Ball.Velocity = new Vector3( 0, player.Ball.rigidbody.velocity.y, 0 );
                    }

                    float actualSpeed = 1.0f;
                    // Step length is remaining distance over remaining time, times the frame time,
                    // so the player arrives as the timer reaches zero. For example, 1.2 units with
                    // 0.4 s left at 60 fps gives 3 units/s and a step of 0.05.
                    actualSpeed = mag / timeRemaining;
                    actualSpeed *= player.DeltaTime;
                    Vector3 playerResult = player.Position + ( deltaPosition.normalized * actualSpeed );

                    const float toRadians = Mathf.Deg2Rad;

                    // Turning is limited to PickupTurningMaxRate degrees per second, converted to
                    // radians for RotateTowards.
                    Vector3 rotateTowards = Vector3.RotateTowards( player.Forward, deltaPosition,
                        PickupTunables.GetInstance().PickupTurningMaxRate * toRadians * player.DeltaTime, 0 ).normalized;
                    player.SetPositionAndRotation( playerResult.Flattened(), Quaternion.LookRotation( rotateTowards ) );
                }
            }
            else
            {
                // When not diving, not interrupted and out of time, root motion drives the player.
                Animator targetAnimator = player.Animator.Animator;
                player.SetPositionAndRotation( targetAnimator.rootPosition, targetAnimator.rootRotation );
            }
        }


        /// <summary>
        /// True when the ball is in an end zone on the side of the player's target goal. A ball at
        /// exactly z = 0 counts for neither side.
        /// </summary>
        public bool IsBallInOffensiveEndzone()
        {
            bool answer = false;
            if ( player.Ball.IsInEndZone() )
            {
                if ( player.Ball.Position.z * player.TargetGoalDirection > 0 )
                {
                    answer = true;
                }
            }
            return answer;
        }

        /// <summary>
        /// Mirror of IsBallInOffensiveEndzone: the ball is in an end zone on the side away from the
        /// player's target goal.
        /// </summary>
        public bool IsBallInDefensiveEndzone()
        {
            bool answer = false;
            if ( player.Ball.IsInEndZone() )
            {
                if ( player.Ball.Position.z * player.TargetGoalDirection < 0 )
                {
                    answer = true;
                }
            }
            return answer;
        }

        /// <summary>
        /// Two gates. First, the player is available, the ball is loose, has bounced, was not
        /// kicked recently or by this player, and is not being taken by someone else. Second, the
        /// projected ball is within dive range, the ball is low enough and it is not moving too
        /// fast. Simple animation settings disable dives entirely.
        /// </summary>
        public bool CanDiveOnBall()
        {
            if ( GraphicsSettings.UseSimpleAnimations() )
            {
                return false;
            }

            Player willBePickedUp = player.Ball.WillBePickedUpByPlayer;
            bool isBallHeld = player.Ball.IsHeld;
            bool isAvailableForDive = player.IsAvailable;
            bool isBallBeingKicked = player.Ball.IsBeingKicked;
            bool playerKickedTheBall = player.Ball.KickedBy == player;

            float allowBufferTime = 15.0f;
            bool wasKickedTooRecently = ( player.Ball.KickedBy != null ) && ( player.Ball.TimeSinceKicked < allowBufferTime * player.DeltaTime );
            bool hasBounced = player.Ball.HasBounced;


            bool isBallBeingPickedUp = willBePickedUp != null && willBePickedUp != player && ( willBePickedUp.PickupLogic.isTryingToGetBall || willBePickedUp.Animator.IsInPickupState() || willBePickedUp.Animator.IsTransitioningToPickupState() || willBePickedUp.Animator.IsInDiveOnBallState() || willBePickedUp.Animator.IsTransitioningToDiveOnBallState() || willBePickedUp.State == Player.PlayerState.DivingOnBall );
            LogDiveOnBallVerbose( "CanDiveOnBall first barrier: " + isAvailableForDive + ", " + ( !isBallHeld ) + ", " + ( !isBallBeingKicked ) + ", " + ( !playerKickedTheBall ) + ", " + ( !wasKickedTooRecently ) + ", " + ( !isBallBeingPickedUp ) + ", " + hasBounced );
            if ( isAvailableForDive && isBallHeld == false && isBallBeingKicked == false && playerKickedTheBall == false
                && wasKickedTooRecently == false && isBallBeingPickedUp == false && hasBounced )
            {
                Vector3 ballProjectedPosition = player.Ball.Position;
                float maxDiveDistance = PickupTunables.GetInstance().DiveOnBallMaxDistance;

                float vMag = player.Ball.Velocity.MagXZ();
                if ( vMag > IDLE_VELOCITY )
                {
                    float timeOffset = PickupTunables.GetInstance().DiveOnBallForTryGetUpContactTime;
                    float scalarMagnitude = vMag * PickupTunables.GetInstance().DiveOnBallVelocityScalar * timeOffset;
                    // The projection length uses horizontal speed, but its direction uses the full
                    // velocity, so a falling ball is also projected downward.
                    ballProjectedPosition = player.Ball.Position + ( player.Ball.Velocity.normalized * scalarMagnitude );
                }

                // The height test uses the ball's current height, not the projected one, and is
                // never below 0.2.
                bool isBallLowEnough = player.Ball.Position.y < Mathf.Max( 0.2f, PickupTunables.GetInstance().DiveOnBallMaxHeight );
                bool isBallClose = player.Position.DistXZSqr( ballProjectedPosition ) <= maxDiveDistance * maxDiveDistance;
                bool isBallVelocityWayTooHigh = vMag > PickupTunables.GetInstance().DiveOnBallMaxHorizontalVelocity;

                LogDiveOnBallVerbose( "CanDiveOnBall second barrier: " + isBallLowEnough + ", " + isBallClose + ", " + ( !isBallVelocityWayTooHigh ) );
                if ( isBallLowEnough && isBallClose && !isBallVelocityWayTooHigh )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Dives with the standard get-up animation. When shouldFail is true, InitiateDive neither
        /// claims the ball nor turns the player, so the dive still plays but only a player who
        /// already holds the claim can get the ball.
        /// </summary>
        public IEnumerator DiveOnBall( bool shouldFail )
        {
            LogDiveOnBallVerbose( "DiveOnBall: shouldFail = " + shouldFail );
            if ( player.Ball.IsHeld )
            {
                LogDiveOnBallVerbose( "Cancelling dive due to ball being held" );
                yield break;
            }

            // The contact time must be stored before InitiateDive, which copies it into
            // timeRemaining.
            Vector3 contactOffset = PickupTunables.GetInstance().DiveOnBallForTryGetUpOffset;
            targetTimeOffset = PickupTunables.GetInstance().DiveOnBallForTryGetUpContactTime;

            InitiateDive( PlayerAnimator.DiveOnBallGetUp, 0.22f, contactOffset, shouldFail );
            //Crossfade to the dive animation, but wait a bit before reacting to ball movements. The timing is important and represents "committing" to a dive on the ball

            while ( !player.ShouldHoldBall && player.State == Player.PlayerState.DivingOnBall )
            {
                yield return null;
            }

            // The claimant takes the ball, then waits while the dive animation plays, or until the
            // player is carrying a ball that is in bounds in an end zone, before firing the
            // touch-down event.
            if ( player.Ball.WillBePickedUpByPlayer == player )
            {
                player.HoldBall( false );
                player.Team.Passline.SetHeadPlayer( player );
                player.Ball.WillBePickedUpByPlayer = null;
                while ( player.Animator.IsInDiveOnBallState() )
                {
                    if ( player.HasBall && ( player.IsInOpponentEndZone() || player.IsInOwnEndZone() )
                                        && player.Ball.IsInBounds() && player.Ball.IsInEndZone() )
                    {
                        break;
                    }
                    yield return null;
                }
                var ballTouchedDown = new BallTouchedDown { Player = player, Position = player.Ball.Position };
                GameEventManager.Instance.FireEvent( ballTouchedDown ); //If the ball is actually grounded, touchdown is called as well.
            }

            player.State = Player.PlayerState.Free;
        }

        /// <summary>
        /// Picks one of two try dives with equal odds. Each has its own contact offset and contact
        /// time, and the result goes through the same hold-and-touch-down sequence as DiveOnBall.
        /// </summary>
        public IEnumerator DiveOnBallForTry()
        {
            if ( player.Ball.IsHeld )
            {
                LogDiveOnBallVerbose( "Cancelling dive due to ball being held" );
                yield break;
            }

            Vector3 contactOffset = PickupTunables.GetInstance().DiveOnBallForTryGetUpOffset;
            targetTimeOffset = PickupTunables.GetInstance().DiveOnBallForTryGetUpContactTime;
            int anim = PlayerAnimator.DiveOnBallForTryGetUpAndCelebrate;
            if ( UnityEngine.Random.Range( 0f, 1f ) < 0.5f )
            {
                contactOffset = PickupTunables.GetInstance().DiveOnBallForTryCelebrateOffset;
                targetTimeOffset = PickupTunables.GetInstance().DiveOnBallForTryCelebrateContactTime;
                anim = PlayerAnimator.DiveOnBallForTryCelebrate;
            }
            InitiateDive( anim, IDLE_VELOCITY, contactOffset, false ); //Crossfade to the dive animation, but wait a bit before reacting to ball movements. 
            //The timing is important and represents "committing" to a dive on the ball

            while ( !player.ShouldHoldBall && player.State == Player.PlayerState.DivingOnBall )
            {
                yield return null;
            }

            if ( player.Ball.WillBePickedUpByPlayer == player )
            {
                player.HoldBall( false );
                player.Team.Passline.SetHeadPlayer( player );
                player.Ball.WillBePickedUpByPlayer = null;
                while ( player.Animator.IsInDiveOnBallState() )
                {
                    if ( player.HasBall && ( player.IsInOpponentEndZone() || player.IsInOwnEndZone() ) 
                        && player.Ball.IsInBounds() && player.Ball.IsInEndZone() )
                    {
                        break;
                    }
                    yield return null;
                }
                var ballTouchedDown = new BallTouchedDown { Player = player, Position = player.Ball.Position };
                GameEventManager.Instance.FireEvent( ballTouchedDown ); //If the ball is actually grounded, touchdown is called as well.
            }

            player.State = Player.PlayerState.Free;
        }

        /// <summary>
        /// Dives with the generic try offset and contact time, then holds and fires the touch-down
        /// event like the other dive coroutines.
        /// </summary>
        public IEnumerator DiveOnBallForDefensiveTouchDown()
        {
            if ( player.Ball.IsHeld )
            {
                LogDiveOnBallVerbose( "Cancelling dive due to ball being held" );
                yield break;
            }

            Vector3 contactOffset = PickupTunables.GetInstance().DiveOnBallForTryGenericOffset;
            targetTimeOffset = PickupTunables.GetInstance().DiveOnBallForTryGenericContactTime;

            InitiateDive( PlayerAnimator.DiveOnBallForTryGetUp, 0.22f, contactOffset, false );
            //Crossfade to the dive animation, but wait a bit before reacting to ball movements.
            //The timing is important and represents "committing" to a dive on the ball

            while ( !player.ShouldHoldBall && player.State == Player.PlayerState.DivingOnBall )
            {
                yield return null;
            }

            if ( player.Ball.WillBePickedUpByPlayer == player )
            {
                player.HoldBall( false );
                player.Team.Passline.SetHeadPlayer( player );
                player.Ball.WillBePickedUpByPlayer = null;
                while ( player.Animator.IsInDiveOnBallState() )
                {
                    if ( player.HasBall && ( player.IsInOpponentEndZone() || player.IsInOwnEndZone() )
                                        && player.Ball.IsInBounds() && player.Ball.IsInEndZone() )
                    {
                        break;
                    }
                    yield return null;
                }
                var ballTouchedDown = new BallTouchedDown { Player = player, Position = player.Ball.Position };
                GameEventManager.Instance.FireEvent( ballTouchedDown ); //If the ball is actually grounded, touchdown is called as well.
            }

            player.State = Player.PlayerState.Free;
        }

        /// <summary>
        /// Dives to secure the ball for a ruck. On success the player is kept down and waits for a
        /// ruck to form. This method sets the player free only when the claim was lost.
        /// </summary>
        public IEnumerator DiveOnBallForRuck()
        {
            if ( player.Ball.IsHeld )
            {
                LogDiveOnBallVerbose( "Cancelling dive due to ball being held" );
                yield break;
            }

            Vector3 contactOffset = PickupTunables.GetInstance().DiveOnBallForRuckOffset;
            targetTimeOffset = PickupTunables.GetInstance().DiveOnBallForRuckContactTime;

            InitiateDive( PlayerAnimator.DiveOnBallForRuck, 0.22f, contactOffset, false );
            //Crossfade to the dive animation, but wait a bit before reacting to ball movements. The timing is important and represents "committing" to a dive on the ball

            while ( !player.ShouldHoldBall && player.State == Player.PlayerState.DivingOnBall )
            {
                yield return null;
            }

            if ( player.Ball.WillBePickedUpByPlayer == player )
            {
                player.HoldBall( false );
                player.Team.Passline.SetHeadPlayer( player );
                player.Ball.WillBePickedUpByPlayer = null;
                // With CanGetUp false, the player stays in the dive animation until a ruck forms.
                player.Animator.SetBool( PlayerAnimator.CanGetUp, false );
                // We don't want them to leave the dive state, waiting until someone joins the Ruck
                LogDiveOnBallVerbose( "Holding ball, waiting to form ruck" );

                // Waits until the player is told to join a ruck, or is carrying the ball in bounds
                // in an end zone. A ruck is started only in the first case.
                while ( !player.ShouldJoinRuck )
                {
                    if ( player.HasBall && ( player.IsInOpponentEndZone() || player.IsInOwnEndZone() )
                                        && player.Ball.IsInBounds() && player.Ball.IsInEndZone() )
                    {
                        break;
                    }
                    yield return null;
                }

                if ( player.ShouldJoinRuck )
                {
                    LogDiveOnBallVerbose( "Forming ruck" );
                    player.RuckLogic.InitiateRuckFromDiveOnBall();
                }
                var ballTouchedDown = new BallTouchedDown { Player = player, Position = player.Ball.Position };
                GameEventManager.Instance.FireEvent( ballTouchedDown ); //If the ball is actually grounded, touchdown is called as well.
            }
            else
            {
                LogDiveOnBallVerbose( "Dove for loose ball but failed to gain possession" );
                player.Animator.SetBool( PlayerAnimator.CanGetUp, true );
                player.State = Player.PlayerState.Free;
            }
        }

        /// <summary>
        /// Starts a dive: it sets the diving state, claims the ball unless the dive is meant to
        /// fail, and copies the caller's targetTimeOffset into timeRemaining. It also sets the lerp
        /// start and end points and faces the player along the contact offset before blending into
        /// the dive.
        /// </summary>
        private void InitiateDive( int anim, float absoluteCrossfade, Vector3 contactOffset, bool shouldFail )
        {
            player.State = Player.PlayerState.DivingOnBall;
            isTryingToGetBall = true;
            if ( !shouldFail && player.Ball.WillBePickedUpByPlayer == null )
            {
                player.Ball.WillBePickedUpByPlayer = player;
            }
            player.ShouldHoldBall = false;
            timeRemaining = targetTimeOffset;

            initialBallLocation = player.Ball.Position;
            initialPlayerLocation = player.Position;

            // Target is the flattened ball position plus its flattened velocity times the scalar
            // and the contact time. For example, a velocity of (4, 0, 2) with a scalar of 0.5 and
            // a time of 0.6 gives an offset of (1.2, 0, 0.6). The player aims at the same point.
            targetBallLocation = initialBallLocation.Flattened() + ( player.Ball.Velocity.Flattened() * PickupTunables.GetInstance().DiveOnBallVelocityScalar * targetTimeOffset );
            targetPlayerLocation = targetBallLocation;

            // The angle from GetAngleToPoint is converted with Rad2Deg before it rotates the
            // contact offset around Y.
            float angleToBall = Util.GetAngleToPoint( player.Position, targetBallLocation );
            if ( !shouldFail )
            {
                Vector3 diePos = player.Position + Util.RotateVectorAroundY( contactOffset, angleToBall * Mathf.Rad2Deg );

                player.SetFacingImmediate( Util.GetAngleToPoint( player.Position, diePos ) );
            }

            player.Animator.CrossFadeAbsoluteTransition( anim, absoluteCrossfade );
        }

        /// <summary>
        /// True when the opponent nearest the projected ball is within a threat distance that
        /// depends on zone. In the defensive end zone it uses the defensive distance, outside both
        /// end zones it uses the ruck distance, and in the offensive end zone it uses zero, which
        /// only an opponent exactly on the point meets.
        /// </summary>
        public bool IsOpponentThreatening()
        {
            float timeOffset = PickupTunables.GetInstance().DiveOnBallForTryGetUpContactTime;
            float scalarMagnitude = player.Ball.Velocity.MagXZ() * PickupTunables.GetInstance().DiveOnBallVelocityScalar * timeOffset;
            Vector3 ballProjectedPosition = player.Ball.Position + ( player.Ball.Velocity.normalized * scalarMagnitude );
            Player closestOpposingPlayer = player.Team.GetClosestAvailableOpposingPlayer( ballProjectedPosition );
            bool isPlayerTooClose = false;
            if ( closestOpposingPlayer != null )
            {
                float minThreateningDistance = 0.0f;
                if ( IsBallInDefensiveEndzone() ) // Default is 0, but high in the case of defense running in.
                {
                    minThreateningDistance = PickupTunables.GetInstance().DiveOnBallDefensiveMinThreatDistance;
                }
                else if ( !IsBallInOffensiveEndzone() )
                {
                    minThreateningDistance = PickupTunables.GetInstance().DiveOnBallForRuckMinThreatDistance;
                }
                isPlayerTooClose = ( ballProjectedPosition.DistXZSqr( closestOpposingPlayer.Position ) <= minThreateningDistance * minThreateningDistance );
            }
            return isPlayerTooClose;
        }

        /// <summary>
        /// Only stores the action. RunToPickupBall accepts it on its next frame if the dive window
        /// is still open, otherwise it is dropped. The windows are 1.71 s for jog, 0.37 s for run
        /// and 0.26 s for sprint.
        /// </summary>
        public void BreakOutOfPickupForDive( PlayerAction diveAction )
        {
            pendingDiveAction = diveAction;
        }

        /// <summary>
        /// Clears the flag that other players check in CanStartPickup and CanDiveOnBall.
        /// </summary>
        public void FinalizePickupBall()
        {
            isTryingToGetBall = false;
        }

        /// <summary>
        /// Same effect as FinalizePickupBall, used when a dive ends.
        /// </summary>
        public void FinalizeDiveOnBall()
        {
            isTryingToGetBall = false;
        }

        /// <summary>
        /// The body is empty even when the flag is on, but callers still build their message
        /// strings.
        /// </summary>
        private void LogDiveOnBallVerbose( string s )
        {
            if ( DebugFlags.GetInstance().DiveOnBallVerbose )
            {
            }
        }

        /// <summary>
        /// Output of the last public query. animId starts at -1 so that an unqueried choice counts
        /// as invalid.
        /// </summary>
        private class PickupChoice
        {
            internal int animId = -1;
            internal float animSpeed;
            internal Vector3 avatarTarget = Vector3.zero;
            internal float targetTime;
            internal IAnimationTag tag;
            internal float diveBreakThreshold;

            public void OnDestroy()
            {
                tag = null;
            }
        }
    }
}
