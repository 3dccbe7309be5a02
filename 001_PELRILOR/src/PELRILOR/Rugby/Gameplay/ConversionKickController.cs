/*
 * Handles a human kicker during a conversion, and during the practice place-kick drill, on top of
 * PlaceKickController. A state change into Conversion resets the kick and enables the controller.
 * Leaving Conversion hides the placement marker and the kick meter and disables it. While in
 * PositionBall, the left stick moves the ball each frame, a marker tracks the ball and the
 * distance-to-goal readout refreshes on a timer. Pressing A hands control to the team's place-kick
 * taker and fires a PlaceKickPlayerMessage. If a pad is removed mid-positioning, the state is
 * remembered and restored on the next input.
 */
using PELRILOR;
using PELRILOR.HBDebug;
using PELRILOR.Rugby.Menu;
using InputLib;
using System;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class ConversionKickController : PlaceKickController
    {
        /// <summary>
        /// Seconds between refreshes of the distance-to-goal readout, which gives about five
        /// updates per second.
        /// </summary>
        private const float updateDistanceToGoalTime = 0.2f;

        /// <summary>
        /// Kicking state saved when a pad is removed during positioning. OnHandleInput writes it
        /// back into State.
        /// </summary>
        private PlaceKickController.KickingState lastKickingState = PlaceKickController.KickingState.None;
        private LineoutIndicator placementIndicator;
        private float updateDistanceToGoalTimer;
        /// <summary>
        /// Set by OnControllerRemoved and cleared by the next OnHandleInput call.
        /// </summary>
        private bool wasControllerRemoved;

        /// <summary>
        /// Instantiates a copy of the referee's lineout indicator prefab to use as the ball
        /// placement marker, hidden until positioning starts. When no RugbyGame exists, no marker
        /// is created.
        /// </summary>
        public ConversionKickController()
        {
            if (!RugbyGame.Exists())
            {
                return;
            }
            GameObject original = (GameObject)UnityEngine.Object.Instantiate(RugbyGame.GetInstance().Referee.LineoutIndicatorPrefab);
            original.name = "PlacementIndicator";
            placementIndicator = original.GetComponent<LineoutIndicator>();
            placementIndicator.gameObject.SetActive(false);
        }

		/// <summary>
		/// Acts only during PositionBall. UsersConnected - 1 is treated as the number of users left
		/// on the kicking team. With 2 connected, 1 is left, so the state is kept for restoring.
		/// With 1 connected and users on the other team, the CPU takes over the kicking team. In
		/// any other case nothing happens.
		/// </summary>
		public override void OnControllerRemoved()
		{
			if (State == PlaceKickController.KickingState.PositionBall)
			{
                if ((userController.Player.Team.TeamControllerManager.UsersConnected - 1) > 0)
                {
                    wasControllerRemoved = true;
                    lastKickingState = State;
                }
                else if ((userController.Player.Team.TeamControllerManager.UsersConnected - 1) == 0 &&
                    userController.Player.Team.OtherTeam.TeamControllerManager.UsersConnected > 0)
                {
                    userController.Team.SetupCPUTakeControl();
                }
			}
		}

        public override void OnHandleInput(UserController controller)
        {
            // Restores the remembered state before the base handler runs, so positioning continues
            // for whichever pad sends input next.
            if (wasControllerRemoved)
            {
                wasControllerRemoved = false;
                State = lastKickingState;
                lastKickingState = PlaceKickController.KickingState.None;
            }
            base.OnHandleInput(controller);
        }

        protected override void OnChangeState(GameEvents.GameStateChange eventData)
        {
            // The overlay is looked up by object name on each state change until it is found.
            if (kickingOverlay == null)
            {
                GameObject overlay = GameObject.Find("ConversionKickOverlay");
                if (overlay != null)
                {
                    kickingOverlay = overlay.GetComponent<ConversionKickOverlay>();
                }
            }
            base.OnChangeState(eventData);
            // Kickoff prompts: taskSwitchAllowed is true unless the home team's HUD is on the
            // right, and the away team gets the opposite value.
            if (eventData.NewState == Referee.GameState.Kickoff || eventData.NewState == Referee.GameState.DropOut)
            {
                bool taskSwitchAllowed = true;
                GameHudViewController.Side gameteamSide = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME);
                if (gameteamSide == GameHudViewController.Side.RIGHT)
                {
                    taskSwitchAllowed = false;
                }
                if (referee.HomeTeam.IsHumanControlled &&
                    referee.PossessionTeam == referee.HomeTeam)
                {
                    GameHudViewController.GetInstance().controlPromptManager.AddKickoffControls(taskSwitchAllowed);
                }
                if (referee.AwayTeam.IsHumanControlled &&
                    referee.PossessionTeam == referee.AwayTeam)
                {
                    GameHudViewController.GetInstance().controlPromptManager.AddKickoffControls(!taskSwitchAllowed);
                }
                Enabled = false;
            }
            // Entering Conversion resets the kick and hides the team logos.
            if (eventData.NewState == Referee.GameState.Conversion)
            {
                ResetKick();
                GameHudViewController.GetInstance().SetTeamLogoSideActive(GameHudViewController.Side.NONE, false);
                Enabled = true;
            }
            else if (eventData.CurrentState == Referee.GameState.Conversion && eventData.NewState != Referee.GameState.Conversion)
            {
                if (userController != null)
                {
                    // A disabled user controller is released, and the method returns before the
                    // rest of the cleanup.
                    if (!userController.Enabled)
                    {
                        userController = null;
                        return;
                    }
                    // Positioning parented the player indicator to the ball, so it is moved back
                    // to the player here.
                    userController.PlayerIndicator.SetParentTransform(userController.Player.transform);
                }
                this.placementIndicator.gameObject.SetActive(false);
                if (kickingOverlay != null)
                {
                    this.kickingOverlay.ShowKickingMeter = false;
                    GameHudViewController.GetInstance().SetTeamLogoSideActive(GameHudViewController.Side.NONE, true);
                }
                Enabled = false;
            }
        }

        /// <summary>
        /// Runs each frame while the ball is being positioned. In the practice drill the stick
        /// moves the ball in two dimensions. In a conversion one stick axis is used: y multiplied
        /// by TargetGoalDirection, or x in low-detail environments. The axis mapping also differs
        /// between normal and low-detail environments.
        /// </summary>
        protected override void OnPositionBall(UserController userController)
        {
            Player kickingPlayer = userController.Player;
            Ball ball = kickingPlayer.Ball;
            SystemControllerIndex iD = userController.Id;
            InputLib.IPadState state = GamePad.GetState(iD);
            Vector2 vector = state.GetLeftAnalogV2();
            if (!this.placementIndicator.gameObject.activeInHierarchy)
            {
                this.placementIndicator.gameObject.SetActive(true);
                // On first display the marker's model is scaled to 0.2 on x and z.
                this.placementIndicator.model.transform.localScale = new Vector3(0.2f, 1f, 0.2f);
            }
            if (GameManager.GetInstance().GetGameData().GameCondition == GameData.GameType.PRACTICE)
            {
                if (!GraphicsSettings.UseLowDetailEnvironments())
                {
                    ball.PositionForPlaceKickDrill(new Vector2(vector.x, -vector.y), kickingPlayer.TargetGoalDirection);
                }
                else
                {
                    ball.PositionForPlaceKickDrill(new Vector2(vector.y, vector.x), kickingPlayer.TargetGoalDirection);
                }
            }
            else if (!GraphicsSettings.UseLowDetailEnvironments())
            {
                ball.PositionForConversionKick(vector.y * kickingPlayer.TargetGoalDirection, kickingPlayer.TargetGoalDirection);
            }
            else
            {
                ball.PositionForConversionKick(vector.x, kickingPlayer.TargetGoalDirection);
            }
            // Only in a real conversion (not the drill) does the player indicator follow the ball
            // and the marker move to the ball's x and z.
            if (referee.State == Referee.GameState.Conversion)
            {
                userController.PlayerIndicator.SetParentTransform(ball.transform);
                this.placementIndicator.SetPosition(ball.Position.x, ball.Position.z);
            }
            // The timer starts at 0, so the first frame refreshes at once. After that, at 60 fps,
            // it refreshes about every 12 frames.
            this.updateDistanceToGoalTimer -= Time.deltaTime;
            if (this.updateDistanceToGoalTimer < 0f)
            {
                this.updateDistanceToGoalTimer = updateDistanceToGoalTime;
                kickingOverlay.ShowJustDistancetoGoal = true;
                kickingOverlay.SetDistanceToGoal(GetDistanceToGoal());
            }
            // A in either the Down or the Pressed state confirms the placement, except while a
            // gameplay transition is playing.
            if (state.Buttons.A == ButtonState.Down || state.Buttons.A == ButtonState.Pressed)
            {
                if (!GameplayTransitionManager.IsPlayingTransition)
                {
                    // Control passes to the team's PlaceKickTaker, who may not be the player who
                    // positioned the ball.
                    kickingPlayer = kickingPlayer.Team.PlaceKickTaker;
                    userController.SetPlayer(kickingPlayer);
                    userController.PlayerIndicator.SetParentTransform(kickingPlayer.transform);
                    this.placementIndicator.gameObject.SetActive(false);
                    kickingOverlay.ShowJustDistancetoGoal = false;
                    referee.NextActionPosition = new Vector3(ball.Position.x, 0f, ball.Position.z);
                    // Setting State to None ends positioning. The message tells the place-kick
                    // sequence that the ball is placed and who is kicking.
                    State = PlaceKickController.KickingState.None;
                    GameEventManager.Instance.FireEvent<GameEvents.PlaceKickPlayerMessage>(new GameEvents.PlaceKickPlayerMessage
                    {
                        PlaceKickStep = PlaceKicks.PlaceKickSignal.PositionBall,
                        KickingPlayer = kickingPlayer
                    });
                }
            }
        }

        /// <summary>
        /// Returns the ground distance from the ball to the point (0, 0, GoalLineZ *
        /// TargetDirection) of the possession team. For example, with a ball at (10, 0.3, 30),
        /// GoalLineZ set to 50 and direction 1, the target is (0, 0, 50) and the distance is
        /// sqrt(100 + 400) ≈ 22.4.
        /// </summary>
        private float GetDistanceToGoal()
        {
            Vector3 position = referee.Ball.Position;
            Vector3 result = new Vector3(0f, 0f, FieldConstants.GoalLineZ * referee.PossessionTeam.TargetDirection);
            // Zeroing y keeps the ball's height out of the distance.
            position.y = 0f;
            return Vector3.Distance(position, result);
        }
    }
}
