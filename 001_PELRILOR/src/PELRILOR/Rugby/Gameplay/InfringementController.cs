/*
 * Turns a human player's pad input into actions during penalty and free-kick states. In Penalty
 * and FreeKick, A starts a quick penalty. In PenaltyRun, the attacker tap-kicks and defenders
 * switch players. In PenaltyPunt, the punt is aimed and charged. The constructor subscribes to
 * GameStateChange and BallKicked, and OnDestroy unsubscribes. For the punt, an A press initiates
 * the kick. While the Cross mapping reads Pressed, velocity is interpolated from start to end and
 * power events feed the HUD. Releasing Cross, or reaching full power, commits the punt. BallKicked
 * clears the initiation, and entering PenaltyPunt re-arms the orientation setup.
 */
using PELRILOR;
using PELRILOR.HBDebug;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.Menu;
using InputLib;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class InfringementController : InputController
    {
		#region vars

		/// <summary>
		/// Largest angle in degrees between the stick and the kick orientation that
		/// ValidateOrientation uses. Larger angles are clamped to 60.
		/// </summary>
		private const float KickOrientationAngle = 60f;
		private const float KickChangeRate = 5f;
		private UnityEngine.Vector3 kickVelocity;
		private UnityEngine.Vector3 angularVelocity;
		private UnityEngine.Vector3 rotation;
		private UnityEngine.Vector3 orientation;
		private float kickTimer;
		private bool kickInitiated;
        private bool kickCommitted;
		private UnityEngine.Vector3 endVelocity;
		private UnityEngine.Vector3 endAngularVelocity;
		private float kickMeterPercentage;
		/// <summary>
		/// Pad snapshot, seeded in the constructor and refreshed at the end of each OnHandleInput
		/// call that passes the early returns.
		/// </summary>
		private InputController.SimplifiedController previousState = new InputController.SimplifiedController();
		private UnityEngine.Vector2 vibration = UnityEngine.Vector2.zero;
		private UnityEngine.Vector3 startVelocity = UnityEngine.Vector3.zero;
		private UnityEngine.Vector3 startAngularVelocity = UnityEngine.Vector3.zero;
		/// <summary>
		/// True at construction and again on entering PenaltyPunt. The first punt input consumes it
		/// to set orientation.
		/// </summary>
		private bool shouldInit = true;
		private AnalogPlayerSwitchingHelper switchingHelper;
		/// <summary>
		/// float.MinValue means no charge has been measured yet. Both fields are reset every frame
		/// until a kick is initiated.
		/// </summary>
		private float maxKickPower = float.MinValue;
		private float deltaKickPower = float.MinValue;

		#endregion vars

		/// <summary>
		/// Resolves the system pad for game index 0 when a GameManager exists, and falls back to
		/// system index 0 otherwise. The wind setting chooses the punt velocity pair, and the kick
		/// starts at minimum velocity.
		/// </summary>
		public InfringementController()
		{
			GameEventManager.Instance.AddEventListener<GameEvents.GameStateChange>(new GameEventManager.EventDelegate<GameEvents.GameStateChange>(this.OnChangeState));
			GameEventManager.Instance.AddEventListener<GameEvents.BallKicked>(new GameEventManager.EventDelegate<GameEvents.BallKicked>(this.OnBallKicked));
			GameControllerIndex iD = new GameControllerIndex(0);
			SystemControllerIndex controller = new SystemControllerIndex(0);
			if (GameManager.Exists())
			{
                controller = GameManager.GetInstance().GetGameSettings().GetSystemIndexForGameIndex(iD);
			}
			else
			{
			}
			this.previousState.UpdateForInput(GamePad.GetState(controller));
			if (GameManager.GetInstance().UseWindOpenPlay())
			{
				this.startVelocity = BallTunables.GetInstance().MinPuntVelocity;
				this.endVelocity = BallTunables.GetInstance().PuntVelocity;
			}
			else
			{
				this.startVelocity = BallTunables.GetInstance().MinPuntVelocityNoWind;
				this.endVelocity = BallTunables.GetInstance().PuntVelocityNoWind;
			}
			this.rotation = BallTunables.GetInstance().PuntRotation;
			this.startAngularVelocity = BallTunables.GetInstance().MinPuntAngularVelocity;
			this.endAngularVelocity = BallTunables.GetInstance().PuntAngularVelocity;
			this.kickVelocity = this.startVelocity;
			this.angularVelocity = this.startAngularVelocity;
			this.switchingHelper = new AnalogPlayerSwitchingHelper();
		}

		/// <summary>
		/// Removal uses new delegate instances over the same methods, which compare equal to the
		/// ones that were added.
		/// </summary>
		public override void OnDestroy()
		{
			if (GameEventManager.Exists())
			{
				GameEventManager.Instance.RemoveEventListener<GameEvents.GameStateChange>(new GameEventManager.EventDelegate<GameEvents.GameStateChange>(this.OnChangeState));
				GameEventManager.Instance.RemoveEventListener<GameEvents.BallKicked>(new GameEventManager.EventDelegate<GameEvents.BallKicked>(this.OnBallKicked));
			}
			this.previousState = null;
			this.switchingHelper = null;
			base.OnDestroy();
		}

		protected void OnChangeState(PELRILOR.Rugby.GameEvents.GameStateChange eventData)
		{
			if (eventData.NewState == Referee.GameState.PenaltyPunt)
			{
				this.shouldInit = true;
			}
		}

		public override void ControllerUpdate(UserController userController)
		{
		}

		/// <summary>
		/// Returns early if there is no player, a transition is playing, or the player is not
		/// human. The D-pad is handled first, and the switching helper receives the right stick on
		/// every call.
		/// </summary>
		public override void OnHandleInput(UserController userController)
		{
			Player player = userController.Player;
			SystemControllerIndex connIndex = userController.Id;
			InputLib.IPadState state = GamePad.GetState(connIndex);
			if (player == null || GameplayTransitionManager.IsPlayingTransition)
			{
				return;
			}
            if (!player.IsHuman)
            {
                return;
            }
			this.OnHandleDPadInput(userController);
			UnityEngine.Vector3 rightAnalogV3 = state.GetRightAnalogV3();
			UnityEngine.Vector3 leftAnalogV3 = state.GetLeftAnalogV3();
			this.switchingHelper.UpdateState(player, rightAnalogV3, connIndex);
			switch (player.Referee.State)
			{
			case Referee.GameState.Penalty:
			case Referee.GameState.FreeKick:
				// A quick penalty needs the rules manager's eligibility and A in the Down state.
				if (player.Referee.RulesManager.EligibleForQuickPenalty && state.Buttons.A == ButtonState.Down)
				{
					player.Referee.SetupQuickPenalty();
					GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt();
				}
				break;
			case Referee.GameState.PenaltyRun:
				// The attacker holding the ball tap-kicks with zero velocities. Defenders switch
				// with L1 to the player closest to the ball, or by right-stick direction.
				if (player.Team == player.Referee.PossessionTeam)
				{
                    if (player.HasBall && state.Buttons.A == ButtonState.Down)
					{
						ButtonPromptManager.GetInstance().HideButtonPrompts();
						player.SetAction(player.KickLogic.KickBall(UnityEngine.Vector3.zero, UnityEngine.Vector3.zero, UnityEngine.Vector3.zero, BallTunables.GetInstance().TapKickRotation, Kicking.KickType.TapKick));
						GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt();
                    }
                }
				else
				{
					if (state.Buttons.L1 == ButtonState.Down)
					{
						player.Team.TeamControllerManager.SwitchToPlayerClosestToBall(connIndex, true);
					}
					this.switchingHelper.CheckForPlayerSwitch(AnalogPlayerSwitchingHelper.PlayerSwitchingStrategy.Directional, player, connIndex);
				}
				break;
			case Referee.GameState.PenaltyPunt:
				// Orientation becomes (0, 0, TargetDirection), pointing along the team's attacking
				// z direction.
				if (this.shouldInit)
				{
					this.shouldInit = false;
					int targetDirection = player.Team.TargetDirection;
					this.orientation = new UnityEngine.Vector3(0f, 0f, (float)targetDirection);
				}
				GamePad.SetVibration(connIndex, 0f, 0f);
				if (player.HasBall)
				{
					this.orientation.z = (float)player.Team.TargetDirection;
					// Rotates the stick by the camera's flattened angle from world left, with the
					// sign taken from orientation.z because Vector3.Angle is unsigned. With
					// orientation.z of 1, a camera looking along -x gives 0 and the stick is used
					// unchanged. A camera looking along +x gives 180 and the stick is reversed.
					UnityEngine.Vector3 vector = UnityEngine.Camera.main.transform.forward.Flattened().normalized;
					float angle = UnityEngine.Vector3.Angle(UnityEngine.Vector3.left, vector) * this.orientation.z;
					UnityEngine.Quaternion rotation = UnityEngine.Quaternion.AngleAxis(angle, UnityEngine.Vector3.up);
					UnityEngine.Vector3 stickOrientation = rotation * leftAnalogV3;
					// The facing only changes while the stick is deflected.
					if (stickOrientation.z != 0f || stickOrientation.x != 0f)
					{
						this.ValidateOrientation(player, stickOrientation);
					}
					if (this.kickInitiated)
					{
						if (leftAnalogV3 != UnityEngine.Vector3.zero)
						{
							player.Team.UpdateDirectionIndicator(player, player.Forward, true);
						}
						else
						{
							player.Team.DirectionIndicator.SetEnabled(false);
						}
                        // RampUpKick returns true on release or at full power. kickCommitted stops
                        // a second KickBall call until the player no longer has the ball.
                        if (this.RampUpKick(player, state, stickOrientation) && !this.kickCommitted)
						{
							this.kickCommitted = true;
							ButtonPromptManager.GetInstance().HideButtonPrompts();
							player.SetAction(player.KickLogic.KickBall(player.Forward, this.kickVelocity, this.angularVelocity, this.rotation, Kicking.KickType.Punt));
							player.Team.DirectionIndicator.SetEnabled(false);
						}
					}
                    else // Not Kick Initiated
					{
						// Until A reads Pressed, the charge values are reset and the kicker is
						// held at LockedPositionForKickoff every frame. This also happens on the
						// initiating frame, so charging always starts from the minimum.
						this.CheckForKick(state);
						if (this.kickInitiated)
						{
							PELRILOR.Rugby.Menu.GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt();
							if (leftAnalogV3 != UnityEngine.Vector3.zero)
							{
								player.Team.UpdateDirectionIndicator(player, player.Forward, true);
							}
							else
							{
								player.Team.DirectionIndicator.SetEnabled(false);
							}
						}
						this.maxKickPower = float.MinValue;
						this.deltaKickPower = float.MinValue;
						this.kickVelocity = this.startVelocity;
						this.angularVelocity = this.startAngularVelocity;
						player.Position = player.LockedPositionForKickoff;
                    }
                }
				else
				{
					// Once the ball is gone, the commit flag is cleared so the next punt can fire.
					player.Team.DirectionIndicator.SetEnabled(false);
				    this.kickCommitted = false;
					this.switchingHelper.CheckForPlayerSwitch(AnalogPlayerSwitchingHelper.PlayerSwitchingStrategy.Directional, player, connIndex);
				}
				break;
			default:
				break;
			}
			this.previousState.UpdateForInput(state);
		}

		/// <summary>
		/// Rotates the stick by 90°, measures its unsigned angle to orientation and clamps it to 60
		/// (an angle of 80 becomes 60). It then rotates by that angle times stick z. The player is
		/// turned only when the stick's x sign matches orientation.z. Turns stay disabled after any
		/// call.
		/// </summary>
		private void ValidateOrientation(Player player, UnityEngine.Vector3 stickOrientation)
		{
			UnityEngine.Quaternion rotation = UnityEngine.Quaternion.AngleAxis(90f, UnityEngine.Vector3.up);
			float stickAngle = UnityEngine.Vector3.Angle(rotation * stickOrientation, this.orientation);
			if (stickAngle > KickOrientationAngle)
			{
				stickAngle = KickOrientationAngle;
			}
			player.MovementLogic.MovementManager.TurnManager.OverrideDisableTurns = true;
			float targetFacing = 0f;
			UnityEngine.Quaternion rotation2 = UnityEngine.Quaternion.AngleAxis(stickAngle * stickOrientation.z, UnityEngine.Vector3.up);
			if (this.orientation.z > 0f && stickOrientation.x > 0f)
			{
				UnityEngine.Vector3 facing = rotation2 * -this.orientation;
				facing.z = -facing.z;
				targetFacing = Util.GetAngleOfVector(facing);
				DebugGraphics.DrawLine(player.Position, player.Position + Util.GetUnitVectorAtAngle(targetFacing), UnityEngine.Color.white, true);
				player.SetFacingAllTargets(targetFacing);
			}
			else if (this.orientation.z < 0f && stickOrientation.x < 0f)
			{
				targetFacing = Util.GetAngleOfVector(rotation2 * this.orientation);
				DebugGraphics.DrawLine(player.Position, player.Position + Util.GetUnitVectorAtAngle(targetFacing), UnityEngine.Color.white, true);
				player.SetFacingAllTargets(targetFacing);
			}
		}

        /// <summary>
        /// Shows the power HUD at 0 if it is hidden. kickTimer grows by deltaTime × PuntChargeRate,
        /// and Lerp clamps it to 1, so a rate of 2 reaches full power after 0.5 s. Only the x
        /// components are compared. If start.x is not below end.x, the charge branch never runs and
        /// the kick fires at once.
        /// </summary>
        private bool RampUpKick(Player player, InputLib.IPadState controllerState, UnityEngine.Vector3 direction)
		{
			PELRILOR.Rugby.Menu.GameHudViewController.Side gameteamSide = GetTeamGUISide(player.Team);
			if (!PELRILOR.Rugby.Menu.GameHudViewController.GetInstance().IsKickPowerHUDEnabled(gameteamSide))
			{
				this.kickMeterPercentage = 0f;
				GameEventManager.Instance.FireEvent<GameEvents.EnableKickPowerHUD>(new GameEvents.EnableKickPowerHUD
				{
                    side = gameteamSide,
					enabled = true,
					power = this.kickMeterPercentage,
					displayTime = KickAngleTunables.GetInstance().KickPowerMeterDisplayTime
				});
			}
			bool readyToKick = false;
			this.kickTimer += UnityEngine.Time.deltaTime * BallTunables.GetInstance().PuntChargeRate;
            if (controllerState.Buttons.GetState(ButtonMapping.Cross) == ButtonState.Pressed && this.kickVelocity.x < this.endVelocity.x)
			{
				this.kickVelocity = UnityEngine.Vector3.Lerp(this.startVelocity, this.endVelocity, this.kickTimer);
				this.angularVelocity = UnityEngine.Vector3.Lerp(this.startAngularVelocity, this.endAngularVelocity, this.kickTimer);
				// The first charging frame sets the full gap. For example, with start.x 10, end.x
				// 30 and first-frame x 12, max is 18. A later x of 21 gives a delta of 9 and a
				// meter of 0.5. The meter reads 0 on the first frame, and the non-zero check
				// avoids division by zero.
				if (this.maxKickPower == float.MinValue)
				{
					this.maxKickPower = UnityEngine.Mathf.Abs(this.kickVelocity.x - this.endVelocity.x);
				}
				this.deltaKickPower = UnityEngine.Mathf.Abs(this.kickVelocity.x - this.endVelocity.x);
				if (this.maxKickPower != 0f)
				{
					this.kickMeterPercentage = UnityEngine.Mathf.Min(1f - this.deltaKickPower / this.maxKickPower, 1f);
					GameEventManager.Instance.FireEvent<GameEvents.UpdateKickPower>(new GameEvents.UpdateKickPower
					{
                        side = gameteamSide,
						power = this.kickMeterPercentage
					});
				}
            }
            else
            {
				// On release, the last power value is sent to the HUD and the timer restarts for
				// the next punt.
				GameEventManager.Instance.FireEvent<GameEvents.EnableKickPowerHUD>(new GameEvents.EnableKickPowerHUD
				{
                    side = gameteamSide,
					power = this.kickMeterPercentage
				});
				readyToKick = true;
                this.kickTimer = 0f;
            }
			return readyToKick;
		}

		private void CheckForKick(InputLib.IPadState controllerState)
		{
            // Any A state other than Pressed sets the flag back to false.
            this.kickInitiated = (controllerState.Buttons.A == ButtonState.Pressed);
		}

		private void OnBallKicked(GameEvents.BallKicked data)
		{
			// Clears initiation so the next possession has to press A again.
			this.kickInitiated = false;
		}
    }
}
