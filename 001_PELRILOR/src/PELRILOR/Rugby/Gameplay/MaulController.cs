/*
 * Drives a maul from one team's pad. The right stick pushes the maul and, with directional
 * passing, aims a pass; the left stick steers passes, runs and kicks; buttons collapse the maul,
 * drive it, add players or play the ball out. Each OnHandleInput call compares trigger values with
 * the pad state stored at the end of the previous call to catch pulls and releases. It then writes
 * the chosen scrum-half action, direction and kick values onto the Team for the maul to carry out.
 * A box kick charges over frames in RampUpKick until a BallKicked event resets it, and a
 * GameStateChange into Maul re-arms the bind prompt.
 */
namespace PELRILOR.Rugby.Gameplay {
    using PELRILOR.Rugby.GameEvents;
    using InputLib;
    using UnityEngine;
    using PELRILOR.Rugby.Menu;
    using PELRILOR.Rugby.Audio;

    public class MaulController : InputController {
        private const float kickDifferenceAllowed = 0.01f;
        
        /// <summary>
        /// Rumble strength returned by the push. It is zeroed at the start of each frame, so it
        /// stays zero whenever pushing is not allowed.
        /// </summary>
        private Vector2 vibration = Vector2.zero;
        private bool rightStickActive;
        /// <summary>
        /// Current kick values, moved from the start toward the end tunables while the kick
        /// charges.
        /// </summary>
        private Vector3 kickVelocity;
        private Vector3 angularVelocity;
        /// <summary>
        /// Bounds of the charge, copied from the ball tunables in InitiateKick; ResetKicking also
        /// falls back to the start values.
        /// </summary>
        private Vector3 startVelocity = Vector3.zero;
        private Vector3 startAngularVelocity = Vector3.zero;
        private Vector3 endVelocity = Vector3.zero;
        private Vector3 endAngularVelocity = Vector3.zero;
        /// <summary>
        /// The float.MinValue sentinel means the meter has no baseline yet. The first charging
        /// frame stores the gap between the current and the full x speed, and later gaps are
        /// measured against it. Both are reset on every frame in which the ball is waiting to be
        /// played out.
        /// </summary>
        private float maxKickPower = float.MinValue;
        private float deltaKickPower = float.MinValue;
        /// <summary>
        /// Set by InitiateKick and cleared only by a BallKicked event; while it is set, RampUpKick
        /// runs every frame.
        /// </summary>
        private bool hasStartedKick;
        /// <summary>
        /// Makes the bind prompt appear once per maul; cleared when the state changes to Maul.
        /// </summary>
        private bool hasStartedPushing;
        /// <summary>
        /// Lerp parameter for the charge, advanced each frame by the frame time multiplied by the
        /// charge rate.
        /// </summary>
        private float kickTimer;
        private float kickMeterPercentage;
        private bool isUsingClassicPassing;
        /// <summary>
        /// Pad state from the end of the previous call, used to tell a fresh trigger pull or
        /// release from a held one.
        /// </summary>
        private SimplifiedController previousState = new SimplifiedController();
        /// <summary>
        /// Seeds the previous pad state from the pad mapped to game controller 0, or from system
        /// index 0 without a GameManager. It then subscribes to kick events, which end a charge,
        /// and to state changes, which re-arm the bind prompt.
        /// </summary>
        public MaulController() {
            var controllerIndex = new GameControllerIndex(0);
            SystemControllerIndex systemControllerIndex = new SystemControllerIndex(0);
            if (GameManager.Exists()) {
                systemControllerIndex = GameManager.GetInstance().GetGameSettings().GetSystemIndexForGameIndex(controllerIndex);
            }
            previousState.UpdateForInput(GamePad.GetState(systemControllerIndex));
            GameEventManager.Instance.AddEventListener<BallKicked>(OnBallKicked);
            GameEventManager.Instance.AddEventListener<GameStateChange>(OnChangeState);
        }

        /// <summary>
        /// Removes both listeners only while the event manager still exists, then drops the stored
        /// pad state before the base teardown.
        /// </summary>
        public override void OnDestroy() {
            if (GameEventManager.Exists()) {
                GameEventManager.Instance.RemoveEventListener<BallKicked>(OnBallKicked);
                GameEventManager.Instance.RemoveEventListener<GameStateChange>(OnChangeState);
            }
            previousState = null;
            base.OnDestroy();
        }

        private void OnChangeState(GameStateChange eventData) {
            if (eventData.NewState == Referee.GameState.Maul) {
                hasStartedPushing = false;
            }
        }

        public override void ControllerUpdate(UserController userController) {

        }

        /// <summary>
        /// Does nothing during transitions. Both sticks are turned by the main camera into flat
        /// world vectors, and a normalised copy of each is kept for directions only. The scrum half
        /// is looked up by current role and may be null, so every use of it below is guarded.
        /// </summary>
        public override void OnHandleInput(UserController userController) {
            if (GameplayTransitionManager.IsPlayingTransition) {
                return;
            }

            // True when directional passing is switched off, which selects the classic
            // trigger-and-shoulder pass layout below.
            bool controlUsingClassicPassing = GameManager.Exists() && !GameManager.GetInstance().GetGameOptions().UseDirectionalPassing;
            isUsingClassicPassing = controlUsingClassicPassing;
            SystemControllerIndex systemIndex = userController.Id;
            IPadState controllerState = GamePad.GetState(systemIndex);
            Team team = userController.Team;
            
            OnHandleDPadInput(userController);
            vibration = Vector2.zero;
            
            Vector3 controllerVector = controllerState.GetLeftAnalogV3();
            Vector3 controllerVectorRight = controllerState.GetRightAnalogV3();

            Vector3 controllerVectorFlat = Camera.main.transform.TransformDirection(controllerVector).Flattened();
            Vector3 controllerVectorNormalized = controllerVectorFlat.normalized;
            Vector3 controllerRVectorFlat = Camera.main.transform.TransformDirection(controllerVectorRight).Flattened();
            Vector3 controllerRVectorNormalized = controllerRVectorFlat.normalized;
            bool shouldFormationPlyerFaceMaul = true;
            Player player = team.GetPlayerByCurrentRole(PlayerRole.ScrumHalf);

            // With directional passing, a non-zero right stick aims at a pass target while the
            // ball can be played out, and a target found keeps the indicator showing. Classic
            // passing or a centred stick clears the scrum half's directional target.
            if (controlUsingClassicPassing == false && controllerVectorRight != Vector3.zero) {
                if (Maul.GetInstance().CanPlayBallOut && player != null) {
                    Player target = player.PassCatchLogic.ChooseDirectionalPassTarget(controllerRVectorNormalized, PassCatchLogic.PassType.None);
                    if (target != null) {
                        shouldFormationPlyerFaceMaul = false;

                        team.UpdateDirectionIndicator(player, controllerRVectorNormalized, (player.PassCatchLogic.CurrentDirectionalPassTarget != null));
                    }
                }
            } else {
                if (player != null) {
                    player.PassCatchLogic.ResetDirectionalPassTarget();
                }
            }

            // shouldFormationPlyerFaceMaul only becomes false inside a branch that checked player
            // for null, so the unguarded else always has a scrum half.
            if (shouldFormationPlyerFaceMaul) {
                team.EnableDirectionalIndicators(false);
                team.DirectionIndicator.SetEnabled(false);
                if (player != null) {
                    player.PassCatchLogic.IsDirectionalPassingActive = false;
                }
            } else {
                player.PassCatchLogic.IsDirectionalPassingActive = true;
            }

            if (Maul.GetInstance().AllowMaulPush && !Maul.GetInstance().CollapsedMaul) {
                // The first right-stick input of each maul adds the bind prompt on this team's HUD
                // side; the side flag is inverted for the away team.
                if (!hasStartedPushing && controllerVectorRight != Vector3.zero) {
                    bool isHomeTeam = true;
                    if (GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME) == GameHudViewController.Side.RIGHT) {
                        isHomeTeam = false;
                    }
                    if (team == team.Referee.HomeTeam) {
                        GameHudViewController.GetInstance().controlPromptManager.AddMaulBindPlayerControls(isHomeTeam);
                    } else {
                        GameHudViewController.GetInstance().controlPromptManager.AddMaulBindPlayerControls(!isHomeTeam);
                    }
                    hasStartedPushing = true;
                }

                // The default mapping sends stick X along world z and stick Y to y. With the
                // END_ON camera, stick X goes along world x instead, signed by whether the camera
                // looks along the team's attacking direction. For example, with TargetDirection 1,
                // a camera forward z of 0.7 keeps X, and a forward z of -0.7 negates it.
                Vector3 maulPushVector = new Vector3(0, controllerState.ThumbSticks.Right.Y, controllerState.ThumbSticks.Right.X);
                var controllerManager = GameManager.GetInstance();
                if (controllerManager != null) {
                    var gameOptions = controllerManager.GetGameOptions();
                    if (gameOptions != null && gameOptions.CurrentCameraSettings == GameSettings.CameraSettings.END_ON) {
                        Vector3 cameraForward = Camera.main.transform.forward;
                        if (Mathf.Sign(cameraForward.z) == team.TargetDirection) {
                            maulPushVector = new Vector3(controllerState.ThumbSticks.Right.X * team.TargetDirection, controllerState.ThumbSticks.Right.Y, 0.0f);
                        } else {
                            maulPushVector = new Vector3(controllerState.ThumbSticks.Right.X * -team.TargetDirection, controllerState.ThumbSticks.Right.Y, 0.0f);
                        }
                    }
                }
                // The dead zone is tested on the whole vector, including its Y part. This vector
                // only places the formation prompt; PushMaul below is given the raw right stick.
                if (maulPushVector.magnitude < ControlTunables.GetInstance().GetRightAnalogDeadZone()) {
                    maulPushVector = Vector3.zero;
                }
                // While stamina remains, the prompt follows the input; at zero stamina it sits at
                // the team's formation position.
                if (team.MaulTeam.Stamina > 0) {
                    if (team == team.Referee.HomeTeam) {
                        FormationMeterManager.GetInstance().HomeFormationPrompt.SetInputBasedPosition(Maul.GetInstance().MaulPosition, maulPushVector, team.TargetDirection);
                    } else {
                        FormationMeterManager.GetInstance().AwayFormationPrompt.SetInputBasedPosition(Maul.GetInstance().MaulPosition, maulPushVector, team.TargetDirection);
                    }
                     
                } else{
                    if (team == team.Referee.HomeTeam) {
                        FormationMeterManager.GetInstance().HomeFormationPrompt.SetPositionFormationTeam(Maul.GetInstance().MaulPosition, team.TargetDirection);
                    } else {
                        FormationMeterManager.GetInstance().AwayFormationPrompt.SetPositionFormationTeam(Maul.GetInstance().MaulPosition, team.TargetDirection);
                    }
                }
                vibration = team.MaulTeam.PushMaul(controllerVectorRight);
            }
            // X collapses the maul, except in practice mode or once the ball is being played out.
            if (controllerState.Buttons.X == ButtonState.Down && !RugbyGame.IsPracticeMode() && !Maul.GetInstance().ShouldPlayBallOut) {
                Maul.GetInstance().CollapseMaul(team);
            }
            // A Pressed left-stick click drives the formation and a Released one recharges the
            // drive; any other state changes neither.
            if (controllerState.Buttons.LeftStick == ButtonState.Pressed) {
                team.MaulTeam.DriveFormation();
            } else if (controllerState.Buttons.LeftStick == ButtonState.Released) {
                team.MaulTeam.DriveRecharge();
            }
            // Distribution is only for the team in possession, while the ball is held or the scrum
            // half is already picking it up, and only until play-out has begun. A None action is
            // promoted to PickUp, and every input below requires PickUp.
            if (team == team.Referee.PossessionTeam) {
                if (team.Referee.Ball.IsHeld || team.FormationScrumHalfAction == Team.ScrumHalfAction.PickUp) {
                    if (Maul.GetInstance().CanPlayBallOut && !Maul.GetInstance().ShouldPlayBallOut) {
                        if (team.FormationScrumHalfAction == Team.ScrumHalfAction.None) {
                            team.FormationScrumHalfAction = Team.ScrumHalfAction.PickUp;
                        }
                        if (team.FormationScrumHalfAction == Team.ScrumHalfAction.PickUp) {
                            // A long pass fires on right-trigger release, when the current value
                            // is zero and the previous one was above zero. Classic passing always
                            // goes right with no aim; otherwise the left stick picks the side and
                            // the right stick aims.
                            if (controllerState.Triggers.Right == 0.0f && previousState.Triggers.Right > 0.0f) {
                                OffTheBallInfo info = null;
                                info = new OffTheBallInfo {
                                    IsOffTheBallRequested = (controllerState.Buttons.L1 == ButtonState.Pressed || controllerState.Buttons.L1 == ButtonState.Down),
                                    InitiatedByControllerId = userController.Id
                                };
                                PassCatchLogic.PassDirection passDirection = GetPassDirectionFromCameraRelative(team, controllerVectorFlat);

                                Vector3 stickDirection = controllerRVectorNormalized;
                                if (isUsingClassicPassing) {
                                    passDirection = PassCatchLogic.PassDirection.Right;
                                    stickDirection = Vector3.zero;
                                }
                                InitiatePass(team, controllerVectorFlat, stickDirection, PassCatchLogic.PassType.MaulLong, passDirection, info);
                                team.MaulTeam.MaulPlayBallOut();
                            }
                            // Classic layout only: releasing the left trigger gives the long pass
                            // to the left.
                            if (team.FormationScrumHalfAction == Team.ScrumHalfAction.PickUp 
                                && controllerState.Triggers.Left == 0.0f && previousState.Triggers.Left > 0.0f
                                && isUsingClassicPassing) {
                                OffTheBallInfo info = null;
                                info = new OffTheBallInfo {
                                    IsOffTheBallRequested = (controllerState.Buttons.L1 == ButtonState.Pressed || controllerState.Buttons.L1 == ButtonState.Down),
                                    InitiatedByControllerId = userController.Id
                                };
                                InitiatePass(team, controllerVectorFlat, Vector3.zero, PassCatchLogic.PassType.MaulLong, PassCatchLogic.PassDirection.Left, info);
                                team.MaulTeam.MaulPlayBallOut();
                            } if (team.FormationScrumHalfAction == Team.ScrumHalfAction.PickUp && controllerState.Buttons.R1 == ButtonState.Up) {
                                OffTheBallInfo info = null;
                                info = new OffTheBallInfo {
                                    IsOffTheBallRequested = (controllerState.Buttons.L1 == ButtonState.Pressed || controllerState.Buttons.L1 == ButtonState.Down),
                                    InitiatedByControllerId = userController.Id
                                };
                                PassCatchLogic.PassDirection passDirection = GetPassDirectionFromCameraRelative(team, controllerVectorFlat);
                                Vector3 stickDirection = controllerRVectorNormalized;
                                if (isUsingClassicPassing) {
                                    passDirection = PassCatchLogic.PassDirection.Right;
                                    info.IsOffTheBallRequested = false;
                                    stickDirection = Vector3.zero;
                                }
                                InitiatePass(team, controllerVectorFlat, stickDirection, PassCatchLogic.PassType.MaulShort, passDirection, info);
                                team.MaulTeam.MaulPlayBallOut();
                            }
                            // Classic layout only: L1 Up gives a short pass to the left, without
                            // an off-the-ball request.
                            if (team.FormationScrumHalfAction == Team.ScrumHalfAction.PickUp  
                                && controllerState.Buttons.L1 == ButtonState.Up && isUsingClassicPassing) {
                                OffTheBallInfo info = null;
                                info = new OffTheBallInfo {
                                    InitiatedByControllerId = userController.Id
                                };
                                InitiatePass(team, controllerVectorFlat, Vector3.zero, PassCatchLogic.PassType.MaulShort, PassCatchLogic.PassDirection.Left, info);
                                team.MaulTeam.MaulPlayBallOut();
                            }

                            // A starts a box kick and sets the action to Kick, so the run check
                            // below is skipped in the same frame.
                            if (team.FormationScrumHalfAction == Team.ScrumHalfAction.PickUp && controllerState.Buttons.A == ButtonState.Down) {
                                InitiateKick(team, controllerVectorFlat);
                                team.MaulTeam.MaulPlayBallOut();
                            }
                            // B runs in the left stick's direction. With a centred stick the
                            // action stays PickUp, yet MaulPlayBallOut is still called.
                            if (team.FormationScrumHalfAction == Team.ScrumHalfAction.PickUp && controllerState.Buttons.B == ButtonState.Down) {
                                if (controllerVectorFlat != Vector3.zero) {
                                    InitiateRun(team, controllerVectorFlat);
                                } else {
                                    team.FormationScrumHalfAction = Team.ScrumHalfAction.PickUp;
                                }
                                team.MaulTeam.MaulPlayBallOut();
                            }
                        }
                        // Clears the meter baseline on each frame the ball is waiting to come out,
                        // so a kick started this frame measures its gap afresh in RampUpKick.
                        maxKickPower = float.MinValue;
                        deltaKickPower = float.MinValue;

                    }
                }
            }
            // Keeps charging on every frame after a kick starts, until a BallKicked event clears
            // hasStartedKick.
            if (hasStartedKick) {
                RampUpKick(team, player, controllerState, systemIndex, controllerVector, controllerVectorFlat);
            }
            
            // Adding a player uses Y in the classic layout; otherwise it needs a fresh
            // left-trigger pull, with the current value above zero and the previous one zero.
            if (isUsingClassicPassing) {
                if (controllerState.Buttons.Y == ButtonState.Down) {
                    team.MaulTeam.AddPlayerToMaul();
                }
            } else {
                if (controllerState.Triggers.Left > 0.0f && previousState.Triggers.Left == 0.0f) {
                    team.MaulTeam.AddPlayerToMaul();
                }
            }
            // Rumble is sent every frame, with zero strength unless the maul was pushed this
            // frame.
            userController.VibrationManager.Vibrate(VibrationManager.VibrationType.Maul, vibration.x, vibration.y);
            previousState.UpdateForInput(controllerState);
        }
        /// <summary>
        /// The run's side comes from the same left-stick rule that passes use.
        /// </summary>
        private void InitiateRun(Team team, Vector3 leftStickCameraRelative) {
            team.FormationScrumHalfPassDirection = GetPassDirectionFromCameraRelative(team, leftStickCameraRelative);
            team.FormationScrumHalfAction = Team.ScrumHalfAction.Run;
        }
        /// <summary>
        /// Picks the wind or no-wind box-kick speeds and resets the charge to its start values. It
        /// publishes those values on the Team at once, so the Team holds the minimum kick before
        /// any charging. A centred left stick kicks straight along the team's attacking direction,
        /// (0, 0, TargetDirection).
        /// </summary>
        private void InitiateKick(Team team, Vector3 leftStickCameraRelative) {
            if (GameManager.GetInstance().UseWindOpenPlay()) {
                endVelocity = BallTunables.GetInstance().ScrumHalfBoxKickVelocity;
                startVelocity = BallTunables.GetInstance().MinScrumHalfBoxKickVelocity;
            } else {
                endVelocity = BallTunables.GetInstance().ScrumHalfBoxKickVelocityNoWind;
                startVelocity = BallTunables.GetInstance().MinScrumHalfBoxKickVelocityNoWind;
            }
            endAngularVelocity = BallTunables.GetInstance().ScrumHalfBoxKickAngularVelocity;
            startAngularVelocity = BallTunables.GetInstance().MinScrumHalfBoxKickAngularVelocity;
            kickVelocity = startVelocity;
            angularVelocity = startAngularVelocity;
            kickTimer = 0.0f;
            hasStartedKick = true;
            team.FormationScrumHalfAction = Team.ScrumHalfAction.Kick;
            team.FormationScrumHalfKickVelocity = kickVelocity;
            team.FormationScrumHalfKickAngularVelocity = angularVelocity;
            if (leftStickCameraRelative.magnitude > 0.0f) {
                team.FormationScrumHalfKickDirection = leftStickCameraRelative;
            } else {
                team.FormationScrumHalfKickDirection = new Vector3(0, 0, team.TargetDirection);
            }
        }
        /// <summary>
        /// The charge rises only while Cross is Pressed and the current x speed is below the end x
        /// speed; Vector3.Lerp clamps kickTimer to 1. Example: start x 10, end x 20, charge rate 2
        /// and frame time 0.05 give a timer of 0.1, so x is 11, the baseline gap is 9 and the meter
        /// reads 0. At a timer of 0.2, x is 12, the gap is 8 and the meter reads 1 − 8/9 ≈ 0.11. If
        /// the start x is not below the end x, only the else branch runs.
        /// </summary>
        private void RampUpKick(Team team, Player player, IPadState controllerState, SystemControllerIndex controllerIndex, Vector3 leftStick, Vector3 leftStickCameraRelative) {            
            GameHudViewController.Side side = GetTeamGUISide(team);
            // Opens the power meter at zero whenever it is not showing.
            if(!GameHudViewController.GetInstance().IsKickPowerHUDEnabled(side)) {
                kickMeterPercentage = 0f;
                GameEventManager.Instance.FireEvent(new EnableKickPowerHUD {
                    side = side,
                    enabled = true,
                    power = kickMeterPercentage,
                    displayTime = KickAngleTunables.GetInstance().KickPowerMeterDisplayTime
                });
            }

            kickTimer += Time.deltaTime * BallTunables.GetInstance().ScrumHalfBoxKickChargeRate;
            if (controllerState.Buttons.GetState(ButtonMapping.Cross) == ButtonState.Pressed && kickVelocity.x < endVelocity.x) {
                kickVelocity = Vector3.Lerp(startVelocity, endVelocity, kickTimer);
                angularVelocity = Vector3.Lerp(startAngularVelocity, endAngularVelocity, kickTimer);

                if(maxKickPower == float.MinValue) {
                    maxKickPower = Mathf.Abs(kickVelocity.x - endVelocity.x);
                }
                deltaKickPower = Mathf.Abs(kickVelocity.x - endVelocity.x);
                // A zero baseline, when the first charging step already reached the end speed,
                // would divide by zero, so no update is sent.
                if(maxKickPower != 0.0f) {
                    kickMeterPercentage = Mathf.Min((1f - (deltaKickPower / maxKickPower)), 1f);
                    GameEventManager.Instance.FireEvent(new UpdateKickPower {
                        side = side,
                        power = kickMeterPercentage
                    });
                }

                team.FormationScrumHalfKickVelocity = kickVelocity;
                team.FormationScrumHalfKickAngularVelocity = angularVelocity;
                // A centred stick keeps the last kick direction and hides the direction indicator.
                if (leftStickCameraRelative.magnitude > 0.0f) {
                    team.FormationScrumHalfKickDirection = leftStickCameraRelative;
                }
                // direction indicator
                if (leftStick != Vector3.zero) {
                    team.UpdateDirectionIndicator(player, leftStickCameraRelative, true);
                } else {
                    team.DirectionIndicator.SetEnabled(false);
                }
            } else {
                // When not charging, the meter event is sent again with the last percentage and no
                // enabled value set.
                GameEventManager.Instance.FireEvent(new EnableKickPowerHUD {
                    side = side,
                    power = kickMeterPercentage
                });
            }
        }
        /// <summary>
        /// Uses the kicking player's team indicator, and runs for every BallKicked event, whichever
        /// team kicked.
        /// </summary>
        private void ResetKicking(Player player) {
            hasStartedKick = false;
            kickVelocity = startVelocity;
            angularVelocity = startAngularVelocity;
            player.Team.DirectionIndicator.SetEnabled(false);
        }
        private void OnBallKicked(BallKicked data) {
            ResetKicking(data.KickingPlayer);
        }
        private void InitiatePass(Team team, Vector3 leftStickCameraRelative, Vector3 rightStickCameraRelative, PassCatchLogic.PassType passType, 
            PassCatchLogic.PassDirection passDirection, OffTheBallInfo offTheBallInfo) {
            team.SetupFormationPass(leftStickCameraRelative, rightStickCameraRelative, passType, passDirection, offTheBallInfo);
        }

        /// <summary>
        /// The side is the left stick's x multiplied by the team's attacking direction: negative is
        /// Left and positive is Right. A centred stick falls back to the maul's x position, despite
        /// the variable's name. Example: with direction -1, a stick x of -0.4 gives 0.4, so Right.
        /// With a centred stick and the maul at x 15, the product is -15, so Right; with the maul
        /// at x 0 it is 0, so Left.
        /// </summary>
        private PassCatchLogic.PassDirection GetPassDirectionFromCameraRelative(Team team, Vector3 leftStickCameraRelative) {
            float controllerValue = Maul.GetInstance().MaulPosition.x;
            PassCatchLogic.PassDirection passDirection = PassCatchLogic.PassDirection.None;
            if(leftStickCameraRelative.x * team.TargetDirection < 0.0) {
                passDirection = PassCatchLogic.PassDirection.Left;
            } else if(leftStickCameraRelative.x * team.TargetDirection > 0.0) {
                passDirection = PassCatchLogic.PassDirection.Right;
            } else {
                if(controllerValue * team.TargetDirection >= 0.0) {
                    passDirection = PassCatchLogic.PassDirection.Left;
                } else {
                    passDirection = PassCatchLogic.PassDirection.Right;
                }
            }
            return passDirection;
        }
    }
}
