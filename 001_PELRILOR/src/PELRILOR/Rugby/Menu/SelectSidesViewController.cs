/*
 * Runs the screen where each connected gamepad chooses the home side, the away side or neither.
 * Horizontal stick or D-pad input from a pad steps that pad's own icon between AWAY, UNASSIGNED
 * and HOME, with at most two pads per side. OnEnter builds the icons from GameSettings, snapshots
 * their statuses and may show a disconnect popup. Confirming with A or B either warns that nobody
 * is assigned, or writes the statuses to GameSettings, fires ControllerAssignmentChanged, records
 * in GameData which sides are human controlled, pops the panel and brings up the pause menu. Pad
 * connection changes and user sign-outs update the icons while the screen is open.
 */
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.SystemEvents;
using InputLib;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    public class SelectSidesViewController : ViewController
    {
        /// <summary>
        /// Cap on pads per side, enforced by MoveController.
        /// </summary>
        private const int MAX_PLAYERS_PER_TEAM = 2;
        /// <summary>
        /// Several loops index icons 0 to 3 directly with this value, so the screen needs at least
        /// four icons.
        /// </summary>
        private const int MAX_CONTROLLERS = 4;

        [SerializeField]
        private FriendlyMatchTeamSelectionPanel teamSelectionPanel = null;
        [SerializeField]
        private GameObject ControllerSelectButton = null;

        private WidgetPanel widgetPanel = null;
        private MoveControllerIcon[] controllerIcons = null;
        /// <summary>
        /// Maps icon position to system pad index. It starts as the identity map and is replaced
        /// from GameSettings in SetInitialControllerUI.
        /// </summary>
        private SystemControllerIndex[] iconIdxToControllerIdx = { new SystemControllerIndex(0), new SystemControllerIndex(1),
                                                                   new SystemControllerIndex(2), new SystemControllerIndex(3) };
        // Private variables to store left stick position
        private float[] oldXAxis = { 0f, 0f, 0f, 0f };
        private float[] oldYAxis = { 0f, 0f, 0f, 0f };
        /// <summary>
        /// Statuses captured on entry. HasControllerInformationChanged compares against them and
        /// ResetControllerSettings restores from them.
        /// </summary>
        private GameSettings.ControllerSettings[] originalControllerStatus = new GameSettings.ControllerSettings[MAX_CONTROLLERS];
        private int signingInControllerIdx = -1;

        /// <summary>
        /// Undoes the listeners added in OnEnter and PrepareForPopup; it assumes Init has already
        /// set widgetPanel.
        /// </summary>
        public void OnDestroy()
        {
            WidgetOverlayStack.UnloadUnusedWidgetsAsset();
            widgetPanel.ClearInputActions();
            widgetPanel = null;
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<PrimaryUserSignedOut>(OnPrimaryUserSignOut);
                GameEventManager.Instance.RemoveEventListener<UserUpdated>(OnUserUpdated);
            }
        }

        public override IEnumerator Init()
        {
            widgetPanel = GetComponent<WidgetPanel>();
            // A and B both confirm the screen; no input is bound to cancel.
            widgetPanel.RegisterAction(InputType.bButton, OnTeamSelectionPanel);
            widgetPanel.RegisterAction(InputType.aButton, OnTeamSelectionPanel);
            // D-pad and left stick share one handler, which only reacts to mostly horizontal
            // input.
            widgetPanel.RegisterAction(InputType.dPad, OnDPAD);
            widgetPanel.RegisterAction(InputType.analogStickOne, OnDPAD);

            yield return null;
        }

        public override IEnumerator OnEnter(ScreenTransitionData transitionData)
        {
            // Paired with the removals in OnExit and OnDestroy.
            GameEventManager.Instance.AddEventListener<UserUpdated>(OnUserUpdated);

            // Returning from a popup keeps unsaved edits, while a fresh entry rebuilds the icons
            // and the snapshot. The order matters, because statuses must be set on the icons
            // before SetOriginalControllerStatuses reads them back.
            if (!transitionData.IsReturningFromPopUp())
            {
                controllerIcons = ControllerSelectButton.GetComponentsInChildren<MoveControllerIcon>();
                SetInitialControllerUI();
                SetOriginalControllerStatuses();
                CheckForControllerDisconnects();
            }
            // The base enter runs on the overlay stack's coroutine host and is awaited before this
            // one finishes.
            yield return WidgetOverlayStack.GetInstance().StartCoroutine(base.OnEnter(transitionData));
        }

        // Assuming that SetInitialControllerUI is called before this function
        private void SetOriginalControllerStatuses()
        {
            // For every controller in the game
            for (int i = 0; i < MAX_CONTROLLERS; i++)
            {
                // If the game is in Controller Disconnected popups, grab Controller_settings from GlobalControllerManager
                // because Game Settings will not have been updated yet
                if(GlobalControllerManager.GetInstance().InControllerDisconnectFlow)
                {
                    originalControllerStatus[i] = GlobalControllerManager.GetInstance().GetControllerSettings()[i];
                }
                // Otherwise grab from the Game_settings
                else
                {
                    originalControllerStatus[i] = controllerIcons[i].GetStatus();
                }
            }
        }

        private void SetInitialControllerUI()
        {
            GameSettings gameSettings = GameManager.GetInstance().GetGameSettings();
            GameSettings.ControllerSettings[] settings = gameSettings.GetControllerStatus();
            // From here on, icon order follows the active controller map rather than system pad
            // order.
            iconIdxToControllerIdx = gameSettings.GetActiveControllerIdxMap().GetArray();
            for (int i = 0; i < controllerIcons.Length; ++i)
            {
                SystemControllerIndex iconControllerIdx = iconIdxToControllerIdx[i];
                IPadState controllerState = GameInput.Controller.GetState(iconControllerIdx.SysIndex);
                // A missing pad state hides the icon and leaves its status as it was.
                if (controllerState == null)
                {
                    controllerIcons[i].SetIconHidden(true);
                }
                else
                {
                    // Statuses are read by icon position, the same order in which
                    // SaveControllerSettings writes them.
                    GameSettings.ControllerSettings setting = settings[i];
                    controllerIcons[i].SetStatus(setting);
                    controllerIcons[i].SetIconHidden(!controllerState.IsConnected);
                }
            }
        }

        /// <summary>
        /// Returns the icon showing the given pad, or -1 when the pad is not in the map; callers
        /// use -1 to ignore the input.
        /// </summary>
        private int GetIconIdxForController(SystemControllerIndex controllerIdx)
        {
            for (int i = 0; i < iconIdxToControllerIdx.Length; ++i)
            {
                if (iconIdxToControllerIdx[i] == controllerIdx)
                {
                    return i;
                }
            }

            return -1;
        }

        private void ResetControllerSettings()
        {
            {
                // Puts back the statuses captured on entry, discarding moves made on this screen.
                GameSettings.ControllerSettings[] origSettings = originalControllerStatus;
                for (int i = 0; i < origSettings.Length; i++)
                {
                    controllerIcons[i].SetStatus(origSettings[i]);
                }
            }

            // If no controller state exist, disable the UI
            for (int i = 0; i < controllerIcons.Length; ++i)
            {
                // Visibility is recomputed from the current pad states after the restore.
                IPadState controllerState = GameInput.Controller.GetState(i);
                if (controllerState == null)
                {
                    controllerIcons[i].SetIconHidden(true);
                }
                else
                {
                    controllerIcons[i].SetIconHidden(!controllerState.IsConnected);
                }
            }
        }

        /// <summary>
        /// Confirm handler. An all-unassigned layout triggers a warning popup; otherwise both
        /// branches save the settings and close the screen.
        /// </summary>
        private void OnTeamSelectionPanel(InputData data)
        {
            // No controllers have been assigned
            if (AreAllPlayersInactive())
            {
                PromptNoActivePlayers();
                GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Warning });
            }

            // One or more teams assigned
            else
            {
                // Save and Continue
                if (HasControllerInformationChanged())
                {
                    PromptSaveControllerSettings();

                }
                // Controller info has not changed, continue
                else
                {
                    SaveControllerSettings();
                    // An unchanged layout is still saved before closing.
                    Close(data);
                }
            }
        }

        /// <summary>
        /// Button of the no-assignment popup: drops the sign-out listener and closes the popup,
        /// leaving this screen open for edits.
        /// </summary>
        private void OnNoControllerAssignedCallBack(InputData data)
        {
            DismissPopup();
            GenericPopUpViewController.CloseWindow(data);
        }

        private void OnDPAD(InputData data)
        {
            // The pad that sent the input selects the icon, so each pad can only move itself.
            int iconIdx = GetIconIdxForController(new SystemControllerIndex(data.controllerId));
            if (iconIdx < 0 || iconIdx >= controllerIcons.Length)
            {
                return;
            }

            if (!data.HasAxisChanged())
            {
                return;
            }

            // Clamp the x axis
            float yAxis = data.axis.y;
            float xAxis = data.axis.x;

            // Only mostly horizontal input counts, and it is reduced to -1, 0 or 1. Example: (0.7,
            // 0.3) becomes (1, 0) and moves right, while (0.2, -0.9) is dropped.
            if (Math.Abs(xAxis) > Math.Abs(yAxis))
            {
                xAxis = (xAxis < -float.Epsilon) ? -1f :// negative
                         (xAxis > float.Epsilon) ? 1f :// positve
                         0f;          // zero
                InputData copy = new InputData();
                copy.type = InputType.analogStickOne;
                copy.axis = new Vector2(xAxis, 0f);
                MoveController(copy, iconIdx);
            }
        }

        /// <summary>
        /// One step per call: left goes AWAY, UNASSIGNED, HOME and right goes HOME, UNASSIGNED,
        /// AWAY, so crossing sides takes two moves. Entering a side is refused, with no sound, when
        /// it already holds MAX_PLAYERS_PER_TEAM pads. Example: with two pads on HOME, a third
        /// UNASSIGNED pad pushing left stays put.
        /// </summary>
        private void MoveController(InputData data, int iconIndex)
        {
            if (controllerIcons != null && iconIndex < controllerIcons.Length)
            {
                if (data.axis.x < 0)	// Moving Left
                {
                    if (controllerIcons[iconIndex].GetStatus() == GameSettings.ControllerSettings.AWAY)
                    {
                        controllerIcons[iconIndex].SetStatus(GameSettings.ControllerSettings.UNASSIGNED);
                        GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MenuDown });
                    }
                    else if (controllerIcons[iconIndex].GetStatus() == GameSettings.ControllerSettings.UNASSIGNED && GetPlayersOnTeam(GameSettings.ControllerSettings.HOME) < MAX_PLAYERS_PER_TEAM)
                    {
                        controllerIcons[iconIndex].SetStatus(GameSettings.ControllerSettings.HOME);
                        GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MenuDown });
                    }
                }
                else if (data.axis.x > 0)	// Moving Right
                {
                    if (controllerIcons[iconIndex].GetStatus() == GameSettings.ControllerSettings.HOME)
                    {
                        controllerIcons[iconIndex].SetStatus(GameSettings.ControllerSettings.UNASSIGNED);
                        GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MenuUp });

                    }
                    else if (controllerIcons[iconIndex].GetStatus() == GameSettings.ControllerSettings.UNASSIGNED && GetPlayersOnTeam(GameSettings.ControllerSettings.AWAY) < MAX_PLAYERS_PER_TEAM)
                    {
                        controllerIcons[iconIndex].SetStatus(GameSettings.ControllerSettings.AWAY);
                        GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MenuUp });
                    }
                }
            }
        }
        
        /// <summary>
        /// A side counts as human controlled if any icon is on it. Example: icons HOME, UNASSIGNED,
        /// UNASSIGNED, HOME set home to true and away to false.
        /// </summary>
        private void Close(InputData data)
        {
            // Now that we know who controls which side, we can save the values to GameData for later use
            bool isHomeTeamHumanControlled = false;
            bool isAwayTeamHumanControlled = false;
            for (int i = 0; i < MAX_CONTROLLERS; ++i)
            {
                if (controllerIcons[i].GetStatus() == GameSettings.ControllerSettings.HOME)
                {
                    isHomeTeamHumanControlled = true;
                }
                else if (controllerIcons[i].GetStatus() == GameSettings.ControllerSettings.AWAY)
                {
                    isAwayTeamHumanControlled = true;
                }
            }
            // GameData is read, changed and written back through GameManager.
            GameData gameData = PELRILOR.GameManager.GetInstance().GetGameData();
            gameData.IsHomeTeamHumanControlled = isHomeTeamHumanControlled;
            gameData.IsAwayTeamHumanControlled = isAwayTeamHumanControlled;
            GameManager.GetInstance().SetGameData(gameData);

            GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Back });
            // The panel is popped first, and the pause menu is spawned only if it is not already
            // on the overlay stack.
            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.SelectSides);

            if (!WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.Pause))
            {
                RugbyGame.GetInstance().Referee.GameMenuManager.SpawnPauseMenu(HalfTimeMenuViewController.HalfTimeScreenMode.Pause);
            }
        }
        
        //----------------------------------------------
        //	PURPOSE: Checks to see if all players are inactive or have no controllers assigned
        //	RETURN: true if all players are inactive, false otherwise
        //----------------------------------------------
        private bool AreAllPlayersInactive()
        {
            bool areAllPlayersInactive = true;
            for (int i = 0; i < MAX_CONTROLLERS; ++i)
            {
                if (controllerIcons[i].GetStatus() != GameSettings.ControllerSettings.UNASSIGNED)
                {
                    areAllPlayersInactive = false;
                }
            }
            return areAllPlayersInactive;
        }
        
        //----------------------------------------------
        //	PURPOSE: Checks to see if the assignment of controller icons has changed since we entered the screen
        //	RETURN: true if the controller info has changed, false otherwise
        //----------------------------------------------
        private bool HasControllerInformationChanged()
        {
            // Stops at the first icon whose status differs from the snapshot.
            for (int i = 0; i < MAX_CONTROLLERS; ++i)
            {
                if (originalControllerStatus[i] != controllerIcons[i].GetStatus())
                {
                    return true;
                }
            }
            return false;
        }
               
        //----------------------------------------------
        //	PURPOSE: Prompt popup for no active players
        //----------------------------------------------
        private void PromptNoActivePlayers()
        {
            // The sign-out listener is added before the popup opens so that a sign-out closes it;
            // the button callback and the dismiss callback both remove it again.
            PrepareForPopup();
            string topText = "STR_POPUP_SIDESELECT_NOCONTROLLERASSIGNED";
            List<CallOutButtonData> buttonDatas = new List<CallOutButtonData>();
            buttonDatas.Add(new CallOutButtonData()
            {
                ButtonText = "STR_YES",
                InputButton = InputType.aButton,
                ButtonCallback = OnNoControllerAssignedCallBack
            });

            GenericPopUpViewController.ShowNewPopUp(buttonDatas, GenericPopUpViewController.ButtonAlignment.Vertical, topText, DismissPopup, true);
        }

        //----------------------------------------------
        //	PURPOSE: Saves the controller settings and closes the screen
        //----------------------------------------------
        private void PromptSaveControllerSettings()
        {
            // No popup is shown here; an empty InputData goes straight to ClosePopUpWithSaving,
            // which saves and closes the screen.
            ClosePopUpWithSaving(new InputData());
        }

        private void OnPrimaryUserSignOut(PrimaryUserSignedOut eventInfo)
        {
            // Any open popup is closed when the primary user signs out.
            if (GenericPopUpViewController.IsPopupShowing())
            {
                GenericPopUpViewController.CloseWindow();
            }
        }

        private void DismissPopup()
        {
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<PrimaryUserSignedOut>(OnPrimaryUserSignOut);
            }
        }

        private void PrepareForPopup()
        {
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.AddEventListener<PrimaryUserSignedOut>(OnPrimaryUserSignOut);
            }
        }

        private void ClosePopUpWithSaving(InputData data)
        {
            // Order: the listener is removed, the settings are written, the popup window is
            // closed, then Close records the sides and leaves the screen.
            DismissPopup();
            SaveControllerSettings();
            GenericPopUpViewController.CloseWindow(data);

            Close(data);
        }

        private void ClosePopUpWithoutSaving(InputData data)
        {
            DismissPopup();

            // Reset the controller settings only if you are not in the controller disconenct flow
            if (!GlobalControllerManager.GetInstance().InControllerDisconnectFlow)
            {
                ResetControllerSettings();
            }

            GenericPopUpViewController.CloseWindow(data);
        }
        
        //----------------------------------------------
        //	PURPOSE: Writes to GameSettings Controller Status
        //----------------------------------------------
        private void SaveControllerSettings()
        {
            GameManager gm = GameManager.GetInstance();
            if (gm != null)
            {
                GameSettings settings = gm.GetGameSettings();

                if (settings != null)
                {
                    // A new array is built on each save, read from the four icons in icon order.
                    GameSettings.ControllerSettings[] controller_settings = new GameSettings.ControllerSettings[MAX_CONTROLLERS];
                    for (int i = 0; i < MAX_CONTROLLERS; ++i)
                    {
                        controller_settings[i] = controllerIcons[i].GetStatus();
                    }
                    settings.SetControllerStatus(controller_settings);
                    // Listeners receive the new statuses and the current icon-to-pad map; the map
                    // is stored in the settings only after the event has fired.
                    GameEventManager.Instance.FireEvent<ControllerAssignmentChanged>(new ControllerAssignmentChanged()
                    {
                        InPractice = false,
                        ControllerStatuses = controller_settings,
                        NewActiveControllerMap = iconIdxToControllerIdx
                    });
                    settings.SetControllerStatus(controller_settings);
                    settings.SetActiveControllerIdxMap(iconIdxToControllerIdx);
                }

                gm.SetGameSettings(settings);
            }
        }

        private int GetPlayersOnTeam(GameSettings.ControllerSettings teamAssignment)
        {
            // Counts icons currently on the given side; MoveController compares the count with
            // MAX_PLAYERS_PER_TEAM.
            int playersOnTeam = 0;
            for (int i = 0; i < controllerIcons.Length; ++i)
            {
                if(controllerIcons[i].GetStatus() == teamAssignment)
                {
                    ++playersOnTeam;
                }
            }
            return playersOnTeam;
        }

        //----------------------------------------------
        //	PURPOSE: Checks to see if any controllers have disconnected since we went to the Controller Disconnect tutorial
        //----------------------------------------------
        void CheckForControllerDisconnects()
        {
            // Runs only during the disconnect flow. The last known statuses from
            // GlobalControllerManager are compared with GameSettings, and a differing game slot is
            // turned into a system pad index. If several slots differ, the last one found is used.
            if (GlobalControllerManager.GetInstance().InControllerDisconnectFlow)
            {
                // Search through all four controllers and find the one that's disconnected. 
                SystemControllerIndex disconnectIdx = new SystemControllerIndex(-1);
                GameSettings.ControllerSettings[] controller_settings_last = GlobalControllerManager.GetInstance().GetControllerSettings();
                GameSettings.ControllerSettings[] controller_settings_current = GameManager.GetInstance().GetGameSettings().GetControllerStatus();
                for (int i = 0; i < 4; i++)
                {
                    if (controller_settings_last[i] != controller_settings_current[i])
                    {
                        disconnectIdx = GameManager.GetInstance().GetGameSettings().GetSystemIndexForGameIndex(new GameControllerIndex(i));
                    }
                }
                // An index of -1 means no slot differed, so no popup is shown.
                if (disconnectIdx.IsValid())
                {
                    // Clear the Controller Message Queue of all past calls so that only the message pertaining to the currently disconnected controller will show.
                    GenericPopUpViewController.ClearMessageQueue();
                    // Show Controller Disconnect pop-up
                    List<CallOutButtonData> buttonDatas = new List<CallOutButtonData>();
                    buttonDatas.Add(new CallOutButtonData()
                    {
                        ButtonText = "STR_OK",
                        InputButton = InputType.aButton,
                        ButtonCallback = OnCloseControllerDisconnectpopUp
                    });
                    // The pad number shown is one-based. Example: system index 2 is shown as 3.
                    GenericPopUpViewController.ShowNewPopUp(buttonDatas, GenericPopUpViewController.ButtonAlignment.Vertical, "STR_POPUP_CONTROLLERDISCONNECT", new List<string>() { (disconnectIdx.SysIndex + 1).ToString() }, DismissPopup, true);
                }
            }
        }

        //----------------------------------------------
        //	PURPOSE: Closes the Controller Disconnect pop-up only.
        //----------------------------------------------
        private void OnCloseControllerDisconnectpopUp(InputData data)
        {
            DismissPopup();
            GenericPopUpViewController.CloseWindow(data);
            // Gives focus back to the team selection panel after the popup closes.
            if (teamSelectionPanel != null)
            {
                Widget widget = teamSelectionPanel.GetComponent<Widget>();
                if (widget != null)
                {
                    widget.IsSelected = true;
                }
            }
        }

        //----------------------------------------------
        //	PURPOSE: Handles Widget Transition Off(On) procedures. Unregesters event handlers and cleans up input. Called in the transition manager on the last transition of Widget Off(On). 
        //           Exiting the screen could interrupt the intended procedure of the screen.
        //	RETURNS: IEnumerator
        //----------------------------------------------
        public override IEnumerator OnExit()
        {
            // Drops the listeners so that events arriving after leaving do not reach this screen.
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<PrimaryUserSignedOut>(OnPrimaryUserSignOut);
                GameEventManager.Instance.RemoveEventListener<UserUpdated>(OnUserUpdated);
            }

            yield return WidgetOverlayStack.GetInstance().StartCoroutine(base.OnExit());
        }

        void UnAssignControllerIndex(SystemControllerIndex PeripheralIndex)
        {
            int iconIdx = GetIconIdxForController(PeripheralIndex);
            if (iconIdx < 0 || iconIdx > controllerIcons.Length)
            {
                return;
            }
        }

        /// <summary>
        /// Called with a pad's new connection state; pads not shown on an icon are ignored.
        /// Reconnecting restores the status GlobalControllerManager holds for that icon slot and
        /// shows the icon, while disconnecting unassigns and hides it. In either case the global
        /// disconnect message for the pad is hidden or shown to match.
        /// </summary>
        public void OnPeripheralStatusChange(SystemControllerIndex PeripheralIndex, bool IsConnected)
        {
            int iconIdx = GetIconIdxForController(PeripheralIndex);
            if (iconIdx < 0 || iconIdx >= controllerIcons.Length)
            {
                return;
            }

            if (IsConnected)
            {
                GameSettings.ControllerSettings[] controller_settings = GlobalControllerManager.GetInstance().GetControllerSettings();

                if (controllerIcons[iconIdx] != null)
                {
                    controllerIcons[iconIdx].SetStatus(controller_settings[iconIdx]);
                    controllerIcons[iconIdx].SetIconHidden(false);
                }

                GlobalControllerManager.GetInstance().HideControllerDisconnectMessage(PeripheralIndex);
            }
            else
            {
                if (controllerIcons[iconIdx] != null)
                {
                    controllerIcons[iconIdx].SetStatus(GameSettings.ControllerSettings.UNASSIGNED);
                    controllerIcons[iconIdx].SetIconHidden(true);
                }

                GlobalControllerManager.GetInstance().ShowControllerDisconnectMessage(PeripheralIndex);
            }
        }

        private void OnUserUpdated(UserUpdated eventData)
        {
            // A signed-out user's slot is cleared in both the snapshot and the icon, so
            // HasControllerInformationChanged does not count it as an edit.
            if(!eventData.SignedIn && eventData.ControllerIdx < controllerIcons.Length)
            {
                originalControllerStatus[eventData.ControllerIdx] = GameSettings.ControllerSettings.UNASSIGNED;
                controllerIcons[eventData.ControllerIdx].SetStatus(GameSettings.ControllerSettings.UNASSIGNED);
                controllerIcons[eventData.ControllerIdx].SetIconHidden(true);
            }
        }
    }
}
