/*
 * Provides debug replay and drill controls that run each frame while the replay debug flag is on.
 * Init builds the list of input devices to cycle through, leaving out the keyboard, and caches the
 * ReplayManager. Update does nothing until Init has cached that manager, and again after OnDestroy
 * clears it. The Back button toggles scrub playback. While a replay is showing, the first game
 * controller's L2/R2 and the frame buttons step through it. Other buttons leave the replay to
 * reset play, switch the default input device, or flip AI debug flags.
 */
using PELRILOR.Rugby;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.Menu;
using InputLib;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class ReplayController
    {
        /// <summary>
        /// Starts with one entry, and Init only replaces it with a non-empty array, so the modulo
        /// and the wrap-around in Update never work on a zero length.
        /// </summary>
        private string[] inputDevices = { "none" };
        /// <summary>
        /// Index of the device last chosen with NextInputDevice or PreviousInputDevice. It always
        /// stays within inputDevices.
        /// </summary>
        private int currentInputDevice = 0;
        /// <summary>
        /// Null until Init runs and again after OnDestroy; Update checks it before doing anything.
        /// </summary>
        private ReplayManager replayManager;
        /// <summary>
        /// Looked up on each access rather than cached, so it always follows the game's current
        /// Referee.
        /// </summary>
        private Referee Referee { get { return RugbyGame.GetInstance().Referee; } }


        public ReplayController()
        {
        }

        public void Init()
        {
            // Any exception from enumeration is swallowed. The default one-entry list then stays
            // in place, and the manager below is still cached.
            try
            {
                List<string> lStr;
                int num = GamePadDeviceFactory.GetInstance().EnumerateControllers(out lStr);
                if (num > 0)
                {
                    // Keyboard is left out of the cycling list. The list is replaced only when
                    // enumeration reports at least one device other than the keyboard.
                    string[] devices = lStr.Where(e => e != "Keyboard").ToArray();
                    if (devices.Length > 0)
                    {
                        inputDevices = devices;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Assigned outside the try block so replays still work when device enumeration fails.
            replayManager = ReplayManager.Instance;

            
        }

        public void OnDestroy()
        {
            // With the reference cleared, the guard in Update skips all replay input.
            replayManager = null;
        }

        public void Update()
        {
            if (DebugFlags.GetInstance().EnableReplays && replayManager != null)
            {
                // Back toggles playback: it leaves a replay that is showing, or otherwise starts
                // one in scrub mode.
                if (GameInput.GetButtonDown("Back", SystemControllerIndex.Any))
                {
                    if (replayManager.IsShowingReplay())
                    {
                        //If we are currently showing a replay, exit out of it.
                        replayManager.StopPlayback();
                    }
                    else
                    {
                        // A replay only starts when the game says gameplay can be paused at this
                        // moment.
                        if (RugbyGame.GetInstance().CanPauseGameplay())
                        {
                            replayManager.StartPlayback(ReplayManager.PlaybackMode.Scrub);
                        }
                    }
                }

                // Checked again after the Back handling, so a replay started this frame takes
                // stepping input at once, and one stopped this frame does not.
                if (replayManager.IsShowingReplay())
                {
                    if (GameInput.NumberOfControllers > 0)
                    {
                        // Game slot 0 is mapped to its system controller. Without a GameManager,
                        // system controller 0 is used instead.
                        GameControllerIndex gameIndex = new GameControllerIndex(0);
                        SystemControllerIndex systemIndex = new SystemControllerIndex(0);

                        if (GameManager.Exists())
                        {
                            systemIndex = GameManager.GetInstance().GetGameSettings().GetSystemIndexForGameIndex(gameIndex);
                        }

                        IPadState controllerState = GamePad.GetState(systemIndex);
                        // The branches are exclusive and checked in order. With both triggers
                        // pressed, only StepPreviousFrame runs. UnlockInput runs only when neither
                        // trigger is pressed and one reports Released.
                        if (controllerState.Buttons.L2 == ButtonState.Pressed)
                        {
                            replayManager.Recorder.StepPreviousFrame();
                        }
                        else if (controllerState.Buttons.R2 == ButtonState.Pressed)
                        {
                            replayManager.Recorder.StepNextFrame();
                        }
                        else if (controllerState.Buttons.L2 == ButtonState.Released)
                        {
                            replayManager.Recorder.UnlockInput();
                        }
                        else if (controllerState.Buttons.R2 == ButtonState.Released)
                        {
                            replayManager.Recorder.UnlockInput();
                        }
                    }

                    // These are held-button checks, so frames keep advancing while the button is
                    // down. The reset buttons are only looked at when neither frame button is
                    // held, and at most one reset runs per frame.
                    if (GameInput.GetButton("PreviousFrame", SystemControllerIndex.Any))
                    {
                        replayManager.Recorder.PreviousFrame();
                    }
                    else if (GameInput.GetButton("NextFrame", SystemControllerIndex.Any))
                    {
                        replayManager.Recorder.NextFrame();
                    }

                    else if (GameInput.GetButtonDown("Reset", SystemControllerIndex.Any))
                    {
                        if (replayManager.IsShowingReplay())
                        {
                            // Playback is stopped before the referee resets, so the reset applies
                            // to live play and not to the replay.
                            replayManager.StopPlayback();
                            Referee.ResetToKickoff(Referee.HomeTeam);
                        }
                    }

                    else if (GameInput.GetButtonDown("Scrum", SystemControllerIndex.Any))
                    {
                        if (replayManager.IsShowingReplay())
                        {
                            replayManager.StopPlayback();
                            Referee.ResetToScrum();
                        }
                    }
                    else if (GameInput.GetButtonDown("Lineout", SystemControllerIndex.Any))
                    {
                        if (replayManager.IsShowingReplay())
                        {
                            replayManager.StopPlayback();
                            Referee.ResetToLineout();
                        }
                    }

                    // Checked again because a reset branch above may have just stopped playback.
                    if (replayManager.IsShowingReplay())
                    {
                        if (GameInput.GetButtonDown("NextInputDevice", SystemControllerIndex.Any))
                        {
                            // Pre-increment, then wrap. With 3 devices and index 2, ++ gives 3,
                            // and 3 % 3 = 0.
                            currentInputDevice = ++currentInputDevice % inputDevices.Length;
                            GamePadDeviceFactory.GetInstance().SetDefaultDevice(inputDevices[currentInputDevice]);
                            // The controller is reread from the factory after the default changes,
                            // so GameInput reads from the newly chosen device.
                            GameInput.Controller = GamePadDeviceFactory.GetInstance().GamePadDevice;
                        }
                        else if (GameInput.GetButtonDown("PreviousInputDevice", SystemControllerIndex.Any))
                        {
                            // Wraps backwards: from index 0 the decrement gives -1, which becomes
                            // the last index.
                            if (--currentInputDevice < 0)
                            {
                                currentInputDevice = inputDevices.Length - 1;
                            }
                            GamePadDeviceFactory.GetInstance().SetDefaultDevice(inputDevices[currentInputDevice]);
                            GameInput.Controller = GamePadDeviceFactory.GetInstance().GamePadDevice;
                        }

                        if (GameInput.GetButtonDown("ToggleAIvsAI", SystemControllerIndex.Any))
                        {
                            // Each AI toggle also ends the replay, so play resumes with the new
                            // setting.
                            ControlTunables.GetInstance().AIvsAI = !ControlTunables.GetInstance().AIvsAI;
                            replayManager.StopPlayback();
                        }

                        if(GameInput.GetButtonDown("ToggleDummyAI", SystemControllerIndex.Any))
                        {
                            DebugFlags.GetInstance().AIDefenseDummyMode = !DebugFlags.GetInstance().AIDefenseDummyMode;
                            replayManager.StopPlayback();
                        }
                    }
                }
            }
        }
    }
}
