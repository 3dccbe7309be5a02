/*
 * Reads one gamepad each frame for a human user steering a player who does not carry the ball, and
 * turns the input into player switches, movement, calls for a pass or kick from the ball carrier,
 * and a queued follow-on pass while the ball flies to this player. OnHandleInput is the entry
 * point: it first checks that the player exists, is human and is not being tackled, then handles
 * switching and movement, then at most one of the pass, chistera or kick branches. Three flags
 * record requests already made, so a held trigger or button does not repeat them. Disabling clears
 * all three flags, and a BallKicked event clears only the kick flag.
 */
using InputLib;

namespace PELRILOR.Rugby.Gameplay
{

    /// <summary>
    /// The off the ball controller.
    /// This should only be used for players that do not have the ball.
    /// </summary>
    public class OffTheBallController : InputController
    {
        /// <summary>
        /// Holds the controller last passed to OnHandleInput. QueuePass reads it to clear the
        /// queued special move, so QueuePass must only run after OnHandleInput has set it.
        /// </summary>
        private UserController userController;

        /// <summary>
        /// Set once a kick has been asked of the carrier. It blocks further kick requests until
        /// OnBallKicked or disabling clears it.
        /// </summary>
        private bool calledForKick;
        /// <summary>
        /// Set once a short or chistera pass has been asked for. The catch-time queueing branches
        /// need it set, and while it is set no kick can be requested.
        /// </summary>
        private bool calledForPass;
        /// <summary>
        /// Set once a follow-on pass has been queued for the incoming ball, so a trigger held over
        /// many frames queues only one.
        /// </summary>
        private bool hasQueuedPass;
        private AnalogPlayerSwitchingHelper switchingHelper;
        private bool enabled;

        public OffTheBallController()
        {
            switchingHelper = new AnalogPlayerSwitchingHelper();

            // Subscribes only when the event manager exists. OnDestroy removes the same handler
            // under the same check.
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.BallKicked>(OnBallKicked);
            }
        }

        public override bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
                // Clearing the flags on disable means a re-enabled controller starts with no
                // pending pass or kick calls.
                if (!enabled)
                {
                    calledForKick = false;
                    calledForPass = false;
                    hasQueuedPass = false;
                }
            }
        }

        public override void OnDestroy()
        {
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<PELRILOR.Rugby.GameEvents.BallKicked>(OnBallKicked);
            }

            switchingHelper = null;

            base.OnDestroy();
        }

        public override void ControllerUpdate(UserController userController)
        {
        }

        public override void OnHandleInput(UserController controller)
        {
            userController = controller;
            Player offTheBallPlayer = userController.Player;
            SystemControllerIndex deviceIndex = userController.Id;
            InputLib.IPadState gamePadState = GamePad.GetState(deviceIndex);

            // With no current player, control moves to the next off-the-ball player and this
            // frame's input is dropped.
            if (offTheBallPlayer == null)
            {
                userController.Team.TeamControllerManager.SwitchToNextOffTheBallPlayer(deviceIndex);
                return;
            }

            if (!offTheBallPlayer.IsHuman)
            {
                return;
            }

            // A tackled player cannot act on calls, so control moves away from it at once.
            if (offTheBallPlayer.TackleLogic != null && offTheBallPlayer.TackleLogic.IsBeingTackled)
            {
                userController.Team.TeamControllerManager.SwitchToNextOffTheBallPlayer(deviceIndex);
                return;
            }

            OnHandleDebugDrillControls(userController);
            OnHandleDPadInput(userController);

            try { 
                if (gamePadState.Buttons.L1 == ButtonState.Down && !offTheBallPlayer.HasBall)
                {
                    // L1 switches only when the ball is not in a kick, or when this player was the
                    // kicker. A loose ball hands control to the player nearest its next bounce,
                    // and a held ball cycles to the next off-the-ball player.
                    if (!offTheBallPlayer.Ball.IsBeingKicked || (offTheBallPlayer.Ball.IsBeingKicked && ReferenceEquals(offTheBallPlayer, offTheBallPlayer.Ball.KickedBy)))
                    {
                        if (!offTheBallPlayer.Ball.IsHeld)
                        {
                            offTheBallPlayer.Team.TeamControllerManager.SwitchToPlayerClosestToNextBallBounce(deviceIndex, false);
                        }
                        else
                        {
                            offTheBallPlayer.Team.TeamControllerManager.SwitchToNextOffTheBallPlayer(deviceIndex);
                        }
                    }
                }

                UnityEngine.Vector3 rightStick = gamePadState.GetRightAnalogV3();
                switchingHelper.UpdateState(offTheBallPlayer, rightStick, deviceIndex);
                // The same right-stick vector is used later to aim a directional queued pass.
                switchingHelper.CheckForPlayerSwitch(AnalogPlayerSwitchingHelper.PlayerSwitchingStrategy.Passline, offTheBallPlayer, deviceIndex);

                // Movement runs every frame before the action branches, whichever of them fires.
                MovePlayer(offTheBallPlayer, gamePadState.GetLeftAnalogV3());

                // Off the ball input handling
                // Receiving Passes
                if (gamePadState.Triggers.Left > 0.0f)
                {
                    // The branches below are an else-if chain, so the left trigger wins over the
                    // right trigger, then R1, then the kick buttons. Before any pass call, the
                    // left trigger switches control to the carrier. After a call, it queues one
                    // short pass to the left, but only with directional passing off and the ball
                    // in flight to this player.
                    if (!calledForPass)
                    {
                        offTheBallPlayer.Team.TeamControllerManager.SwitchToPlayerWithBall(deviceIndex);
                    }
                    else
                    {
                        if (GameManager.Exists() && !GameManager.GetInstance().GetGameOptions().UseDirectionalPassing && !hasQueuedPass && offTheBallPlayer.Ball.IsBeingPassed && offTheBallPlayer.Ball.PassInfo != null && ReferenceEquals(offTheBallPlayer.Ball.PassInfo.IntendedCatcher, offTheBallPlayer))
                        {
                            QueuePass(offTheBallPlayer, PassCatchLogic.PassType.Short, PassCatchLogic.PassDirection.Left, UnityEngine.Vector3.zero);
                            hasQueuedPass = true;
                        }
                    }
                }
                // Passing
                else if (gamePadState.Triggers.Right > 0.0f)
                {
                    // First frame of the right trigger: asks the carrier for a short pass. Later
                    // frames, with the trigger still held, once PassInfo names this player as
                    // intended catcher: queues the follow-on pass one time.
                    if (offTheBallPlayer.Ball.IsHeld && !offTheBallPlayer.Ball.IsBeingPassed && !calledForPass)
                    {
                        offTheBallPlayer.Ball.HoldingPlayer.PassRequestedByPlayer(offTheBallPlayer, PassCatchLogic.PassType.Short);
                        calledForPass = true;
                    }
                    else if (!hasQueuedPass && calledForPass && offTheBallPlayer.Ball.IsBeingPassed && offTheBallPlayer.Ball.PassInfo != null && ReferenceEquals(offTheBallPlayer.Ball.PassInfo.IntendedCatcher, offTheBallPlayer))
                    {
                        // With directional passing off, the queued pass always goes right with a
                        // zero aim. With it on, the left stick picks the side and the right stick
                        // aims.
                        if (GameManager.Exists() && !GameManager.GetInstance().GetGameOptions().UseDirectionalPassing)
                        {
                            QueuePass(offTheBallPlayer, PassCatchLogic.PassType.Short, PassCatchLogic.PassDirection.Right, UnityEngine.Vector3.zero);
                        }
                        else
                        {
                            PassCatchLogic.PassDirection direction = GetPassDirection(offTheBallPlayer, gamePadState.GetLeftAnalogV3());
                            QueuePass(offTheBallPlayer, PassCatchLogic.PassType.Short, direction, rightStick);
                        }
                        hasQueuedPass = true;
                    }
                }
                else if (gamePadState.Buttons.R1 == ButtonState.Down ||
                        gamePadState.Buttons.R1 == ButtonState.Pressed)
                {
                    // A chistera is not asked of a carrier who is in the try state.
                    if (offTheBallPlayer.Ball.IsHeld && !offTheBallPlayer.Ball.IsBeingPassed && !calledForPass && !offTheBallPlayer.Ball.HoldingPlayer.IsInTryState())
                    {
                        offTheBallPlayer.Ball.HoldingPlayer.PassRequestedByPlayer(offTheBallPlayer, PassCatchLogic.PassType.Chistera);
                        calledForPass = true;
                    }
                }
                // Kicking
                else if (!calledForPass && !calledForKick && offTheBallPlayer.Ball.IsHeld && !offTheBallPlayer.Ball.HoldingPlayer.TackleLogic.IsBeingTackled)
                {
                    // Kicks are reached only with no trigger or R1 input, no earlier pass or kick
                    // call, and an untackled carrier. The A button asks for a drop goal when the
                    // kick logic advises one, and otherwise for a punt.
                    if (gamePadState.Buttons.A == ButtonState.Down)
                    {
                        Kicking.KickType kickType = Kicking.KickType.Punt;
                        if (offTheBallPlayer.KickLogic.ShouldAttemptDropGoal())
                        {
                            kickType = Kicking.KickType.DropGoal;
                        }

                        offTheBallPlayer.Ball.HoldingPlayer.KickRequestedByPlayer(kickType, offTheBallPlayer);
                        calledForKick = true;
                    }
                    else if (gamePadState.Buttons.X == ButtonState.Down)
                    {
                        offTheBallPlayer.Ball.HoldingPlayer.KickRequestedByPlayer(Kicking.KickType.UpUnder, offTheBallPlayer);
                        calledForKick = true;
                    }
                    else if (gamePadState.Buttons.B == ButtonState.Down)
                    {
                        offTheBallPlayer.Ball.HoldingPlayer.KickRequestedByPlayer(Kicking.KickType.Chip, offTheBallPlayer);
                        calledForKick = true;
                    }
                    else if (gamePadState.Buttons.Y == ButtonState.Down)
                    {
                        offTheBallPlayer.Ball.HoldingPlayer.KickRequestedByPlayer(Kicking.KickType.Grubber, offTheBallPlayer);
                        calledForKick = true;
                    }
                }
          } catch ( System.NullReferenceException )
          {
          }
    }

    /// <summary>
    /// Handles movement for the player.
    /// </summary>
    private void MovePlayer(Player player, UnityEngine.Vector3 motion)
    {
        // A running behaviour node keeps control of the player, unless that node is carrying out a
        // queued pass.
        if (player.BehaviourLogic.CurrentBehaviourNode != null && !player.PassCatchLogic.IsPerformingQueuedPass)
        {
            return;
        }

        float deadzone = ControlTunables.GetInstance().GetLeftAnalogDeadZone();
        // Comparing squared values avoids a square root. With a deadzone of 0.2, any stick
        // magnitude under 0.2 (squared under 0.04) stops the player.
        if (motion.sqrMagnitude < deadzone * deadzone)
        {
            player.MovementLogic.ForwardSpeed = 0.0f;
            player.MovementLogic.SideSpeed = 0.0f;
            return;
        }

        // Consider correct movement based on the camera
        UnityEngine.Vector3 moveVector = UnityEngine.Camera.main.transform.TransformDirection(motion).Flattened();

        // Starts at 1 so speed is not reduced when pathfinding is off. Obstacle avoidance may
        // replace both the vector and this factor.
        float pathDistanceFactor = 1f;

        if (player.MovementLogic.PathFindingEnabled)
        {
            player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;
            player.MovementLogic.SetupCollisionFlags();
            player.MovementLogic.PathFinding.UpdateMoveVectorForObstacles(moveVector, out moveVector, out pathDistanceFactor);
        }

        player.MovementLogic.MoveVector = moveVector;

        // Speed scales with how far the stick is pushed. For example, a factor of 1, a magnitude
        // of 0.5 and a max speed of 8 give 4.
        float maxSpeed = pathDistanceFactor * motion.magnitude * player.Attributes.GetMaxSpeed();

        // Aims at a point ten units ahead along the move vector.
        player.MovementLogic.Target = player.Position + (moveVector * 10);

        float targetSpeed = maxSpeed;
        // Only acceleration is limited. With a total speed of 3, an acceleration of 10 and a 0.02
        // step, the target is capped at 3.2. Slowing down goes straight to the target.
        if (targetSpeed > player.MovementLogic.TotalSpeed)
        {
            float maxAccel = player.MovementLogic.GetModifiedAcceleration();
            targetSpeed = UnityEngine.Mathf.Min(player.MovementLogic.TotalSpeed + maxAccel * player.DeltaTime, targetSpeed);
        }

        player.MovementLogic.UpdateMoveSpeedsForwardMovement(targetSpeed);
    }

    private void OnBallKicked(PELRILOR.Rugby.GameEvents.BallKicked eventData)
    {
        // The kick has happened, so this controller may request another.
        calledForKick = false;
    }

    private void QueuePass(Player player, PassCatchLogic.PassType passType, PassCatchLogic.PassDirection passDirection, UnityEngine.Vector3 rightStick)
    {
        // Makes the aim camera-relative and flat. It is normalized when stored, so a zero stick
        // stores a zero aim.
        UnityEngine.Vector3 passRightStick = UnityEngine.Camera.main.transform.TransformDirection(rightStick).Flattened();

        // Nothing is queued without PassInfo. A queue that is already active is never overwritten,
        // so the first queued pass wins.
        if (player.Ball.PassInfo != null)
        {
            if (player.Ball.PassInfo.QueuedInfo == null)
            {
                player.Ball.PassInfo.QueuedInfo = new QueuedInfo
                {
                    IsPassQueued = true,
                    RightStick = passRightStick.normalized,
                    PassDirection = passDirection,
                    PassType = passType
                };
                userController.QueuedSpecialMove = UserController.SpecialMove.None;
            }
            else if (!player.Ball.PassInfo.QueuedInfo.IsPassQueued)
            {
                player.Ball.PassInfo.QueuedInfo.IsPassQueued = true;
                player.Ball.PassInfo.QueuedInfo.RightStick = passRightStick.normalized;
                player.Ball.PassInfo.QueuedInfo.PassDirection = passDirection;
                player.Ball.PassInfo.QueuedInfo.PassType = passType;
                userController.QueuedSpecialMove = UserController.SpecialMove.None;
            }
        }
    }

    private PassCatchLogic.PassDirection GetPassDirection(Player player, UnityEngine.Vector3 leftStick)
    {
        UnityEngine.Vector3 moveVector = UnityEngine.Camera.main.transform.TransformDirection(leftStick).Flattened();  
        PassCatchLogic.PassDirection passDirection = PassCatchLogic.PassDirection.None;
 
        // Uses the x component of the player's forward vector, which is read only when the stick
        // has no sideways part.
        float dot = player.Forward.x;
        int targetDirection = player.Team.TargetDirection;
        UnityEngine.Vector3 normalizedDirection = moveVector.normalized;

        // The sign of stick x times the team's target direction picks the side. For example,
        // target 1 and stick x -0.7 give Left. An x of exactly zero falls back to facing: a
        // product of zero or more gives Right, and otherwise Left. None is never returned.
        if ((normalizedDirection.x * targetDirection) < 0)
        {
            passDirection = PassCatchLogic.PassDirection.Left;
        }
        else if ((normalizedDirection.x * targetDirection) > 0)
        {
            passDirection = PassCatchLogic.PassDirection.Right;
        }
        else
        {
            // Passing to forwards
            if ((dot * targetDirection) >= 0)
            {
                passDirection = PassCatchLogic.PassDirection.Right;
            }
            // Passing backwards
            else
            {
                passDirection = PassCatchLogic.PassDirection.Left;
            }
        }

        return passDirection;
    }
}
}
