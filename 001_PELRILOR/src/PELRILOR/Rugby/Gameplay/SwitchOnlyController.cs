/*
 * Handles a user who can only change which player they control. With no player, it switches to the
 * one closest to the ball. Otherwise L1 held does the same, and the right stick drives the analog
 * switching helper.
 */
using UnityEngine;
using PELRILOR.Rugby.Gameplay;

using InputLib;

namespace PELRILOR.Rugby.Gameplay
{
public class SwitchOnlyController : InputController
{
    private UserController userController = null;
    private AnalogPlayerSwitchingHelper switchingHelper = null;

    public SwitchOnlyController() : base()
    {
        switchingHelper = new AnalogPlayerSwitchingHelper();
    }

    public override void OnDestroy()
    {
        switchingHelper = null;
        base.OnDestroy();
    }

    public override void ControllerUpdate(UserController userController)
    {
    }

    public override void OnHandleInput(UserController controller)
	{
		userController = controller;
		Player player = userController.Player;
        SystemControllerIndex systemControllerId = userController.Id;
        IPadState controllerState = GamePad.GetState(systemControllerId);

		// This switch happens even during transitions, since the transition check is only in the
		// else branch.
		if (player == null)
		{
			userController.Team.TeamControllerManager.SwitchToPlayerClosestToBall(systemControllerId, true);
		}
		else
		{
			if (GameplayTransitionManager.IsPlayingTransition)
			{
				return;
			}
			
			if (controllerState.Buttons.L1 == ButtonState.Down)
			{
				player.Team.TeamControllerManager.SwitchToPlayerClosestToBall(systemControllerId, true);
			}

			Vector3 rightAnalogStick = controllerState.GetRightAnalogV3();
			switchingHelper.UpdateState(player, rightAnalogStick, systemControllerId);
			// The strategy depends on the referee's state and on whether this team has possession.
			AnalogPlayerSwitchingHelper.PlayerSwitchingStrategy strategy = switchingHelper.ChoosePlayerSwitchingStrategy(player.Referee.State, player.Team == player.Referee.PossessionTeam);
			switchingHelper.CheckForPlayerSwitch(strategy, userController.Player, systemControllerId);
		}
    }
}
}
