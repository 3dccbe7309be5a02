/*
 * Turns one human player's pad input into lineout and quick-lineout actions while the referee is
 * in either of those states. A GameStateChange listener clears the latches and restores the
 * default target. OnHandleInput reads the pad on each call and cycles formations. It lets the
 * jumper's right stick pick a throw target, which the thrower's pad then feels as a vibration
 * through flags on LineoutTeam. It fires the throw and the jump at most once until the next state
 * change, and it stores the pad state for the next call.
 */
namespace PELRILOR.Rugby.Gameplay {
    using InputLib;
    using UnityEngine;
    using PELRILOR.Rugby.Menu;
    using PELRILOR.Rugby.GameEvents;
    using PELRILOR.Rugby.Audio;

    public class LineOutOffenseController : InputController {

        /// <summary>
        /// Target last chosen by this controller; it is re-read from LineoutTeam.ThrowTarget after
        /// each formation change and set directly by each stick choice.
        /// </summary>
        private LineoutTeam.LineoutThrowTarget throwTarget;
        /// <summary>
        /// Target from the previous change check; a difference from throwTarget is what raises
        /// TargetChanged and vibrates the pad. OnChangeState does not reset it, so the first target
        /// of a new lineout is compared with the last one of the previous lineout.
        /// </summary>
        private LineoutTeam.LineoutThrowTarget prevTarget;
        /// <summary>
        /// Latches that keep the jump, the throw and the quick throw to self to a single firing
        /// each; OnChangeState clears all three.
        /// </summary>
        private bool triggeredJump;
        private bool triggeredThrow;
        private bool triggeredQuickLineout;
        private bool isUsingClassicPassing;
        /// <summary>
        /// Forced to easy during the maul drill, otherwise taken from the game's chosen difficulty.
        /// </summary>
        private GameSettings.AIDifficulty difficulty;
        /// <summary>
        /// Pad state stored at the end of each handled human frame, seeded in the constructor.
        /// </summary>
        private SimplifiedController previousControllerState = new SimplifiedController();

        /// <summary>
        /// Seeds the stored pad state from the pad mapped to game controller 0, falling back to
        /// system index 0 when no GameManager exists. It then listens for state changes so the
        /// latches reset for each set piece, and starts from a middle target with prevTarget equal
        /// to it, so no change is signalled at first.
        /// </summary>
        public LineOutOffenseController() {
            var controllerIndex = new GameControllerIndex(0);
            SystemControllerIndex systemControllerIndex = new SystemControllerIndex(0);
            if (GameManager.Exists()) {
                systemControllerIndex = GameManager.GetInstance().GetGameSettings().GetSystemIndexForGameIndex(controllerIndex);
            }
            previousControllerState.UpdateForInput(GamePad.GetState(systemControllerIndex));
            GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.GameStateChange>(OnChangeState);
            throwTarget = LineoutTeam.LineoutThrowTarget.Middle;
            difficulty = GameManager.GetInstance().GetDifficulty();
            prevTarget = throwTarget;
        }

        /// <summary>
        /// Removes the listener only while the event manager still exists, then drops the stored
        /// pad state before the base teardown.
        /// </summary>
        public override void OnDestroy() {
            if (GameEventManager.Exists()) {
                GameEventManager.Instance.RemoveEventListener<PELRILOR.Rugby.GameEvents.GameStateChange>(OnChangeState);
            }
            previousControllerState = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Runs on every state change, not only on entering a lineout. The maul drill always throws
        /// to the front at easy difficulty, and other play starts from a middle target.
        /// </summary>
        private void OnChangeState(PELRILOR.Rugby.GameEvents.GameStateChange eventData) {
            if (PracticeReferee.IsCurrentDrillOfType(PracticeReferee.DrillType.MAUL)) {
                throwTarget = LineoutTeam.LineoutThrowTarget.Front;
                difficulty = GameSettings.AIDifficulty.AI_DIFFICULTY_EASY;
            } else {
                throwTarget = LineoutTeam.LineoutThrowTarget.Middle;
                difficulty = GameManager.GetInstance().GetDifficulty();
            }
            triggeredJump = false;
            triggeredThrow = false;
            triggeredQuickLineout = false;
        }
        public override void ControllerUpdate(UserController userController) {

        }

        /// <summary>
        /// Does nothing during gameplay transitions, for a missing player or for an AI player.
        /// Directions come from the right stick turned by the main camera, so the stick maps onto
        /// the pitch as seen on screen.
        /// </summary>
        public override void OnHandleInput(UserController userController) {
            Player player = userController.Player;
            SystemControllerIndex systemIndex = userController.Id;
            IPadState controllerState = GamePad.GetState(systemIndex);

            if (player != null && !GameplayTransitionManager.IsPlayingTransition) {

                if (player.IsHuman) {
                    // Despite its name, the flag is true when directional passing is switched off,
                    // which is what classic passing means here.
                    bool hasDirectionalPassingEnabled = GameManager.Exists() && !GameManager.GetInstance().GetGameOptions().UseDirectionalPassing;
                    isUsingClassicPassing = hasDirectionalPassingEnabled;
                    OnHandleDebugDrillControls(userController);
                    OnHandleDPadInput(userController);

                    //Get input vector and adjust for camera orientation
                    Vector3 controllerVectorFlat = controllerState.GetRightAnalogV3();
                    // Normalising keeps only the direction; a centred stick stays the zero vector,
                    // which is what sends the choice below to middle.
                    controllerVectorFlat = Camera.main.transform.TransformDirection(controllerVectorFlat).Flattened().normalized;

                    switch (player.Referee.State) {
                        case Referee.GameState.Lineout:
                            // A throw started elsewhere, for example by the AI, also sets the
                            // latch, so this pad can no longer change formation or target, or
                            // throw again.
                            if (Lineout.GetInstance().HasStartedThrow && !triggeredThrow) {
                                triggeredThrow = true;
                            }

                            // Only the team with the throw may cycle formations, and only before
                            // anyone on either side has thrown or jumped. L1 steps back and R1
                            // steps forward, and throwTarget is re-read from the team after each
                            // step.
                            if (player.Team == player.Referee.PossessionTeam && !triggeredThrow && !triggeredJump && !player.Team.OtherTeam.LineoutTeam.HasJumped) {

                                if (controllerState.Buttons.L1 == ButtonState.Down) {
                                    player.Team.LineoutTeam.PreviousFormation();
                                    throwTarget = player.Team.LineoutTeam.ThrowTarget;
                                }
                                if (controllerState.Buttons.R1 == ButtonState.Down) {
                                    player.Team.LineoutTeam.NextFormation();
                                    throwTarget = player.Team.LineoutTeam.ThrowTarget;
                                }
                            }

                            // Passes the jumper's choice on to the thrower: when the jumper's pad
                            // has set TargetChanged below, the thrower's pad vibrates once and
                            // clears the flag. When one pad is both thrower and jumper this is
                            // skipped, because that pad already vibrated when it chose.
                            if (player.Team.LineoutTeam.ThrowerIndex == systemIndex && player.Team.LineoutTeam.TargetChanged &&
                                player.Team.LineoutTeam.ThrowerIndex != player.Team.LineoutTeam.JumperControllerIdx) {
                                userController.VibrationManager.Vibrate(VibrationManager.VibrationType.Lineout);
                                player.Team.LineoutTeam.TargetChanged = false;
                            }

                            // Only the jumper's pad chooses the target, only before the throw or
                            // jump, and never in the TwoMan formation.
                            if (!triggeredJump && !triggeredThrow && player.Team.LineoutTeam.JumperControllerIdx == systemIndex
                                    && player.Team.LineoutTeam.Formation != LineoutTeam.LineoutFormation.TwoMan) {

                                if (PracticeReferee.IsCurrentDrillOfType(PracticeReferee.DrillType.MAUL)) {
                                    if (player.Team.LineoutTeam.ThrowTarget != LineoutTeam.LineoutThrowTarget.Front) {
                                        player.Team.LineoutTeam.TargetFrontThrow();
                                        throwTarget = LineoutTeam.LineoutThrowTarget.Front;
                                    }
                                } else {
                                    // Multiplying by the side the player stands on mirrors the
                                    // stick for both touchlines. For example, at x = -20 a stick x
                                    // of +0.5 gives -0.5, which is a back throw. Front needs the
                                    // SevenMan formation; anything else, including a centred stick,
                                    // gives middle.
                                    if (controllerVectorFlat.x * Mathf.Sign(player.Position.x) < 0) {
                                        player.Team.LineoutTeam.TargetBackThrow();
                                        throwTarget = LineoutTeam.LineoutThrowTarget.Back;
                                    } else if (controllerVectorFlat.x * Mathf.Sign(player.Position.x) > 0 && player.Team.LineoutTeam.Formation == LineoutTeam.LineoutFormation.SevenMan) {
                                        player.Team.LineoutTeam.TargetFrontThrow();
                                        throwTarget = LineoutTeam.LineoutThrowTarget.Front;
                                    } else {
                                        player.Team.LineoutTeam.TargetMiddleThrow();
                                        throwTarget = LineoutTeam.LineoutThrowTarget.Middle;
                                    }
                                }

                                //if target is different than prev frame
                                if (throwTarget != prevTarget) {
                                    // SwitchPrompt and TargetChanged are left for the team and the
                                    // thrower's pad to act on. Updating prevTarget makes a held
                                    // stick vibrate only once, not on every frame.
                                    player.Team.LineoutTeam.TargetChanged = true;
                                    player.Team.LineoutTeam.SwitchPrompt = true;
                                    userController.VibrationManager.Vibrate(VibrationManager.VibrationType.Lineout);
                                    prevTarget = throwTarget;
                                }
                            }
                            
                            // In the maul drill the throw fires with no input as soon as this
                            // point is reached. Otherwise the thrower's pad needs possession, the
                            // ball and any right-trigger pull. The action throws to the team's
                            // ThrowTarget, which the jumper's stick may have moved.
                            if ((controllerState.Triggers.Right > 0.0f && player.Team == player.Referee.PossessionTeam && player.Team.LineoutTeam.ThrowerIndex == systemIndex && player.HasBall)
                                || PracticeReferee.IsCurrentDrillOfType(PracticeReferee.DrillType.MAUL)) {
                                if (!triggeredThrow) {
                                    triggeredThrow = true;
                                    player.Team.LineoutTeam.BallThrownIn();
                                    player.SetAction(player.LineoutLogic.AILineOutThrow(player.Team.LineoutTeam.ThrowTarget));
                                    ButtonPromptManager.GetInstance().GenericPrompt.SetEnabled(false);
                                }
                            }
                            // The left trigger makes the jumper's pad jump. The attacking team may
                            // use it only when more than one user is connected to it; the
                            // defending side always may.
                            if (controllerState.Triggers.Left > 0.0f && player.Team.LineoutTeam.JumperControllerIdx == systemIndex) {
                                if (player.Team != player.Referee.PossessionTeam || player.Team.TeamControllerManager.UsersConnected > 1) {
                                    if (!triggeredJump) {
                                        triggeredJump = true;
                                        player.Team.LineoutTeam.LineoutJump();
                                    }
                                }
                            }

                            // After an attacking throw or a defending jump, the control prompts on
                            // this team's HUD side are removed. The flag is inverted for the away
                            // team, so home and away always pass opposite values for the same HUD
                            // layout.
                            bool triggerButtonUp = (triggeredThrow && player.Team == player.Referee.PossessionTeam) || (triggeredJump && player.Team != player.Referee.PossessionTeam);
                            if (triggerButtonUp) {
                                bool isHomeTeam = true;
                                if (GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME) == GameHudViewController.Side.RIGHT) {
                                    isHomeTeam = false;
                                }
                                if (player.Team == player.Referee.HomeTeam) {
                                    GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt(isHomeTeam);
                                } else {
                                    GameHudViewController.GetInstance().controlPromptManager.RemoveAllControlPrompt(!isHomeTeam);
                                }

                            }

                            break;
                        case Referee.GameState.QuickLineout:
                            // Needs the ball carrier standing on the quick-lineout mark within the
                            // movement tolerance. Pressing A passes to the closest eligible
                            // teammate when any are in range, and otherwise throws to the carrier
                            // himself. Only the throw to self is latched, and holding L1 marks the
                            // pass for off-the-ball play.
                            if (player.HasBall && Extensions.FlatEquals(player.Position, player.Referee.QuickLineoutPosition, player.MovementLogic.CloseEnough)) {
                                if (controllerState.Buttons.A == ButtonState.Down) {
                                    InGameHUDManager.GetInstance().HideAllControlUI();
                                    Player receiver = null;
                                    if (player.Team.ArePlayersInRange(player.Referee.QuickLineoutPosition, RulesTunables.GetInstance().QuickLineoutPlayerRange, player)) {
                                        receiver = player.Team.GetClosestEligibleQuickLineoutReceiver();
                                    }
                                    if (receiver != null) {
                                        OffTheBallInfo offTheBallInfo = null;
                                        offTheBallInfo = new OffTheBallInfo {
                                            IsOffTheBallRequested = (controllerState.Buttons.L1 == ButtonState.Pressed || controllerState.Buttons.L1 == ButtonState.Down),
                                            InitiatedByControllerId = userController.Id
                                        };

                                        player.SetAction(player.PassCatchLogic.PassBallAction(receiver, PassCatchLogic.PassType.QuickLineout, PassCatchLogic.PassDirection.None, false, false, offTheBallInfo));
                                    } else if (!triggeredQuickLineout) {
                                        triggeredQuickLineout = true;
                                        player.SetAction(player.LineoutLogic.QuickLineoutToSelf());
                                    }
                                }
                            }
                            break;
                    }

                    // Stored only on handled human frames, so after frames skipped above it holds
                    // an older reading.
                    previousControllerState.UpdateForInput(controllerState);

                }

            }
        }

    }
}
