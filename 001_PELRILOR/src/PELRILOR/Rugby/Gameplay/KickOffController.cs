/*
 * Handles one human user's input during a kickoff or drop-out. The constructor subscribes to
 * game-state and ball-kicked events, which stay registered until OnDestroy removes them. Each
 * input tick, the ball carrier aims within a cone, starts a low (A) or high (X) kick through
 * CheckForKick, and charges it in RampUpKick until a kick action is queued once. Teammates without
 * the ball and opponents move freely but are held back from the z=0 line. The BallKicked event
 * clears kickInitiated so the next restart begins again from CheckForKick.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay {
	public class KickOffController : InputController{

		private const float KickOrientationAngle = 60.0f; 
		private UserController userController;
		private Vector3 kickVelocity;
		private Vector3 angularVelocity;
		private Vector3 rotation;
		/// <summary>
		/// Only its z component is ever written, from the team's TargetDirection; x and y stay
		/// zero.
		/// </summary>
		private Vector3 orientation = Vector3.zero;
		private float kickTimer;
		private bool kickInitiated;
		/// <summary>
		/// Set when the kick action is queued so RampUpKick returning true on later ticks does not
		/// queue it again; cleared only while the possessing team's controlled player lacks the
		/// ball.
		/// </summary>
		private bool kickCommited;
		private float kickMeterPercentage;
		private Kicking.KickType kickType;
		private bool facingLocked;
		private bool isHighKick;
		private bool isUnderneathHighKick;
		private bool squareUpToBallCarrier;
		private AnalogPlayerSwitchingHelper switchingHelper;

		/// <summary>
		/// Charge range filled by CheckForKick; zero until the first kick is initiated, which is
		/// also what the constructor's reset copies.
		/// </summary>
		private Vector3 startVelocity = Vector3.zero;
		private Vector3 startAngularVelocity = Vector3.zero;
		private Vector3 endVelocity = Vector3.zero; 
		private Vector3 endAngularVelocity = Vector3.zero;
		private Vector3 endRotation = Vector3.zero;
		/// <summary>
		/// float.MinValue is a sentinel meaning the first-tick gap has not been captured yet; both
		/// are reset every tick before a kick is initiated.
		/// </summary>
		private float maxKickPower = float.MinValue;
		private float deltaKickPower = float.MinValue;

		public KickOffController() {
			GameEventManager.Instance.AddEventListener<GameEvents.GameStateChange>(OnChangeState);
			GameEventManager.Instance.AddEventListener<GameEvents.BallKicked>(OnBallKicked);

			ResetInitialKickingParameters();
			switchingHelper = new AnalogPlayerSwitchingHelper();
		}

		public override void OnDestroy() {
			if(GameEventManager.Exists()) {
				GameEventManager.Instance.RemoveEventListener<GameEvents.GameStateChange>(OnChangeState);
				GameEventManager.Instance.RemoveEventListener<GameEvents.BallKicked>(OnBallKicked);
			}
			switchingHelper = null;
			base.OnDestroy();
		}

		/// <summary>
		/// Any state other than DropOut selects a normal kickoff, and either way the velocities
		/// rewind to the current start values.
		/// </summary>
		void OnChangeState(GameEvents.GameStateChange eventData) {
			if(eventData.NewState == Referee.GameState.DropOut) { 
				kickType = Kicking.KickType.DropOut;
				ResetInitialKickingParameters();
			}
			else {
				kickType = Kicking.KickType.Kickoff;
				ResetInitialKickingParameters();
			}
		}

		public override void ControllerUpdate(UserController userController) {
			
		}

		/// <summary>
		/// The user controller is cached so OnBallKicked can compare the kicker against its player.
		/// </summary>
		public override void OnHandleInput(UserController controller) {
			userController = controller;
			Player player = userController.Player;
			SystemControllerIndex controllerIndex = userController.Id;

			InputLib.IPadState state = GamePad.GetState(controllerIndex);
			// With no player or during a transition nothing else runs this tick, including the
			// D-pad tactics menu.
			if(player == null || GameplayTransitionManager.IsPlayingTransition) {
				return;
			}

			OnHandleDebugDrillControls(userController);
			OnHandleDPadInput(userController);

			Vector3 rightAnalog = Extensions.GetRightAnalogV3(state);
			Vector3 leftAnalog = Extensions.GetLeftAnalogV3(state);

			switchingHelper.UpdateState(player, rightAnalog, controllerIndex);

			if(player.Team == player.Referee.PossessionTeam) {
				if(player.HasBall) {
					orientation.z = player.Team.TargetDirection;
					// Vector3.Angle is unsigned, so multiplying by orientation.z picks the turn
					// direction from the team's attacking direction; the left stick is then
					// rotated by that angle about the vertical axis.
					Vector3 camForward = ((Camera.main).transform.forward).Flattened().normalized;
					float angleToCamForward = Vector3.Angle(Vector3.left, camForward) * orientation.z;
					Quaternion cameraRelativeRotation = Quaternion.AngleAxis(angleToCamForward, Vector3.up);
					Vector3 kickRot = cameraRelativeRotation * leftAnalog;

					// Limit kick orientation to 60 degrees on either side of the appropriate forward vector (based on player team)
					if(kickRot.z != 0f || kickRot.x != 0) {
						ValidateOrientation(player, kickRot);
					}

					// Once a kick is initiated, charging runs every tick until the BallKicked
					// event clears kickInitiated.
					if (kickInitiated) {
						if (leftAnalog != Vector3.zero) {
							player.Team.UpdateDirectionIndicator(player, player.Forward, true);
						}
						else {
							player.Team.DirectionIndicator.SetEnabled(false);
						}
						if (RampUpKick(player, state, kickRot) && !kickCommited) {
							kickCommited = true;
							ButtonPromptManager.GetInstance().HideButtonPrompts();
							player.SetAction(new PlayerAction(
								player.KickLogic.KickBall(player.Forward, kickVelocity, angularVelocity, rotation, kickType),
								delegate(Player plyr) {
									plyr.KickLogic.FinalizeKick();
								}
							));
							player.Team.DirectionIndicator.SetEnabled(false);
						}
					}
					else {
						// Until a kick starts, the player is pinned to the kickoff spot and the
						// power sentinels are reset, so the first charge tick measures a fresh
						// gap.
						CheckForKick(state);
						if (kickInitiated) {
							Menu.GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt();
							if (leftAnalog != Vector3.zero) {
								player.Team.UpdateDirectionIndicator(player, player.Forward, true);
							}
							else {
								player.Team.DirectionIndicator.SetEnabled(false);
							}
						}
						maxKickPower = float.MinValue;
						deltaKickPower = float.MinValue;
						player.Position = player.LockedPositionForKickoff;
					}
				}
				else {
					player.Team.DirectionIndicator.SetEnabled(false);
					kickCommited = false;
					switchingHelper.CheckForPlayerSwitch(AnalogPlayerSwitchingHelper.PlayerSwitchingStrategy.Directional, player, controllerIndex);
					MovePlayer(player, leftAnalog);
					// A teammate who crosses z=0 toward their target goal is snapped onto it with
					// y zeroed; e.g. with TargetGoalDirection 1, z 2 becomes 0.
					if (player.Position.z * player.TargetGoalDirection > 0f) {
						player.Position = new Vector3(player.Position.x, 0f, 0f);
					}
				}
			}
			else {
				if (state.Buttons.L1 == InputLib.ButtonState.Down) {
					player.Team.TeamControllerManager.SwitchToPlayerClosestToBall(controllerIndex, true);
				}
				switchingHelper.CheckForPlayerSwitch(AnalogPlayerSwitchingHelper.PlayerSwitchingStrategy.Directional, player, controllerIndex);
				MovePlayer(player, leftAnalog);
				// Opponents within 10 of z=0 on either side are moved to 10 on the side opposite
				// their TargetGoalDirection; e.g. with TargetGoalDirection -1, z -4 becomes +10.
				if (Mathf.Abs(player.Position.z) < 10f) {
					player.Position = new Vector3(player.Position.x, 0f, 10f * -player.TargetGoalDirection);
				}

				isUnderneathHighKick = player.HumanLogic.IsUnderneathHighKick();
				squareUpToBallCarrier = player.HumanLogic.ShouldStaySquareToBallCarrier();

				// Facing locks when the player is under a high kick, should stay square to the
				// carrier, or holds L2; it unlocks only when neither automatic condition holds and
				// L2 reads Released or Up.
				if (!this.facingLocked) {
					if ((isUnderneathHighKick || squareUpToBallCarrier) || state.Buttons.L2 == InputLib.ButtonState.Pressed || state.Buttons.L2 == InputLib.ButtonState.Down) {
						this.facingLocked = true;
					}
				}

				if (this.facingLocked && !isUnderneathHighKick && !squareUpToBallCarrier) {
					if (state.Buttons.L2 == InputLib.ButtonState.Released || state.Buttons.L2 == InputLib.ButtonState.Up) {
						this.facingLocked = false;
					}
				}
			}
		}

		/// <summary>
		/// The stick is rotated by the cone half-width, its angle to the team axis is clamped to
		/// 60, and that angle is scaled by the stick's z to build the facing rotation. Facing is
		/// applied only when stick x has the same sign as orientation.z; in the positive case the
		/// reversed axis is rotated and z mirrored back before taking the angle.
		/// </summary>
		void ValidateOrientation(Player player, Vector3 stickOrientation) {
		
			Quaternion upperBound = Quaternion.AngleAxis(KickOrientationAngle, Vector3.up);
			float currentAngle = Vector3.Angle(upperBound * stickOrientation, orientation);
			if (currentAngle > KickOrientationAngle) {
				currentAngle = KickOrientationAngle;
			}

			player.MovementLogic.MovementManager.TurnManager.OverrideDisableTurns = true;

			float angle = 0f;
			Quaternion rot = Quaternion.AngleAxis(currentAngle * stickOrientation.z, Vector3.up);
			if(orientation.z > 0f && stickOrientation.x > 0f) {
				Vector3 applyDir = rot * -orientation;
				//flip Z back over
				applyDir.z = -applyDir.z;

				angle = Util.GetAngleOfVector(applyDir);
				PELRILOR.HBDebug.DebugGraphics.DrawLine(player.Position, (player.Position + Util.GetUnitVectorAtAngle(angle)), Color.white, true);
				player.SetFacingAllTargets(angle);
			}else if(orientation.z < 0f && stickOrientation.x < 0f) {
				angle = Util.GetAngleOfVector(rot * orientation);
				PELRILOR.HBDebug.DebugGraphics.DrawLine(player.Position, (player.Position + Util.GetUnitVectorAtAngle(angle)), Color.white, true);
				player.SetFacingAllTargets(angle);
			}
		}

		/// <summary>
		/// Returns true on the tick the kick should fire. kickTimer grows by deltaTime times the
		/// charge rate and drives both Lerps, while the meter shows how much of the first tick's
		/// gap to the end x velocity has closed. Example: start x 10, end x 20, first tick at 12.5
		/// stores a gap of 7.5; a later tick at 15 leaves 5, so the meter shows 1 - 5/7.5 ≈ 0.33.
		/// </summary>
		bool RampUpKick(Player player, InputLib.IPadState controllerState, Vector3 direction) {

			Menu.GameHudViewController.Side side = GetTeamGUISide(player.Team);
			if(Menu.GameHudViewController.Exists() && !Menu.GameHudViewController.GetInstance().IsKickPowerHUDEnabled(side)) {
				kickMeterPercentage = 0.0f;
				GameEventManager.Instance.FireEvent(new GameEvents.EnableKickPowerHUD() { 
					side = side, 
					enabled = true,
					power = kickMeterPercentage,
					displayTime = KickAngleTunables.GetInstance().KickPowerMeterDisplayTime
				});
			}

			bool kick = false;
			kickTimer += Time.deltaTime * BallTunables.GetInstance().KickoffChargeRate;

			// The button that started the kick must keep reading Pressed; only x is compared, so
			// charging stops once x reaches the end value.
			bool buttonPressed = isHighKick ? controllerState.Buttons.X == InputLib.ButtonState.Pressed: controllerState.Buttons.A == InputLib.ButtonState.Pressed;

			if(buttonPressed && kickVelocity.x < endVelocity.x) {
				kickVelocity = Vector3.Lerp(startVelocity, endVelocity, kickTimer);
				angularVelocity = Vector3.Lerp(startAngularVelocity, endAngularVelocity, kickTimer);
				deltaKickPower = Mathf.Abs(kickVelocity.x - endVelocity.x);
				if(maxKickPower == float.MinValue) {
					maxKickPower = deltaKickPower;
				}

				if(maxKickPower != 0f) {
					kickMeterPercentage = Mathf.Min(1f - (deltaKickPower / maxKickPower), 1f);
					GameEventManager.Instance.FireEvent(new GameEvents.UpdateKickPower() { 
						side = side, 
						power = kickMeterPercentage
					});
				}
			}
			else {
				// Release and full charge both fire: the last meter value is sent and the timer
				// rewinds for the next kick.
				GameEventManager.Instance.FireEvent(new GameEvents.EnableKickPowerHUD() { 
					side = side, 
					power = kickMeterPercentage
				});
				kick = true;
				kickTimer = 0.0f;
			}

			return kick;
		}

		/// <summary>
		/// If A and X both read Pressed, X wins and the kick is high. The wind setting picks the
		/// velocity tunables, while the spin range and the fixed rotation depend only on high or
		/// low.
		/// </summary>
		void CheckForKick(InputLib.IPadState controllerState) {
			if (controllerState.Buttons.A == InputLib.ButtonState.Pressed || controllerState.Buttons.X == InputLib.ButtonState.Pressed) {
				
				BallTunables ballTunables = BallTunables.GetInstance();

				isHighKick = controllerState.Buttons.X == InputLib.ButtonState.Pressed;

				if(GameManager.GetInstance().UseWindOpenPlay()) {
					startVelocity = isHighKick ? ballTunables.MinHighKickoffVelocity : ballTunables.MinKickoffVelocity;
					endVelocity = isHighKick ? ballTunables.HighKickoffVelocity :ballTunables.KickoffVelocity;
				}else {
					startVelocity = isHighKick ? ballTunables.MinHighKickoffVelocityNoWind : ballTunables.MinKickoffVelocityNoWind;
					endVelocity = isHighKick ? ballTunables.HighKickoffVelocityNoWind : ballTunables.KickoffVelocityNoWind;
				}
				startAngularVelocity = isHighKick ? ballTunables.MinHighKickoffAngularVelocity : ballTunables.MinKickoffAngularVelocity;
				endAngularVelocity = isHighKick ? ballTunables.HighKickoffAngularVelocity : ballTunables.KickoffAngularVelocity;
				endRotation = isHighKick ? ballTunables.HighKickoffRotation : ballTunables.KickoffRotation;

				kickVelocity = startVelocity;
				angularVelocity = startAngularVelocity;
				rotation = endRotation;
				kickInitiated = true;
			}
		}

		/// <summary>
		/// Clears kickInitiated for every kick event, but vibrates only when this controller is
		/// enabled and the kicker is its current human player.
		/// </summary>
		void OnBallKicked(GameEvents.BallKicked data) {
			if(Enabled) {
				Player player = data.KickingPlayer;
		
				if(player != null && this.userController != null && this.userController.Player != null && player == this.userController.Player && player.IsHuman) {
					userController.VibrationManager.Vibrate(VibrationManager.VibrationType.Kick);
				}
			}
			kickInitiated = false;
		}
		
		/// <summary>
		/// Rewinds to the last initiated kick's start values but always takes the low kickoff
		/// rotation; CheckForKick overwrites all three when the next kick starts.
		/// </summary>
		void ResetInitialKickingParameters() {
			kickVelocity = startVelocity;
			angularVelocity = startAngularVelocity;
			rotation = BallTunables.GetInstance().KickoffRotation;
		}

		/// <summary>
		/// Acts only when the player has no current behaviour node or is performing a queued pass.
		/// Speed increases are capped at acceleration times delta time per call, while decreases
		/// apply at once; e.g. speed 3, acceleration 10, delta 0.02 allows at most 3.2.
		/// </summary>
		void MovePlayer(Player player, Vector3 motion) {

			if(player.BehaviourLogic.CurrentBehaviourNode == null || player.PassCatchLogic.IsPerformingQueuedPass) {
				// Compared squared against the stick's squared magnitude; a locked facing skips
				// the stop, so input inside the dead zone still moves.
				float controllerSensitivity = ControlTunables.GetInstance().GetLeftAnalogDeadZone();

				//If there is no movement, set the player to standstill, zero out wasd
				if (motion.sqrMagnitude < controllerSensitivity * controllerSensitivity && !this.facingLocked){
					player.MovementLogic.ForwardSpeed = 0; 
					player.MovementLogic.SideSpeed = 0;
					
				} else {
					//Otherwise, move them based on input

					player.MovementLogic.MoveVector =  ((Camera.main).transform.TransformDirection(motion)).Flattened();
					// With facing locked, speed is scaled by the defensive vision scalar (the
					// high-catch one under a high kick), and the target facing is held for a ball
					// carrier or turned toward the ball otherwise.
					if (this.facingLocked) {
						float requestedSpeed = motion.magnitude * player.Attributes.GetMaxSpeed() * HumanTunables.GetInstance().DefensiveVisionMovementScalarDefault;
						if (isUnderneathHighKick) {
							requestedSpeed = motion.magnitude * player.Attributes.GetMaxSpeed() * HumanTunables.GetInstance().DefensiveVisionMovementScalarForHighCatch;
						}
						
						if (player.HasBall) {					
							player.TargetFacingDirectionRadians = player.FacingDirectionRadians;							
						}
						else {

							player.TargetFacingDirectionRadians = Util.GetAngleOfVector((player.Ball.Position - player.Position).Flattened());
						}

						if (requestedSpeed > player.MovementLogic.TotalSpeed) {
							float acceleration = player.MovementLogic.GetModifiedAcceleration();
							requestedSpeed = Mathf.Min(player.MovementLogic.TotalSpeed + acceleration*player.DeltaTime, requestedSpeed);
						}						
						player.MovementLogic.UpdateMoveSpeedsFreeMovement(requestedSpeed);
					} else {

						float requestedSpeed = motion.magnitude * player.Attributes.GetMaxSpeed();

						if (requestedSpeed > player.MovementLogic.TotalSpeed) {
							float acceleration = player.MovementLogic.GetModifiedAcceleration();
							requestedSpeed = Mathf.Min(player.MovementLogic.TotalSpeed + acceleration*player.DeltaTime, requestedSpeed);
						}
						
						player.MovementLogic.UpdateMoveSpeedsForwardMovement(requestedSpeed);
					}
				}
			}
		}
	}
}
