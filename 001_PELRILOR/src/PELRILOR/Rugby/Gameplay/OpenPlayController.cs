/*
 * Turns one human user's gamepad input during open play into rugby actions for the player that
 * user controls: running, passing, kicking, special moves, tries, dives, marks and player
 * switching. Each frame OnHandleInput reads the pad and rebuilds a table of logical button states,
 * deriving press and release edges for the triggers. It converts both sticks to camera-relative
 * and player-relative vectors, then dispatches on a small State machine whose handlers move
 * between states through ChangeState. Passing and kicking each keep their own sub-state
 * (PassState, KickState), with charge timers and kick data held in fields across frames. Kick data
 * is also reset from the BallKicked event, which the constructor subscribes to and OnDestroy
 * unsubscribes from.
 */
namespace PELRILOR.Rugby.Gameplay
{
    using PELRILOR.Rugby.GameEvents;
    using PELRILOR.Rugby.Menu;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// The owning user is only known through OnHandleInput, which stores it in userController
    /// before any handler reads it, so members that use userController outside that path, such as
    /// OnBallKicked, check it for null first.
    /// </summary>
    public class OpenPlayController : InputController
    {
        /// <summary>
        /// Trigger states from the previous frame. GetLeftTriggerState and GetRightTriggerState
        /// compare against them to tell a fresh press (Down) from a hold (Pressed), and a fresh
        /// release (Up) from idle (Released). They are only written at the end of OnHandleInput,
        /// after every handler has read the current frame.
        /// </summary>
        private InputLib.ButtonState lastRightTriggerState;
        private InputLib.ButtonState lastLeftTriggerState;
        /// <summary>
        /// True when the stick is anywhere off exact zero; the analog dead zone is applied
        /// separately in MovePlayer.
        /// </summary>
        private bool isLeftStickActive;
        private bool isRightStickActive;
        /// <summary>
        /// Velocities and rotation of the kick being charged. SetupKick fills the start and end
        /// values for a kick type, UpdateKick interpolates the live velocity between them, KickBall
        /// hands the live values to the kick logic, and ResetKicking returns everything to
        /// chip-kick defaults.
        /// </summary>
        private KickData kickData;
        /// <summary>
        /// Interpolation parameter for the kick charge, advanced on each charging frame by
        /// deltaTime times kickChangeRate. Vector3.Lerp clamps its parameter, so values above 1
        /// simply give the end velocity.
        /// </summary>
        private float kickTimer;
        /// <summary>
        /// Charge rate of the chosen kick type, set in CheckForKick; a higher rate fills the kick
        /// meter in less time.
        /// </summary>
        private float kickChangeRate;
        /// <summary>
        /// Share of the charge range reached so far, from 0 to 1, sent to the kick power HUD.
        /// </summary>
        private float kickMeterPercentage;
        /// <summary>
        /// While true, MovePlayer scales the run speed and turns the player toward the ball or the
        /// goal direction instead of the run direction. UpdateDefensiveVision sets and clears it,
        /// and leaving the OffBall state clears it too. CheckForPass drops pass input while it is
        /// set.
        /// </summary>
        private bool isFacingLocked;
        /// <summary>
        /// Mirrors whether the defensive vision trigger is held; while facing is locked it makes
        /// MovePlayer face along the goal direction rather than toward the ball.
        /// </summary>
        private bool isInManualDVC;
        /// <summary>
        /// Seconds since entering the Passing state or since the last ResetPassing;
        /// SetPassTypeFromTriggerHoldLength maps it to Short, Long or DoubleLong.
        /// </summary>
        private float passTimer;
        private PassCatchLogic.PassType passType;
        private UserController userController;
        private PlayerAction afterSpecialMoveAction;
        /// <summary>
        /// Seconds the scissor button has been held, restarted on its Down edge and read on its Up
        /// edge.
        /// </summary>
        private float scissorTimer;
        /// <summary>
        /// Seconds since the last special move was triggered; CancelSpecialMove allows a cancel
        /// only while it is within the move's time limit.
        /// </summary>
        private float specialMoveCancelTimer;
        /// <summary>
        /// Set on the first frame a face button is held near a loose ball, so the dive window below
        /// is opened once per press rather than restarted every frame.
        /// </summary>
        private bool canTriggerDiveOnLooseBall;
        /// <summary>
        /// Remaining time in which releasing the dive button dives on the loose ball; counts down
        /// in OnHandleInputOffBall and is zeroed when the face buttons are let go.
        /// </summary>
        private float diveOnLooseBallTimer;
        /// <summary>
        /// Time of the last new entry in rightStickHistory; once the idle gap exceeds the gesture
        /// timeout the history restarts.
        /// </summary>
        private float lastRightStickChange;
        /// <summary>
        /// Tracks the right stick for analog player switching; updated every frame in OnHandleInput
        /// and asked to switch in CheckForPlayerSwitch.
        /// </summary>
        private AnalogPlayerSwitchingHelper switchingHelper;
        /// <summary>
        /// Step of the advanced juke input sequence handled by CheckForAdvancedJukeInput.
        /// </summary>
        private AdvancedJukeInputState advancedJukeInputState;
        /// <summary>
        /// Time the foot was planted; the plant must be followed by the opposite flick within
        /// AdvancedJukeMaxTimeForPlant.
        /// </summary>
        private float advancedJukeFootPlantTime;
        /// <summary>
        /// Time the right stick went back to centre during a plant; a negative value means the
        /// stick has not yet left the planted side.
        /// </summary>
        private float advancedJukeExitPlantTime;
        private bool isUnderneathHighKick;
        private bool squareUpToBallCarrier;
        private bool isUsingClassicPassing;
        /// <summary>
        /// True while the try-scoring control prompts are on screen, so UpdateGameContext adds them
        /// only once on entering the scoring zone and removes them only once on leaving it.
        /// </summary>
        private bool showTryScoringCallouts;
        private KickState kickState;
        private PassState passState;
        private State state;
        /// <summary>
        /// Off-the-ball request created on first use by UpdateOffTheBallInfo; the same object is
        /// passed to pass calls and stored in queued pass info.
        /// </summary>
        private OffTheBallInfo offTheBallInfo;
        /// <summary>
        /// One logical state per ActionButtons entry, indexed by the enum cast to int; Count sizes
        /// the array. UpdateActionButtonStates rebuilds every entry each frame before any handler
        /// reads them.
        /// </summary>
        private InputLib.ButtonState[] actionButtonStates = new InputLib.ButtonState[(int)ActionButtons.Count];
        /// <summary>
        /// Right stick turned into the camera's frame, used for directional pass targeting and as
        /// the queued pass vector.
        /// </summary>
        private Vector3 rightStickCameraRelative = Vector3.zero;
        /// <summary>
        /// Right stick in the frame of the controlled player, or of the intended catcher while a
        /// pass is in flight; it drives special-move gestures and the advanced juke.
        /// </summary>
        private Vector3 rightStickPlayerRelative = Vector3.zero;
        private Vector3 leftStickCameraRelative = Vector3.zero;
        private Vector3 leftStickPlayerRelative = Vector3.zero;
        /// <summary>
        /// float.MinValue marks that no charge frame has run yet for the current kick; UpdateKick
        /// then records the first remaining distance as the maximum. SetupKick restores the marker
        /// for each new kick.
        /// </summary>
        private float maxKickPower = float.MinValue;
        private float deltaKickPower = float.MinValue;
        /// <summary>
        /// Cleared when an advanced juke plants a foot or a special move is cancelled, which makes
        /// CheckForPass drop pass input. CheckForSpecialMove sets it again on any frame without a
        /// pass trigger held, and the special move handler does so when the juke input ends.
        /// </summary>
        private bool isPassAllowed = true;
        /// <summary>
        /// Passing waits until every pass input has been let go once; this flag records that.
        /// ChangeState clears it on entering Passing so the trigger still held from the charge is
        /// not read again as a new pass.
        /// </summary>
        private bool wasPassInputCleared = true;
        /// <summary>
        /// None until a pass direction has been worked out; the queued pass code falls back to
        /// computing one when it is still None.
        /// </summary>
        private PassCatchLogic.PassDirection passDirection = PassCatchLogic.PassDirection.None;
        /// <summary>
        /// Sequence of distinct right-stick directions, appended only when the direction changes;
        /// HandleSpecialMoves matches its tail against gesture patterns.
        /// </summary>
        private List<Direction> rightStickHistory = new List<Direction>();
        /// <summary>
        /// Side the advanced juke foot was planted on; the juke continues only when the stick is
        /// flicked to the other side.
        /// </summary>
        private Direction advancedJukeFootPlanted = Direction.Invalid;
        private GameContext currentContext = GameContext.Default;
        private Vector3 rightStick = Vector3.zero;
        private Vector3 leftStick = Vector3.zero;

        /// <summary>
        /// Starts with chip-kick data so that a kick state reached without SetupKick, such as a
        /// high kick released early, has valid velocities, and subscribes to BallKicked so charge
        /// state is cleared when any ball is kicked.
        /// </summary>
        public OpenPlayController()
        {
            this.kickData.kickType = Kicking.KickType.Chip;
            // The wind and no-wind game modes read separate velocity tunables, and every kick
            // setup in this class branches the same way.
            if (GameManager.GetInstance().UseWindOpenPlay())
            {
                this.kickData.startVelocity = BallTunables.GetInstance().ChipKickVelocity;
            }
            else
            {
                this.kickData.startVelocity = BallTunables.GetInstance().ChipKickVelocityNoWind;
            }
            this.kickData.startAngularVelocity = BallTunables.GetInstance().ChipKickAngularVelocity;
            this.kickData.rotation = BallTunables.GetInstance().ChipKickRotation;
            this.kickData.velocity = this.kickData.startVelocity;
            this.kickData.angularVelocity = this.kickData.startAngularVelocity;

            this.afterSpecialMoveAction = null;
            this.switchingHelper = new AnalogPlayerSwitchingHelper();

            GameEventManager.Instance.AddEventListener<GameEvents.BallKicked>(new GameEventManager.EventDelegate<GameEvents.BallKicked>(this.OnBallKicked));
        }

        /// <summary>
        /// Unsubscribes only if the event manager still exists, since it may already have been torn
        /// down; then drops the helper and button table before the base cleanup.
        /// </summary>
        public override void OnDestroy()
        {
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<GameEvents.BallKicked>(new GameEventManager.EventDelegate<GameEvents.BallKicked>(this.OnBallKicked));
            }

            this.switchingHelper = null;
            this.actionButtonStates = null;

            base.OnDestroy();
        }

        /// <summary>
        /// Runs the cleanup for the state being left, then the setup for the state being entered,
        /// then stores the new state. Leaving Kicking resets kick data so the next kick starts from
        /// defaults; leaving Passing clears pass type and timer; leaving OffBall unlocks facing.
        /// Entering Passing restarts the hold timer and clears wasPassInputCleared.
        /// </summary>
        private void ChangeState(State newState, Player player)
        {
            // Do any necessary cleanup when changing state
            switch (this.state)
            {
                case State.Kicking:
                    this.ResetKicking(player);
                    break;
                case State.Passing:
                    this.ResetPassing();
                    break;
                case State.OffBall:
                    this.isFacingLocked = false;
                    this.isInManualDVC = false;
                    break;
                default:
                    break;
            }

            // Do any necessary setup when changing state
            switch (newState)
            {
                case State.Passing:
                    this.wasPassInputCleared = false;
                    this.passTimer = 0;
                    break;
                default:
                    break;
            }

            this.state = newState;
        }

        /// <summary>
        /// Set the next action of the player as the given action if the player is currently attempting a special move. This is to prevent cases where the player stops mid-animation. This is done when an 
        /// action is allowed to be input close to when the animation for the special move is about to end.
        /// </summary>
        /// <param name="player">
        /// player to set action.
        /// </param>
        /// <param name="action">
        /// action to set for the player.
        /// </param>
        private void SetActionAfterSpecialMove(Player player, PlayerAction action)
        {
            if (player.State == Player.PlayerState.SpecialMove)
            {
                player.SetNextAction(action);
            }
            else
            {
                player.SetAction(action);
            }
        }

        /// <summary>
        /// Set the next action of the player as the given action if the player is currently attempting a special move. This is to prevent cases where the player stops mid-animation. This is done when an 
        /// action is allowed to be input close to when the animation for the special move is about to end.
        /// </summary>
        /// <param name="player">
        /// player to set action.
        /// </param>
        /// <param name="action">
        /// action to set for the player.
        /// </param>
        private void SetActionAfterSpecialMove(Player player, IEnumerator action)
        {
            if (player.State == Player.PlayerState.SpecialMove)
            {
                player.SetNextAction(action);
            }
            else
            {
                player.SetAction(action);
            }
        }

        /// <summary>
        /// Does nothing; all per-frame work runs in OnHandleInput.
        /// </summary>
        public override void ControllerUpdate(UserController userController)
        {
        }

        /// <summary>
        /// Per-frame entry point. The order matters: early returns for states where open-play input
        /// must not apply, then the pass scheme flag, game context, button table and stick vectors
        /// are computed, and only then is the handler for the current State run. The trigger
        /// history is updated last so every handler sees this frame's edges.
        /// </summary>
        public override void OnHandleInput(UserController controller)
        {
            this.userController = controller;

            Player player = this.userController.Player;

            SystemControllerIndex index = this.userController.Id;
            InputLib.IPadState controllerState = GamePad.GetState(index);

            // With no controlled player the user is handed the teammate closest to the ball and
            // input is skipped for this frame.
            if (player == null)
            {
                userController.Team.TeamControllerManager.SwitchToPlayerClosestToBall(index, false);
                return;
            }

            // Cleared every frame before any early return, so only UpdateDirectionalPassing can
            // turn directional passing on, and only on a frame where it runs.
            player.PassCatchLogic.IsDirectionalPassingActive = false;

            // Non-human players are not driven from the pad.
            if (!player.IsHuman)
            {
                return;
            }

            this.OnHandleDebugDrillControls(this.userController);

            // Do not process input if is ruck drill
            if (GameManager.GetInstance().GetGameData().GameCondition == GameData.GameType.PRACTICE && (this.userController.Player.Referee as PracticeReferee).CurrentDrillType == PracticeReferee.DrillType.RUCK)
            {
                return;
            }

            // D-pad input is handled before the try and scrum-half returns below, so it still
            // works during those states.
            this.OnHandleDPadInput(this.userController);

            // Try sequences own the player until they finish, so no open-play input is applied.
            if (player.IsInTryState() || player.InterruptingForTry)
            {
                return;
            }

            // Scrum-half passing is left to its own controller while the player holds the ball.
            if (player.HasBall && player.IsInScrumHalfPassingState())
            {
                return;
            }

            // Must be set before UpdateActionButtonStates, which maps the triggers to different
            // pass buttons depending on the scheme.
            this.isUsingClassicPassing = GameManager.Exists() && !GameManager.GetInstance().GetGameOptions().UseDirectionalPassing ? true : false;

            // Context is refreshed before the handlers because kicks, tries and touch downs choose
            // their behaviour from it.
            this.UpdateGameContext(player);

            this.UpdateActionButtonStates(controllerState);

            this.rightStick = controllerState.GetRightAnalogV3();
            this.leftStick = controllerState.GetLeftAnalogV3();

            // An exact comparison with zero, so a stick resting just inside the hardware noise
            // counts as active here.
            this.isLeftStickActive = this.leftStick != Vector3.zero;
            this.isRightStickActive = this.rightStick != Vector3.zero;

            // The stick is turned from screen space into world space through the camera and
            // flattened, so pushing up moves away from the camera regardless of the player's
            // facing.
            this.rightStickCameraRelative = Camera.main.transform.TransformDirection(this.rightStick).Flattened();
            // The camera-relative vector is then expressed in the player's own frame, which is
            // what the gesture and juke code compare against.
            this.rightStickPlayerRelative = this.GetPlayerRelativeFromCameraRelative(this.rightStickCameraRelative, player);

            this.leftStickCameraRelative = Camera.main.transform.TransformDirection(this.leftStick).Flattened();
            this.leftStickPlayerRelative = this.GetPlayerRelativeFromCameraRelative(this.leftStickCameraRelative, player);

            // For some strange reason it throws a NullReferenceException when loading into a level and opening the pause 
            // menu before a controller has been moved, so to try and debug this just try catch here.
            try
            {
                // The switching helper sees the raw right stick every frame, whatever the state,
                // so its own tracking stays current even while switching is not being checked.
                this.switchingHelper.UpdateState(player, this.rightStick, index);

                switch (this.state)
                {
                    case State.HasBall:
                        this.OnHandleInputHasBall(player);
                        break;
                    case State.OffBall:
                        this.OnHandleInputOffBall(player);
                        break;
                    case State.Kicking:
                        this.OnHandleInputKickingState(player);
                        break;
                    case State.Passing:
                        this.OnHandleInputPassingState(player);
                        break;
                    case State.SpecialMove:
                        this.OnHandleInputInSpecialMove(player);
                        break;
                    case State.Default:
                        // The first frame after creation only picks HasBall or OffBall; no action
                        // input is handled until the next frame.
                        ChangeState(player.HasBall ? State.HasBall : State.OffBall, player);
                        break;
                    default:
                        break;
                }

                // Stored after dispatch; the next frame's edge detection compares against these.
                this.lastLeftTriggerState = this.GetLeftTriggerState(controllerState);
                this.lastRightTriggerState = this.GetRightTriggerState(controllerState);
            }
            catch (NullReferenceException) { }
        }

        /// <summary>
        /// Movement continues while a kick is charged. A tackle cancels the kick; otherwise
        /// UpdateKick advances the charge or fires the kick.
        /// </summary>
        private void OnHandleInputKickingState(Player player)
        {
            this.MovePlayer(player, this.leftStick);
            if (player.TackleLogic.IsBeingTackled)
            {
                this.ResetKicking(player);
            }
            else
            {
                this.UpdateKick(player, Time.deltaTime);
                // Leaves Kicking once the kick is cancelled (Invalid) or has been handed off and
                // the kick logic reports stage 0. OnBallKicked also resets kickState to Invalid,
                // which leads here.
                if (this.kickState == KickState.Invalid || (this.kickState == KickState.Kicked && player.KickLogic.StageOfKick == 0))
                {
                    this.ChangeState(State.OffBall, player);
                }
            }
        }

        /// <summary>
        /// Runs while a pass is being charged or played out. Try and touch-down checks stay live,
        /// UpdatePass advances the charge, and once passState returns to Invalid the controller
        /// goes back to HasBall or OffBall by ball possession.
        /// </summary>
        private void OnHandleInputPassingState(Player player)
        {
            this.CheckForDefensiveTouchDown(player);
            this.CheckForTryAttempt(player);
            this.MovePlayer(player, this.leftStick);
            this.CheckForSpecialMove(player);
            this.UpdateOffTheBallInfo();
            this.UpdatePass(player);
            this.CheckForPass(player);

            if (this.passState == PassState.Invalid)
            {
                if (player.HasBall)
                {
                    ChangeState(State.HasBall, player);
                }
                else
                {
                    ChangeState(State.OffBall, player);
                }
            }
        }

        /// <summary>
        /// Losing the ball switches to OffBall and handles off-ball input in the same frame, so no
        /// frame of input is dropped.
        /// </summary>
        private void OnHandleInputHasBall(Player player)
        {
            if (!player.HasBall)
            {
                this.ChangeState(State.OffBall, player);
                this.OnHandleInputOffBall(player);
                return;
            }

            // Scoring actions are checked before movement and passing, so a try press in the
            // scoring zone wins over other inputs.
            this.CheckForDefensiveTouchDown(player);
            this.CheckForTryAttempt(player);
            this.CheckForScissorRequest(player);
            this.MovePlayer(player, this.leftStick);
            this.CheckForSpecialMove(player);
            this.UpdateDirectionalPassing(player);
            this.CheckForPass(player);

            // A pass charge takes priority over a kick; CheckForKick is only consulted when no
            // pass state was started this frame.
            if (this.passState != PassState.Invalid)
            {
                this.ChangeState(State.Passing, player);
            }
            else if (this.CheckForKick(player))
            {
                this.ChangeState(State.Kicking, player);
            }
        }

        /// <summary>
        /// Gaining the ball switches to HasBall and handles that input in the same frame.
        /// </summary>
        private void OnHandleInputOffBall(Player player)
        {
            if (player.HasBall)
            {
                this.ChangeState(State.HasBall, player);
                this.OnHandleInputHasBall(player);
                return;
            }

            this.CheckForDiveTackle(player);

            // Runs before the face-button block below, so on the frame the dive button is released
            // the window is still open; the else branch further down then closes it.
            if (this.diveOnLooseBallTimer > 0)
            {
                this.CheckForDiveOnLooseBall(player);
                this.diveOnLooseBallTimer -= Time.deltaTime;
            }

            this.CheckForPlayerSwitch(player, this.userController.Id);

            // In practice mode a stopped ball is not picked up automatically while the user leaves
            // the stick idle.
            if (!this.isLeftStickActive && player.Ball.IsStopped && RugbyGame.IsPracticeMode())
            {
                player.PreventPickUps = true;
            }
            else
            {
                player.PreventPickUps = false;
            }

            this.MovePlayer(player, this.leftStick);
            this.CheckForPass(player);

            // SoccerKick stands for any face button held. The first frame it is held with the ball
            // loose opens the dive window; KickLooseBall stays set for as long as it is held.
            if (this.actionButtonStates[(int)ActionButtons.SoccerKick] == InputLib.ButtonState.Down || (this.actionButtonStates[(int)ActionButtons.SoccerKick] == InputLib.ButtonState.Pressed && !player.Ball.IsHeld))
            {
                if (!this.canTriggerDiveOnLooseBall)
                {
                    this.canTriggerDiveOnLooseBall = true;
                    this.diveOnLooseBallTimer = Tunables.GetInstance().DiveOnLooseBallTime;
                }

                player.KickLooseBall = true;
            }
            else
            {
                this.canTriggerDiveOnLooseBall = false;
                this.diveOnLooseBallTimer = 0;
                player.KickLooseBall = false;
            }

            // Both values feed UpdateDefensiveVision, which decides whether facing is locked this
            // frame.
            this.isUnderneathHighKick = player.HumanLogic.IsUnderneathHighKick();
            this.squareUpToBallCarrier = player.HumanLogic.ShouldStaySquareToBallCarrier();
            
            this.UpdateDefensiveVision(player);

            // Declaring a mark uses the same button as diving; the rules manager decides whether a
            // mark is possible at this moment.
            if (player.Referee.RulesManager.MarkHelper.CanDeclareMark && this.actionButtonStates[(int)ActionButtons.DeclareMark] == InputLib.ButtonState.Down)
            {
                player.BehaviourLogic.DeclareMark();

                // Hack for removing mark control prompts when it is called
                GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt();
                ButtonPromptManager.GetInstance().HideButtonPrompts();
            }
        }

        /// <summary>
        /// While a special move plays, movement and try input stay live and the move can be
        /// cancelled, either by steering far enough away from the direction of travel or by holding
        /// both triggers.
        /// </summary>
        private void OnHandleInputInSpecialMove(Player player)
        {
            this.CheckForTryAttempt(player);
            this.CheckForScissorRequest(player);
            this.MovePlayer(player, this.leftStick);

            // Counts from TriggerSpecialMove, which sets it to zero; CancelSpecialMove compares it
            // with the move's cancel time limit.
            this.specialMoveCancelTimer += Time.deltaTime;

            bool cancelDirectionInput = false;
            bool cancelButtonInput = false;

            if (SpecialMoveTunables.GetInstance().AllowDirectionalCancel && this.isLeftStickActive)
            {
                Vector3 cameraRelativeLeftStick = Camera.main.transform.TransformDirection(this.leftStick).Flattened();
                // The angle comes back in radians and is converted for comparison with the tunable
                // in degrees. For example, running toward +z with the stick pushed toward -z gives
                // 180 degrees, which cancels for any minimum up to 180.
                float angularDifferenceFromDirectionOfTravel = Util.GetAngleBetweenVectors(player.MoveVector, cameraRelativeLeftStick);
                float degDifference = angularDifferenceFromDirectionOfTravel * Mathf.Rad2Deg;
                if (degDifference >= SpecialMoveTunables.GetInstance().MinAngleForDirectionalCancel)
                {
                    cancelDirectionInput = true;
                }
            }

            // Cancel is a derived button that reads Pressed only while both triggers are held.
            if (SpecialMoveTunables.GetInstance().AllowExplicitCancel && this.actionButtonStates[(int)ActionButtons.Cancel] == InputLib.ButtonState.Pressed)
            {
                cancelButtonInput = true;
            }

            if (cancelDirectionInput || cancelButtonInput)
            {
                this.CancelSpecialMove(player);
            }

            // Once the left-trigger-only juke input is let go, a juke still at the planting step
            // fails, the sequence resets and passing is allowed again.
            if (this.advancedJukeInputState != AdvancedJukeInputState.Invalid && this.actionButtonStates[(int)ActionButtons.AdvancedJuke] != InputLib.ButtonState.Pressed)
            {
                if (this.advancedJukeInputState == AdvancedJukeInputState.PlantingFoot)
                {
                    player.FailAdvancedJuke();
                }

                this.advancedJukeInputState = AdvancedJukeInputState.Invalid;
                this.isPassAllowed = true;
            }
        }

        /// <summary>
        /// Two routes to a switch: a manual press of the switch button, and automatic analog
        /// switching through the helper when this player does not hold the ball.
        /// </summary>
        private void CheckForPlayerSwitch(Player player, SystemControllerIndex controllerIndex)
        {
            // Allow manual switching if not trying to kick soccer style, or is trying to kick while ongoing kick
            if (this.actionButtonStates[(int)ActionButtons.SwitchPlayer] == InputLib.ButtonState.Down)
            {
                // Manual switching is refused while someone else's kick is in the air but allowed
                // for the player who kicked. A loose ball switches to whoever is closest to its
                // next bounce; a held ball to whoever is closest to the ball.
                if (!player.Ball.IsBeingKicked || (player.Ball.IsBeingKicked && ReferenceEquals(player, player.Ball.KickedBy)))
                {
                    if (!player.Ball.IsHeld)
                    {
                        player.Team.TeamControllerManager.SwitchToPlayerClosestToNextBallBounce(controllerIndex, false);
                    }
                    else
                    {
                        player.Team.TeamControllerManager.SwitchToPlayerClosestToBall(controllerIndex, false);
                    }
                }
            }

            // Switch automatically based on input when defending or when no ball exists
            if (!ReferenceEquals(player.Ball.HoldingPlayer, player))
            {
                // if trying to catch a pass we should stay after a pass is complete
                if (!(player.Ball.PassInfo != null && (ReferenceEquals(player.Ball.PassInfo.IntendedCatcher, player) || (ReferenceEquals(player.Ball.PassInfo.Passer, player) && player.Ball.PassInfo.IntendedCatcher != null && !player.Ball.PassInfo.IntendedCatcher.IsHuman))))
                {
                    // Passline strategy applies when this player's team has possession and someone
                    // holds the ball; every other case, including a loose ball, uses Directional.
                    if (player.Team == player.Referee.PossessionTeam && player.Ball.HoldingPlayer != null)
                    {
                        // When on the same team as the ball carrier, require a stronger stick input to switch players to prioritize positioning
                        this.switchingHelper.CheckForPlayerSwitch(AnalogPlayerSwitchingHelper.PlayerSwitchingStrategy.Passline, player, controllerIndex);
                    }
                    else
                    {
                        this.switchingHelper.CheckForPlayerSwitch(AnalogPlayerSwitchingHelper.PlayerSwitchingStrategy.Directional, player, controllerIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Fires a buffered special move once the player can perform it, then reads the advanced
        /// juke input, then runs right-stick gesture matching unless a pass trigger is held.
        /// </summary>
        private void CheckForSpecialMove(Player player)
        {
            // Prevent special moves from overlapping on other logic states
            bool isInTackleEscape = player.TackleLogic.IsBeingTackled && !player.TackleLogic.CanOffloadPass();
            // Special moves are blocked during kicks, tackle escapes without an offload, triggered
            // or masked passes, try states and scrum-half animations; isNotInTransition also
            // requires the full-body animation layer not to be mid-transition.
            bool isNotInKickOrPassState = this.kickState != KickState.Kicking && this.kickState != KickState.Kicked && !isInTackleEscape && !player.PassCatchLogic.HasPassBeenTriggered && !player.IsInMaskedPassingState() && !player.IsInTryState() && !player.IsInAnimScrumHalfActionState();
            bool isNotInTransition = isNotInKickOrPassState && !player.Animator.IsInTransition((int)PlayerAnimator.Layers.COMPLETE);
            // A move queued while waiting to catch a pass fires only once this player is free and
            // holds the ball, and the queue is cleared so it fires once.
            if (this.userController.QueuedSpecialMove != UserController.SpecialMove.None && player.State == Player.PlayerState.Free && player.Ball.IsHeld && ReferenceEquals(player.Ball.HoldingPlayer, player) && isNotInTransition)
            {
                this.TriggerSpecialMove(player, this.userController.QueuedSpecialMove);
                this.userController.QueuedSpecialMove = UserController.SpecialMove.None;
            }

            this.CheckForAdvancedJukeInput(player, this.rightStickPlayerRelative);
            
            // Do not allow special moves while passing
            if (this.actionButtonStates[(int)ActionButtons.Pass] != InputLib.ButtonState.Pressed && this.actionButtonStates[(int)ActionButtons.Pass] != InputLib.ButtonState.Down && this.actionButtonStates[(int)ActionButtons.DummyPass] != InputLib.ButtonState.Pressed && this.actionButtonStates[(int)ActionButtons.DummyPass] != InputLib.ButtonState.Down)
            {
                // Any frame with no pass trigger held lifts the pass block set by an advanced juke
                // plant or a cancelled move.
                this.isPassAllowed = true;
                // The threshold is compared with the squared length, so 0.5 means the stick must
                // be pushed past about 0.71 of full deflection to register a direction.
                Direction current = this.GetDirectionFromVector(this.rightStickPlayerRelative, 0.5f);
                this.HandleSpecialMoves(player, current, isNotInTransition);

                // reset timer that determines when to reset history
                if (Time.time - this.lastRightStickChange > TackleTunables.GetInstance().rightStickSpecialMoveInputTimeout || (this.rightStickHistory.Count > 1 && current == Direction.Middle))
                {
                    // The history restarts from the current direction after the timeout, or when
                    // the stick returns to Middle after a gesture. HandleSpecialMoves has already
                    // run for this frame, so a flick such as Middle, Back, Middle is matched
                    // before the history is cut back to a single Middle ready for the next
                    // gesture.
                    this.rightStickHistory.Clear();
                    this.rightStickHistory.Add(current);
                    this.lastRightStickChange = Time.time;
                }
            }
            else
            {
                // A held pass trigger empties the gesture history so a pass is never read as part
                // of a gesture.
                this.rightStickHistory.Clear();
                this.lastRightStickChange = Time.time;
            }
        }

        /// <summary>
        /// Lets the right stick pick a pass receiver ahead of the throw. When a target is found it
        /// works out the pass side from the target's position and updates the on-field direction
        /// indicator; otherwise directional passing and its indicators are switched off for this
        /// frame.
        /// </summary>
        private void UpdateDirectionalPassing(Player player)
        {
            bool isInTackleEscape = player.TackleLogic.IsBeingTackled && !player.TackleLogic.CanOffloadPass();
            bool isNotInKickOrPassState = this.kickState != KickState.Kicking && this.kickState != KickState.Kicked && !isInTackleEscape && !player.PassCatchLogic.HasPassBeenTriggered && !player.IsInMaskedPassingState() && !player.IsInTryState() && !player.IsInAnimScrumHalfActionState();

            bool shouldDisableDirectionalPassing = true;

            // Handle Directional Passing logic
            if (!this.isUsingClassicPassing && this.isRightStickActive && player.HasBall && isNotInKickOrPassState)
            {
                // The target choice depends on the pass type set from the current hold length, so
                // the candidate can change while a pass charges.
                Player newTarget = player.PassCatchLogic.ChooseDirectionalPassTarget(this.rightStickCameraRelative.normalized, this.passType);

                if (newTarget != null)
                {
                    // The sign of the lateral offset times the goal direction gives the side. For
                    // example, a target at x = 12, the passer at x = 10 and a goal direction of -1
                    // give -2, so Left; an offset of zero counts as Right.
                    this.passDirection = (newTarget.Position.x - player.Position.x) * player.TargetGoalDirection >= 0 ? PassCatchLogic.PassDirection.Right : PassCatchLogic.PassDirection.Left;

                    // Retrieve pass target from passline with directional passing if IsStillInPassline and DirectionalIsEnabled and isRightStickActive.
                    if (this.passType == PassCatchLogic.PassType.Long || this.passType == PassCatchLogic.PassType.DoubleLong)
                    {
                        // For long passes a target in the passline is swapped for the passline's
                        // own pass option for that type and side.
                        if (player.Team.Passline.IsInPassline(newTarget))
                        {
                            Player passOption = player.Team.Passline.GetPassOption(this.passType, this.passDirection);
                            if (passOption != null)
                            {
                                newTarget = passOption;
                            }
                        }
                    }

                    shouldDisableDirectionalPassing = false;

                    // The third argument tells the indicator whether a directional target is
                    // currently held by the pass logic.
                    player.Team.UpdateDirectionIndicator(player, this.rightStickCameraRelative.normalized, player.PassCatchLogic.CurrentDirectionalPassTarget != null);
                }
            }
            else
            {
                // Reset directional target when not in use
                player.PassCatchLogic.ResetDirectionalPassTarget();
            }

            // Covers both a stick-off frame and a stick-on frame where no target was found, so
            // stale indicators are hidden either way.
            if (shouldDisableDirectionalPassing)
            {
                player.PassCatchLogic.IsDirectionalPassingActive = false;
                player.Team.EnableDirectionalIndicators(false);
                player.Team.DirectionIndicator.SetEnabled(false);
            }
            else
            {
                player.PassCatchLogic.IsDirectionalPassingActive = true;
            }
        }

        /// <summary>
        /// Decides whether pass input may be read this frame. Pass input is first marked as cleared
        /// once every pass button of the active scheme is let go. Passing then runs only if input
        /// was cleared and the player is free to pass, tapping to catch, in a tackle escape outside
        /// masked passing, or is the passer of the ball in flight.
        /// </summary>
        private void CheckForPass(Player player)
        {
            // A player can only pass when passing is not allowed while masked passing.  This will prevent pass button presses when a tap to pass catch is being buffered and then force the player's pass
            // early which can override the buffered input.
            bool isNotInTryState = !player.IsInMaskedPassingState() && !player.IsInTryState() && !player.Animator.IsInTransition((int)PlayerAnimator.Layers.COMPLETE) && !player.IsInAnimScrumHalfActionState();
            bool isTappingToCatch = !player.TackleLogic.IsBeingTackled && player.IsInMaskedPassingState() && !player.HasBall;

            // Allow passing to happen while a tackle escape is occuring (only during maskedpassing) because this allows the user to input a tap to pass catch
            bool isAutoPassAllowed = (player.Ball.PassInfo != null && ReferenceEquals(player.Ball.PassInfo.Passer, player)) && !player.HasBall;
            bool isAutoPassAllowedInTackleEscape = player.TackleLogic.IsBeingTackled && !player.IsInMaskedPassingState();

            // if using the classic trigger passing controls
            if (this.isUsingClassicPassing)
            {
                // In the classic scheme only the two trigger pass buttons count toward clearing;
                // in the directional scheme the pass and dummy pass triggers do.
                if (this.actionButtonStates[(int)ActionButtons.ClassicPassLeft] != InputLib.ButtonState.Down && this.actionButtonStates[(int)ActionButtons.ClassicPassLeft] != InputLib.ButtonState.Pressed && this.actionButtonStates[(int)ActionButtons.ClassicPassRight] != InputLib.ButtonState.Down && this.actionButtonStates[(int)ActionButtons.ClassicPassRight] != InputLib.ButtonState.Pressed)
                {
                    this.wasPassInputCleared = true;
                }
            }
            else if (this.actionButtonStates[(int)ActionButtons.Pass] != InputLib.ButtonState.Down && this.actionButtonStates[(int)ActionButtons.Pass] != InputLib.ButtonState.Pressed && this.actionButtonStates[(int)ActionButtons.DummyPass] != InputLib.ButtonState.Down && this.actionButtonStates[(int)ActionButtons.DummyPass] != InputLib.ButtonState.Pressed)
            {
                this.wasPassInputCleared = true;
            }

            // To allow an input buffer before the player catches a pass, the auto pass function looks at multiple inputs
            bool canAutoPass = this.wasPassInputCleared && (isNotInTryState || isTappingToCatch || isAutoPassAllowedInTackleEscape || isAutoPassAllowed);

            // Conditions to attempt a queue
            bool canQueuePass = (!player.HasBall && player.Ball.PassInfo != null && ReferenceEquals(player.Ball.PassInfo.Passer, player) && Extensions.DistXZ(player.Ball.PassInfo.IntendedCatchPos, player.Ball.Position) < PassTunables.GetInstance().QueuePassDistanceThreshold && player.Team.TeamControllerManager.UsersConnected < 2);

            // A pass may be queued only by the player who threw the ball in flight, while the ball
            // is within QueuePassDistanceThreshold of its intended catch point on the ground
            // plane, and only when fewer than two users are connected to the team.
            if (canAutoPass)
            {
                this.CheckForPass(player, canQueuePass);
            }
        }

        /// <summary>
        /// Drops a buffered follow-up pass from the ball in flight; used when a special move or
        /// cancel takes the place of that pass.
        /// </summary>
        private void ClearQueuedPass(Ball ball)
        {
            if (ball.PassInfo != null && ball.PassInfo.QueuedInfo != null)
            {
                ball.PassInfo.QueuedInfo.ClearReferences();
                ball.PassInfo.QueuedInfo = null;
            }
        }

        /// <summary>
        /// A scissor call is made on release, and only for a short tap. The Down edge restarts the
        /// timer, holding adds to it, and the Up edge adds the last frame and calls if the total is
        /// within ScissorButtonMaxTimeHeld. The idle Released state does nothing, so one tap calls
        /// once.
        /// </summary>
        private void CheckForScissorRequest(Player player)
        {
            switch (this.actionButtonStates[(int)ActionButtons.Scissor])
            {
                case InputLib.ButtonState.Down:
                    this.scissorTimer = 0;
                    break;
                case InputLib.ButtonState.Pressed:
                    this.scissorTimer += Time.deltaTime;
                    break;
                case InputLib.ButtonState.Up:
                    this.scissorTimer += Time.deltaTime;
                    if (this.scissorTimer <= ControlTunables.GetInstance().ScissorButtonMaxTimeHeld)
                    {
                        player.CallForScissor();
                    }
                    break;
            }
        }

        /// <summary>
        /// Facing locks only when the player has no ball and can move, and one of three reasons
        /// holds: standing under a high kick, needing to stay square to the ball carrier, or the
        /// defensive vision trigger held.
        /// </summary>
        private void UpdateDefensiveVision(Player player)
        {
            bool isDefensiveVisionPressed = (this.actionButtonStates[(int)ActionButtons.DefensiveVision] == InputLib.ButtonState.Pressed) || (this.actionButtonStates[(int)ActionButtons.DefensiveVision] == InputLib.ButtonState.Down);

            if (!player.HasBall && !this.isFacingLocked)
            {
                if (this.isUnderneathHighKick || this.squareUpToBallCarrier || isDefensiveVisionPressed)
                {
                    if (player.CanMove)
                    {
                        this.isFacingLocked = true;
                    }
                }
            }

            if (this.isFacingLocked)
            {
                // With && binding tighter than ||, the lock is released when all three reasons
                // have ended, or at once if the player can no longer move.
                if (!this.isUnderneathHighKick && !this.squareUpToBallCarrier && !isDefensiveVisionPressed || !player.CanMove)
                {
                    this.isFacingLocked = false;
                }
            }

            // Updated every frame whether or not facing is locked, so MovePlayer always sees the
            // current trigger state.
            this.isInManualDVC = isDefensiveVisionPressed;
        }

        /// <summary>
        /// After this player has passed and the ball is in flight to a named catcher, the stick is
        /// read in the catcher's frame, so gestures made while the pass travels line up with the
        /// player about to receive it.
        /// </summary>
        private Vector3 GetPlayerRelativeFromCameraRelative(Vector3 cameraRelative, Player player)
        {
            Vector3 playerRelative = Vector3.zero;
            if (!player.Ball.IsHeld && player.Ball.PassInfo != null && player.Ball.PassedBy == player && player.Ball.PassInfo.IntendedCatcher != null)
            {
                playerRelative = player.Ball.PassInfo.IntendedCatcher.transform.InverseTransformDirection(cameraRelative);
            }
            else
            {
                playerRelative = player.transform.InverseTransformDirection(cameraRelative);
            }

            return playerRelative;
        }

        /// <summary>
        /// Returns Middle unless the squared length exceeds the threshold; otherwise the larger of
        /// the x and z parts picks the axis, with ties going to z. For example, (0.6, 0, 0.3) has a
        /// squared length of 0.45 and gives Middle at 0.5, while (0.8, 0, -0.3) gives 0.73 and |x|
        /// &gt; |z|, so Right.
        /// </summary>
        private Direction GetDirectionFromVector(Vector3 vector, float threshold)
        {
            Direction direction = Direction.Middle;
            if (vector.sqrMagnitude > threshold)
            {
                if (Mathf.Abs(vector.x) > Mathf.Abs(vector.z))
                {
                    direction = vector.x > 0 ? Direction.Right : Direction.Left;
                }
                else
                {
                    direction = vector.z > 0 ? Direction.Forward : Direction.Back;
                }
            }

            return direction;
        }

        /// <summary>
        /// Sequence for the advanced juke while the left trigger alone is held: centre the right
        /// stick, flick left or right to plant, then flick to the opposite side in time. Letting go
        /// of the input ends the sequence, failing it if a foot is still planted.
        /// </summary>
        private void CheckForAdvancedJukeInput(Player player, Vector3 rightStickPlayerRelative)
        {
            if (this.actionButtonStates[(int)ActionButtons.AdvancedJuke] == InputLib.ButtonState.Pressed || this.actionButtonStates[(int)ActionButtons.AdvancedJuke] == InputLib.ButtonState.Down)
            {
                Direction directionFromVector;
                switch (this.advancedJukeInputState)
                {
                    // The sequence only arms once the right stick is centred, so a stick already
                    // pushed when the trigger goes down does not start a plant.
                    case AdvancedJukeInputState.Invalid:
                        {
                            directionFromVector = this.GetDirectionFromVector(rightStickPlayerRelative, 0.5f);

                            if (directionFromVector == Direction.Middle)
                            {
                                this.advancedJukeInputState = AdvancedJukeInputState.Initialized;
                            }
                        }
                        break;
                    case AdvancedJukeInputState.Initialized:
                        {
                            directionFromVector = this.GetDirectionFromVector(rightStickPlayerRelative, 0.5f);

                            // A sideways flick plants the foot, records when and on which side,
                            // and blocks passing until the sequence ends.
                            if (directionFromVector == Direction.Left || directionFromVector == Direction.Right)
                            {
                                this.advancedJukeInputState = AdvancedJukeInputState.PlantingFoot;
                                this.advancedJukeFootPlanted = directionFromVector;
                                this.advancedJukeFootPlantTime = Time.time;
                                this.advancedJukeExitPlantTime = -1;
                                this.isPassAllowed = false;

                                // The juke call is the opposite of the planted side: a Left plant
                                // calls AdvancedJukeRight, a Right plant calls AdvancedJukeLeft.
                                if (directionFromVector == Direction.Left)
                                {
                                    player.AdvancedJukeRight();
                                }
                                else
                                {
                                    player.AdvancedJukeLeft();
                                }
                            }
                            else if (directionFromVector == Direction.Forward || directionFromVector == Direction.Back)
                            {
                                // can't advanced juke forward or backward, go to invalid state
                                this.advancedJukeInputState = AdvancedJukeInputState.Invalid;
                            }
                        }
                        break;
                    case AdvancedJukeInputState.PlantingFoot:
                        {
                            directionFromVector = this.GetDirectionFromVector(rightStickPlayerRelative, 0.5f);
                            // The plant times out after AdvancedJukeMaxTimeForPlant, whatever the
                            // stick is doing.
                            if (Time.time - this.advancedJukeFootPlantTime > SpecialMoveTunables.GetInstance().AdvancedJukeMaxTimeForPlant)
                            {
                                // failed to juke in time.  Reset the state and notify animator
                                player.FailAdvancedJuke();
                                this.advancedJukeInputState = AdvancedJukeInputState.Invalid;
                            }
                            else if (directionFromVector == Direction.Left || directionFromVector == Direction.Right)
                            {
                                // Holding the same side as the plant keeps waiting; only the
                                // opposite side continues the move.
                                if (directionFromVector != this.advancedJukeFootPlanted)
                                {
                                    // The elapsed plant time is passed on. For example, a plant at
                                    // 10.00 s and the opposite flick at 10.15 s pass 0.15.
                                    player.ContinueAdvancedJuke(Time.time - this.advancedJukeFootPlantTime);
                                    this.advancedJukeInputState = AdvancedJukeInputState.Juking;
                                }
                            }
                            else if (directionFromVector == Direction.Middle)
                            {
                                // Returning to centre starts a second clock on the first such
                                // frame; staying centred longer than
                                // AdvancedJukeMaxTimeBetweenInput fails the move.
                                if (this.advancedJukeExitPlantTime < 0)
                                {
                                    this.advancedJukeExitPlantTime = Time.time;
                                }
                                else if (Time.time - this.advancedJukeExitPlantTime > SpecialMoveTunables.GetInstance().AdvancedJukeMaxTimeBetweenInput)
                                {
                                    player.FailAdvancedJuke();
                                    this.advancedJukeInputState = AdvancedJukeInputState.Invalid;
                                }
                            }
                            else
                            {
                                // if not left or right, then Foward or Back, causes the move to fail
                                player.FailAdvancedJuke();
                                this.advancedJukeInputState = AdvancedJukeInputState.Invalid;
                            }
                        }
                        break;
                    case AdvancedJukeInputState.Juking:
                        {
                            // While the successful juke animation lasts, the state stays Juking so
                            // further flicks are ignored.
                            if (!player.SpecialMoveLogic.IsInSuccessfulAdvancedJukeState())
                            {
                                // the successful state has ended, reset state
                                this.advancedJukeInputState = AdvancedJukeInputState.Invalid;
                            }
                        }
                        break;
                    default:
                        this.advancedJukeInputState = AdvancedJukeInputState.Invalid;
                        break;
                }
            }
            else
            {
                // With the input released, a planted foot fails the move; any other step returns
                // to Invalid unless a successful juke is still playing.
                if (this.advancedJukeInputState == AdvancedJukeInputState.PlantingFoot)
                {
                    // button was released prematurely, fail the move
                    player.FailAdvancedJuke();
                    this.advancedJukeInputState = AdvancedJukeInputState.Invalid;
                }
                else if (!player.SpecialMoveLogic.IsInSuccessfulAdvancedJukeState())
                {
                    //button was released during a successful move, reset to invalid state
                    this.advancedJukeInputState = AdvancedJukeInputState.Invalid;
                }
            }
        }

        /// <summary>
        /// Restarts the cancel window, then starts the chosen move on the player. Unknown values,
        /// including None, do nothing.
        /// </summary>
        private void TriggerSpecialMove(Player player, UserController.SpecialMove specialMove)
        {
            this.specialMoveCancelTimer = 0.0f;
            switch (specialMove)
            {
                case UserController.SpecialMove.ArmBar:
                    player.ArmBar();
                    break;
                case UserController.SpecialMove.ShoulderCharge:
                    player.ShoulderCharge();
                    break;
                case UserController.SpecialMove.SpinLeft:
                    player.SpinLeft();
                    break;
                case UserController.SpecialMove.SpinRight:
                    player.SpinRight();
                    break;
                case UserController.SpecialMove.JukeLeft:
                    player.JukeLeft();
                    break;
                case UserController.SpecialMove.JukeRight:
                    player.JukeRight();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Cancels only during a special move and never while being tackled. Each move kind has its
        /// own cross-fade and time limit, with defaults for others. Within the limit, any buffered
        /// pass and queued actions are dropped, the behaviour ends, the animator fades back to
        /// movement and passing stays blocked until the pass trigger is free.
        /// </summary>
        private void CancelSpecialMove(Player player)
        {
            if (player.State == Player.PlayerState.SpecialMove && !player.TackleLogic.IsBeingTackled)
            {
                float fadeTime = SpecialMoveTunables.GetInstance().DefaultCrossFadeForCancel;
                float timeLimit = SpecialMoveTunables.GetInstance().DefaultTimeLimitForCancel;
                switch (player.SpecialMoveLogic.SpecialMoveTackleData.specialCase)
                {
                    case TackleAnimationData.SpecialCase.Spin:
                        fadeTime = SpecialMoveTunables.GetInstance().Spin.CrossFadeForCancel;
                        timeLimit = SpecialMoveTunables.GetInstance().Spin.TimeLimitForCancel;
                        break;
                    case TackleAnimationData.SpecialCase.SideStep:
                        fadeTime = SpecialMoveTunables.GetInstance().SideStep.CrossFadeForCancel;
                        timeLimit = SpecialMoveTunables.GetInstance().SideStep.TimeLimitForCancel;
                        break;
                    case TackleAnimationData.SpecialCase.Charge:
                        fadeTime = SpecialMoveTunables.GetInstance().ShoulderCharge.CrossFadeForCancel;
                        timeLimit = SpecialMoveTunables.GetInstance().ShoulderCharge.TimeLimitForCancel;
                        break;
                    case TackleAnimationData.SpecialCase.Bar:
                        fadeTime = SpecialMoveTunables.GetInstance().Handoff.CrossFadeForCancel;
                        timeLimit = SpecialMoveTunables.GetInstance().Handoff.TimeLimitForCancel;
                        break;
                    default:
                        break;
                }

                // A negative time limit means the move can be cancelled at any point. Otherwise
                // the cancel must come within that many seconds of the move starting.
                if (timeLimit < 0 || this.specialMoveCancelTimer <= timeLimit)
                {
                    this.ClearQueuedPass(player.Ball);
                    player.ClearActions();
                    player.BehaviourLogic.EndBehaviour();

                    player.Animator.CrossFadeAbsoluteTransition(PlayerAnimator.MovementState, fadeTime);
                    this.isPassAllowed = false;
                    this.specialMoveCancelTimer = 0.0f;
                }
            }
        }

        /// <summary>
        /// Drives the player from the left stick only when no behaviour node owns the player, or
        /// while a queued pass is being performed. Speed rises at most by the player's acceleration
        /// each frame but drops at once, and a facing lock scales speed and sets the facing
        /// separately.
        /// </summary>
        private void MovePlayer(Player player, Vector3 motion)
        {
            if (player.BehaviourLogic.CurrentBehaviourNode == null || player.PassCatchLogic.IsPerformingQueuedPass)
            {
                float deadZone = ControlTunables.GetInstance().GetLeftAnalogDeadZone();

                // Squared values are compared. For example, with a dead zone of 0.2, a stick
                // length of 0.15 gives 0.0225 < 0.04 and stops the player. With facing locked the
                // stop is skipped so the facing update below still runs.
                if (motion.sqrMagnitude < deadZone * deadZone && !this.isFacingLocked)
                {
                    player.MovementLogic.ForwardSpeed = 0;
                    player.MovementLogic.SideSpeed = 0;
                }
                else
                {
                    Vector3 cameraRelativeLeftStick = Camera.main.transform.TransformDirection(motion).Flattened();

                    float speed = 1.0f;
                    // With path finding on, the stick direction and a speed factor are adjusted
                    // around obstacles before being applied.
                    if (player.MovementLogic.PathFindingEnabled)
                    {
                        player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;
                        player.MovementLogic.SetupCollisionFlags();
                        player.MovementLogic.PathFinding.UpdateMoveVectorForObstacles(cameraRelativeLeftStick, out cameraRelativeLeftStick, out speed);
                    }

                    player.MovementLogic.MoveVector = cameraRelativeLeftStick;

                    // Target speed is the stick length times the path-finding factor times the
                    // player's maximum speed; for example, half deflection with a factor of 1 and
                    // a max of 8 gives 4.
                    float normalizedStickSpeed = speed * motion.magnitude * player.Attributes.GetMaxSpeed();

                    if (this.isFacingLocked)
                    {
                        float cachedSpeedBCFix = normalizedStickSpeed;
                        // Defensive vision runs at a scaled speed, with a separate scale while
                        // under a high kick.
                        float speedMultiplier = HumanTunables.GetInstance().DefensiveVisionMovementScalarDefault;

                        if (this.isUnderneathHighKick)
                        {
                            speedMultiplier = HumanTunables.GetInstance().DefensiveVisionMovementScalarForHighCatch;
                        }

                        cachedSpeedBCFix *= speedMultiplier;

                        if (player.HasBall)
                        {
                            // If the player carries the ball, then do not try and face any specific direction
                            player.TargetFacingDirectionRadians = player.FacingDirectionRadians;
                        }
                        else
                        {
                            // If no ball, then cache a direction to face. Need to store the value as a field for max pct change logic
                            if (this.isInManualDVC)
                            {
                                // Manual defensive vision faces straight along the goal direction,
                                // the vector (0, 0, TargetGoalDirection).
                                player.TargetFacingDirectionRadians = Util.GetAngleOfVector(new Vector3(0, 0, (float)player.TargetGoalDirection));
                            }
                            else
                            {
                                player.TargetFacingDirectionRadians = Util.GetAngleOfVector((player.Ball.Position - player.Position).Flattened());
                            }
                        }

                        // In DVC mode, limit the top speed of movement based on the speed multiplier.
                        if (cachedSpeedBCFix > player.MovementLogic.TotalSpeed)
                        {
                            // We're speeding up, accelerate to limited max.
                            float speedCalc = player.MovementLogic.GetModifiedAcceleration();

                            // Acceleration is capped per frame. For example, at a current speed of
                            // 3, an acceleration of 10 and a frame of 0.016 s, a request of 7
                            // becomes 3.16 this frame. Requests below the current speed pass
                            // through unchanged.
                            cachedSpeedBCFix = Mathf.Min(player.MovementLogic.TotalSpeed + speedCalc * player.DeltaTime, cachedSpeedBCFix);
                        }
                        player.MovementLogic.UpdateMoveSpeedsFreeMovement(cachedSpeedBCFix);
                    }
                    else
                    {
                        float cachedSpeedBCFix = normalizedStickSpeed;
                        if (cachedSpeedBCFix > player.MovementLogic.TotalSpeed)
                        {
                            // No acceleration cap out of DVC anymore, upper limit here is to maintain sprint.
                            float speedCalc = player.MovementLogic.GetModifiedAcceleration();

                            // We're speeding up, accelerate to max/sprint.
                            cachedSpeedBCFix = Mathf.Min(player.MovementLogic.TotalSpeed + speedCalc * player.DeltaTime, cachedSpeedBCFix);
                        }
                        // Without a facing lock the forward-movement update is used, so the player
                        // turns to run along the stick.
                        player.MovementLogic.UpdateMoveSpeedsForwardMovement(cachedSpeedBCFix);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the hold time to a pass type with two thresholds. For example, with thresholds of
        /// 0.2 and 0.5 seconds, a 0.15 s hold gives Short, 0.3 s Long and 0.7 s DoubleLong.
        /// </summary>
        private void SetPassTypeFromTriggerHoldLength()
        {
            if (this.passTimer <= PassTunables.GetInstance().ShortPassHoldTriggerTimeThreshold)
            {
                this.passType = PassCatchLogic.PassType.Short;
            }
            else if (this.passTimer > PassTunables.GetInstance().ShortPassHoldTriggerTimeThreshold && this.passTimer <= PassTunables.GetInstance().LongPassHoldTriggerTimeThreshold)
            {
                this.passType = PassCatchLogic.PassType.Long;
            }
            else if (this.passTimer > PassTunables.GetInstance().LongPassHoldTriggerTimeThreshold)
            {
                this.passType = PassCatchLogic.PassType.DoubleLong;
            }
        }

        /// <summary>
        /// Starts a pass charge or buffers a follow-up pass. Buttons are read in a fixed priority:
        /// short pass, pass, dummy pass, then the classic right and left triggers. A held button
        /// starts a charge when the player has the ball, or queues a pass when canQueuePass allows;
        /// no pass button resets the pass type and timer.
        /// </summary>
        private void CheckForPass(Player player, bool canQueuePass)
        {
            bool queuePass = false;
            Vector3 passPower = Vector3.zero;
            // A facing lock or an active juke or cancel block discards pass input entirely.
            if (this.isFacingLocked || !this.isPassAllowed)
            {
                this.ResetPassing();
            }
            else if (this.actionButtonStates[(int)ActionButtons.ShortPass] == InputLib.ButtonState.Down || this.actionButtonStates[(int)ActionButtons.ShortPass] == InputLib.ButtonState.Pressed)
            {
                // During a queued pass the player already has the ball but must not start a new
                // charge, so the press falls through to the queuing branch.
                if (player.HasBall && !player.PassCatchLogic.IsPerformingQueuedPass)
                {
                    this.passState = PassState.ChargingChistera;
                    this.UpdatePassDirection(player);
                }
                else if (canQueuePass)
                {
                    // A queued chistera or directional pass carries the right stick direction; the
                    // classic buttons below queue a zero vector and a fixed side instead.
                    this.passType = PassCatchLogic.PassType.Chistera;
                    passPower = this.rightStickCameraRelative.normalized;
                    queuePass = true;
                }
            }

            else if (this.actionButtonStates[(int)ActionButtons.Pass] == InputLib.ButtonState.Down || this.actionButtonStates[(int)ActionButtons.Pass] == InputLib.ButtonState.Pressed)
            {
                // if player has ball and player is not autopassing, then charge a pass.  otherwise queue the pass
                if (player.HasBall && !player.PassCatchLogic.IsPerformingQueuedPass)
                {
                    this.UpdatePassDirection(player);
                    this.passState = PassState.ChargingPass;
                }
                else if (canQueuePass)
                {
                    this.passType = PassCatchLogic.PassType.Short;
                    passPower = this.rightStickCameraRelative.normalized;
                    queuePass = true;
                }
            }
            // Dummy Pass
            else if (this.actionButtonStates[(int)ActionButtons.DummyPass] == InputLib.ButtonState.Down || this.actionButtonStates[(int)ActionButtons.DummyPass] == InputLib.ButtonState.Pressed)
            {
                // Dummy passes are refused while being tackled.
                if (player.HasBall || canQueuePass)
                {
                    // Player is not able to dummy pass while being tackled.
                    if (!player.TackleLogic.IsBeingTackled)
                    {
                        this.passState = PassState.ChargingDummyPass;
                        this.UpdatePassDirection(player);
                    }
                }
            }
            // old Passing control scheme for right hand button scheme
            else if (this.actionButtonStates[(int)ActionButtons.ClassicPassRight] == InputLib.ButtonState.Down || this.actionButtonStates[(int)ActionButtons.ClassicPassRight] == InputLib.ButtonState.Pressed)
            {
                // if player has ball and player is not autopassing, then charge a pass.  otherwise queue the pass
                if (player.HasBall && !player.PassCatchLogic.IsPerformingQueuedPass)
                {
                    // The classic triggers fix the side directly: right trigger passes right, left
                    // trigger passes left.
                    this.passDirection = PassCatchLogic.PassDirection.Right;
                    this.passState = PassState.ChargingPass;
                }
                else if (canQueuePass)
                {
                    this.passDirection = PassCatchLogic.PassDirection.Right;
                    this.passType = PassCatchLogic.PassType.Short;
                    passPower = Vector3.zero;
                    queuePass = true;
                }
            }
            // old Passing control scheme for left hand button scheme
            else if (this.actionButtonStates[(int)ActionButtons.ClassicPassLeft] == InputLib.ButtonState.Down || this.actionButtonStates[(int)ActionButtons.ClassicPassLeft] == InputLib.ButtonState.Pressed)
            {
                // if player has ball and player is not autopassing, then charge a pass.  otherwise queue the pass
                if (player.HasBall && !player.PassCatchLogic.IsPerformingQueuedPass)
                {
                    this.passDirection = PassCatchLogic.PassDirection.Left;
                    this.passState = PassState.ChargingPass;
                }
                else if (canQueuePass)
                {
                    this.passDirection = PassCatchLogic.PassDirection.Left;
                    this.passType = PassCatchLogic.PassType.Short;
                    passPower = Vector3.zero;
                    queuePass = true;
                }
            }
            else
            {
                this.ResetPassing();
            }

            // Queuing needs pass info on the ball in flight. New queue info is created once;
            // existing info that is not yet queued is filled in, and info already queued is left
            // unchanged.
            if (queuePass && player.Ball.PassInfo != null)
            {
                if (player.Ball.PassInfo.QueuedInfo == null)
                {
                    // Calculate pass direction if it has not been cached
                    if (this.passDirection == PassCatchLogic.PassDirection.None)
                    {
                        this.UpdatePassDirection(player);

                        // can only happen here if no input was registered
                        if (this.passDirection == PassCatchLogic.PassDirection.None)
                        {
                            this.passDirection = PassCatchLogic.PassDirection.Right;
                        }
                    }
                    // A queued pass replaces any queued special move, and passState is set so the
                    // next handler treats it as a charging pass or chistera.
                    player.Ball.PassInfo.QueuedInfo = new QueuedInfo
                    {
                        IsPassQueued = true,
                        RightStick = passPower,
                        PassDirection = this.passDirection,
                        PassType = this.passType,
                        OffTheBallInfo = this.offTheBallInfo
                    };
                    this.userController.QueuedSpecialMove = UserController.SpecialMove.None;
                    this.passState = this.passType == PassCatchLogic.PassType.Chistera ? PassState.ChargingChistera : PassState.ChargingPass;
                }
                else if (!player.Ball.PassInfo.QueuedInfo.IsPassQueued)
                {
                    player.Ball.PassInfo.QueuedInfo.IsPassQueued = true;
                    player.Ball.PassInfo.QueuedInfo.RightStick = passPower;
                    player.Ball.PassInfo.QueuedInfo.PassDirection = this.passDirection;
                    player.Ball.PassInfo.QueuedInfo.PassType = this.passType;
                    player.Ball.PassInfo.QueuedInfo.OffTheBallInfo = this.offTheBallInfo;
                    this.userController.QueuedSpecialMove = UserController.SpecialMove.None;
                    this.passState = this.passType == PassCatchLogic.PassType.Chistera ? PassState.ChargingChistera : PassState.ChargingPass;
                }
            }
        }

        /// <summary>
        /// Creates the off-the-ball request on first use, then records each frame whether its
        /// button is held and which controller made the request.
        /// </summary>
        private void UpdateOffTheBallInfo()
        {
            if (this.offTheBallInfo == null)
            {
                this.offTheBallInfo = new OffTheBallInfo();
            }

            this.offTheBallInfo.IsOffTheBallRequested = (this.actionButtonStates[(int)ActionButtons.OffTheBall] == InputLib.ButtonState.Pressed
                                                         || this.actionButtonStates[(int)ActionButtons.OffTheBall] == InputLib.ButtonState.Down);

            this.offTheBallInfo.InitiatedByControllerId = this.userController.Id;
        }

        /// <summary>
        /// Advances the pass charge once per frame. Holding the charging button refines pass type
        /// and direction; releasing it throws, which moves passState to Passing. Passing ends,
        /// returning to Invalid, once the animator has left masked passing and is not heading back
        /// into it.
        /// </summary>
        private void UpdatePass(Player player)
        {
            // The hold timer runs in every pass state, including Passing.
            this.passTimer += Time.deltaTime;
            switch (this.passState)
            {
                case PassState.ChargingDummyPass:
                    {
                        // Dummy passes have a single type, so holding only keeps the side up to
                        // date.
                        if (this.actionButtonStates[(int)ActionButtons.DummyPass] == InputLib.ButtonState.Down || this.actionButtonStates[(int)ActionButtons.DummyPass] == InputLib.ButtonState.Pressed)
                        {
                            this.passType = PassCatchLogic.PassType.Dummy;
                            this.UpdatePassDirection(player);
                        }
                        else
                        {
                            this.TriggerDummyPass(player);
                            this.passState = PassState.Passing;
                            player.Team.DirectionIndicator.SetEnabled(false);
                        }
                    }
                    break;
                case PassState.ChargingPass:
                    {
                        // In the classic scheme the release of the trigger that started the pass
                        // throws it. Pressing the other trigger while charging turns the pass into
                        // a dummy toward the original side.
                        if (this.isUsingClassicPassing)
                        {
                            bool releasedPass = false;
                            bool chargeDummy = false;
                            if (this.passDirection == PassCatchLogic.PassDirection.Left)
                            {
                                // Up is the release frame and Released is idle, so a release
                                // missed on its first frame still throws on the next.
                                releasedPass = this.actionButtonStates[(int)ActionButtons.ClassicPassLeft] == InputLib.ButtonState.Up || this.actionButtonStates[(int)ActionButtons.ClassicPassLeft] == InputLib.ButtonState.Released;
                                chargeDummy = this.actionButtonStates[(int)ActionButtons.ClassicPassRight] == InputLib.ButtonState.Down || this.actionButtonStates[(int)ActionButtons.ClassicPassRight] == InputLib.ButtonState.Pressed;
                            }
                            else
                            {
                                releasedPass = this.actionButtonStates[(int)ActionButtons.ClassicPassRight] == InputLib.ButtonState.Up || this.actionButtonStates[(int)ActionButtons.ClassicPassRight] == InputLib.ButtonState.Released;
                                chargeDummy = this.actionButtonStates[(int)ActionButtons.ClassicPassLeft] == InputLib.ButtonState.Down || this.actionButtonStates[(int)ActionButtons.ClassicPassLeft] == InputLib.ButtonState.Pressed;
                            }

                            if (releasedPass)
                            {
                                this.TriggerPass(player);
                                this.passState = PassState.Passing;
                                player.Team.DirectionIndicator.SetEnabled(false);
                            }
                            else if (chargeDummy)
                            {
                                this.passType = PassCatchLogic.PassType.Dummy;

                                this.TriggerDummyPass(player);

                                this.passState = PassState.Passing;
                                player.Team.DirectionIndicator.SetEnabled(false);
                            }
                            else
                            {
                                // While neither trigger changes, the hold time keeps upgrading the
                                // pass type.
                                this.SetPassTypeFromTriggerHoldLength();
                            }
                        }
                        else
                        {
                            // The directional scheme refreshes type, side and target every frame
                            // of the hold, so the throw uses the state at release.
                            if (this.actionButtonStates[(int)ActionButtons.Pass] == InputLib.ButtonState.Down || this.actionButtonStates[(int)ActionButtons.Pass] == InputLib.ButtonState.Pressed)
                            {
                                this.SetPassTypeFromTriggerHoldLength();
                                this.UpdatePassDirection(player);
                                this.UpdateDirectionalPassing(player);
                            }
                            else
                            {
                                this.TriggerPass(player);
                                this.passState = PassState.Passing;
                                player.Team.DirectionIndicator.SetEnabled(false);
                            }
                        }
                    }
                    break;
                // A chistera is charged with the short pass button and thrown on release through
                // the normal pass path.
                case PassState.ChargingChistera:
                    {
                        if (this.actionButtonStates[(int)ActionButtons.ShortPass] == InputLib.ButtonState.Down || this.actionButtonStates[(int)ActionButtons.ShortPass] == InputLib.ButtonState.Pressed)
                        {
                            this.passType = PassCatchLogic.PassType.Chistera;
                            this.UpdatePassDirection(player);
                        }
                        else
                        {
                            // Chistera pass trigger the same as Normal player, Off-the ball flag is handled differently downstream.
                            this.TriggerPass(player);

                            this.passState = PassState.Passing;
                            player.Team.DirectionIndicator.SetEnabled(false);
                        }
                    }
                    break;
                case PassState.Passing:
                {
                    // Both the masked passing state and any transition into it keep passState at
                    // Passing, so the controller does not leave the Passing state while the throw
                    // animation is still starting.
                    if(!player.Animator.IsInMaskedPassingState() && !player.Animator.IsTransitioningToMaskedPassingState())
                    {
                        this.passState = PassState.Invalid;
                    }
                }
                    break;
                case PassState.Invalid:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Plays a dummy only if the player has the ball, is not in a queued pass or a tackle, and
        /// the pass type is Dummy. During a special move the dummy is queued for after the move
        /// toward the closest short-pass candidate on the chosen side; if none is in range no dummy
        /// is queued.
        /// </summary>
        private void TriggerDummyPass(Player player)
        {
            if (player.HasBall && !player.PassCatchLogic.IsPerformingQueuedPass && !player.TackleLogic.IsBeingTackled && this.passType == PassCatchLogic.PassType.Dummy)
            {
                if (player.State == Player.PlayerState.SpecialMove)
                {
                    Player closestPlayer = null;
                    if (player.PassCatchLogic.CanPassRadius(PassCatchLogic.PassType.Short, this.passDirection, ref closestPlayer))
                    {
                        this.SetActionAfterSpecialMove(player, new PlayerAction(player.PassCatchLogic.DummyPass(closestPlayer),
                                               (Player plyr) =>
                                               {
                                                   plyr.PassCatchLogic.FinishDummyPassing();
                                               }));
                    }
                }
                else
                {
                    player.PassCatchLogic.DummyPass(this.passType, this.passDirection);
                }
            }
        }

        /// <summary>
        /// Throws the charged pass. Neither None nor Dummy passes, the ball must be held and a
        /// queued pass must not be running. With the right stick active in the directional scheme a
        /// chosen receiver is targeted; otherwise the ball is passed by type and side with no named
        /// receiver. Tackled players pass only when an offload is possible.
        /// </summary>
        private void TriggerPass(Player player)
        {
            if (player.HasBall && !player.PassCatchLogic.IsPerformingQueuedPass && this.passType != PassCatchLogic.PassType.None && this.passType != PassCatchLogic.PassType.Dummy)
            {
                // After a lineout, a scrum-half pushing the left stick toward the attacking end
                // passes while facing that position.
                bool shouldFacePosition = player.State == Player.PlayerState.PostLineoutScrumHalf && this.isLeftStickActive && Mathf.Sign(this.leftStickCameraRelative.normalized.z) == player.TargetGoalDirection;

                if (this.isRightStickActive && !this.isUsingClassicPassing)
                {
                    Player receiver = player.PassCatchLogic.ChooseDirectionalPassTarget(this.rightStickCameraRelative.normalized, this.passType);

                    if (receiver != null)
                    {
                        // The side is recomputed from the final receiver with the same sign rule
                        // as UpdateDirectionalPassing. If no receiver is found for the stick
                        // direction, this call makes no pass.
                        this.passDirection = (receiver.Position.x - player.Position.x) * player.TargetGoalDirection >= 0 ? PassCatchLogic.PassDirection.Right : PassCatchLogic.PassDirection.Left;

                        // Retrieve pass target from passline with directional passing if IsStillInPassline and DirectionalIsEnabled and isRightStickActive.
                        if (this.passType == PassCatchLogic.PassType.Long || this.passType == PassCatchLogic.PassType.DoubleLong)
                        {
                            // Check that target is still in passline
                            if (player.Team.Passline.IsInPassline(receiver))
                            {
                                Player passOption = null;
                                // A long pass to a receiver still in the passline may be
                                // redirected to the pass option CanPassRadius finds for that type
                                // and side.
                                if (player.PassCatchLogic.CanPassRadius(this.passType, this.passDirection, ref passOption) && passOption != null)
                                {
                                    receiver = passOption;
                                }
                            }
                        }

                        if (!player.TackleLogic.IsBeingTackled)
                        {
                            // A chistera whose receiver lies outside the chistera cone is thrown
                            // to nobody.
                            if (this.passType == PassCatchLogic.PassType.Chistera && !player.PassCatchLogic.IsTargetInConeForChistera(receiver))
                            {
                                this.SetActionAfterSpecialMove(player, player.PassCatchLogic.PassBallToNobody(this.passType, this.passDirection));
                            }
                            else
                            {
                                this.SetActionAfterSpecialMove(player, player.PassCatchLogic.PassBallAction(receiver, this.passType, this.passDirection, shouldFacePosition, true, this.offTheBallInfo));
                            }
                        }
                        else if (player.TackleLogic.CanOffloadPass())
                        {
                            // An offload is set up and triggered at once, and the player is told
                            // to watch for the moment to release the ball during the tackle.
                            FormationType formType = player.PassCatchLogic.GetFormationTypeFromPassType(this.passType);
                            player.PassCatchLogic.SetupPass(receiver, formType, this.passDirection, shouldFacePosition, true, receiver.Position, this.passType, this.offTheBallInfo);
                            player.PassCatchLogic.TriggerPass();
                            player.ListenForShouldReleaseBall = true;
                        }
                    }
                }
                else if (!this.isLeftStickActive)
                {
                    // no input for direction, pass ball without input and no target receiver
                    if (!player.TackleLogic.IsBeingTackled)
                    {
                        // With no stick input the pass relies wholly on the stored type and side,
                        // with no target receiver.
                        player.PassCatchLogic.PassBall(this.passType, this.passDirection, shouldFacePosition, false, this.offTheBallInfo);
                    }
                    else if (player.TackleLogic.CanOffloadPass())
                    {
                        player.PassCatchLogic.PassBall(this.passType, this.passDirection, shouldFacePosition, false, this.offTheBallInfo);
                    }
                }
                else
                {
                    // if not have an active right stick we should calculate the throw vector, but pass is still cardinal based
                    if (!player.TackleLogic.IsBeingTackled)
                    {
                        player.PassCatchLogic.PassBall(this.passType, this.passDirection, shouldFacePosition, false, this.offTheBallInfo);
                    }
                    else if (player.TackleLogic.CanOffloadPass())
                    {
                        player.PassCatchLogic.PassBall(this.passType, this.passDirection, shouldFacePosition, false, this.offTheBallInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the pass side from the left stick's sideways part, measured against the team's
        /// attacking direction. For example, with TargetDirection -1 and stick x 0.7 the product is
        /// -0.7, giving Left. With no sideways input, the player's forward x sets the side, ties
        /// going Right.
        /// </summary>
        private void UpdatePassDirection(Player player)
        {
            float forwardX = player.Forward.x;
            int TargetDirection = player.Team.TargetDirection;

            Vector3 normalizedLeftStickCameraRelative = this.leftStickCameraRelative.normalized;

            if (normalizedLeftStickCameraRelative.x * TargetDirection < 0)
            {
                this.passDirection = PassCatchLogic.PassDirection.Left;
            }
            else if (normalizedLeftStickCameraRelative.x * TargetDirection > 0)
            {
                this.passDirection = PassCatchLogic.PassDirection.Right;
            }
            else if (forwardX * TargetDirection >= 0)
            {
                this.passDirection = PassCatchLogic.PassDirection.Right;
            }
            else
            {
                this.passDirection = PassCatchLogic.PassDirection.Left;
            }
        }

        /// <summary>
        /// Loads the velocity range for a kick type into kickData and restarts the power meter
        /// baseline. The live velocity then starts at the weakest end of the range, ready for
        /// UpdateKick to charge toward the strongest.
        /// </summary>
        private void SetupKick(Player player, Kicking.KickType kickType)
        {
            if (GameManager.GetInstance().UseWindOpenPlay())
            {
                switch (kickType)
                {
                    case Kicking.KickType.Punt:
                        this.kickData.endVelocity = BallTunables.GetInstance().PuntVelocity;
                        this.kickData.endAngularVelocity = BallTunables.GetInstance().PuntAngularVelocity;
                        this.kickData.startVelocity = BallTunables.GetInstance().MinPuntVelocity;
                        this.kickData.startAngularVelocity = BallTunables.GetInstance().MinPuntAngularVelocity;
                        this.kickData.rotation = BallTunables.GetInstance().PuntRotation;

                        // Restoring the float.MinValue marker makes UpdateKick take a new maximum
                        // on this kick's first charge frame.
                        this.maxKickPower = float.MinValue;
                        this.deltaKickPower = float.MinValue;

                        break;
                    case Kicking.KickType.UpUnder:
                        this.kickData.endVelocity = BallTunables.GetInstance().UpUnderVelocity;
                        this.kickData.endAngularVelocity = BallTunables.GetInstance().UpUnderAngularVelocity;
                        this.kickData.startVelocity = BallTunables.GetInstance().MinUpUnderVelocity;
                        this.kickData.startAngularVelocity = BallTunables.GetInstance().MinUpUnderAngularVelocity;
                        this.kickData.rotation = BallTunables.GetInstance().UpUnderRotation;

                        this.maxKickPower = float.MinValue;
                        this.deltaKickPower = float.MinValue;

                        break;
                    case Kicking.KickType.Grubber:
                        this.kickData.endVelocity = BallTunables.GetInstance().GrubberHardVelocity;
                        this.kickData.endAngularVelocity = BallTunables.GetInstance().GrubberHardAngularVelocity;
                        this.kickData.startVelocity = BallTunables.GetInstance().GrubberLightVelocity;
                        this.kickData.startAngularVelocity = BallTunables.GetInstance().GrubberLightAngularVelocity;
                        this.kickData.rotation = BallTunables.GetInstance().GrubberRotation;
                    
                        this.maxKickPower = float.MinValue;
                        this.deltaKickPower = float.MinValue;

                        break;
                    case Kicking.KickType.DropGoal:
                        this.kickData.endVelocity = BallTunables.GetInstance().DropGoalKickVelocity;
                        this.kickData.endAngularVelocity = BallTunables.GetInstance().DropGoalAngularVelocity;
                        this.kickData.startVelocity = BallTunables.GetInstance().MinDropGoalKickVelocity;
                        this.kickData.startAngularVelocity = BallTunables.GetInstance().MinDropGoalAngularVelocity;
                        this.kickData.rotation = BallTunables.GetInstance().DropGoalRotation;

                        this.maxKickPower = float.MinValue;
                        this.deltaKickPower = float.MinValue;

                        break;
                    // Any other type, such as Chip or None, marks the kick Invalid and leaves the
                    // previous range in place.
                    default:
                        this.kickState = KickState.Invalid;
                        break;
                }
            }
            else
            {
                switch (kickType)
                {
                    case Kicking.KickType.DropGoal:
                        this.kickData.endVelocity = BallTunables.GetInstance().DropGoalKickVelocityNoWind;
                        this.kickData.endAngularVelocity = BallTunables.GetInstance().DropGoalAngularVelocity;
                        this.kickData.startVelocity = BallTunables.GetInstance().MinDropGoalKickVelocityNoWind;
                        this.kickData.startAngularVelocity = BallTunables.GetInstance().MinDropGoalAngularVelocity;
                        this.kickData.rotation = BallTunables.GetInstance().DropGoalRotation;

                        this.maxKickPower = float.MinValue;
                        this.deltaKickPower = float.MinValue;

                        break;
                    case Kicking.KickType.Punt:
                        this.kickData.endVelocity = BallTunables.GetInstance().PuntVelocityNoWind;
                        this.kickData.endAngularVelocity = BallTunables.GetInstance().PuntAngularVelocity;
                        this.kickData.startVelocity = BallTunables.GetInstance().MinPuntVelocityNoWind;
                        this.kickData.startAngularVelocity = BallTunables.GetInstance().MinPuntAngularVelocity;
                        this.kickData.rotation = BallTunables.GetInstance().PuntRotation;

                        this.maxKickPower = float.MinValue;
                        this.deltaKickPower = float.MinValue;

                        break;
                    case Kicking.KickType.UpUnder:
                        this.kickData.endVelocity = BallTunables.GetInstance().UpUnderVelocityNoWind;
                        this.kickData.endAngularVelocity = BallTunables.GetInstance().UpUnderAngularVelocity;
                        this.kickData.startVelocity = BallTunables.GetInstance().MinUpUnderVelocityNoWind;
                        this.kickData.startAngularVelocity = BallTunables.GetInstance().MinUpUnderAngularVelocity;
                        this.kickData.rotation = BallTunables.GetInstance().UpUnderRotation;

                        this.maxKickPower = float.MinValue;
                        this.deltaKickPower = float.MinValue;

                        break;
                    case Kicking.KickType.Grubber:
                        this.kickData.endVelocity = BallTunables.GetInstance().GrubberHardVelocityNoWind;
                        this.kickData.endAngularVelocity = BallTunables.GetInstance().GrubberHardAngularVelocity;
                        this.kickData.startVelocity = BallTunables.GetInstance().GrubberLightVelocityNoWind;
                        this.kickData.startAngularVelocity = BallTunables.GetInstance().GrubberLightAngularVelocity;
                        this.kickData.rotation = BallTunables.GetInstance().GrubberRotation;
                    
                        this.maxKickPower = float.MinValue;
                        this.deltaKickPower = float.MinValue;

                        break;
                    default:
                        this.kickState = KickState.Invalid;
                        break;
                }
            }

            // Charging always starts from the start values, whichever branch ran.
            this.kickData.velocity = this.kickData.startVelocity;
            this.kickData.angularVelocity = this.kickData.startAngularVelocity;
        }
        /// <summary>
        /// Returns kick data to chip defaults with no kick type, clears the charge timer and rate,
        /// and marks the kick Invalid. The Kicking handler reads Invalid as its cue to return to
        /// OffBall.
        /// </summary>
        private void ResetKicking(Player player)
        {
            this.kickState = KickState.Invalid;

            if (GameManager.GetInstance().UseWindOpenPlay())
            {
                this.kickData.startVelocity = BallTunables.GetInstance().ChipKickVelocity;
            }
            else
            {
                this.kickData.startVelocity = BallTunables.GetInstance().ChipKickVelocityNoWind;
            }

            this.kickData.startAngularVelocity = BallTunables.GetInstance().ChipKickAngularVelocity;
            this.kickData.rotation = BallTunables.GetInstance().ChipKickRotation;
            this.kickData.velocity = this.kickData.startVelocity;
            this.kickData.angularVelocity = this.kickData.startAngularVelocity;

            this.kickData.kickType = Kicking.KickType.None;

            this.kickChangeRate = 0f;
            this.kickTimer = 0f;
        }

        private void ResetPassing()
        {
            this.passTimer = 0;
            this.passType = PassCatchLogic.PassType.None;
        }

        /// <summary>
        /// BallKicked is a global event. The pad vibrates only when this controller is enabled and
        /// the kicker is its own human player, but kick state is reset for every kick, by anyone.
        /// </summary>
        private void OnBallKicked(GameEvents.BallKicked data)
        {
            if (this.Enabled)
            {
                Player player = data.KickingPlayer;
                if (player != null && this.userController != null && this.userController.Player != null
                    && ReferenceEquals(player, this.userController.Player) && player.IsHuman)
                {
                    this.userController.VibrationManager.Vibrate(VibrationManager.VibrationType.Kick);
                }
            }
            this.ResetKicking(data.KickingPlayer);
        }
        /// <summary>
        /// Appends a changed right-stick direction to the history and matches the tail against
        /// gestures. A quarter-turn rotation through four directions spins left or right; a flick
        /// out from Middle and back to Middle gives arm bar, shoulder charge or a juke by flick
        /// direction. A ball carrier free to act performs the move at once; an intended catcher
        /// queues it for after the catch and drops any buffered pass.
        /// </summary>
        private void HandleSpecialMoves(Player player, Direction current, bool isFreeToPerformAction)
        {
            // Repeats of the same direction are ignored, so holding the stick in one place adds
            // one entry and the timeout clock only restarts on real changes.
            if (this.rightStickHistory.Count == 0 || current != this.rightStickHistory[this.rightStickHistory.Count - 1])
            {
                this.rightStickHistory.Add(current);
                this.lastRightStickChange = Time.time;

                if (player.State == Player.PlayerState.Free && player.Ball.IsHeld && ReferenceEquals(player.Ball.HoldingPlayer, player) && isFreeToPerformAction && player.CanMove)
                {
                    // Spins are checked first on the last four entries. For example, Middle, Left,
                    // Forward, Right, Back gives a tail of Left, Forward, Right, Back and triggers
                    // SpinLeft.
                    if (this.rightStickHistory.Count > 3)
                    {
                        // get the last four elements from the list
                        List<Direction> lastFour = this.rightStickHistory.GetRange(this.rightStickHistory.Count - 4, 4);
                        // L F R B, F R B L, R B L F, B L F R
                        if ((lastFour[0] == Direction.Left && lastFour[1] == Direction.Forward && lastFour[2] == Direction.Right) || (lastFour[0] == Direction.Forward && lastFour[1] == Direction.Right && lastFour[2] == Direction.Back) ||
                            (lastFour[0] == Direction.Right && lastFour[1] == Direction.Back && lastFour[2] == Direction.Left && lastFour[3] == Direction.Forward) || (lastFour[0] == Direction.Back && lastFour[1] == Direction.Left && lastFour[2] == Direction.Forward && lastFour[3] == Direction.Right))
                        {
                            this.TriggerSpecialMove(player, UserController.SpecialMove.SpinLeft);
                        }
                        // R F L B, F L B R, L B R F, B R F L
                        else if ((lastFour[0] == Direction.Right && lastFour[1] == Direction.Forward && lastFour[2] == Direction.Left) || (lastFour[0] == Direction.Forward && lastFour[1] == Direction.Left && lastFour[2] == Direction.Back) ||
                                 (lastFour[0] == Direction.Left && lastFour[1] == Direction.Back && lastFour[2] == Direction.Right && lastFour[3] == Direction.Forward) || (lastFour[0] == Direction.Back && lastFour[1] == Direction.Right && lastFour[2] == Direction.Forward && lastFour[3] == Direction.Left))
                        {
                            this.TriggerSpecialMove(player, UserController.SpecialMove.SpinRight);
                        }
                    }
                    else if (this.rightStickHistory.Count > 2)
                    {
                        // get the last three elements from the list
                        List<Direction> lastThree = this.rightStickHistory.GetRange(this.rightStickHistory.Count - 3, 3);
                        // Reached only when the history holds exactly three entries, which is why
                        // CheckForSpecialMove cuts the history back to a single Middle after each
                        // return to centre. For example, Middle, Back, Middle gives ArmBar.
                        if (lastThree[0] == Direction.Middle && lastThree[1] == Direction.Back && lastThree[2] == Direction.Middle)
                        {
                            this.TriggerSpecialMove(player, UserController.SpecialMove.ArmBar);
                        }
                        else if (lastThree[0] == Direction.Middle && lastThree[1] == Direction.Forward && lastThree[2] == Direction.Middle)
                        {
                            this.TriggerSpecialMove(player, UserController.SpecialMove.ShoulderCharge);
                        }
                        else if (lastThree[0] == Direction.Middle && lastThree[1] == Direction.Left && lastThree[2] == Direction.Middle)
                        {
                            this.TriggerSpecialMove(player, UserController.SpecialMove.JukeLeft);
                        }
                        else if (lastThree[0] == Direction.Middle && lastThree[1] == Direction.Right && lastThree[2] == Direction.Middle)
                        {
                            this.TriggerSpecialMove(player, UserController.SpecialMove.JukeRight);
                        }
                    }
                }
                else if (player.Ball.PassInfo != null && ReferenceEquals(player.Ball.PassInfo.IntendedCatcher, player))
                {
                    // The same patterns as above, but the move is stored on the user controller
                    // and fired later by CheckForSpecialMove once this player holds the ball.
                    if (this.rightStickHistory.Count > 3)
                    {
                        // get the last four elements from the list
                        List<Direction> lastFour = this.rightStickHistory.GetRange(this.rightStickHistory.Count - 4, 4);
                        // L F R B, F R B L, R B L F, B L F R
                        if ((lastFour[0] == Direction.Left && lastFour[1] == Direction.Forward && lastFour[2] == Direction.Right) || (lastFour[0] == Direction.Forward && lastFour[1] == Direction.Right && lastFour[2] == Direction.Back) ||
                            (lastFour[0] == Direction.Right && lastFour[1] == Direction.Back && lastFour[2] == Direction.Left && lastFour[3] == Direction.Forward) || (lastFour[0] == Direction.Back && lastFour[1] == Direction.Left && lastFour[2] == Direction.Forward && lastFour[3] == Direction.Right))
                        {
                            // Queuing a special move removes the buffered pass so the two do not
                            // both fire after the catch.
                            this.userController.QueuedSpecialMove = UserController.SpecialMove.SpinLeft;
                            this.ClearQueuedPass(player.Ball);
                        }
                        // R F L B, F L B R, L B R F, B R F L
                        else if ((lastFour[0] == Direction.Right && lastFour[1] == Direction.Forward && lastFour[2] == Direction.Left) || (lastFour[0] == Direction.Forward && lastFour[1] == Direction.Left && lastFour[2] == Direction.Back) ||
                                 (lastFour[0] == Direction.Left && lastFour[1] == Direction.Back && lastFour[2] == Direction.Right && lastFour[3] == Direction.Forward) || (lastFour[0] == Direction.Back && lastFour[1] == Direction.Right && lastFour[2] == Direction.Forward && lastFour[3] == Direction.Left))
                        {
                            this.userController.QueuedSpecialMove = UserController.SpecialMove.SpinRight;
                            this.ClearQueuedPass(player.Ball);
                        }
                    }
                    else if (this.rightStickHistory.Count > 2)
                    {
                        // get the last three elements from the list
                        List<Direction> lastThree = this.rightStickHistory.GetRange(this.rightStickHistory.Count - 3, 3);
                        if (lastThree[0] == Direction.Middle && lastThree[1] == Direction.Back && lastThree[2] == Direction.Middle)
                        {
                            this.userController.QueuedSpecialMove = UserController.SpecialMove.ArmBar;
                            this.ClearQueuedPass(player.Ball);
                        }
                        else if (lastThree[0] == Direction.Middle && lastThree[1] == Direction.Forward && lastThree[2] == Direction.Middle)
                        {
                            this.userController.QueuedSpecialMove = UserController.SpecialMove.ShoulderCharge;
                            this.ClearQueuedPass(player.Ball);
                        }
                        else if (lastThree[0] == Direction.Middle && lastThree[1] == Direction.Left && lastThree[2] == Direction.Middle)
                        {
                            this.userController.QueuedSpecialMove = UserController.SpecialMove.JukeLeft;
                            this.ClearQueuedPass(player.Ball);
                        }
                        else if (lastThree[0] == Direction.Middle && lastThree[1] == Direction.Right && lastThree[2] == Direction.Middle)
                        {
                            this.userController.QueuedSpecialMove = UserController.SpecialMove.JukeRight;
                            this.ClearQueuedPass(player.Ball);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Classifies where the ball is relative to the player's attacking direction. Multiplying z
        /// by the goal direction makes the attacking end positive for either team. For example,
        /// with direction -1 and z = -45 the value is 45, checked first against the goal line, then
        /// against the fixed 39.82, then against the own goal line.
        /// </summary>
        private void UpdateGameContext(Player player)
        {
            if (player.HasBall)
            {
                if (player.Position.z * player.TargetGoalDirection > FieldConstants.GoalLineZ)
                {
                    this.currentContext = GameContext.HasBallInTargetEndZone;
                }
                else if (player.Position.z * player.TargetGoalDirection > 39.82f)
                {
                    // The near zone only exists for a carried ball; a loose ball is classed only
                    // by the two goal lines.
                    this.currentContext = GameContext.HasBallNearTargetEndZone;
                }
                else if (player.Position.z * player.TargetGoalDirection < -FieldConstants.GoalLineZ)
                {
                    this.currentContext = GameContext.HasBallInOwnEndZone;
                }
                else
                {
                    this.currentContext = GameContext.HasBallInOpenField;
                }
            }
            else if (player.Ball.IsHeld)
            {
                // The holder's team is compared by reference with this player's team.
                bool isOnPlayersTeam = ReferenceEquals(player.Team, player.Ball.HoldingPlayer.Team);
                if (isOnPlayersTeam)
                {
                    this.currentContext = GameContext.BallHeldByTeammate;
                }
                else
                {
                    this.currentContext = GameContext.BallHeldByOpponent;
                }
            }
            else
            {
                if (player.Ball.Position.z * player.TargetGoalDirection > FieldConstants.GoalLineZ)
                {
                    this.currentContext = GameContext.BallLooseInTargetEndZone;
                }
                else if (player.Ball.Position.z * player.TargetGoalDirection < -FieldConstants.GoalLineZ)
                {
                    this.currentContext = GameContext.BallLooseInOwnEndZone;
                }
                else
                {
                    this.currentContext = GameContext.BallLooseInOpenField;
                }
            }

            // Try-scoring prompts appear once when a ball carrier enters the near or in-goal zone
            // and are removed once when the context leaves both.
            if (!this.showTryScoringCallouts && (this.currentContext == GameContext.HasBallNearTargetEndZone || this.currentContext == GameContext.HasBallInTargetEndZone))
            {
                bool homeOnLeft = true;
                if (GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME) == GameHudViewController.Side.RIGHT)
                {
                    homeOnLeft = false;
                }

                // The prompt side follows the team's HUD side: home uses the home side and the
                // other team the opposite one.
                if (player.Team == player.Referee.HomeTeam)
                {
                    GameHudViewController.GetInstance().controlPromptManager.AddTryScoringControls(homeOnLeft);
                }
                else
                {
                    GameHudViewController.GetInstance().controlPromptManager.AddTryScoringControls(!homeOnLeft);
                }

                this.showTryScoringCallouts = true;
            }
            else if (this.showTryScoringCallouts && this.currentContext != GameContext.HasBallNearTargetEndZone && this.currentContext != GameContext.HasBallInTargetEndZone)
            {
                // Removing prompts clears every control prompt on the HUD, not only the
                // try-scoring ones.
                GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt();
                this.showTryScoringCallouts = false;
            }
        }

        /// <summary>
        /// Grounds the ball for a defensive touch down when the carrier presses its button in his
        /// own in-goal area and is not kicking, passing, lying down, being tackled or already in a
        /// try state.
        /// </summary>
        private void CheckForDefensiveTouchDown(Player player)
        {
            // Check for defensive touch down
            if (this.currentContext == GameContext.HasBallInOwnEndZone && this.actionButtonStates[(int)ActionButtons.DefensiveTouchDown] == InputLib.ButtonState.Down)
            {
                // The same guard is used for tries in CheckForTryAttempt, so both touch-down
                // routes refuse the same situations.
                if (player.HasBall && !player.Ball.IsBeingKicked && !player.Ball.IsBeingPassed && !player.IsLyingDown && !player.TackleLogic.IsBeingTackled && this.kickState == KickState.Invalid && !player.IsInTryState())
                {
                    player.SetAction(player.TouchDownForTry());
                }
            }
        }

        /// <summary>
        /// Starts a try when a scoring button is pressed with the right context. The tackle-escape
        /// and special-move route interrupts the current animation and needs the ball over the
        /// line. The normal route accepts the near zone as well and uses the full guard. Returns
        /// true when a try action was started.
        /// </summary>
        private bool CheckForTryAttempt(Player player)
        {

            if (player.Animator.IsInTackleEscapeState() || player.Animator.IsInSpecialMoveState())
            {
                // If we are in a tackle escape state or a special move, then we want to check for try actions.
                // Since we have to cross fade to out of one of those states to do a try and that state cancels the player state back out to normal
                // we have to check some of the conditions we check for else where again.
                // If we are in one of these states, then we can try and score even if we are in a no forward pass zone or in the wrong zone.
                if (this.actionButtonStates[(int)ActionButtons.TouchDownForTry] == InputLib.ButtonState.Down || this.actionButtonStates[(int)ActionButtons.DiveForTry] == InputLib.ButtonState.Down)
                {
                    if (this.currentContext == GameContext.HasBallInTargetEndZone)
                    {
                        GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt();
                        this.showTryScoringCallouts = false;
                        // The interrupting touch-down action ends by finalizing a standing try.
                        player.SetAction(new PlayerAction(player.InterruptActionToTouchDownForTry(), (Player plyr) => plyr.FinalizeStandingTry()));
                        return true;
                    }
                }
            }

            if (this.currentContext == GameContext.HasBallInTargetEndZone || this.currentContext == GameContext.HasBallNearTargetEndZone)
            {
                if (player.HasBall && !player.Ball.IsBeingKicked && !player.Ball.IsBeingPassed && !player.IsLyingDown && !player.TackleLogic.IsBeingTackled && this.kickState == KickState.Invalid && !player.IsInTryState())
                {
                    if (this.actionButtonStates[(int)ActionButtons.TouchDownForTry] == InputLib.ButtonState.Down)
                    {
                        GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt();
                        this.showTryScoringCallouts = false;

                        // The touch-down button grounds the ball standing and replaces the
                        // player's current action at once.
                        player.SetAction(new PlayerAction(player.TouchDownForTry(), (Player plyr) => plyr.FinalizeStandingTry()));
                        return true;
                    }
                    else if (this.actionButtonStates[(int)ActionButtons.DiveForTry] == InputLib.ButtonState.Down)
                    {
                        GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt();
                        this.showTryScoringCallouts = false;

                        // A dive waits for any special move to finish before starting, and clears
                        // a queued special move so it cannot fire after the dive.
                        PlayerAction action = new PlayerAction(player.DiveForTry(), (Player plyr) => plyr.FinalizeLieDown());
                        this.SetActionAfterSpecialMove(player, action);
                        this.userController.ClearQueuedSpecialMove();
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Fires on the release frame of the dive button while the dive window is open, only for a
        /// loose ball not being kicked and a player free of tries, tackles and dives. A player able
        /// to move gets the best dive action, possibly after a special move; one busy picking the
        /// ball up breaks out of the pickup into the dive. Always returns false.
        /// </summary>
        private bool CheckForDiveOnLooseBall(Player player)
        {
            if (!player.IsInTryState() && !player.IsLyingDown && !player.TackleLogic.IsBeingTackled && !player.TackleLogic.IsTackling && !player.Ball.IsHeld && player.State != Player.PlayerState.DivingOnBall && !player.Ball.IsBeingKicked &&
                                        this.actionButtonStates[(int)ActionButtons.DiveOnLooseBall] == InputLib.ButtonState.Up)
            {
                if (player.CanMove)
                {
                    this.SetActionAfterSpecialMove(player, this.GetBestDiveOnBallAction(player));
                    this.userController.ClearQueuedSpecialMove();
                }
                else if (player.State == Player.PlayerState.PickupBall || player.State == Player.PlayerState.PickupBallStanding)
                {
                    player.PickupLogic.BreakOutOfPickupForDive(this.GetBestDiveOnBallAction(player));
                    this.userController.ClearQueuedSpecialMove();
                }
            }

            return false;
        }

        /// <summary>
        /// A dive tackle needs the button's press frame, a ball held by someone else and a player
        /// able to move who is not tackling, being tackled, lying down or in a try state. It waits
        /// for any special move to finish, and returns true when a tackle was started.
        /// </summary>
        private bool CheckForDiveTackle(Player player)
        {
            if (this.actionButtonStates[(int)ActionButtons.DiveTackle] == InputLib.ButtonState.Down && !player.IsInTryState() && !player.HasBall && !player.IsLyingDown && !player.TackleLogic.IsBeingTackled && !player.TackleLogic.IsTackling && player.CanMove && player.Ball.IsHeld)
            {
                this.SetActionAfterSpecialMove(player, new PlayerAction(player.TackleLogic.DiveTackle(), (Player plyr) => plyr.FinalizeLieDown()));
                this.userController.ClearQueuedSpecialMove();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Chooses a kick from the held face button, sets up its range and marks it started;
        /// returns true so the caller moves to Kicking. Only one button is examined per frame, in
        /// the order punt, high kick, grubber, drop goal, so an earlier button held in a zone where
        /// it is blocked also stops the later ones.
        /// </summary>
        private bool CheckForKick(Player player)
        {
            if (this.kickState == KickState.Invalid && !player.PassCatchLogic.HasPassBeenTriggered && !player.IsInMaskedPassingState() && !player.TackleLogic.IsBeingTackled)
            {
                bool hasPressedButton = false;
                if (this.actionButtonStates[(int)ActionButtons.Punt] == InputLib.ButtonState.Down || this.actionButtonStates[(int)ActionButtons.Punt] == InputLib.ButtonState.Pressed)
                {
                    // Punts and high kicks are refused in and near the target in-goal area, where
                    // the same buttons are read as try inputs by CheckForTryAttempt.
                    if (this.currentContext != GameContext.HasBallInTargetEndZone && this.currentContext != GameContext.HasBallNearTargetEndZone)
                    {
                        this.kickData.kickType = Kicking.KickType.Punt;
                        this.kickChangeRate = BallTunables.GetInstance().PuntChargeRate;
                        hasPressedButton = true;
                    }
                }
                else if (this.actionButtonStates[(int)ActionButtons.HighKick] == InputLib.ButtonState.Down || this.actionButtonStates[(int)ActionButtons.HighKick] == InputLib.ButtonState.Pressed)
                {
                    if (this.currentContext != GameContext.HasBallInTargetEndZone && this.currentContext != GameContext.HasBallNearTargetEndZone)
                    {
                        this.kickData.kickType = Kicking.KickType.UpUnder;
                        this.kickChangeRate = BallTunables.GetInstance().UpUnderChargeRate;
                        hasPressedButton = true;
                    }
                }
                else if (this.actionButtonStates[(int)ActionButtons.Grubber] == InputLib.ButtonState.Down || this.actionButtonStates[(int)ActionButtons.Grubber] == InputLib.ButtonState.Pressed)
                {
                    this.kickData.kickType = Kicking.KickType.Grubber;
                    this.kickChangeRate = BallTunables.GetInstance().GrubberKickChargeRate;
                    hasPressedButton = true;
                }
                else if (this.actionButtonStates[(int)ActionButtons.DropGoal] == InputLib.ButtonState.Down || this.actionButtonStates[(int)ActionButtons.DropGoal] == InputLib.ButtonState.Pressed)
                {
                    // Drop goals are refused from inside the player's own in-goal area.
                    if (this.currentContext != GameContext.HasBallInOwnEndZone)
                    {
                        this.kickData.kickType = Kicking.KickType.DropGoal;
                        this.kickChangeRate = BallTunables.GetInstance().DropGoalChargeRate;
                        hasPressedButton = true;
                    }
                }

                if (hasPressedButton)
                {
                    // kickType was just set above, so SetupKick loads the range for the chosen
                    // kick.
                    this.SetupKick(player, this.kickData.kickType);
                    this.kickState = KickState.KickStarted;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// While KickStarted, charges kick power as long as the kick's button is held and turns an
        /// early high-kick release into a chip. Once the charge ends the state becomes Kicking, and
        /// the next call fires the kick unless the ball was passed away or the player is tackled.
        /// </summary>
        private void UpdateKick(Player player, float deltaTime)
        {
            if (this.kickState == KickState.KickStarted)
            {
                // The power HUD is enabled once per kick, showing an empty meter, on the first
                // charge frame it is not already shown.
                GameHudViewController.Side playerSide = GetTeamGUISide(player.Team);
                if (!GameHudViewController.GetInstance().IsKickPowerHUDEnabled(playerSide))
                {
                    this.kickMeterPercentage = 0f;
                    GameEventManager.Instance.FireEvent(new EnableKickPowerHUD
                    {
                        side = playerSide,
                        enabled = true,
                        power = this.kickMeterPercentage,
                        displayTime = KickAngleTunables.GetInstance().KickPowerMeterDisplayTime
                    });
                }
                this.kickTimer += deltaTime * this.kickChangeRate;
                // A high kick released before the scaled timer reaches 2 becomes a chip with chip
                // velocities and moves straight to Kicking. Since chip kicks read the same button,
                // the released state also makes the charge test below fail.
                if (this.kickData.kickType == Kicking.KickType.UpUnder && this.kickTimer < 2.0f)
                {
                    if (this.actionButtonStates[(int)ActionButtons.HighKick] == InputLib.ButtonState.Released || this.actionButtonStates[(int)ActionButtons.HighKick] == InputLib.ButtonState.Up)
                    {
                        this.kickData.kickType = Kicking.KickType.Chip;
                        if (GameManager.GetInstance().UseWindOpenPlay())
                        {
                            this.kickData.velocity = BallTunables.GetInstance().ChipKickVelocity;
                            this.kickData.angularVelocity = BallTunables.GetInstance().ChipKickAngularVelocity;
                            this.kickData.rotation = BallTunables.GetInstance().ChipKickRotation;
                        }
                        else
                        {
                            this.kickData.velocity = BallTunables.GetInstance().ChipKickVelocityNoWind;
                            this.kickData.angularVelocity = BallTunables.GetInstance().ChipKickAngularVelocity;
                            this.kickData.rotation = BallTunables.GetInstance().ChipKickRotation;
                        }
                        this.kickState = KickState.Kicking;
                    }
                }
                // Only the x part of the velocity decides whether charging can continue. For
                // example, with a start x of 10 and an end x of 20, a timer of 0.5 gives a
                // velocity x of 15; reaching 20 stops the charge even with the button held.
                if (this.GetButtonStateForKickType(this.kickData.kickType) == InputLib.ButtonState.Pressed && this.kickData.velocity.x < this.kickData.endVelocity.x)
                {
                    this.kickData.velocity = Vector3.Lerp(this.kickData.startVelocity, this.kickData.endVelocity, this.kickTimer);
                    this.kickData.angularVelocity = Vector3.Lerp(this.kickData.startAngularVelocity, this.kickData.endAngularVelocity, this.kickTimer);
                    // The maximum is taken on the first charge frame, so the meter reads 0 on that
                    // frame. Continuing the example, a first-frame x of 11 gives a maximum of 9;
                    // at x 15 the remaining 5 gives 1 - 5/9, about 0.44.
                    if (this.maxKickPower == float.MinValue)
                    {
                        this.maxKickPower = Mathf.Abs(this.kickData.velocity.x - this.kickData.endVelocity.x);
                    }
                    this.deltaKickPower = Mathf.Abs(this.kickData.velocity.x - this.kickData.endVelocity.x);
                    if (this.maxKickPower != 0)
                    {
                        // A zero maximum, when the first frame already reached the end velocity,
                        // skips the meter update to avoid dividing by zero.
                        this.kickMeterPercentage = Mathf.Min(1 - (deltaKickPower / maxKickPower), 1f);
                        GameEventManager.Instance.FireEvent(new UpdateKickPower
                        {
                            side = playerSide,
                            power = this.kickMeterPercentage
                        });
                    }
                    // The left stick aims the kick, so the direction indicator follows it while
                    // charging.
                    if (this.leftStick != Vector3.zero)
                    {
                        player.Team.UpdateDirectionIndicator(player, this.leftStickCameraRelative, true);
                    }
                    else
                    {
                        player.Team.DirectionIndicator.SetEnabled(false);
                    }
                }
                else
                {
                    // Tells the HUD the final power when charging ends, whether by release or by
                    // reaching full power.
                    GameEventManager.Instance.FireEvent(new EnableKickPowerHUD
                    {
                        side = playerSide,
                        power = this.kickMeterPercentage,
                    });
                    this.kickState = KickState.Kicking;
                }
            }
            else if (this.kickState == KickState.Kicking)
            {
                player.Team.DirectionIndicator.SetEnabled(false);
                // Make sure the ball was not passed or knocked on before kicking
                if ((!player.HasBall && player.Ball.IsBeingPassed) || player.TackleLogic.IsBeingTackled)
                {
                    // A ball passed away or a tackle landing between release and kick abandons the
                    // kick.
                    this.ResetKicking(player);
                }
                else
                {
                    this.KickBall(player, this.leftStick);
                }
            }
        }

        /// <summary>
        /// Kicks along the camera-relative left stick, or straight ahead when the stick is centred.
        /// The kick action finalizes the kick when it ends. The state becomes Kicked and the kick
        /// type is stored on the kick logic.
        /// </summary>
        private void KickBall(Player player, Vector3 leftStick)
        {
            Vector3 cameraRelativeLeftStick = Camera.main.transform.TransformDirection(leftStick).Flattened().normalized;

            // Normalizing a zero vector gives zero, so this check catches a centred stick.
            if (cameraRelativeLeftStick.x.EqualsFloat(0f) && cameraRelativeLeftStick.z.EqualsFloat(0f))
            {
                cameraRelativeLeftStick = player.Forward;
            }

            player.SetAction(new PlayerAction(player.KickLogic.KickBall(cameraRelativeLeftStick, this.kickData.velocity, this.kickData.angularVelocity, this.kickData.rotation, this.kickData.kickType),
                                             (Player plyr) =>
                                             {
                                                 plyr.KickLogic.FinalizeKick();
                                             }));

            // The kick logic is initialized after the action is set, and the Kicking handler then
            // waits for it to report stage 0 before leaving the state.
            player.KickLogic.InitializeKick();
            this.kickState = KickState.Kicked;
            player.KickLogic.LastKickType = this.kickData.kickType;
        }

        /// <summary>
        /// Chooses a dive on a loose ball by situation: one ending in a defensive touch down in the
        /// defensive in-goal, a try in the attacking in-goal, a ruck dive when an opponent
        /// threatens, or a plain dive. When the human logic rules out a loose-ball dive, a plain
        /// dive is built with its flag set to true instead.
        /// </summary>
        private PlayerAction GetBestDiveOnBallAction(Player player)
        {
            PlayerAction diveForBallAction = null;
            if (player.HumanLogic.CanDiveOnLooseBall())
            {
                if (player.PickupLogic.IsBallInDefensiveEndzone())
                {
                    diveForBallAction = new PlayerAction(player.PickupLogic.DiveOnBallForDefensiveTouchDown(), (Player plyr) => plyr.PickupLogic.FinalizeDiveOnBall());
                }
                else if (player.PickupLogic.IsBallInOffensiveEndzone())
                {
                    diveForBallAction = new PlayerAction(player.PickupLogic.DiveOnBallForTry(), (Player plyr) => plyr.PickupLogic.FinalizeDiveOnBall());
                }
                else if (player.PickupLogic.IsOpponentThreatening())
                {
                    diveForBallAction = new PlayerAction(player.PickupLogic.DiveOnBallForRuck(), (Player plyr) => plyr.PickupLogic.FinalizeDiveOnBall());
                }
                else
                {
                    diveForBallAction = new PlayerAction(player.PickupLogic.DiveOnBall(false), (Player plyr) => plyr.PickupLogic.FinalizeDiveOnBall());
                }
            }
            else
            {
                diveForBallAction = new PlayerAction(player.PickupLogic.DiveOnBall(true), (Player plyr) => plyr.PickupLogic.FinalizeDiveOnBall());
            }
            return diveForBallAction;
        }

        /// <summary>
        /// Builds the logical button table from the pad. Several actions share a physical button
        /// and are told apart by context: A drives punt, dive for try, dive tackle, mark and dive
        /// on loose ball; X high kick and touch down; B drop goal and defensive touch down; Y
        /// grubber; L1 switch, off-the-ball and scissor; R1 short pass. Triggers map by pass
        /// scheme, and four derived entries are computed from combinations.
        /// </summary>
        private void UpdateActionButtonStates(InputLib.IPadState controllerState)
        {
            this.actionButtonStates[(int)ActionButtons.Punt] = controllerState.Buttons.A;
            this.actionButtonStates[(int)ActionButtons.HighKick] = controllerState.Buttons.X;
            this.actionButtonStates[(int)ActionButtons.DropGoal] = controllerState.Buttons.B;
            this.actionButtonStates[(int)ActionButtons.Grubber] = controllerState.Buttons.Y;

            this.actionButtonStates[(int)ActionButtons.SwitchPlayer] = controllerState.Buttons.L1;

            this.actionButtonStates[(int)ActionButtons.OffTheBall] = controllerState.Buttons.L1;

            this.actionButtonStates[(int)ActionButtons.DefensiveTouchDown] = controllerState.Buttons.B;

            this.actionButtonStates[(int)ActionButtons.TouchDownForTry] = controllerState.Buttons.X;
            this.actionButtonStates[(int)ActionButtons.DiveForTry] = controllerState.Buttons.A;
            this.actionButtonStates[(int)ActionButtons.DiveTackle] = controllerState.Buttons.A;

            this.actionButtonStates[(int)ActionButtons.DeclareMark] = controllerState.Buttons.A;
            this.actionButtonStates[(int)ActionButtons.DiveOnLooseBall] = controllerState.Buttons.A;

            this.actionButtonStates[(int)ActionButtons.ShortPass] = controllerState.Buttons.R1;

            this.actionButtonStates[(int)ActionButtons.Scissor] = controllerState.Buttons.L1;

            this.actionButtonStates[(int)ActionButtons.OffTheBall] = controllerState.Buttons.L1;

            // Computed from the previous frame's trigger history, which is only advanced at the
            // end of OnHandleInput, so both calls this frame return the same edges.
            InputLib.ButtonState leftTriggerState = this.GetLeftTriggerState(controllerState);
            InputLib.ButtonState rightTriggerState = this.GetRightTriggerState(controllerState);

            // The pass buttons of the inactive scheme are set to None, so no code path can react
            // to them.
            if (this.isUsingClassicPassing)
            {
                this.actionButtonStates[(int)ActionButtons.ClassicPassLeft] = leftTriggerState;
                this.actionButtonStates[(int)ActionButtons.ClassicPassRight] = rightTriggerState;

                // clear out any other pass inputs
                this.actionButtonStates[(int)ActionButtons.Pass] = InputLib.ButtonState.None;
                this.actionButtonStates[(int)ActionButtons.DummyPass] = InputLib.ButtonState.None;
            }
            else
            {
                this.actionButtonStates[(int)ActionButtons.Pass] = rightTriggerState;
                this.actionButtonStates[(int)ActionButtons.DummyPass] = leftTriggerState;

                // clear out any other pass inputs
                this.actionButtonStates[(int)ActionButtons.ClassicPassLeft] = InputLib.ButtonState.None;
                this.actionButtonStates[(int)ActionButtons.ClassicPassRight] = InputLib.ButtonState.None;
            }

            // The left trigger also drives defensive vision in both schemes; facing lock is only
            // checked off the ball, while dummy and classic-left passes are read on the ball.
            this.actionButtonStates[(int)ActionButtons.DefensiveVision] = leftTriggerState;

            // Cancel reads Pressed while both triggers are held. Like the other derived entries
            // below, it only takes Pressed or Released, never the Down or Up edges.
            if ((rightTriggerState == InputLib.ButtonState.Down || rightTriggerState == InputLib.ButtonState.Pressed) 
                && (leftTriggerState == InputLib.ButtonState.Down || leftTriggerState == InputLib.ButtonState.Pressed))
            {
                this.actionButtonStates[(int)ActionButtons.Cancel] = InputLib.ButtonState.Pressed;
            }
            else
            {
                this.actionButtonStates[(int)ActionButtons.Cancel] = InputLib.ButtonState.Released;
            }

            // The advanced juke input is the left trigger held without the right one, which keeps
            // it apart from the two-trigger cancel.
            if ((leftTriggerState == InputLib.ButtonState.Down || leftTriggerState == InputLib.ButtonState.Pressed) &&
                (rightTriggerState != InputLib.ButtonState.Down && rightTriggerState != InputLib.ButtonState.Pressed))
            {
                this.actionButtonStates[(int)ActionButtons.AdvancedJuke] = InputLib.ButtonState.Pressed;
            }
            else
            {
                this.actionButtonStates[(int)ActionButtons.AdvancedJuke] = InputLib.ButtonState.Released;
            }

            // SoccerKick reads Pressed while any of the four face buttons is held.
            if (controllerState.Buttons.A == InputLib.ButtonState.Down || controllerState.Buttons.A == InputLib.ButtonState.Pressed ||
                controllerState.Buttons.B == InputLib.ButtonState.Down || controllerState.Buttons.B == InputLib.ButtonState.Pressed ||
                controllerState.Buttons.X == InputLib.ButtonState.Down || controllerState.Buttons.X == InputLib.ButtonState.Pressed ||
                controllerState.Buttons.Y == InputLib.ButtonState.Down || controllerState.Buttons.Y == InputLib.ButtonState.Pressed)
            {
                this.actionButtonStates[(int)ActionButtons.SoccerKick] = InputLib.ButtonState.Pressed;
            }
            else
            {
                this.actionButtonStates[(int)ActionButtons.SoccerKick] = InputLib.ButtonState.Released;
            }
        }

        /// <summary>
        /// Turns the analog left trigger into a four-state button, with any value above zero
        /// counting as pressed. For example, pressed after Released gives Down, then Pressed while
        /// held; released after Pressed gives Up, then Released while idle. With no history (None),
        /// a press gives Down and no press gives Up.
        /// </summary>
        private InputLib.ButtonState GetLeftTriggerState(InputLib.IPadState controllerState)
        {
            if (controllerState.Triggers.Left > 0)
            {
                return this.lastLeftTriggerState == InputLib.ButtonState.None || this.lastLeftTriggerState == InputLib.ButtonState.Up || this.lastLeftTriggerState == InputLib.ButtonState.Released ? InputLib.ButtonState.Down : InputLib.ButtonState.Pressed;
            }
            else
            {
                return this.lastLeftTriggerState == InputLib.ButtonState.None || this.lastLeftTriggerState == InputLib.ButtonState.Down || this.lastLeftTriggerState == InputLib.ButtonState.Pressed ? InputLib.ButtonState.Up : InputLib.ButtonState.Released;
            }
        }

        /// <summary>
        /// Same four-state mapping as the left trigger, using the right trigger and its own
        /// history.
        /// </summary>
        private InputLib.ButtonState GetRightTriggerState(InputLib.IPadState controllerState)
        {
            if (controllerState.Triggers.Right > 0)
            {
                return this.lastRightTriggerState == InputLib.ButtonState.None || this.lastRightTriggerState == InputLib.ButtonState.Up || this.lastRightTriggerState == InputLib.ButtonState.Released ? InputLib.ButtonState.Down : InputLib.ButtonState.Pressed;
            }
            else
            {
                return this.lastRightTriggerState == InputLib.ButtonState.None || this.lastRightTriggerState == InputLib.ButtonState.Down || this.lastRightTriggerState == InputLib.ButtonState.Pressed ? InputLib.ButtonState.Up : InputLib.ButtonState.Released;
            }
        }

        /// <summary>
        /// Finds the button that charges a given kick; Chip shares the high-kick button. Types
        /// without a button give None, which UpdateKick treats as released.
        /// </summary>
        private InputLib.ButtonState GetButtonStateForKickType(Kicking.KickType kickType)
        {
            InputLib.ButtonState kickButtonState = InputLib.ButtonState.None;

            switch (kickType)
            {
                case Kicking.KickType.Punt:
                    kickButtonState = this.actionButtonStates[(int)ActionButtons.Punt];
                    break;
                case Kicking.KickType.UpUnder:
                case Kicking.KickType.Chip:
                    kickButtonState = this.actionButtonStates[(int)ActionButtons.HighKick];
                    break;
                case Kicking.KickType.DropGoal:
                    kickButtonState = this.actionButtonStates[(int)ActionButtons.DropGoal];
                    break;
                case Kicking.KickType.Grubber:
                    kickButtonState = this.actionButtonStates[(int)ActionButtons.Grubber];
                    break;
                default:
                    break;
            }

            return kickButtonState;
        }

        /// <summary>
        /// Steps of the advanced juke: waiting for a centred stick, ready for the plant flick, foot
        /// planted, and juke succeeded.
        /// </summary>
        private enum AdvancedJukeInputState
        {
            Invalid = 0,
            Initialized,
            PlantingFoot,
            Juking,
        };

        /// <summary>
        /// Coarse right-stick directions from GetDirectionFromVector. Middle is a stick inside the
        /// threshold; Invalid is only used to mark no planted foot.
        /// </summary>
        private enum Direction
        {
            Right,
            Left,
            Forward,
            Back,
            Middle,
            Invalid,
        }

        /// <summary>
        /// Where the ball is and who has it, set each frame by UpdateGameContext. Default is only
        /// the starting value before the first update.
        /// </summary>
        private enum GameContext
        {
            BallLooseInTargetEndZone,
            BallLooseInOpenField,
            BallLooseInOwnEndZone,
            HasBallInTargetEndZone,
            HasBallNearTargetEndZone,
            HasBallInOpenField,
            HasBallInOwnEndZone,
            BallHeldByOpponent,
            BallHeldByTeammate,
            Default,
        };

        /// <summary>
        /// Kick parameters. velocity and angularVelocity are the live values handed to the kick;
        /// the start and end pairs bound the charge range.
        /// </summary>
        private struct KickData
        {
            public Kicking.KickType kickType;

            public Vector3 velocity;
            public Vector3 angularVelocity;
            public Vector3 rotation;

            public Vector3 startVelocity;
            public Vector3 startAngularVelocity;
            public Vector3 endVelocity;
            public Vector3 endAngularVelocity;
        }

        private enum KickState
        {
            Invalid = 0,    // Always 0, never give anything a 0 value. Default to nothing initialzied
            KickChosen,     // The player has chosen a kick
            KickStarted,    // The player has pressed the triger
            Kicking,        // The player is no longer pressing the trigger
            Kicked,         // The player has finished kicking the ball
        }

        /// <summary>
        /// Pass charge steps. The three Charging states are held while their button is down,
        /// Passing lasts until the throw animation ends, and Invalid means no pass in progress.
        /// </summary>
        private enum PassState
        {
            Invalid = 0,
            ChargingPass,
            ChargingChistera,
            ChargingDummyPass,
            Passing,        // Will set to the Passing state once it has passed the ball
            Released,       // this it the state after the player realeased the trigger
        }

        /// <summary>
        /// Top-level input modes dispatched by OnHandleInput; Default lasts one frame, until
        /// possession picks HasBall or OffBall.
        /// </summary>
        private enum State
        {
            Default = 0,
            HasBall,
            OffBall,
            Kicking,
            Passing,
            SpecialMove,
        }

        /// <summary>
        /// Logical inputs indexing actionButtonStates; Count must remain last because it sizes the
        /// array.
        /// </summary>
        private enum ActionButtons
        {
            Scissor = 0,
            Pass,
            ShortPass,
            DummyPass,

            Punt,
            HighKick,
            DropGoal,
            Grubber,

            SwitchPlayer,
            Cancel,
            OffTheBall,
            AdvancedJuke,

            DefensiveVision,
            DefensiveTouchDown,

            TouchDownForTry,
            DiveForTry,

            SoccerKick,
            DiveTackle,

            DeclareMark,
            DiveOnLooseBall,

            ClassicPassLeft,
            ClassicPassRight,

            Count,
        }
    }
}
