/*
 * Handles a user's pad input during a scrum: feeding, hooking, pushing and collapsing, then the
 * winning scrum half's choice of pass, box kick or number 8 pick-up. Each handled frame reads the
 * pad and compares triggers with previousState to find presses and releases. Choices are mostly
 * written onto the Team's formation fields rather than given to players directly. A box kick spans
 * several frames: InitiateKick sets hasStartedKick, RampUpKick charges it while Cross is held, and
 * the BallKicked listener added in the constructor clears it through ResetKicking.
 */
using UnityEngine;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.Menu;
using InputLib;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Gameplay
{
/// <summary>
/// Input controller for user using controls while only dealing with scrum play.
/// </summary>
public class ScrumController : InputController
{
    /// <summary>
    /// Current box kick velocity, lerped from startVelocity toward endVelocity while charging and
    /// put back to startVelocity after a kick.
    /// </summary>
    private Vector3 kickVelocity = Vector3.zero;
    private Vector3 angularVelocity = Vector3.zero;
    private bool hasStartedKick;
    /// <summary>
    /// Lerp factor for the charge; RampUpKick adds deltaTime times the charge rate each frame and
    /// InitiateKick sets it back to zero.
    /// </summary>
    private float kickTimer;
    /// <summary>
    /// Motor strengths from PushScrum; zeroed at the start of each handled frame, so the pad only
    /// vibrates while pushing is processed.
    /// </summary>
    private Vector2 vibration = Vector2.zero;
    private Vector3 startVelocity = Vector3.zero;
    private Vector3 startAngularVelocity = Vector3.zero;
    private Vector3 endVelocity = Vector3.zero;
    private Vector3 endAngularVelocity = Vector3.zero;
    /// <summary>
    /// Pad state from the last handled frame, used to detect trigger edges.
    /// </summary>
    private SimplifiedController previousState = new SimplifiedController();
    /// <summary>
    /// float.MinValue means "not measured yet"; both values are reset while no kick is charging, so
    /// each kick measures afresh.
    /// </summary>
    private float maxKickPower = float.MinValue;
    private float deltaKickPower = float.MinValue;
    /// <summary>
    /// Last kick meter fill, kept so the HUD can be re-sent with the same value once charging
    /// stops.
    /// </summary>
    private float kickMeterPercentage;
    /// <summary>
    /// Recomputed every handled frame; it is false when no GameManager exists.
    /// </summary>
    private bool isUsingClassicPassing;

    /// <summary>
    /// Seeds previousState from the current pad so a trigger already held at creation is not read
    /// as a fresh press on the first frame.
    /// </summary>
    public ScrumController()
    {
        GameControllerIndex gameControllerID = new GameControllerIndex(0);
        SystemControllerIndex systemControllerID = new SystemControllerIndex(0);

        if (GameManager.Exists())
        {
            systemControllerID = GameManager.GetInstance().GetGameSettings().GetSystemIndexForGameIndex(gameControllerID);
        }

        IPadState state = GamePad.GetState(systemControllerID);
        previousState.UpdateForInput(state);

        GameEventManager.Instance.AddEventListener<BallKicked>(OnBallKicked);
    }

    /// <summary>
    /// Removes the listener only when the event manager still exists, as checked by Exists().
    /// </summary>
    public override void OnDestroy()
	{
        if (GameEventManager.Exists())
        {
             GameEventManager.Instance.RemoveEventListener<BallKicked>(OnBallKicked);
        }

		previousState = null;
		base.OnDestroy();
	}
	
	public override void ControllerUpdate(UserController userController)
	{
	}

	/// <summary>
	/// An early return during a transition also skips updating previousState, so the first handled
	/// frame afterwards compares against the last frame before the transition.
	/// </summary>
	public override void OnHandleInput(UserController userController)
	{
		if (GameplayTransitionManager.IsPlayingTransition)
		{
			return;
		}
		isUsingClassicPassing = GameManager.Exists() && !GameManager.GetInstance().GetGameOptions().UseDirectionalPassing;

		OnHandleDebugDrillControls(userController);
		OnHandleDPadInput(userController);

        SystemControllerIndex controllerIndex = userController.Id;
        IPadState controllerState = GamePad.GetState(controllerIndex);

		vibration = Vector2.zero;

		Team team = userController.Team;

        Vector3 rightAnalogStick = controllerState.GetRightAnalogV3();
        Vector3 leftAnalogStick = controllerState.GetLeftAnalogV3();

		// Feeding uses A held down and only works for the team in possession.
		if (Scrum.GetInstance().AllowScrumFeeding && controllerState.Buttons.A == ButtonState.Down && team == team.Referee.PossessionTeam)
		{
			Player feedPlayer = team.GetPlayerByCurrentRole(PlayerRole.ScrumHalf);
			feedPlayer.SetAction(feedPlayer.ScrumLogic.ScrumFeedBallAction());
		}
		
		// Rising edge: trigger above zero now and at zero last frame. The first attempt is
		// recorded even when hooking is not yet allowed.
		if (!team.ScrumTeam.AttemptedFirstHook && controllerState.Triggers.Right > 0 && previousState.Triggers.Right == 0)
		{
			team.ScrumTeam.AttemptedFirstHook = true;
		}
		// Hooks only on the rising edge, with no hook under way and the ball not yet hooked.
		if (Scrum.GetInstance().AllowScrumHook && !Scrum.GetInstance().ScrumBallHooked && !team.ScrumTeam.IsHooking && controllerState.Triggers.Right > 0 && previousState.Triggers.Right == 0) 
		{
			team.ScrumTeam.HookBall();
		}
		
		if (Scrum.GetInstance().AllowScrumPush && Scrum.GetInstance().State != Scrum.ScrumState.ScrumCollapsed)
		{
			// Pushing carries on until the winning team's scrum half has chosen an action.
			if (Scrum.GetInstance().WinningTeam == null || Scrum.GetInstance().WinningTeam.FormationScrumHalfAction == Team.ScrumHalfAction.None)
			{
				Vector3 pushInput = new Vector3(0, controllerState.ThumbSticks.Right.Y, controllerState.ThumbSticks.Right.X);

				// Logic for if camera is rotated and push team is end on
				var gm = GameManager.GetInstance();
				if (gm != null)
				{
					var options = gm.GetGameOptions();
					if (options != null && options.CurrentCameraSettings == GameSettings.CameraSettings.END_ON)
					{
						Vector3 lookDirection = Camera.main.transform.forward;
						// With the end-on camera, stick X maps to world X, flipped by whether the
						// camera faces the way the team attacks; e.g. TargetDirection 1 with
						// camera forward z 0.8 keeps X, with z -0.8 negates it.
						if (Mathf.Sign(lookDirection.z) == team.TargetDirection)
						{
							pushInput = new Vector3(controllerState.ThumbSticks.Right.X * team.TargetDirection, controllerState.ThumbSticks.Right.Y, 0);
						}
						else
						{
							pushInput = new Vector3(controllerState.ThumbSticks.Right.X * -team.TargetDirection, controllerState.ThumbSticks.Right.Y, 0);
						}
					}
				}


				// The dead zone only affects the prompt; PushScrum below receives the raw right
				// stick.
				if (pushInput.magnitude < ControlTunables.GetInstance().GetRightAnalogDeadZone())
				{
					pushInput = Vector3.zero;
				}
				if (team == team.Referee.HomeTeam)
				{
					FormationMeterManager.GetInstance().HomeFormationPrompt.SetInputBasedPosition(Scrum.GetInstance().ScrumPosition, pushInput, team.TargetDirection);
				}
				else
				{
					FormationMeterManager.GetInstance().AwayFormationPrompt.SetInputBasedPosition(Scrum.GetInstance().ScrumPosition, pushInput, team.TargetDirection);
				}
				
				vibration = team.ScrumTeam.PushScrum(rightAnalogStick);
				
				// X held collapses the scrum, except in practice mode.
				if (controllerState.Buttons.X == ButtonState.Down && !RugbyGame.IsPracticeMode())
				{
					Scrum.GetInstance().CollapseScrum(team);
				}
			}
		}
		
		if (Scrum.GetInstance().AllowScrumEnd)
		{
            // Sticks become flattened, camera-relative unit directions; any deflection becomes
            // length one.
            Vector3 cameraVelocityInput = Camera.main.transform.TransformDirection(leftAnalogStick).Flattened();
            Vector3 leftStickCameraRelative = cameraVelocityInput.normalized;
            Vector3 cameraRightStickInput = Camera.main.transform.TransformDirection(rightAnalogStick).Flattened();
            Vector3 rightStickCameraRelative = cameraRightStickInput.normalized;

            bool useClassicPass = true;
            Player scrumHalf = team.GetPlayerByCurrentRole(PlayerRole.ScrumHalf);
            // A directional pass is used only when the right stick finds a target; otherwise the
            // classic pass is used.
            if (!isUsingClassicPassing && rightAnalogStick != Vector3.zero)
            {
                Player target = scrumHalf.PassCatchLogic.ChooseDirectionalPassTarget(rightStickCameraRelative, PassCatchLogic.PassType.None);
                if (target != null)
                {
                    useClassicPass = false;
                    team.UpdateDirectionIndicator(scrumHalf, rightStickCameraRelative, scrumHalf.PassCatchLogic.CurrentDirectionalPassTarget != null);
                }
            }
            else if (scrumHalf != null)
            {
                scrumHalf.PassCatchLogic.ResetDirectionalPassTarget();
            }

            if (useClassicPass)
            {
                team.EnableDirectionalIndicators(false);
                team.DirectionIndicator.SetEnabled(false);
                scrumHalf.PassCatchLogic.IsDirectionalPassingActive = false;
            }
            else
            {
                scrumHalf.PassCatchLogic.IsDirectionalPassingActive = true;
            }

			// While a kick is charging, the pass, kick and run inputs below are ignored until
			// BallKicked clears hasStartedKick.
			if (hasStartedKick)
			{
				if (leftAnalogStick != Vector3.zero)
				{
					team.UpdateDirectionIndicator(scrumHalf, leftStickCameraRelative, true);
				}
				else
                {
					team.DirectionIndicator.SetEnabled(false);
                }
				RampUpKick(team, controllerState, leftStickCameraRelative);
			}
			else
			{
				// Passes fire on right trigger release. In classic mode the pass always goes right
				// with no direction vector; otherwise the left stick picks the side and the right
				// stick the direction.
				if (team.FormationScrumHalfAction == Team.ScrumHalfAction.None && controllerState.Triggers.Right == 0 && previousState.Triggers.Right > 0
					&& team == Scrum.GetInstance().WinningTeam)
				{
					OffTheBallInfo offTheBallInfo = null;
					//support both the button pressed and button down for now
					offTheBallInfo = new OffTheBallInfo()
					{
						IsOffTheBallRequested = controllerState.Buttons.L1 == ButtonState.Pressed || controllerState.Buttons.L1 == ButtonState.Down,
						InitiatedByControllerId = userController.Id
					};

                    var leftAnalogStickPassingDirection = GetPassDirectionFromCameraRelative(team, leftStickCameraRelative);
                    var passDirectionVector = rightStickCameraRelative;

					if (isUsingClassicPassing)
					{
						leftAnalogStickPassingDirection = PassCatchLogic.PassDirection.Right;
						passDirectionVector = Vector3.zero;
					}

					PassBall(team, leftStickCameraRelative, passDirectionVector, leftAnalogStickPassingDirection, offTheBallInfo);
				}

				// Left trigger release passes left, but only in classic mode.
				if (team.FormationScrumHalfAction == Team.ScrumHalfAction.None && controllerState.Triggers.Left == 0 && previousState.Triggers.Left > 0
					&& team == Scrum.GetInstance().WinningTeam && isUsingClassicPassing)
				{
                    OffTheBallInfo offTheBallInfo = null;
                    //support both the button pressed and button down for now
                    offTheBallInfo = new OffTheBallInfo()
                    {
                        IsOffTheBallRequested = controllerState.Buttons.L1 == ButtonState.Pressed || controllerState.Buttons.L1 == ButtonState.Down,
                        InitiatedByControllerId = userController.Id
                    };
					PassBall(team, leftStickCameraRelative, Vector3.zero, PassCatchLogic.PassDirection.Left, offTheBallInfo);
				}

				if (team.FormationScrumHalfAction == Team.ScrumHalfAction.None && controllerState.Buttons.A == ButtonState.Pressed
					&& team == Scrum.GetInstance().WinningTeam)
				{
					InitiateKick(team, leftStickCameraRelative);
				}

				if (Scrum.GetInstance().AllowScrumNumber8PickUp && team.FormationScrumHalfAction == Team.ScrumHalfAction.None && controllerState.Buttons.B == ButtonState.Pressed
					&& team == Scrum.GetInstance().WinningTeam)
				{
					InitiateRun(team, leftStickCameraRelative);
				}
				
				// Reset these values
				maxKickPower = float.MinValue;
				deltaKickPower = float.MinValue;
			}
		}

		// Called every handled frame, so zero vibration stops the motors when pushing ends.
		userController.VibrationManager.Vibrate(VibrationManager.VibrationType.Maul, vibration.x, vibration.y);
		// Must stay last so the next frame's edge checks see this frame's input.
		previousState.UpdateForInput(controllerState);
	}

	private void InitiateRun(Team team, Vector3 leftStickCameraRelative)
    {

        // Uses the same left-stick side rule as passing.
        team.FormationScrumHalfPassDirection = GetPassDirectionFromCameraRelative(team, leftStickCameraRelative);

        team.FormationScrumHalfAction = Team.ScrumHalfAction.Run;
	}

    /// <summary>
    /// Left when stick x times TargetDirection is negative, Right when positive. With the stick
    /// centred, the scrum's x decides: TargetDirection -1 and scrumX 10 gives -10, so Right; scrumX
    /// 0 gives Left.
    /// </summary>
    private PassCatchLogic.PassDirection GetPassDirectionFromCameraRelative(Team team, Vector3 leftStickCameraRelative)
    {
        float scrumX = Scrum.GetInstance().ScrumPosition.x;
        PassCatchLogic.PassDirection passDirection = PassCatchLogic.PassDirection.None;

        if (leftStickCameraRelative.x * team.TargetDirection < 0)
        {
            passDirection = PassCatchLogic.PassDirection.Left;
        }
        else if (leftStickCameraRelative.x * team.TargetDirection > 0)
        {
            passDirection = PassCatchLogic.PassDirection.Right;
        }
        else if (scrumX * team.TargetDirection >= 0)
        {
            passDirection = PassCatchLogic.PassDirection.Left;
        }
        else
        {
            passDirection = PassCatchLogic.PassDirection.Right;
        }

        return passDirection;
    }

	/// <summary>
	/// Picks the wind or no-wind velocity range and starts at its minimum. The team gets valid kick
	/// values at once, so a kick taken before any charging uses the minimum.
	/// </summary>
	private void InitiateKick(Team team, Vector3 leftStickCameraRelative)
	{
		if (GameManager.GetInstance().UseWindOpenPlay())
		{
			endVelocity = BallTunables.GetInstance().ScrumHalfBoxKickVelocity;
			startVelocity = BallTunables.GetInstance().MinScrumHalfBoxKickVelocity;
		}
		else
		{
			endVelocity = BallTunables.GetInstance().ScrumHalfBoxKickVelocityNoWind;
			startVelocity = BallTunables.GetInstance().MinScrumHalfBoxKickVelocityNoWind;
		}
		endAngularVelocity = BallTunables.GetInstance().ScrumHalfBoxKickAngularVelocity;
		startAngularVelocity = BallTunables.GetInstance().MinScrumHalfBoxKickAngularVelocity;
		kickVelocity = startVelocity;
		angularVelocity = startAngularVelocity;
		kickTimer = 0;
		hasStartedKick = true;

		team.FormationScrumHalfAction = Team.ScrumHalfAction.Kick;
		team.FormationScrumHalfKickVelocity = kickVelocity;
		team.FormationScrumHalfKickAngularVelocity = angularVelocity;

		if (leftStickCameraRelative.magnitude > 0)
		{
			team.FormationScrumHalfKickDirection = leftStickCameraRelative;
		}
		else
		{
			// With the stick centred, the kick goes straight along the team's attacking z
			// direction.
			team.FormationScrumHalfKickDirection = new Vector3(0, 0, team.TargetDirection);
		}
	}

	/// <summary>
	/// Shows the power HUD at zero on the first charging frame, then charges while Cross is held.
	/// </summary>
	private void RampUpKick(Team team, IPadState controllerState, Vector3 leftStickCameraRelative)
	{
		GameHudViewController.Side teamSide = GetTeamGUISide(team);
		if (!GameHudViewController.GetInstance().IsKickPowerHUDEnabled(teamSide))
		{
			kickMeterPercentage = 0;
			GameEventManager.Instance.FireEvent<EnableKickPowerHUD>(new EnableKickPowerHUD() { side = teamSide, enabled = true, power = kickMeterPercentage, displayTime = KickAngleTunables.GetInstance().KickPowerMeterDisplayTime });
		}

		// The timer grows even when Cross is not held.
		kickTimer += Time.deltaTime * BallTunables.GetInstance().ScrumHalfBoxKickChargeRate;

		// Vector3.Lerp clamps its factor to 0..1. Example: start x 10, end x 20; if the first
		// charging frame reaches x 11, maxKickPower is 9; at x 15 the gap is 5, so the meter shows
		// 1 - 5/9, about 0.44, and reaches 1 at x 20.
		if (controllerState.Buttons.GetState(ButtonMapping.Cross) == ButtonState.Pressed && kickVelocity.x < endVelocity.x)
		{
			kickVelocity = Vector3.Lerp(startVelocity, endVelocity, kickTimer);
			angularVelocity = Vector3.Lerp(startAngularVelocity, endAngularVelocity, kickTimer);
			if (maxKickPower == float.MinValue)
			{
				maxKickPower = Mathf.Abs(kickVelocity.x - endVelocity.x);
			}
			deltaKickPower = Mathf.Abs(kickVelocity.x - endVelocity.x);
			// maxKickPower is zero when the first lerp already reaches the end; the guard avoids
			// dividing by zero and leaves the meter unchanged.
			if (maxKickPower != 0)
			{
				kickMeterPercentage = Mathf.Min(1 - (deltaKickPower / maxKickPower), 1);
				GameEventManager.Instance.FireEvent<UpdateKickPower>(new UpdateKickPower() { side = teamSide, power = kickMeterPercentage });
			}
			
			team.FormationScrumHalfKickVelocity = kickVelocity;
			team.FormationScrumHalfKickAngularVelocity = angularVelocity;

			// Keeps the earlier direction when the stick is centred.
			if (leftStickCameraRelative.magnitude > 0)
			{
				team.FormationScrumHalfKickDirection = leftStickCameraRelative;
			}
		}
		else
		{
			// Once Cross is released or the end velocity is reached, the HUD gets the last meter
			// value.
			GameEventManager.Instance.FireEvent<EnableKickPowerHUD>(new EnableKickPowerHUD() { side = teamSide, power = kickMeterPercentage });
		}
	}

	/// <summary>
	/// Clearing hasStartedKick sends the next frame back to the pass, kick and run choices;
	/// kickTimer is reset by InitiateKick instead.
	/// </summary>
	private void ResetKicking(Player player)
	{
		player.Team.DirectionIndicator.SetEnabled(false);
		hasStartedKick = false;

		kickVelocity = startVelocity;
		angularVelocity = startAngularVelocity;
    }
	
	/// <summary>
	/// Runs for every BallKicked event, whichever team kicked.
	/// </summary>
	private void OnBallKicked(BallKicked data)
	{
		ResetKicking(data.KickingPlayer);		
	}

	/// <summary>
	/// Every pass from here is a ScrumLong pass.
	/// </summary>
	private void PassBall(Team team, Vector3 leftStickCameraRelative, Vector3 rightStickCameraRelative, PassCatchLogic.PassDirection passDirection, OffTheBallInfo offTheBallInfo)
	{
        team.SetupFormationPass(leftStickCameraRelative, rightStickCameraRelative, PassCatchLogic.PassType.ScrumLong, passDirection, offTheBallInfo);
	}
}
}
