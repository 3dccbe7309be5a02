namespace PELRILOR.Rugby.Gameplay
{
    using UnityEngine;
    using System.Collections.Generic;
    using System.Collections;
    using PELRILOR.Rugby.GameEvents;
    using static PlaceKicks;
    using Gameplay;
    using PELRILOR.Rugby.AnimationTagging;

    /// <summary>
    /// Integrates player logic with kick animations.  Applies specific kick
    /// logic to be triggered from animation states.
    /// </summary>
    public class KickLogic
    {
        // To track what is happening with a kick
        public enum KickStage {Invalid, PreparingToKick, StartingKick, BallReleased, ContactMade};
        public KickStage StageOfKick;
        
        bool kickInterrupted = false;
        /// <summary>
        /// If a kick's animation was interrupted, make sure to either a) abort it,
        /// or b) loop back later to restore animation state and let kick finish once
        /// we're out of the tackle/pickup.
        /// </summary>
        public bool KickInterrupted
        {
            get
            {
                return kickInterrupted;
            }
            set
            {
                kickInterrupted = value;
            }
        }

        Player player = null;
        public Player Player
        {
            get
            {
                return player;
            }
        }

        public KickLogic(Player player)
        {
            this.player = player;
        }

        Ball Ball
        {
            get
            {
                return Player.Ball;
            }
        }

        Team Team
        {
            get
            {
                return Player.Team;
            }
        }

        Referee Referee
        {
            get
            {
                return Player.Referee;
            }
        }

        /// <summary>
        /// The type of the kick currently in progress.
        /// </summary>
        /// <value>The KickType enum for the kick in progress or the previous kick</value>
        public Kicking.KickType LastKickType
        {
            get;
            set;
        }

        /// <summary>
        /// A stage in the kicking process indicating that the ball has been
        /// dropped and (for grubbers and chips) should be sent to the calculated
        /// contact point, where the player will receive contact at the end of the
        /// animation once the ball travels the calculated time.
        /// </summary>
        public bool KickDropBall
        {
            get;
            set;
        }

        /// <summary>
        /// Mark a stage in the kicking process indicating that the ball will
        /// need to be sent to bounce at a given position before arriving at its
        /// contact point (e.g. a drop goal.)
        /// </summary>
        public bool KickBallBounce
        {
            get;
            set;
        }

        /// <summary>
        /// Mark that contact should be made with the ball, indicating that calling
        /// the kick method should now actually issue a kick directive.
        /// </summary>
        public bool KickContactBall
        {
            get;
            set;
        }

        /// <summary>
        /// Set to true on animation state when the ball should be caught during
        /// a tap kick. Used to know when to cache Tap Kick information.
        /// </summary>
        public bool TapKickCatchBall
        {
            get;
            set;
        }

        public PlayerAnimator Animator
        {
            get
            {
                return Player.Animator;
            }
        }

        /// <summary>
        /// Various options for how a player would behave when kicking the ball
        /// during open play.  Don't matter during a stoppage (such as penalty or conversion.)
        /// </summary>
        public enum KickIntention {ForTouch, ForTouchMaxGain, ResumePlay, DownField, DownFieldCorner, None }

        public void OnDestroy()
        {
            player = null;
        }

        [System.Diagnostics.ConditionalAttribute("DEBUGBUILD")]
        public void Log(string s)
        {
            #if DEBUGBUILD
            Debug.Log(Time.time.ToString("0.000") + ": " + Player.PlayerId + ":" + s);
            #endif
        }

        public IEnumerator KickIntent(KickIntention intention)
        {
            Kicking.KickType kickType = Kicking.KickType.None;

            switch (intention)
            {
                case KickIntention.ForTouchMaxGain:
                    kickType = Kicking.KickType.ForTouchMaxGain;
                    break;
                case KickIntention.ForTouch:
                    kickType = Kicking.KickType.ForTouch;
                    break;
                // This function should not be called for this scenario, so KickBall should handle
                // and select the proper kick type in that case
                case KickIntention.ResumePlay:
                    kickType = Kicking.KickType.DropOut;
                    break;
                case KickIntention.DownField:
                    kickType = Kicking.KickType.UpUnder;
                    break;
                case KickIntention.DownFieldCorner:
                    kickType = Kicking.KickType.Punt;
                    break;
                default:
                    kickType = Kicking.KickType.Punt;
                    break;
            }

            yield return KickBall(kickType);
        }
        
        /// <summary>
        /// Special kick for off-the-ball runners who are expected to execute a kick
        /// </summary>
        public IEnumerator KickBallAheadOfPlayer(Kicking.KickType kickType, Player target)
        {
            // Store off current ball state to apply to the new kick            
            Vector3 ballAngularVelocity = Player.Ball.rigidbody.angularVelocity;
            Vector3 ballVelocity = Player.Ball.rigidbody.velocity;
            Vector3 ballRotation = Player.Ball.transform.localEulerAngles;

            float attributeModifiers = player.Attributes.GetKickPowerModifier() * player.Attributes.GetKickPowerAccuracy();
            
            Kicking.SetBallRotationAndAngularVelocity(kickType, ref ballRotation, 
                 ref ballVelocity, ref ballAngularVelocity);

            Vector3 kickTarget = new Vector3();
            switch (kickType)
            {
                case Kicking.KickType.Chip:
                    ballVelocity = BallTunables.GetInstance().ChipKickVelocity;
                    ballAngularVelocity = BallTunables.GetInstance().ChipKickAngularVelocity;
                    kickTarget = Kicking.GetKickAheadOfPlayerTarget(ballVelocity * attributeModifiers, ballAngularVelocity,
                                                                    OffTheBallTunables.GetInstance().ChipMaxAngleForOffTheBall, player, target);
                    break;
                    
                case Kicking.KickType.UpUnder:
                    ballVelocity = BallTunables.GetInstance().UpUnderVelocity;
                    ballAngularVelocity = BallTunables.GetInstance().UpUnderAngularVelocity;
                    kickTarget = Kicking.GetKickAheadOfPlayerTarget(ballVelocity * attributeModifiers, ballAngularVelocity,
                                                                    OffTheBallTunables.GetInstance().UpUnderMaxAngleForOffTheBall, player, target);
                    break;
                                        
                case Kicking.KickType.Grubber:
                    ballVelocity = BallTunables.GetInstance().GrubberHardVelocity;
                    ballAngularVelocity = BallTunables.GetInstance().GrubberHardAngularVelocity;
                    kickTarget = Kicking.GetKickAheadOfPlayerTarget(ballVelocity * attributeModifiers, ballAngularVelocity,
                                                                    OffTheBallTunables.GetInstance().GrubberMaxAngleForOffTheBall, player, target);
                    break;                
                    
                default:
                    kickType = Kicking.KickType.Punt;
                    kickTarget = Kicking.GetKickTarget(kickType, Player);
                    break;
            }

            Vector3 direction = (kickTarget - Player.Position).normalized;

            // The ball's angular velocity is rotated according to the kick direction inside KickBall
            Vector3 newAngularVelocity = ballAngularVelocity;

            if(Player.Referee.State == Referee.GameState.PenaltyPunt)
            {
                yield return Player.WaitSecondsAction(Tunables.GetInstance().AIPlayPenaltyDelay);
            }

            yield return new PlayerAction(KickBall(direction, ballVelocity, newAngularVelocity, ballRotation, kickType), 
                                          new PlayerAction.ImmediateAction((plyr) => plyr.KickLogic.FinalizeKick()));

        }
        
        public IEnumerator KickBall(Kicking.KickType kickType)
        {
            // Store off current ball state to apply to the new kick
            Vector3 ballAngularVelocity = Player.Ball.rigidbody.angularVelocity;
            Vector3 ballVelocity = Player.Ball.rigidbody.velocity;
            Vector3 ballRotation = Player.Ball.transform.localEulerAngles;

            Kicking.SetBallRotationAndAngularVelocity(kickType, ref ballRotation, 
                ref ballVelocity, ref ballAngularVelocity);

            // Use kick target calculations for a given type
            Vector3 kickTarget = new Vector3();
            if (kickType == Kicking.KickType.ForTouchMaxGain)
            {
                if ( GameManager.GetInstance().UseWindOpenPlay() )
                {
                    kickTarget = Kicking.GetKickForTouchTarget( ballVelocity * Player.Attributes.GetKickPowerModifier() * Player.Attributes.GetKickPowerAccuracy() , Player);
                }
                else
                    kickTarget = Kicking.GetKickForTouchTargetNoWind( ballVelocity * Player.Attributes.GetKickPowerModifier() * Player.Attributes.GetKickPowerAccuracy(), Player );

                // Change kick type to Punt animation from ForTouchMaxGain
                kickType = Kicking.KickType.Punt;
            }
            else
            {
                kickTarget = Kicking.GetKickTarget(kickType, Player);
            }

            // Change kick type to Punt animation from ForTouch
            if (kickType == Kicking.KickType.ForTouch)
            {
                kickType = Kicking.KickType.Punt;
            }

            if (kickType == Kicking.KickType.DropGoal)
            {
                float skill = (Player.Attributes.GetKickingAccuracy() + Player.Attributes.GetGoalKicking()) / 2.0f / 100.0f;

                KickCurvesTunables kickCurveTunables = KickCurvesTunables.GetInstance();

                float accuracy = Random.Range(0, kickCurveTunables.GetDifficultyTunables().
                                              CPUDropGoalAccuracyModifier);

                float accuracyAdjust = kickCurveTunables.GetDifficultyTunables().
                                                         CPUDropGoalAccuracyCurve.Evaluate(accuracy);

                float accuracySkillAdjust = kickCurveTunables.GetDifficultyTunables().
                                                              CPUDropGoalStatCurve.Evaluate(skill);

                if (Random.value > 0.5f)
                {
                    accuracyAdjust *= -1.0f;
                }

                kickTarget.x += accuracyAdjust;
                kickTarget.x += accuracyAdjust * accuracySkillAdjust;
                ballVelocity.x *= kickTarget.x;
            }

            Vector3 direction = (kickTarget - Player.Position).normalized;

            if(Player.Referee.State == Referee.GameState.PenaltyPunt)
            {
                yield return Player.WaitSecondsAction(Tunables.GetInstance().AIPlayPenaltyDelay);
            }

            yield return new PlayerAction(KickBall(direction, ballVelocity, ballAngularVelocity, ballRotation, kickType), 
                                          new PlayerAction.ImmediateAction((plyr) => plyr.KickLogic.FinalizeKick()));
        }

        public IEnumerator KickOff()
        {
            Vector3 target = Kicking.GetKickTarget(Kicking.KickType.Kickoff, Player).normalized;

            // Store off current ball state to apply to the new kick
            Vector3 ballAngularVelocity = Player.Ball.rigidbody.angularVelocity;
            Vector3 ballVelocity = Player.Ball.rigidbody.velocity;
            Vector3 ballRotation = Player.Ball.transform.localEulerAngles;

            Kicking.SetBallRotationAndAngularVelocity(Kicking.KickType.Kickoff, ref ballRotation, 
                ref ballVelocity, ref ballAngularVelocity);

            // if it's player controlled don't kick.
            float timer = 0.0f;
            while (timer < Tunables.GetInstance().AIKickOffDelay)
            {
                // Human triggering the kick, not allowed for AI, bail out
                if(Player.Team.IsHumanControlled)
                {
                    yield break;
                }

                timer += Player.DeltaTime;
                yield return null;
            }

            // Set user to face in the kickoff direction
            Player.MovementLogic.TargetFacingDirectionRadians = Util.GetAngleOfVector(target);

            float seriouslyTimer = 0.0f;
            while(Mathf.Abs(Player.MovementLogic.FacingDirectionRadians - Player.MovementLogic.TargetFacingDirectionRadians) > 0.1f)
            {
                seriouslyTimer += Time.deltaTime;

                if (seriouslyTimer > 4.0f)
                {
                    break;
                }

                yield return null;
            }

            yield return new PlayerAction(KickBall(target, ballVelocity, ballAngularVelocity, ballRotation, Kicking.KickType.Kickoff),
                                          new PlayerAction.ImmediateAction((plyr) => plyr.KickLogic.FinalizeKick()));
        }

        

        public IEnumerator ConversionKick()
        {
            Player.Referee.BallKickedFromStoppage = true;
            // Store off current ball state
            Vector3 ballAngularVelocity = Player.Ball.rigidbody.angularVelocity;
            Vector3 ballVelocity = Player.Ball.rigidbody.velocity;
            Vector3 ballRotation = Player.Ball.transform.localEulerAngles;

            Kicking.SetBallRotationAndAngularVelocity(Kicking.KickType.Conversion, ref ballRotation, 
                ref ballVelocity, ref ballAngularVelocity);

            Vector3 kickTarget = (Kicking.GetKickTarget(Kicking.KickType.Conversion, Player) - Player.Position).normalized;

            ballVelocity.z *= kickTarget.z;

            StartConversionKickRunup();

            float skill = Player.Attributes.GetGoalKicking() / 100.0f;

            KickCurvesTunables kickCurveTunables = KickCurvesTunables.GetInstance();
            float accuracy = Random.Range(0, kickCurveTunables.GetDifficultyTunables().
                                              CPUConversionKickAccuracyModifier);

            float accuracyAdjust = kickCurveTunables.GetDifficultyTunables().
                                                     CPUConversionKickAccuracyCurve.Evaluate(accuracy);

            float accuracySkillAdjust = kickCurveTunables.GetDifficultyTunables().
                                                          CPUConversionKickStatCurve.Evaluate(skill);

            if (Random.value > 0.5f)
            {
                accuracyAdjust *= -1.0f;
            }

            kickTarget.x += accuracyAdjust;
            kickTarget.x += accuracyAdjust * accuracySkillAdjust;
            ballVelocity.x *= kickTarget.x;

            yield return ConversionKickBall(ballVelocity, kickTarget);
        }

        /// <summary>
        /// The goal kicker's run-up: the kick clip of his kicking foot starts.
        /// </summary>
        public void StartConversionKickRunup()
        {
            if(Player.Attributes.FootPreference == "L" || Player.Attributes.FootPreference == "l")
            {
                Player.Animator.CrossFadeNormalizedTransition(PlayerAnimator.ConversionKickBallMirror, 0f);
            }
            else
            {
                Player.Animator.CrossFadeNormalizedTransition(PlayerAnimator.ConversionKickBall, 0f);
            }


            GameEventManager.Instance.FireEvent<GoalKickRunup>(new GoalKickRunup());
        }

        public IEnumerator TapKick()
        {
            yield return Player.WaitSecondsAction(Tunables.GetInstance().AIPlayPenaltyDelay);

            yield return new PlayerAction(KickBall(Vector3.zero, Vector3.zero, Vector3.zero, BallTunables.GetInstance().TapKickRotation, Kicking.KickType.TapKick),
                                          new PlayerAction.ImmediateAction((plyr) => plyr.KickLogic.FinalizeKick()));
        }

        public bool IsAtConversionKickBallPosition(ref Vector3 target)
        {
            Vector3 position = Player.Referee.NextActionPosition;

            if (Player.Position.FlatEquals(position, Player.MovementLogic.CloseEnough))
            {
                return true;
            }
            else
            {
                Player.MovementLogic.Target = position;
                Player.MovementLogic.StopAtTarget = true;
                return false;
            }
        }

        public bool IsInKickForTouchZone()
        {
            if (Player.IsInOwnEndZone() || Player.Position.z * Player.TargetGoalDirection >= -FieldConstants.GoalLineZ && 
                                           Player.Position.z * Player.TargetGoalDirection <  -(28f + Tunables.GetInstance().KickForTouchDecisionBuffer))
            {
                return true;
            }
            return false;
        }

        public IEnumerator PlaceBallForConversion()
        {
            Player.Team.UpdatePlayerInfoForKick(Player);
            // Play idle kicking animation
            int animPreference = PlayerAnimator.ConversionIdle;
            if(Player.Attributes.FootPreference == "L" || Player.Attributes.FootPreference == "l")
            {
                animPreference = PlayerAnimator.ConversionIdleMirror;
            }
            Player.Animator.Play(animPreference);

            // Wait until the placing player is in the idle kicking state
            // before continuing
            while (!Player.Animator.IsInAnimState(animPreference))
            {
                yield return null;
            }

            // Directly snap the placing player to the x and z values of the ball
            Player.Position = new Vector3(Ball.Position.x, 0f, Ball.Position.z);

            float facingDir = Util.GetAngleToPoint(Player.Position,
                                                   new Vector3(0f, 0f,
                                                               FieldConstants.GoalLineZ * Player.TargetGoalDirection));
            Player.SetFacingImmediate(facingDir);
            GameEventManager.Instance.FireEvent<PlaceKickPlayerMessage>(
                new PlaceKickPlayerMessage() { PlaceKickStep = PlaceKickSignal.ReadyToKick, KickingPlayer = Player });
        }

        public IEnumerator ConversionKickBall(Vector3 velocity, Vector3 direction)
        {
            Vector3 perpendicularVector = new Vector3(velocity.z, 0.0f, -velocity.x);

            perpendicularVector = Player.Attributes.GetKickDirectionAccuracy() * perpendicularVector.normalized;
            velocity = new Vector3(velocity.x + perpendicularVector.x, velocity.y, velocity.z + perpendicularVector.z);

            velocity = velocity * Player.Attributes.GetGoalKickPowerModifier();

            KickContactBall = false;
            Ball.IsBeingKicked = true;
            Ball.KickedBy = Player;

            yield return Player.WaitForBool(() => KickContactBall);

            Ball.IsKinematic = false;
            Ball.DetachTee();

            Vector3 angularVelocity = BallTunables.GetInstance().ConversionKickAngularVelocity;
            angularVelocity = new Vector3(angularVelocity.x * direction.z, angularVelocity.y, angularVelocity.z * -direction.x);

            if (Player.IsHuman)
                Ball.PerformKick( velocity , Vector3.one , angularVelocity, Kicking.KickType.Conversion );
            else
                Ball.PerformKickNoWind( velocity, Vector3.one, angularVelocity, Kicking.KickType.Conversion );
            
            // Signal achievement event for a goal kick attempt
            AchievementManager.GetInstance().IncrementGoalKickAttempts(
                Player.Team.TeamControllerManager.GetControllerIdFromPlayer(Player));

            // Event added in case we need to inform this controller of the 
            // event.  Use Player.Team.IsHumanControlled to find out
            GameEventManager.Instance.FireEvent(new BallKicked()
            {
                KickType = Kicking.KickType.Conversion,
                KickingPlayer = Player,
                Kicker = Player.PlayerId
            });

            GameEventManager.Instance.FireEvent(new PlaceKickPlayerMessage() 
            {
                PlaceKickStep = PlaceKickSignal.Kicked, KickingPlayer = Player 
            });

        }

        public IEnumerator QuickPenaltyAction()
        {
            Vector3 faceTarget = new Vector3(Player.Position.x, 0.0f, 
                                             64.15f * Player.TargetGoalDirection);

            Player.MovementLogic.SetFaceTarget(faceTarget);

            while (!(Player.FacingDirectionRadians.EqualsFloat(Player.TargetFacingDirectionRadians)))
            {
                yield return null;
            }

            GameEventManager.Instance.FireEvent(new QuickPenaltyTaken());

            yield return KickBall(Vector3.zero, Vector3.zero, Vector3.zero, 
                                  BallTunables.GetInstance().TapKickRotation, Kicking.KickType.TapKick);
        }

        public void FinalizeKick()
        {
            if (Player.Ball.IsBeingKicked && Player.TackleLogic.IsBeingTackled)
            {
                kickInterrupted = true;
            }

            Player.Ball.IsBeingKicked = false;
            StageOfKick = KickStage.Invalid;
        }

        public void InitializeKick()
        {
            StageOfKick = KickStage.PreparingToKick;
        }

        public IEnumerator KickBall(Vector3 direction, Vector3 velocity, Vector3 angularVelocity, Vector3 rotation, Kicking.KickType kickType)
        {

            // This can happen because the AI isn't stopped from choosing their next
            // action, so the soccer function could try to kick the ball while the AI
            // has a new action set and a fly half grubber message or rugby function in way.
            // Bail if the player no longer holds the ball.
            if (Player.Ball.HoldingPlayer != Player)
                yield break;

            StageOfKick = KickStage.PreparingToKick;

            if (Player.IsLyingDown)
            {
                Player.InstantStandUp();
            }
            // Flags to know when to deviate play until animation signals fire
            KickDropBall = false;
            KickBallBounce = false;
            KickContactBall = false;
            TapKickCatchBall = false;
            this.Referee.BallKickedFromStoppage = false;

            // Reset so player animation works appropriately
            Player.State = Player.PlayerState.Free;

            // Select the angle of animation to play depending on the kick type and angle passed in
            int animKickState = -1;
            bool isAnimPlaying = false;
            bool useAngleAnim = false;
            float kickAngle = Vector3.Angle(Player.Forward, direction);
            Animator.SetFloat(PlayerAnimator.KickAngle, kickAngle);

            int angleSign = 1;
            float leftAngle = Vector3.Angle(Player.Rotation * Vector3.left, direction);
            float rightAngle = Vector3.Angle(Player.Rotation * Vector3.right, direction);
            if (leftAngle < rightAngle)
            {
                angleSign = -1;
            }

            int footPref = 1;
            if (Player.Attributes.FootPreference == "L" || Player.Attributes.FootPreference == "l")
            {
                footPref = -1;
            }

            switch (kickType)
            {
                case Kicking.KickType.Grubber:
                    // Clamp the angle if it is too wide
                    if (kickAngle > KickAngleTunables.GetInstance().GrubberMaxAngle)
                    {
                        direction = Util.RotateVectorAroundY(Player.Forward, 
                                                             KickAngleTunables.GetInstance().GrubberMaxAngle * angleSign);
                    }

                    // Special velocities for grubber kicks where speed is less than normal
                    if (Animator.GetFloat(PlayerAnimator.Speed) < BallTunables.GetInstance().GrubberTypeSpeedThreshold)
                    {
                        if ( GameManager.GetInstance().UseWindOpenPlay() )
                            velocity = BallTunables.GetInstance().GrubberLightVelocity;
                        else
                            velocity = BallTunables.GetInstance().GrubberLightVelocityNoWind;

                        angularVelocity = BallTunables.GetInstance().GrubberLightAngularVelocity;
                        if (kickAngle < KickAngleTunables.GetInstance().Grubber45DegThreshold)
                        {
                            animKickState = PlayerAnimator.OpenPlayGrubberLight;
                        }
                        else
                        {
                            useAngleAnim = true;
                            animKickState = PlayerAnimator.OpenPlay45DegGrubberLight;
                        }
                    }
                    else
                    {
                        if (kickAngle < KickAngleTunables.GetInstance().Grubber45DegThreshold)
                        {
                            animKickState = PlayerAnimator.OpenPlayGrubberHard;
                        }
                        else
                        {
                            useAngleAnim = true;
                            animKickState = PlayerAnimator.OpenPlay45DegGrubberHard;
                        }
                    }
                    break;

                case Kicking.KickType.Chip:
                    // Clamp the angle if it is too wide
                    if (kickAngle > KickAngleTunables.GetInstance().ChipMaxAngle)
                    {
                        direction = Util.RotateVectorAroundY(Player.Forward, KickAngleTunables.GetInstance().ChipMaxAngle * angleSign);
                    }
                    if (kickAngle < KickAngleTunables.GetInstance().Chip45DegThreshold)
                    {
                        animKickState = PlayerAnimator.OpenPlayChip;
                    }
                    else
                    {
                        useAngleAnim = true;
                        animKickState = PlayerAnimator.OpenPlay45DegChip;
                    }
                    break;

                case Kicking.KickType.Kickoff:
                case Kicking.KickType.DropOut:
                case Kicking.KickType.DropGoal:

                    // Clamp the angle if it is too wide
                    if (kickAngle > KickAngleTunables.GetInstance().DropGoalMaxAngle)
                    {
                        direction = Util.RotateVectorAroundY(Player.Forward, 
                                                             KickAngleTunables.GetInstance().DropGoalMaxAngle * angleSign);
                    }

                    if (Player.MovementLogic.IsStopped)
                    {
                        animKickState = PlayerAnimator.OpenPlayStandingDropGoal;
                    }
                    else if (kickAngle < KickAngleTunables.GetInstance().DropGoal45DegThreshold)
                    {
                        animKickState = PlayerAnimator.OpenPlayRunningDropGoal;
                    }
                    else if (kickAngle >= KickAngleTunables.GetInstance().DropGoal45DegThreshold && 
                             kickAngle < KickAngleTunables.GetInstance().DropGoal90DegThreshold)
                    {
                        useAngleAnim = true;
                        animKickState = PlayerAnimator.OpenPlay45DegRunningDropGoal;
                    }
                    else
                    {
                        useAngleAnim = true;
                        animKickState = PlayerAnimator.OpenPlay90DegRunningDropGoal;
                    }
                    
                    break;

                case Kicking.KickType.TapKick:
                    animKickState = PlayerAnimator.StoppageTapKick;
                    break;

                case Kicking.KickType.Punt:

                    if (Player.MovementLogic.IsStopped)
                    {
                        animKickState = PlayerAnimator.OpenPlayStandingPunt;
                    }
                    else if (kickAngle < KickAngleTunables.GetInstance().Punt45DegThreshold)
                    {
                        if (Player.MovementLogic.ForwardSpeed / Player.Attributes.GetMaxSpeed() < 0.85f)
                        {
                            animKickState = PlayerAnimator.OpenPlayRunningPunt;
                        }
                        else
                        {
                            animKickState = PlayerAnimator.OpenPlaySprintingPunt;
                        }
                    }
                    else if (kickAngle >= KickAngleTunables.GetInstance().Punt45DegThreshold && 
                        kickAngle < KickAngleTunables.GetInstance().Punt90DegThreshold)
                    {
                        useAngleAnim = true;
                        animKickState = PlayerAnimator.OpenPlay45DegPunt;
                    }
                    else if (kickAngle >= KickAngleTunables.GetInstance().Punt90DegThreshold && 
                             kickAngle < KickAngleTunables.GetInstance().Punt180DegThreshold)
                    {
                        useAngleAnim = true;
                        animKickState = PlayerAnimator.OpenPlay90DegPunt;
                    }
                    else
                    {
                        useAngleAnim = true;
                        animKickState = PlayerAnimator.OpenPlay180DegPunt;
                    }
                    break;

                case Kicking.KickType.UpUnder:
                    // Clamp the angle if it is too wide
                    if (kickAngle > KickAngleTunables.GetInstance().UpUnderMaxAngle)
                    {
                        direction = Util.RotateVectorAroundY(Player.Forward, 
                                                             KickAngleTunables.GetInstance().UpUnderMaxAngle * angleSign);
                    }
                    if (Player.MovementLogic.IsStopped)
                    {
                        if (kickAngle < KickAngleTunables.GetInstance().UpUnder90DegThreshold)
                        {
                            animKickState = PlayerAnimator.OpenPlayStandingUpUnder;
                        }
                        else
                        {
                            useAngleAnim = true;
                            animKickState = PlayerAnimator.OpenPlay90DegStandingUpUnder;
                        }                        
                    }
                    else if (kickAngle < KickAngleTunables.GetInstance().UpUnder90DegThreshold)
                    {
                        animKickState = PlayerAnimator.OpenPlayRunningUpUnder;
                    }
                    else
                    {
                        useAngleAnim = true;
                        animKickState = PlayerAnimator.OpenPlay90DegRunningUpUnder;
                    }
                    break;

                case Kicking.KickType.Unused_1:
                case Kicking.KickType.Unused_2:
                    break;
            }

            // If the kick will use an angle animation while adjusting angle via rotation,
            // the left or right side kick needs to be used, regardless of the foot this player has
            if (useAngleAnim)
            {
                if (leftAngle < rightAngle)
                {
                    footPref = 1;
                }
                else
                {
                    footPref = -1;
                }
            }

            Vector3 perpendicularVector = new Vector3(direction.z, 0.0f, -direction.x);
            perpendicularVector = Player.Attributes.GetKickDirectionAccuracy() * perpendicularVector.normalized;

            // IK tweak to look reasonable in animation (player's rotation is directly aligned to kick direction)
            rotation = new Vector3(rotation.x * Team.TargetDirection, Quaternion.LookRotation(direction).eulerAngles.y, rotation.z);
            direction = new Vector3(direction.x + perpendicularVector.x, 
                                    direction.y, 
                                    direction.z + perpendicularVector.z);

            velocity = velocity * Player.Attributes.GetKickPowerModifier() * Player.Attributes.GetKickPowerAccuracy();
            angularVelocity = new Vector3(angularVelocity.x * direction.z, angularVelocity.y, angularVelocity.z * -direction.x);
            if (!isAnimPlaying)
            {
                Animator.SetInteger(PlayerAnimator.KickType, (int)kickType);

                Animator.SetInteger(PlayerAnimator.KickFoot, footPref);

                Animator.SetTrigger(PlayerAnimator.KickBall);
            }

            StageOfKick = KickStage.StartingKick;

            yield return Player.WaitForBool(() => KickDropBall);

            Player.ReleaseBall();
            StageOfKick = KickStage.BallReleased;

            Ball.IsBeingKicked = true;
            Ball.KickedBy = Player;

            Referee.BallKickedPosition = new Vector3(Player.Position.x, 0f, Player.Position.z);

            float dropBallHorizontalSpeed = 0.0f;
            Vector3 contactOffset = Vector3.zero;
            Vector3 contactPoint = Vector3.zero;

            List<IAnimationTag> kickTags = AnimationTagCollection.instance.GetTagList(PlayerAnimator.KickBall);

            if (kickTags != null)
            {
                IAnimationTag[] tags = new IAnimationTag[3];

                int index = 0;
                for (int i = 0; i < kickTags.Count; ++i)
                {
                    if (kickTags[i].StateHash == animKickState)
                    {
                        tags[index] = kickTags[i];
                        index++;
                    }
                    if (index >= 3 || (index >= 2 && 
                                       kickType != Kicking.KickType.DropGoal && 
                                       Referee.State == Referee.GameState.OpenPlay))
                    {
                        break;
                    }
                }

                if (tags != null)
                {
                    if (tags[2] != null &&
                        (kickType == Kicking.KickType.DropGoal || kickType == Kicking.KickType.DropOut || 
                         kickType == Kicking.KickType.Kickoff))
                    {
                        float tagAngle = Vector3.Angle(Vector3.forward, Player.Forward) * Mathf.Sign(Player.Forward.x);
                        Quaternion tagRotation = Quaternion.Euler(new Vector3(0.0f, tagAngle, 0.0f));

                        Vector3 tagPos = tags[2].Transform.position;
                        tagPos.x *= footPref;

                        contactOffset = tagRotation * (tagPos + (tags[2].rootPosition - tags[0].rootPosition));
                        contactPoint = new Vector3(Player.Position.x, 0.0f, Player.Position.z) + contactOffset;

                        float timeToBounce = ((tags[2].Length * tags[2].NormalizedTimeStamp) - (tags[0].Length * tags[0].NormalizedTimeStamp));
                        dropBallHorizontalSpeed = Vector3.Distance(new Vector3(contactPoint.x, 0.0f, contactPoint.z),
                                                                   new Vector3(Ball.Position.x, 0.0f, Ball.Position.z)) / timeToBounce;
                        
                        Ball.SendToTarget(contactPoint, dropBallHorizontalSpeed, Vector3.zero, rotation, false);

                        yield return Player.WaitForBool(() => KickBallBounce);

                        tagAngle = Vector3.Angle(Vector3.forward, Player.Forward) * Mathf.Sign(Player.Forward.x);
                        tagRotation = Quaternion.Euler(new Vector3(0.0f, tagAngle, 0.0f));

                        tagPos = tags[1].Transform.position;
                        tagPos.x *= footPref;

                        contactOffset = tagRotation * tagPos;
                        contactPoint.y += contactOffset.y;

                        float timeToContact = ((tags[1].Length * tags[1].NormalizedTimeStamp) - (tags[2].Length * tags[2].NormalizedTimeStamp));
                        dropBallHorizontalSpeed = Vector3.Distance(new Vector3(contactPoint.x, 0.0f, contactPoint.z),
                                                                   new Vector3(Ball.Position.x, 0.0f, Ball.Position.z)) / timeToContact;
                    }
                    else
                    {
                        float tagAngle = Vector3.Angle(Vector3.forward, Player.Forward) * Mathf.Sign(Player.Forward.x);
                        Quaternion tagRotation = Quaternion.Euler(new Vector3(0.0f, tagAngle, 0.0f));

                        Vector3 tagPos = tags[1].Transform.position;
                        tagPos.x *= footPref;

                        contactOffset = tagRotation * (tagPos + (tags[1].rootPosition - tags[0].rootPosition));
                        contactPoint = new Vector3(Player.Position.x, 0.0f, Player.Position.z) + contactOffset;

                        float timeToContact = ((tags[1].Length * tags[1].NormalizedTimeStamp) - (tags[0].Length * tags[0].NormalizedTimeStamp));
                        dropBallHorizontalSpeed = Vector3.Distance(new Vector3(contactPoint.x, 0.0f, contactPoint.z),
                                                                   new Vector3(Ball.Position.x, 0.0f, Ball.Position.z)) / timeToContact;
                    }

                    if (tags[2] != null && kickType == Kicking.KickType.TapKick)
                    {
                        Ball.SendToTarget(contactPoint, dropBallHorizontalSpeed, Vector3.zero, rotation, false);
                        yield return Player.WaitForBool(() =>KickContactBall);

                         float tagAngle = Vector3.Angle(Vector3.forward, Player.Forward) * Mathf.Sign(Player.Forward.x);
                        Quaternion tagRotation = Quaternion.Euler(new Vector3(0.0f, tagAngle, 0.0f));
                        contactOffset = tagRotation * (tags[2].Transform.position + (tags[2].rootPosition - tags[1].rootPosition));
                        contactPoint = new Vector3(Player.Position.x, 0.0f, Player.Position.z) + contactOffset;

                        float timeToCatch = ((tags[2].Length * tags[2].NormalizedTimeStamp) - (tags[1].Length * tags[1].NormalizedTimeStamp));
                        dropBallHorizontalSpeed = Vector3.Distance(new Vector3(contactPoint.x, 0.0f, contactPoint.z),
                                                                   new Vector3(Ball.Position.x, 0.0f, Ball.Position.z)) / timeToCatch;

                        Ball.SendToTarget(contactPoint, dropBallHorizontalSpeed, Vector3.zero, rotation, false);

                        yield return Player.WaitForBool( () => TapKickCatchBall);
 

                        Player.HoldBall(false);
                        this.Team.WasTapKickTakenThisPhase = true;


                        GameEventManager.Instance.FireEvent(new BallKicked()
                        {
                            KickType = kickType,
                            KickingPlayer = Player,
                            Kicker = Player.PlayerId
                        });
                    }
                }
            }

            if (kickType != Kicking.KickType.TapKick)
            {
                Ball.SendToTarget(contactPoint, dropBallHorizontalSpeed, Vector3.zero, rotation, false);

                yield return Player.WaitForBool(() => KickContactBall);
                StageOfKick = KickStage.ContactMade;

                if (Player.GameStats != null)
                {
                    if (kickType == Kicking.KickType.DropGoal)
                    {
                        Player.GameStats.NumberOfDropGoals++;
                    }
                }

                if (!Ball.IsHeld)
                {
                    if ( GameManager.GetInstance().UseWindOpenPlay() )
                        Ball.PerformKick(velocity, direction, angularVelocity, kickType);
                    else
                        Ball.PerformKickNoWind( velocity, direction, angularVelocity, kickType );

                    if (kickType != Kicking.KickType.Conversion)
                    {
                        if ( Player.GameStats != null )
                            Player.GameStats.NumberOfKicks++;
                    }
                    
                    GameEventManager.Instance.FireEvent(new BallKicked()
                    {
                        KickType = kickType,
                        KickingPlayer = Player,
                        Kicker = Player.PlayerId
                    });
                }
            }
            
            Ball.IsBeingKicked = false;
            StageOfKick = KickStage.Invalid;

            // Check for a player that is leaving this kick behind.
            if (Team.OffTheBallPlayer != null)
            {
                // Check if the player that was running off ball is the !active! kicking player.
                if (ReferenceEquals(Player, Team.OffTheBallPlayer))
                {
                    // Ok it was the player that kicks ! now it is time
                    // for this player to leave the mark.
                    Player.IsLeavingOffTheBall = true;
                }

                Team.OffTheBallPlayer = null;
            }

        }

        public bool ShouldAttemptDropGoal()
        {
            if ( ( Mathf.Abs( Player.Position.x ) <= BallTunables.GetInstance().DropGoalShortRangeWidth && 
                 Player.Position.z * Team.TargetDirection >= BallTunables.GetInstance().DropGoalShortRangeLength ) ||
               ( Mathf.Abs( Player.Position.x ) <= BallTunables.GetInstance().DropGoalLongRangeWidth && 
                 Player.Position.z * Team.TargetDirection >= BallTunables.GetInstance().DropGoalLongRangeLength))
            {
                return true;
            }
            return false;
        }
    }
}
