/*
 * Drives one player's scrum-half behaviour as coroutines: hanging back behind play, box-kicking,
 * running or picking up from a scrum, ruck or maul, and a set play that waits for the fly-half and
 * passes to him. Each coroutine sets up movement and animator parameters, then waits on flags the
 * animation raises (ShouldHoldBall, KickDropBall, KickContactBall) before moving the ball, so
 * animation events pace every ball hand-off. ScrumHalfAIBoxKick chooses kick speed and direction,
 * stores them on the Team, and then runs ScrumHalfBoxKick, which reads them back when the foot
 * meets the ball. IsPerformingScrumHalfAction is raised by the action coroutines, and within this
 * class only EndScrumHalfAction clears it; that method also archives the team's current formation
 * action.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// Holds only a back-reference to its Player; Team, Ball and Referee are read through it on
    /// each access, so they follow whatever the player currently points to.
    /// </summary>
    public class ScrumHalfLogic
    {
        #region variables

        private Player player;

        #endregion

        #region init

        public ScrumHalfLogic(Player player)
        {
            this.player = player;
        }

        public Player Player
        {
            get { return player; }
        }
        
        #endregion

        #region properties

        Team Team
        {
            get { return Player.Team; }
        }

        Ball Ball
        {
            get { return Player.Ball; }
        }

        Referee Referee
        {
            get { return Player.Referee; }
        }

        /// <summary>
        /// Raised once an action commits to handling the ball; reset by EndScrumHalfAction.
        /// </summary>
        public bool IsPerformingScrumHalfAction { get; set; }

        public bool ApplyScrumHalfRotation { get; set; }

        public float ActualScrumHalfPassAngle { get; set; }

        public float ScrumHalfTimeToRotate { get; set; }

        public float ScrumHalfDeflection { get; set; }

        public Vector3 ScrumHalfLineoutCatchPosition { get; set; }
        
        #endregion

        #region ai methods

        /// <summary>
        /// Every property and coroutine here reads through player, so nothing in this object may
        /// run after this call.
        /// </summary>
        public void OnDestroy()
        {
            this.player = null;
        }

        /// <summary>
        /// Calls are removed at compile time unless DEBUGBUILD is defined, and the body is empty
        /// either way.
        /// </summary>
        [Conditional("DEBUGBUILD")]
        public void Log(string s)
        {
        }

        /// <summary>
        /// Keeps an AI scrum half at the team's hang-back spot, re-targeting every frame while
        /// facing the ball. The loop, and with it the coroutine, ends as soon as the player is
        /// human-controlled, and the movement flags set first are left as they are.
        /// </summary>
        public IEnumerator ScrumHalfHangBackAction()
        {
            Player.MovementLogic.UsingFreeMovement = true;
            Player.UnrestrictedFreeMovement = true;
            Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;
            Player.MovementLogic.StopAtTarget = true;

            while (!Player.IsHuman)
            {
                Vector3 target = Player.Team.GetScrumHalfHangBackPosition();
                // DetermineValidTarget may correct the spot in place before it becomes the
                // movement target.
                Player.MovementLogic.DetermineValidTarget(ref target, -1f, 1f, -1f, 1f);
                Player.MovementLogic.Target = target;
                Player.MovementLogic.SetFaceTarget(Player.Ball.Position);
                yield return null;
            }
        }

        /// <summary>
        /// Chooses velocity and direction for an AI box kick and leaves them on the Team, where
        /// ScrumHalfBoxKick reads them at foot contact. ForTouchMaxGain aims for touch, while every
        /// other intention aims down field. The wind or no-wind variant follows GameManager's
        /// open-play wind setting, and the same setting is checked again when the ball is struck.
        /// </summary>
        public IEnumerator ScrumHalfAIBoxKick(FormationType formationType, KickLogic.KickIntention kickIntention)
        {
            Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidProps;

            if (formationType == FormationType.Scrum)
            {
                // Only a scrum records the kick choice on the team's scrum state; rucks and mauls
                // do not.
                Team.ScrumTeam.ScrumHalfAction = Team.ScrumHalfAction.Kick;
            }

            Vector3 kickTarget = Vector3.zero;

            switch (kickIntention)
            {
                case KickLogic.KickIntention.ForTouchMaxGain:
                    if (GameManager.GetInstance().UseWindOpenPlay())
                    {
                        Team.FormationScrumHalfKickVelocity = BallTunables.GetInstance().ScrumHalfBoxKickVelocity;
                        // The target is solved for the base velocity scaled by the power modifier
                        // and accuracy, while the stored velocity keeps the base value; e.g. base
                        // 20, modifier 1.1 and accuracy 0.9 give 19.8 for the target search.
                        kickTarget = Kicking.GetKickForTouchTarget(Team.FormationScrumHalfKickVelocity*Player.Attributes.GetKickPowerModifier()*Player.Attributes.GetKickPowerAccuracy(), Player);                        
                    }
                    else
                    {
                        Team.FormationScrumHalfKickVelocity = BallTunables.GetInstance().ScrumHalfBoxKickVelocityNoWind;
                        kickTarget = Kicking.GetKickForTouchTargetNoWind(Team.FormationScrumHalfKickVelocity * Player.Attributes.GetKickPowerModifier() * Player.Attributes.GetKickPowerAccuracy(), Player);                        
                    }
                    break;
                case KickLogic.KickIntention.DownField:
                case KickLogic.KickIntention.ResumePlay:
                default:
                    if (GameManager.GetInstance().UseWindOpenPlay())
                    {
                        Team.FormationScrumHalfKickVelocity = BallTunables.GetInstance().ScrumHalfBoxKickVelocity;
                        kickTarget = Kicking.GetKickDownFieldTarget(Team.FormationScrumHalfKickVelocity * Player.Attributes.GetKickPowerModifier() * Player.Attributes.GetKickPowerAccuracy(), Player);                        
                    }
                    else
                    {
                        Team.FormationScrumHalfKickVelocity = BallTunables.GetInstance().ScrumHalfBoxKickVelocityNoWind;
                        kickTarget = Kicking.GetKickDownFieldTargetNoWind(Team.FormationScrumHalfKickVelocity * Player.Attributes.GetKickPowerModifier() * Player.Attributes.GetKickPowerAccuracy(), Player);                        
                    }
                    break;
            }

            // Unit vector from kicker to target, height difference included; a target on the
            // player's position gives a zero vector.
            Team.FormationScrumHalfKickDirection = (kickTarget - Player.Position).normalized;
            Team.FormationScrumHalfKickAngularVelocity = BallTunables.GetInstance().ScrumHalfBoxKickAngularVelocity;

            // Runs the shared kick sequence to completion inside this coroutine.
            yield return ScrumHalfBoxKick(formationType);
        }

        /// <summary>
        /// Plays the box-kick animation and moves the ball in three stages: pick-up when
        /// ShouldHoldBall turns true, drop when KickDropBall does, strike when KickContactBall
        /// does. Before animating, it uses the animation tags to work out how far the ball travels
        /// between drop and contact, so the dropped ball reaches the foot on time. Velocity,
        /// direction and spin come from the Team fields, which must already be set, as
        /// ScrumHalfAIBoxKick does.
        /// </summary>
        public IEnumerator ScrumHalfBoxKick(FormationType formationType)
        {
            this.IsPerformingScrumHalfAction = true;

            Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidProps;
            // Faces the ball on the ground plane and copies that facing into the target facing, so
            // the two agree as the animation starts.
            Player.Forward = Ball.Position.Flattened() - Player.Position.Flattened();
            Player.TargetFacingDirectionRadians = Player.FacingDirectionRadians;
            // These flags are cleared because the waits below return when they become true; a
            // stale true would skip a stage.
            Player.ShouldHoldBall = false;
            Player.KickLogic.KickDropBall = false;
            Player.KickLogic.KickContactBall = false;

            // Tags are looked up for the right-foot state even for a left-foot kick; that case is
            // handled by mirroring x below.
            int kickAnimState = PlayerAnimator.ScrumHalfBoxKickRight;

            int foot = 1;
            // Example: at x = 30 with TargetGoalDirection 1, or at x = -30 with direction -1, foot
            // becomes -1; between -26.82 and 26.82 it stays 1.
            if ((Player.Position.x > 26.82f &&
                 Player.TargetGoalDirection == 1) ||
                (Player.Position.x < -26.82f &&
                 Player.TargetGoalDirection == -1))
            {
                foot = -1;
            }

            Player.Animator.SetInteger(PlayerAnimator.KickFoot, foot);

            Player.Animator.SetTrigger(PlayerAnimator.ScrumHalfBoxKick);
            Player.Animator.SetBool(PlayerAnimator.ScrumHalfForMaul, formationType == FormationType.Maul);

            //Find rotation and rotate tags
            AnimationTagging.IAnimationTag[] tags = new AnimationTagging.IAnimationTag[2];
            // Slot 0 takes a matching tag whose name contains DropBall, and slot 1 any other tag
            // on the same state. The scan stops after two matches, and a slot with no match stays
            // null.
            List<AnimationTagging.IAnimationTag> kickTags =
                AnimationTagging.AnimationTagCollection.instance.GetTagList(PlayerAnimator.ScrumHalfActions);
            if (kickTags != null)
            {
                int found = 0;
                for (int i = 0; i < kickTags.Count; i++)
                {
                    if (kickTags[i].StateHash == kickAnimState)
                    {
                        if (kickTags[i].name.Contains("DropBall"))
                        {
                            tags[0] = kickTags[i];
                        }
                        else
                        {
                            tags[1] = kickTags[i];
                        }
                        found++;
                    }

                    if (found >= 2)
                    {
                        break;
                    }
                }
            }

            // This is the signed angle about +y from -z to the facing, -180 to 180 degrees, used as
            // a yaw to turn the tag offsets into world space.
            float tagAngle = Vector3.Angle(new Vector3(0f, 0f, -1f), Player.Forward) * Mathf.Sign(Vector3.Cross(new Vector3(0f, 0f, -1f), Player.Forward).y);
            // Example: facing +x gives a cross product y of -1 and an angle of 90, so tagAngle is
            // -90, which turns an offset along -z onto +x.
            Quaternion tagRotation = Quaternion.Euler(new Vector3(0.0f, tagAngle, 0.0f));

            Vector3 dropToContact = Vector3.zero;
            // With both tags, each root offset is placed from the player and each tagged transform
            // offset from its root, both yawed by tagRotation; their difference is the
            // drop-to-contact vector. Without both, it stays zero.
            if (tags[0] != null && tags[1] != null)
            {
                Vector3 dropTagRoot = tags[0].rootPosition;
                Vector3 dropTagTransform = tags[0].Transform.position;

                Vector3 contactTagRoot = tags[1].rootPosition;
                Vector3 contactTagTransform = tags[1].Transform.position;

                // A left-foot kick reuses the right-foot tags by mirroring their x offsets before
                // rotation.
                if (foot == -1)
                {
                    dropTagRoot.x *= -1f;
                    dropTagTransform.x *= -1f;
                    contactTagRoot.x *= -1f;
                    contactTagTransform.x *= -1f;
                }

                Vector3 dropRoot = tagRotation*dropTagRoot + Player.Position;
                Vector3 dropTransform = tagRotation*dropTagTransform + dropRoot;

                Vector3 contactRoot = tagRotation*contactTagRoot + Player.Position;
                Vector3 contactTransform = tagRotation*contactTagTransform + contactRoot;
                dropToContact = contactTransform - dropTransform;
            }

            // Resumes only when the animation sets ShouldHoldBall, which is when the scrum half
            // takes the ball.
            yield return Player.WaitForBool(() => Player.ShouldHoldBall);

            if (formationType == FormationType.Maul)
            {
                // In a maul the ball is first released from the current holder of the referee's
                // ball before this player takes it.
                if (Player.Ball.IsHeld)
                {
                    Player.Ball.ReleaseBall(Player.Referee.Ball.HoldingPlayer, true);
                }
            }

            Player.HoldBall(true);

            // Each formation is told the ball has been taken; scrum and maul prompts are also
            // switched off.
            if (formationType == FormationType.Scrum)
            {
                Scrum.GetInstance().ScrumBallTaken = true;
                Scrum.GetInstance().ShowPrompts = false;
            }

            if (formationType == FormationType.Ruck)
            {
                Ruck.GetInstance().RuckBallTaken = true;
            }
                
            if (formationType == FormationType.Maul)
            {
                Maul.GetInstance().ShowPrompts = false;
            }
            
            InGameHUDManager.GetInstance().HideAllButtonPrompts();
            
            // Waits for the animation's drop moment.
            yield return Player.WaitForBool(() => Player.KickLogic.KickDropBall);

            Player.ReleaseBall();

            Ball.IsBeingKicked = true;
            Ball.KickedBy = Player;

            // Stored at the kicker's feet on the ground plane (y = 0), not at the ball.
            Referee.BallKickedPosition = new Vector3(Player.Position.x, 0, Player.Position.z);

            float dropBallHorizontalSpeed = 0.0f;
            Vector3 contactOffset = Vector3.zero;
            Vector3 contactPoint = Vector3.zero;

            // Horizontal speed is the flat length of contactOffset over the tag time between drop
            // and contact. Example: a 0.6 m flat offset, contact at 0.8 and drop at 0.5 of a 1 s
            // clip give 0.3 s and 2 m/s. Equal stamps give a zero divisor and an infinite speed.
            if (tags != null && tags[0] != null && tags[1] != null)
            {
                contactOffset = dropToContact;
            contactPoint = new Vector3(Ball.Position.x, Ball.Position.y, Ball.Position.z) + contactOffset;

                float timeToContact = tags[1].Length*tags[1].NormalizedTimeStamp -
                                      tags[0].Length*tags[0].NormalizedTimeStamp;
                dropBallHorizontalSpeed =
                    Vector3.Distance(new Vector3(contactPoint.x, 0, contactPoint.z),
                        new Vector3(Ball.Position.x, 0, Ball.Position.z))/timeToContact;
            }

            Vector3 rotation = Vector3.zero;

            // Sends the dropped ball toward the point where the foot is expected to meet it, with
            // no spin.
            Ball.SendToTarget(contactPoint, dropBallHorizontalSpeed, Vector3.zero, rotation, true);

            yield return Player.WaitForBool(() => Player.KickLogic.KickContactBall);

            // The strike, the kick count and the BallKicked event happen only if the ball is loose
            // at contact; the cleanup below runs either way.
            if (Ball.IsHeld == false)
            {
                float xPositionDifference = Vector3.Distance(Ball.Position, contactPoint);

                if (GameManager.GetInstance().UseWindOpenPlay())
                {
                    Ball.PerformKick(Team.FormationScrumHalfKickVelocity, Team.FormationScrumHalfKickDirection, Team.FormationScrumHalfKickAngularVelocity, Kicking.KickType.ScrumHalfBox);
                }
                else
                {
                    Ball.PerformKickNoWind(Team.FormationScrumHalfKickVelocity, Team.FormationScrumHalfKickDirection, Team.FormationScrumHalfKickAngularVelocity, Kicking.KickType.ScrumHalfBox);
                }

                if (Player.GameStats != null)
                {
                    Player.GameStats.NumberOfKicks++;
                }

                GameEventManager.Instance.FireEvent(new GameEvents.BallKicked
                {
                    KickType = Kicking.KickType.ScrumHalfBox,
                    KickingPlayer = Player,
                    Kicker = Player.PlayerId
                });
            }

            Ball.IsBeingKicked = false;

            // After the kick the other team is flagged to be put onside.
            Referee.RulesManager.OffsideHelper.PutOtherTeamOnside = true;

            int passlineIndex = Player.Team.Passline.GetPasslinePlayerIndex(Player);
            // A negative index counts as not being in the pass line.
            if ((Player.Role == PlayerRole.ScrumHalf) && (passlineIndex >= 0))
            {
                Player.ShouldLeavePassLine = true;
            }

            // Holds the coroutine open until CanMove is true, so the caller resumes only when the
            // player may move again.
            while (!Player.CanMove)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Scrum half takes the ball and runs: at a scrum he first moves to the scrum-half spot,
        /// then plays the run animation toward a side, takes the ball when ShouldHoldBall is
        /// raised, ends a maul if one is on, and sets a jogging speed.
        /// </summary>
        public IEnumerator ScrumHalfRunWithBall(FormationType formationType)
        {
            Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;

            if (formationType == FormationType.Scrum)
            {
                // The run is recorded only when no scrum action has been chosen yet, so an earlier
                // choice such as Kick is kept.
                if (Team.ScrumTeam.ScrumHalfAction == Team.ScrumHalfAction.None)
                {
                    Team.ScrumTeam.ScrumHalfAction = Team.ScrumHalfAction.Run;
                }

                // The facing point lies one unit along the team's attacking z direction from the
                // spot.
                yield return Player.MovementLogic.MoveToPointHighPriorityFreeNoPathfinding(Player.ScrumLogic.ScrumSHPosition(), Player.ScrumLogic.ScrumSHPosition() + new Vector3(0f, 0f, (float) Team.TargetDirection));
            }

            this.IsPerformingScrumHalfAction = true;

            Player.Forward = new Vector3(0.0f, 0.0f, Player.TargetGoalDirection);
            Player.TargetFacingDirectionRadians = Player.FacingDirectionRadians;

            // An AI team picks a side from position: Left when x*TargetDirection >= 0, otherwise
            // Right; a human team keeps the stored direction. Example: x = 5 with direction -1
            // gives -5, so Right.
            if (Team.IsHumanControlled == false)
            {
                if (Player.Position.x*Team.TargetDirection >= 0.0f)
                {
                    Team.FormationScrumHalfPassDirection = PassCatchLogic.PassDirection.Left;
                }
                else
                {
                    Team.FormationScrumHalfPassDirection = PassCatchLogic.PassDirection.Right;
                }
            }

            // Left maps to -1 and every other direction to 1.
            Player.Animator.SetInteger(PlayerAnimator.ScrumHalfRunDirection,
                Team.FormationScrumHalfPassDirection == PassCatchLogic.PassDirection.Left ? -1 : 1);
            Player.Animator.SetBool(PlayerAnimator.ScrumHalfForMaul, formationType == FormationType.Maul);

            Player.ShouldHoldBall = false;
            Player.IsLateInRun = false;

            Player.Animator.SetTrigger(PlayerAnimator.ScrumHalfRun);

            yield return Player.WaitForBool(() => Player.ShouldHoldBall);

            if (formationType == FormationType.Maul)
            {
                if (Player.Ball.IsHeld)
                {
                    Player.Ball.ReleaseBall(Player.Referee.Ball.HoldingPlayer, true);
                }
            }

            Player.HoldBall(true);

            if (formationType == FormationType.Ruck)
            {
                Ruck.GetInstance().RuckBallTaken = true;
            }

            // The onside anchor moves to where the ball was taken.
            Referee.RulesManager.OffsideHelper.PutOnsideAnchor = Player.Position;

            // The maul branch depends on the referee state, not formationType. It hides prompts,
            // waits ScrumHalfRunEndDelay, then fires MaulEnded with BallPlayed.
            if (Referee.State == Referee.GameState.Maul)
            {
                Maul.GetInstance().ShowPrompts = false;

                InGameHUDManager.GetInstance().HideAllButtonPrompts();

                yield return Player.WaitSecondsAction(MaulTunables.GetInstance().ScrumHalfRunEndDelay);

                GameEventManager.Instance.FireEvent(new GameEvents.MaulEnded
                {
                    PlayerId = Player.PlayerId,
                    EndReason = Maul.EndMaulReason.BallPlayed
                });
            }

            // The animator Speed parameter gets the run speed as a fraction of max speed; e.g. 4.5
            // over a max of 9 gives 0.5.
            Player.MovementLogic.ForwardSpeed = 4.5f;
            Player.Animator.SetFloat(PlayerAnimator.Speed,
                4.5f/MovementTunables.GetInstance().PlayerMaxSpeed);

            while (!Player.CanMove)
            {
                yield return null;
            }

            Player.IsLateInRun = false;
        }

        /// <summary>
        /// Takes the ball without kicking. In a maul it reuses the run animation with direction 0
        /// and waits out the maul pick-up state; elsewhere it repeats IdlePickupBall until the ball
        /// is held.
        /// </summary>
        public IEnumerator ScrumHalfPickUp(FormationType formationType)
        {
            Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidProps;

            this.IsPerformingScrumHalfAction = true;

            if (formationType == FormationType.Maul)
            {
                this.IsPerformingScrumHalfAction = true;

                Player.Forward = new Vector3(0.0f, 0.0f, Player.TargetGoalDirection);
                Player.TargetFacingDirectionRadians = Player.FacingDirectionRadians;

                Player.Animator.SetInteger(PlayerAnimator.ScrumHalfRunDirection, 0);
                Player.Animator.SetBool(PlayerAnimator.ScrumHalfForMaul, formationType == FormationType.Maul);

                Player.ShouldHoldBall = false;
                Player.IsLateInRun = false;

                Player.Animator.SetTrigger(PlayerAnimator.ScrumHalfRun);

                yield return Player.WaitForBool(() => Player.ShouldHoldBall);

                if (formationType == FormationType.Maul)
                {
                    if (Player.Ball.IsHeld)
                    {
                        Player.Ball.ReleaseBall(Player.Referee.Ball.HoldingPlayer, true);
                    }
                }

                Player.HoldBall(true);


                while (Player.Animator.IsInScrumHalfPickupFromMaulState())
                {
                    yield return null;
                }
            }
            else
            {
                // Repeats because one IdlePickupBall attempt can end without the ball in hand; the
                // loop stops as soon as any player holds the ball.
                while (Ball.IsHeld == false)
                {
                    yield return Player.PickupLogic.IdlePickupBall();
                }
            }

            // Pathfinding goes from AvoidProps back to AvoidAll once the ball is secured.
            Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;

            if (formationType == FormationType.Ruck)
            {
                Ruck.GetInstance().RuckBallTaken = true;
            }

            Referee.RulesManager.OffsideHelper.PutOnsideAnchor = Player.Position;

            // As in the run, a maul ends with BallPlayed after ScrumHalfRunEndDelay, but here
            // button prompts are hidden after that wait and in every formation.
            if (Referee.State == Referee.GameState.Maul)
            {
                Maul.GetInstance().ShowPrompts = false;

                yield return Player.WaitSecondsAction(MaulTunables.GetInstance().ScrumHalfRunEndDelay);

                GameEventManager.Instance.FireEvent(new GameEvents.MaulEnded
                {
                    PlayerId = Player.PlayerId,
                    EndReason = Maul.EndMaulReason.BallPlayed
                });
            }

            InGameHUDManager.GetInstance().HideAllButtonPrompts();
        }

        /// <summary>
        /// The current formation action must be copied into LastFormationScrumHalfAction before it
        /// is reset; swapping these lines would store None.
        /// </summary>
        public void EndScrumHalfAction()
        {
            this.IsPerformingScrumHalfAction = false;
            Team.LastFormationScrumHalfAction = Team.FormationScrumHalfAction;
            Team.FormationScrumHalfAction = Team.ScrumHalfAction.None;
            ApplyScrumHalfRotation = false;
        }

        /// <summary>
        /// Marks the chosen play as finished by clearing PlayChosen.
        /// </summary>
        public void FinalizeSetPlay()
        {
            Team.TacticLogic.PlayChosen = false;
        }

        /// <summary>
        /// Runs a chosen set play from a breakdown. It moves to the scrum-half spot for the current
        /// ruck, scrum or maul, waits for the fly-half to reach his pass-line slot within a time
        /// budget, then passes to him with a short, long or dive pass. If the pass option is not
        /// the fly-half, both players' actions are cleared and the play is dropped.
        /// </summary>
        public IEnumerator ExecuteKickingPlay()
        {
            // Waits one frame before reading the referee state.
            yield return null;

            Vector3 position = Vector3.zero;
            FormationType formationType = FormationType.None;
            float continueWithPlayTimer = 0f;
            // Each state sets the stand position, pass type and a time budget equal to that
            // state's limit minus ForceTacticPlayTimeDifference. For any other state the position
            // stays at the origin, the formation is None and the budget is zero.
            switch (Referee.State)
            {
                case Referee.GameState.Ruck:
                    position = Team.RuckTeam.RuckScrumHalfPostSecurePosition();
                    formationType = FormationType.Ruck;
                    Player.Team.FormationScrumHalfPassType = PassCatchLogic.PassType.RuckLong;
                    continueWithPlayTimer = RuckTunables.GetInstance().TimeLimitToPlayBall - Tunables.GetInstance().ForceTacticPlayTimeDifference;
                    break;

                case Referee.GameState.Scrum:
                    position = Player.ScrumLogic.ScrumSHPosition();
                    formationType = FormationType.Scrum;
                    Player.Team.FormationScrumHalfPassType = PassCatchLogic.PassType.ScrumLong;
                    continueWithPlayTimer = ScrumTunables.GetInstance().TimeLimitToPlayBall - Tunables.GetInstance().ForceTacticPlayTimeDifference;
                    break;

                case Referee.GameState.Maul:
                    position = Player.MaulLogic.MaulScrumHalfTakeBallPosition();
                    formationType = FormationType.Maul;
                    Player.Team.FormationScrumHalfPassType = PassCatchLogic.PassType.MaulLong;
                    continueWithPlayTimer = MaulTunables.GetInstance().MaulStallTime - Tunables.GetInstance().ForceTacticPlayTimeDifference;
                    break;
            }
            // Repeats the move until the flat distance is within CloseEnough.
            while (!Extensions.FlatEquals(Player.Position, position, Player.MovementLogic.CloseEnough))
            {
                yield return Player.MovementLogic.MoveToPointHighPriorityFreeNoPathfinding(position, position + new Vector3(0.0f, 0.0f, Player.TargetGoalDirection));
            }

            this.IsPerformingScrumHalfAction = true;
            Player.Forward = Player.Ball.Position - Player.Position;
            Player.TargetFacingDirectionRadians = Player.FacingDirectionRadians;
            
            // Same side rule as the run: Left unless x*TargetGoalDirection is negative.
            Player.Team.FormationScrumHalfPassDirection = PassCatchLogic.PassDirection.Left;
            if (Player.Position.x * Player.TargetGoalDirection < 0.0f)
            {
                Player.Team.FormationScrumHalfPassDirection = PassCatchLogic.PassDirection.Right;
            }

            Player target = Team.Passline.GetPassOption(Player.Team.FormationScrumHalfPassType,
                Player.Team.FormationScrumHalfPassDirection);
            // The play is abandoned when the pass option is missing or not the fly-half.
            if ((target == null) || target.CurrentRole != PlayerRole.FlyHalf)
            {
                Player.ClearActions();
                Team.GetPlayerByCurrentRole(PlayerRole.FlyHalf).ClearActions();
                Team.TacticLogic.PlayChosen = false;
                yield break;
            }

            int playerIndex = Player.Team.Passline.GetPasslinePlayerIndex(target);
            Vector3 whereShouldFlyHalfBe = Player.Team.Passline.GetPlayerPosition(playerIndex);

            // Waits while the fly-half is more than 0.3 m from his slot. The budget counts down by
            // frame time, so the pass goes anyway when it runs out; e.g. 2 s at 0.02 s per frame
            // allows about 100 frames.
            while (Extensions.DistXZ(target.Position, whereShouldFlyHalfBe) > 0.3f)
            {
                if (continueWithPlayTimer <= 0f)
                {
                    break;
                }
                continueWithPlayTimer -= Player.DeltaTime;
                yield return null;
            }

            // The receiver's current position is taken as the catch point.
            Vector3 predictedPosition = target.Position;
            float distToTarget = Extensions.DistXZ(Ball.Position, predictedPosition);

            // Beyond ScrumHalfLongPassDistanceThreshold the pass is Long; at or below it, Short.
            PassCatchLogic.ScrumHalfPassType scrumHalfPassType =
                (distToTarget > PassTunables.GetInstance().ScrumHalfLongPassDistanceThreshold
                    ? PassCatchLogic.ScrumHalfPassType.Long
                    : PassCatchLogic.ScrumHalfPassType.Short);

            if (scrumHalfPassType == PassCatchLogic.ScrumHalfPassType.Long)
            {
                // Random.value lies in 0 to 1, so a dive chance of 0.25 turns about a quarter of
                // long passes into dives.
                var randomCheck = Random.value;
                if (randomCheck <= PassTunables.GetInstance().ScrumHalfDivePassChance)
                {
                    scrumHalfPassType = PassCatchLogic.ScrumHalfPassType.Dive;
                }
            }

            Player.PassCatchLogic.SetupPass(target, formationType, Player.Team.FormationScrumHalfPassDirection, false, false,
                predictedPosition, Player.Team.FormationScrumHalfPassType, null);

            // Unsigned angle in degrees, 0 to 180, between the facing and the receiver.
            float passAngle = Vector3.Angle(Player.Forward, predictedPosition - Player.Position);

            yield return player.PassCatchLogic.ScrumHalfPassBall(scrumHalfPassType, predictedPosition, passAngle);
        }

        #endregion
    }
}
