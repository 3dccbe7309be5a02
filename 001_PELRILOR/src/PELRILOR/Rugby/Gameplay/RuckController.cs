/*
 * Turns one user's pad input into ruck actions: defending, releasing the ball, stealing, and the
 * scrum-half's pass, run, pick-up or charged kick. The constructor records a first pad snapshot
 * and subscribes to ball-kicked, ball-held and state-change events, which OnDestroy removes.
 * OnHandleInput runs each frame. It compares the current pad state with previousState to catch
 * trigger press and release edges, and stores the new state at the end. A kick starts in
 * InitiateKick, charges over the next frames in RampUpKick, and ends when the BallKicked event
 * calls ResetKicking. A one-shot ball-release flag is cleared, and the edge baseline is rebased,
 * when a ruck begins; the flag is also cleared when the ball is held.
 */
using PELRILOR.Rugby.Menu;
using UnityEngine;
using InputLib;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Gameplay
{
	public class RuckController : InputController
	{
		/// <summary>
		/// Pad state from the previous OnHandleInput. Trigger edges are found by comparing it with
		/// the current state.
		/// </summary>
		private SimplifiedController previousState = new SimplifiedController();
		private bool rightStickActive;
		/// <summary>
		/// The kick's current charged velocity, lerped from startVelocity toward endVelocity while
		/// charging.
		/// </summary>
		private Vector3 kickVelocity;
		/// <summary>
		/// The kick's current charged spin, lerped from startAngularVelocity toward
		/// endAngularVelocity while charging.
		/// </summary>
		private Vector3 angularVelocity;
		/// <summary>
		/// Lerp parameter for the charge. It grows by deltaTime times the charge rate, and
		/// Vector3.Lerp clamps it at 1.
		/// </summary>
		private float kickTimer;
		/// <summary>
		/// Charge fraction sent to the kick-power HUD, from 0 up to 1.
		/// </summary>
		private float kickMeterPercentage;
		/// <summary>
		/// Charge bounds set by InitiateKick from the ball tunables for a high or a box kick.
		/// </summary>
		private Vector3 startVelocity = Vector3.zero;
		private Vector3 startAngularVelocity = Vector3.zero;
		private Vector3 endVelocity = Vector3.zero;
		private Vector3 endAngularVelocity = Vector3.zero;
		/// <summary>
		/// True from InitiateKick until BallKicked arrives. While it is set, OnHandleInput only
		/// charges the kick and reads no new action buttons.
		/// </summary>
		private bool hasStartedKick = false;
		/// <summary>
		/// float.MinValue marks the value as not yet measured. Both fields go back to it on every
		/// frame that is not charging.
		/// </summary>
		private float maxKickPower = float.MinValue;
		private float deltaKickPower = float.MinValue;
		/// <summary>
		/// Chooses a high kick (X button) over a box kick (A button). It also picks which button
		/// RampUpKick watches.
		/// </summary>
		private bool isHighKick;
		/// <summary>
		/// Stops the A button from sending the ball-release action more than once per ruck.
		/// </summary>
		private bool releasedBall = false;
		/// <summary>
		/// When set, the next OnHandleInput copies the current pad state into previousState, so
		/// triggers already held do not count as edges.
		/// </summary>
		private bool resetPrevoiusState = true;
        /// <summary>
        /// Recomputed at the start of each OnHandleInput from the game options.
        /// </summary>
        private bool isUsingClassicPassing;


        public RuckController() : base()
		{
			// Maps game slot 0 to its system controller, or uses system controller 0 when there is
			// no GameManager.
			GameControllerIndex gameIndex = new GameControllerIndex(0);
			SystemControllerIndex systemIndex = new SystemControllerIndex(0);
			if(GameManager.Exists())
			{
				systemIndex = GameManager.GetInstance().GetGameSettings().GetSystemIndexForGameIndex(gameIndex);
			}

			// Gives edge detection a baseline before the first input frame.
			previousState.UpdateForInput(GamePad.GetState(systemIndex));

            // Each listener added here is removed in OnDestroy.
            GameEventManager.Instance.AddEventListener<BallKicked>(OnBallKicked);
            GameEventManager.Instance.AddEventListener<BallHeld>(OnBallHeld);
            GameEventManager.Instance.AddEventListener<GameStateChange>(OnChangeState);
        }

		public override void OnDestroy()
		{
            // Listeners are only removed while the event manager still exists.
            if (GameEventManager.Exists()) 
			{
                GameEventManager.Instance.RemoveEventListener<BallKicked>(OnBallKicked);
                GameEventManager.Instance.RemoveEventListener<BallHeld>(OnBallHeld);
                GameEventManager.Instance.RemoveEventListener<GameStateChange>(OnChangeState);
            }
            
			previousState = null;
			base.OnDestroy();
        }

        private void OnChangeState(GameStateChange eventData)
        {
            // At the start of each ruck, the release may be sent again and the edge baseline is
            // refreshed.
            if(eventData.NewState == PELRILOR.Rugby.Gameplay.Referee.GameState.Ruck)
            {
                releasedBall = false;
                resetPrevoiusState = true;
            }
        }

        public override void ControllerUpdate(UserController userController)
		{
            Team team = userController.Team;
            // Rumble uses both teams' ruck vibration values from the prior frame.
            userController.VibrationManager.Vibrate(VibrationManager.VibrationType.Ruck, team.RuckTeam.RuckVibrationPriorFrame, team.OtherTeam.RuckTeam.RuckVibrationPriorFrame);
        }

        private void MovePlayer(Player player, Vector3 motion)
        {
            // Only a player with no active behaviour node and outside the ruck itself is moved by
            // the stick.
            if (player.BehaviourLogic.CurrentBehaviourNode == null && player.State != Player.PlayerState.RuckPlayer)
            {
                player.MovementLogic.MoveVector = (Camera.main.transform.TransformDirection(motion)).Flattened();
                // Target speed scales with stick tilt. For example, a tilt of 0.5 with a max speed
                // of 8 gives 4.
                float maxSpeed = motion.magnitude * 1.0f * player.Attributes.GetMaxSpeed();

                if (player.HasBall)
                {
                    // The ball carrier keeps its current facing. Anyone else turns to face the
                    // ball.
                    player.TargetFacingDirectionRadians = player.FacingDirectionRadians;
                }
                else
                {
                    player.TargetFacingDirectionRadians = Util.GetAngleOfVector((player.Ball.Position - player.Position).Flattened());
                }

                // Speeding up is limited by acceleration; slowing down happens at once. For
                // example, target 4, current speed 2, acceleration 10, dt 0.1 gives min(2 + 1, 4)
                // = 3.
                if (maxSpeed > player.MovementLogic.TotalSpeed)
                {
                    float acceleration = player.MovementLogic.GetModifiedAcceleration();
                    maxSpeed = Mathf.Min(player.MovementLogic.TotalSpeed + acceleration * player.DeltaTime, maxSpeed);
                }

                player.MovementLogic.UpdateMoveSpeedsFreeMovement(maxSpeed);
            }
        }

		public override void OnHandleInput(UserController userController)
		{
            // Classic passing applies only when a GameManager exists and directional passing is
            // off; otherwise directional passing is used.
            isUsingClassicPassing = GameManager.Exists() && !GameManager.GetInstance().GetGameOptions().UseDirectionalPassing;

			var systemIndex = userController.Id;
			IPadState controllerState = GamePad.GetState (systemIndex);
			Team team = userController.Team;

            Vector3 leftAnalog = controllerState.GetLeftAnalogV3();
            Vector3 rightAnalog = controllerState.GetRightAnalogV3();
			Player player = userController.Player;

			// On the defending team, with no controlled player, control switches to the player
			// nearest the ball and the frame ends. A player not under human control also ends the
			// frame. The other team gives up any controlled player.
			if (team == Ruck.GetInstance().DefensiveTeam) {
				if (player == null) {
					userController.Team.TeamControllerManager.SwitchToPlayerClosestToBall (systemIndex, true);
					return;
				}

				if (!player.IsHuman) {
					return;
				}

                MovePlayer(player, leftAnalog);

			} else {
				if (player != null) {
					userController.SetPlayer(null);
				}
			}


            OnHandleDebugDrillControls(userController);

			OnHandleDPadInput (userController);

			// Rebased after entering a ruck, so this frame sees previous equal to current and no
			// trigger edges.
			if (resetPrevoiusState) {
				previousState.UpdateForInput (controllerState);
				resetPrevoiusState = false;
			}

			//release
			if (controllerState.Buttons.A == ButtonState.Down && team == Ruck.GetInstance().PossessionTeam && Ruck.GetInstance().RuckBallReleased == false && releasedBall == false)
			{
				releasedBall = true;
                // The release action runs the finalize step when it completes, and the carrier's
                // behaviour waits for its actions to finish.
                team.Referee.Ball.HoldingPlayer.SetAction (new PlayerAction (team.Referee.Ball.HoldingPlayer.RuckLogic.RuckReleaseBall (), (Player plyr) => plyr.RuckLogic.FinalizeRuckReleaseBall ()));
				team.Referee.Ball.HoldingPlayer.BehaviourLogic.WaitForActionsToFinish = true;
			}

            // Sticks are made camera-relative and flat on the ground plane. A zero stick stays
            // zero after normalizing.
            Vector3 leftStickCameraRelative = Camera.main.transform.TransformDirection(leftAnalog).Flattened();
            Vector3 leftStickNorm = leftStickCameraRelative.normalized;

            Vector3 rightStickCameraRelative = Camera.main.transform.TransformDirection(rightAnalog).Flattened();
            Vector3 rightStickNorm = rightStickCameraRelative.normalized;

            bool shouldUsePartialDirection = true;
            Player scrumHalf = team.GetPlayerByCurrentRole(PlayerRole.ScrumHalf);
            // Shows a directional pass preview from the right stick. This needs directional
            // passing, the ball released, the ruck decided, no scrum-half action chosen, and this
            // team winning and able to play the ball.
            if (!isUsingClassicPassing && rightAnalog != Vector3.zero && Ruck.GetInstance().RuckBallReleased && Ruck.GetInstance().RuckDecided
                && team.FormationScrumHalfAction == Team.ScrumHalfAction.None && team.RuckTeam.CanPlayBall
                && team == Ruck.GetInstance().WinningTeam && scrumHalf != null)
            {
                Player newPartialDirectionTarget = scrumHalf.PassCatchLogic.ChooseDirectionalPassTarget(rightStickNorm,PassCatchLogic.PassType.None);
                if (newPartialDirectionTarget != null)
                {
                    // A target was found, so the indicator follows the right stick and is not
                    // hidden below.
                    shouldUsePartialDirection = false;
                    team.UpdateDirectionIndicator(scrumHalf, rightStickNorm, scrumHalf.PassCatchLogic.CurrentDirectionalPassTarget != null);
                }
            }
            else if (scrumHalf != null) 
            {
                // Outside those conditions, any previously chosen directional target is cleared.
                scrumHalf.PassCatchLogic.ResetDirectionalPassTarget();
            }

            if (shouldUsePartialDirection)
            {
                team.EnableDirectionalIndicators(false);
                team.DirectionIndicator.SetEnabled(false);
                if (scrumHalf != null)
                {
                    scrumHalf.PassCatchLogic.IsDirectionalPassingActive = false;
                }
            }
            else 
            {
                // scrumHalf cannot be null here: this flag is only false after the branch above
                // ran, which requires a non-null scrum-half.
                scrumHalf.PassCatchLogic.IsDirectionalPassingActive = true;
            }

            if (team == Ruck.GetInstance().PossessionTeam && Ruck.GetInstance().RuckBallReleased)
            {
                // While a kick charges, the left stick only aims the indicator, and every other
                // button is ignored.
                if (hasStartedKick)
                {
                    if (leftAnalog != Vector3.zero)
                    {
                        team.UpdateDirectionIndicator(scrumHalf, leftStickNorm, true);
                    }
                    else
                    {
                        team.DirectionIndicator.SetEnabled(false);
                    }

                    RampUpKick(team, controllerState, leftStickNorm);
                }
                else
                {
                    // Right trigger release: the trigger is at zero now but was above zero last
                    // frame.
                    if (controllerState.Triggers.Right == 0.0f && previousState.Triggers.Right > 0)
                    {
                        if (team == Ruck.GetInstance().PossessionTeam && Ruck.GetInstance().RuckBallReleased == false)
                        {
                            team.RuckTeam.RuckBallHeldToPreventSteal = true;
                        }
                        else if (Ruck.GetInstance().RuckDecided == false)
                        {
                            team.RuckTeam.AttemptSteal();
                        }
                        else if (team.FormationScrumHalfAction == Team.ScrumHalfAction.None && team.RuckTeam.CanPlayBall && team == Ruck.GetInstance().WinningTeam)
                        {
                            // Holding or pressing L1 asks for an off-the-ball option with the
                            // pass.
                            var offTheBallInfo = new OffTheBallInfo()
                            {
                                IsOffTheBallRequested = (controllerState.Buttons.L1 == ButtonState.Pressed ||
                                    controllerState.Buttons.L1 == ButtonState.Down),
                                InitiatedByControllerId = userController.Id
                            };
                            var rightStickPassDirection = rightStickNorm;
                            var partialPassDirection1 = GetPassDirectionFromCameraRelative(team, leftStickNorm);
                            // In classic mode the right trigger always gives a long pass to the
                            // right and ignores the right stick.
                            if (isUsingClassicPassing)
                            {
                                partialPassDirection1 = PassCatchLogic.PassDirection.Right;
                                rightStickPassDirection = Vector3.zero;
                            }
                            InitiatePass(team, leftStickNorm, rightStickPassDirection,PassCatchLogic.PassType.RuckLong, partialPassDirection1, offTheBallInfo);
                        }
                    }

                    // In classic mode only, releasing the left trigger gives a long pass to the
                    // left.
                    if (controllerState.Triggers.Left == 0.0f && previousState.Triggers.Left > 0 && isUsingClassicPassing && team.FormationScrumHalfAction == Team.ScrumHalfAction.None && team.RuckTeam.CanPlayBall && team == Ruck.GetInstance().WinningTeam)
                    {
                        var offTheBallInfo = new OffTheBallInfo()
                        {
                            IsOffTheBallRequested = (controllerState.Buttons.L1 == ButtonState.Pressed ||
                                controllerState.Buttons.L1 == ButtonState.Down),
                            InitiatedByControllerId = userController.Id
                        };
                        InitiatePass(team, leftStickNorm, Vector3.zero, PassCatchLogic.PassType.RuckLong, PassCatchLogic.PassDirection.Left, offTheBallInfo);
                    }

                    // R1 gives a short pass. In classic mode it always goes right, without an
                    // off-the-ball request.
                    if (team.FormationScrumHalfAction == Team.ScrumHalfAction.None && controllerState.Buttons.R1 == ButtonState.Up && team == Ruck.GetInstance().WinningTeam && team.RuckTeam.CanPlayBall)
                    {

                        var offTheBallInfo = new OffTheBallInfo()
                        {
                            IsOffTheBallRequested = (controllerState.Buttons.L1 == ButtonState.Pressed ||
                                controllerState.Buttons.L1 == ButtonState.Down),
                            InitiatedByControllerId = userController.Id
                        };
                        var partialPassDirection2 = GetPassDirectionFromCameraRelative(team, leftStickNorm);
                        Vector3 rightStickPassDirection = rightStickNorm;
                        if (isUsingClassicPassing)
                        {
                            partialPassDirection2 = PassCatchLogic.PassDirection.Right;
                            offTheBallInfo.IsOffTheBallRequested = false;
                            rightStickPassDirection = Vector3.zero;
                        }
                        InitiatePass(team, leftStickNorm, rightStickPassDirection, PassCatchLogic.PassType.RuckShort, partialPassDirection2, offTheBallInfo);
                    }

                    // In classic mode only, L1 in the Up state gives a short pass to the left.
                    if (team.FormationScrumHalfAction == Team.ScrumHalfAction.None && controllerState.Buttons.L1 == ButtonState.Up && isUsingClassicPassing && team == Ruck.GetInstance().WinningTeam && team.RuckTeam.CanPlayBall)
                    {
                        var offTheBallInfo = new OffTheBallInfo()
                        {
                            InitiatedByControllerId = userController.Id
                        };
                        InitiatePass(team, leftStickNorm, Vector3.zero, PassCatchLogic.PassType.RuckShort, PassCatchLogic.PassDirection.Left, offTheBallInfo);
                    }

                    // B with the stick tilted runs to the side the stick points; with the stick
                    // centred, the scrum-half picks up. Either sets the action, so the kick check
                    // below fails this frame.
                    if (team.FormationScrumHalfAction == Team.ScrumHalfAction.None && controllerState.Buttons.B == ButtonState.Pressed && team == Ruck.GetInstance().WinningTeam && team.RuckTeam.CanPlayBall)
                    {
                        if (leftStickNorm != Vector3.zero)
                        {
                            InitiateRun(team, leftStickNorm);
                        }
                        else
                        {
                            team.FormationScrumHalfAction = Team.ScrumHalfAction.PickUp;
                        }
                    }

                    if (team.FormationScrumHalfAction == Team.ScrumHalfAction.None && team == Ruck.GetInstance().WinningTeam && team.RuckTeam.CanPlayBall)
                    {

                        if (controllerState.Buttons.A == ButtonState.Pressed || controllerState.Buttons.X == ButtonState.Pressed)
                        {
                            // If both X and A are pressed, X wins and a high kick starts.
                            isHighKick = controllerState.Buttons.X == ButtonState.Pressed;
                            InitiateKick(team, leftStickNorm);
                        }
                    }

                    // Reset on every non-charging frame so the next charge measures its own range
                    // from scratch.
                    maxKickPower = float.MinValue;
                    deltaKickPower = float.MinValue;
                }
            }
            else if (team == Ruck.GetInstance().DefensiveTeam)
            {
                // Defenders steal on the trigger press edge, while attackers act on the release.
                // Steals are only tried while the ruck is undecided.
                if (controllerState.Triggers.Right > 0.0f && previousState.Triggers.Right == 0.0f && Ruck.GetInstance().RuckDecided == false)
                {
                    team.RuckTeam.AttemptSteal();
                }

                // L1 hands control to the player nearest the ball.
                if (controllerState.Buttons.L1 == ButtonState.Down)
                {
                    userController.Player.Team.TeamControllerManager.SwitchToPlayerClosestToBall(systemIndex, true);
                }
            }

            // Once the ball is out and loose, the right stick places this team's formation prompt
            // around the ruck.
            if (Ruck.GetInstance().RuckBallReleased && !team.Referee.Ball.IsHeld)
            {
                // By default stick Y goes to the y axis and stick X to the z axis. An end-on
                // camera sends X to the x axis instead, flipped unless the camera faces the team's
                // target direction. For example, with target -1 and camera forward +z, X becomes X
                // * 1.
                Vector3 rightStickDirection = new Vector3(0f, controllerState.ThumbSticks.Right.Y, controllerState.ThumbSticks.Right.X);

                var gameManager = GameManager.GetInstance();
                if (gameManager != null)
                {
                    var options = gameManager.GetGameOptions();
                    if (options != null)
                    {
                        if (options.CurrentCameraSettings == GameSettings.CameraSettings.END_ON)
                        {
                            if (Mathf.Sign(Camera.main.transform.forward.z) == team.TargetDirection)
                            {
                                rightStickDirection = new Vector3(controllerState.ThumbSticks.Right.X * team.TargetDirection, controllerState.ThumbSticks.Right.Y, 0f);
                            }
                            else
                            {
                                rightStickDirection = new Vector3(controllerState.ThumbSticks.Right.X * -team.TargetDirection, controllerState.ThumbSticks.Right.Y, 0f);
                            }
                        }
                    }
                }

                // Inputs inside the right-stick dead zone are zeroed, so the prompt stays at its
                // default.
                if (rightStickDirection.magnitude < ControlTunables.GetInstance().GetRightAnalogDeadZone())
                {
                    rightStickDirection = Vector3.zero;
                }

                if (team == team.Referee.HomeTeam)
                {
                    FormationMeterManager.GetInstance().HomeFormationPrompt.SetInputBasedPosition(Ruck.GetInstance().RuckPosition, rightStickDirection, team.TargetDirection);
                }
                else
                {
                    FormationMeterManager.GetInstance().AwayFormationPrompt.SetInputBasedPosition(Ruck.GetInstance().RuckPosition, rightStickDirection, team.TargetDirection);
                }
            }

            // With the ball loose, a right stick beyond the dead zone drives the steal mechanic
            // for the non-possession team and the prevent-steal mechanic for the possession team.
            if (rightAnalog.magnitude > ControlTunables.GetInstance().GetRightAnalogDeadZone() && Ruck.GetInstance().RuckBallReleased && !team.Referee.Ball.IsHeld)
            {
                if (team != Ruck.GetInstance().PossessionTeam)
                {
                    team.RuckTeam.HumanUpdateStealMechanic(rightAnalog);
                }
                else
                {
                    team.RuckTeam.HumanUpdatePreventStealMechanic(rightAnalog);
                }
			}

			// Stored last so the next frame's edge checks compare against this whole frame.
			previousState.UpdateForInput(controllerState);
		}

		private void InitiatePass(Team team, Vector3 leftStickCameraRelative, Vector3 rightStickCameraRelative, PassCatchLogic.PassType passType, PassCatchLogic.PassDirection passDirection, OffTheBallInfo offTheBallInfo)
		{
			team.SetupFormationPass (leftStickCameraRelative, rightStickCameraRelative, passType, passDirection, offTheBallInfo);
		}

		private void InitiateRun(Team team, Vector3 leftStickCameraRelative)
		{
			team.FormationScrumHalfPassDirection = GetPassDirectionFromCameraRelative (team, leftStickCameraRelative);
			team.FormationScrumHalfAction = Team.ScrumHalfAction.Run;
		}

		/// <summary>
		/// Left or right comes from the stick's x times the team's target direction: negative means
		/// left, positive means right. With the stick centred, the ruck's x position decides
		/// instead. For example, x = 10 with target 1 gives Left, x = -5 gives Right, and exactly 0
		/// gives Left.
		/// </summary>
		private PassCatchLogic.PassDirection GetPassDirectionFromCameraRelative(Team team, Vector3 leftStickCameraRelative)
		{
			float rawPassDirection = Ruck.GetInstance().RuckPosition.x;
			PassCatchLogic.PassDirection passDirection = PassCatchLogic.PassDirection.None;
			if (leftStickCameraRelative.x * team.TargetDirection < 0.0f)
			{
				passDirection = PassCatchLogic.PassDirection.Left;
			}
			else if (leftStickCameraRelative.x * team.TargetDirection > 0.0f)
			{
				passDirection = PassCatchLogic.PassDirection.Right;
			}
			else if (rawPassDirection * team.TargetDirection >= 0.0f)
			{
				passDirection = PassCatchLogic.PassDirection.Left;
			}
			else
			{
				passDirection = PassCatchLogic.PassDirection.Right;
			}

			return passDirection;
		}

        private void InitiateKick(Team team, Vector3 leftStickCameraRelative)
        {
            // Uses the wind-play tables when wind is active in open play, and the no-wind tables
            // otherwise.
            if (GameManager.GetInstance().UseWindOpenPlay())
            {                
                endVelocity = isHighKick ? BallTunables.GetInstance().ScrumHalfHighKickVelocity : BallTunables.GetInstance().ScrumHalfBoxKickVelocity;
                startVelocity = isHighKick ? BallTunables.GetInstance().MinScrumHalfHighKickVelocity : BallTunables.GetInstance().MinScrumHalfBoxKickVelocity;
            }
            else
            {                
                endVelocity = isHighKick ? BallTunables.GetInstance().ScrumHalfHighKickVelocityNoWind : BallTunables.GetInstance().ScrumHalfBoxKickVelocityNoWind;
                startVelocity = isHighKick ? BallTunables.GetInstance().MinScrumHalfHighKickVelocityNoWind : BallTunables.GetInstance().MinScrumHalfBoxKickVelocityNoWind;                
            }   

            endAngularVelocity = isHighKick ? BallTunables.GetInstance().ScrumHalfHighKickAngularVelocity : BallTunables.GetInstance().ScrumHalfBoxKickAngularVelocity;
            startAngularVelocity = isHighKick ? BallTunables.GetInstance().MinScrumHalfHighKickAngularVelocity : BallTunables.GetInstance().MinScrumHalfBoxKickAngularVelocity;

            // The kick starts at its minimum values and is written to the team at once, so
            // releasing without charging still kicks at minimum power.
            kickVelocity = startVelocity;
			angularVelocity = startAngularVelocity;
			kickTimer = 0.0f;
			hasStartedKick = true;
			team.FormationScrumHalfAction = Team.ScrumHalfAction.Kick;
			team.FormationScrumHalfKickVelocity = kickVelocity;
			team.FormationScrumHalfKickAngularVelocity = angularVelocity;

			// With the stick centred, the kick goes straight along the z axis in the team's target
			// direction.
			if(leftStickCameraRelative.magnitude > 0.0f)
			{
				team.FormationScrumHalfKickDirection = leftStickCameraRelative;
			}
			else
			{
				team.FormationScrumHalfKickDirection = new Vector3 (0, 0, team.TargetDirection);
			}
		}

		/// <summary>
		/// Charges the kick while its button stays pressed and the velocity's x is below the end x.
		/// For example, start x 10, end x 20, first charged frame x 11: max 9, delta 9, 0%. Later
		/// at x 15.5: delta 4.5, 50%.
		/// </summary>
		private void RampUpKick(Team team, IPadState controllerState, Vector3 leftStickCameraRelative)
		{
            GameHudViewController.Side side = GetTeamGUISide(team);

            // The HUD is turned on at 0% the first time it is found disabled for this side.
            if (GameHudViewController.GetInstance().IsKickPowerHUDEnabled(side) == false)
            {
                kickMeterPercentage = 0.0f;
                GameEventManager.Instance.FireEvent(new EnableKickPowerHUD() { side = side, enabled = true, power = kickMeterPercentage, displayTime = KickAngleTunables.GetInstance().KickPowerMeterDisplayTime });
            }
  
            // The timer keeps growing even when the button is up, but it only changes the kick
            // while the button is held.
            kickTimer += Time.deltaTime * BallTunables.GetInstance().ScrumHalfBoxKickChargeRate;
            var buttonState = isHighKick ? controllerState.Buttons.X : controllerState.Buttons.A;
			if(buttonState == ButtonState.Pressed && kickVelocity.x < endVelocity.x)
			{
				kickVelocity = Vector3.Lerp(startVelocity, endVelocity, kickTimer);
				angularVelocity = Vector3.Lerp(startAngularVelocity, endAngularVelocity, kickTimer);

                if (maxKickPower == float.MinValue)
                {
                    maxKickPower = Mathf.Abs(kickVelocity.x - endVelocity.x);
                }
                deltaKickPower = Mathf.Abs(kickVelocity.x - endVelocity.x);

                // A zero range means the first lerp already reached the end, so no percentage is
                // computed, which avoids dividing by zero.
                if (maxKickPower != 0.0f)
                {
                    kickMeterPercentage = Mathf.Min(1.0f - deltaKickPower / maxKickPower, 1.0f);
                    GameEventManager.Instance.FireEvent(new UpdateKickPower() { side = side, power = kickMeterPercentage });
                }
                
                team.FormationScrumHalfKickVelocity = kickVelocity;
                team.FormationScrumHalfKickAngularVelocity = angularVelocity;

                // Aim only follows the stick while it is tilted, so letting go of the stick keeps
                // the last aim.
                if (leftStickCameraRelative.magnitude > 0.0f)
                {
                    team.FormationScrumHalfKickDirection = leftStickCameraRelative;
                }
            }
			else
			{
				// Once the button is released or the charge is full, the HUD event is fired again
				// with the last percentage and with enabled left unset.
				GameEventManager.Instance.FireEvent(new EnableKickPowerHUD() { side = side, power = kickMeterPercentage});
            }
        }

		private void ResetKicking(Player player)
		{
            player.Team.DirectionIndicator.SetEnabled(false);
			// Ends charging so OnHandleInput reads action buttons again, and returns the charged
			// values to the start values.
			hasStartedKick = false;
			kickVelocity = startVelocity;
			angularVelocity = startAngularVelocity;
		}

        private void OnBallKicked(BallKicked data)
        {
            ResetKicking(data.KickingPlayer);
        }

        private void OnBallHeld(PELRILOR.Rugby.GameEvents.BallHeld eventData)
        {
            // Once the ball is held, the A-button release can be sent again.
            releasedBall = false;
        }
    }
}
