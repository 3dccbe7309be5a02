/**
 * Front-End Squad Management.
 * 
 * This is a version of the Squad Management screen that works on the Front-End, and preloads with database
 * information.
 */

using System.Collections.Generic;
using System.Collections;
using System;
using PELRILOR.Rugby.Menu;
using UnityEngine;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.GameEvents;
using System.Linq;
using PELRILOR.Rugby.Audio;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// Pairs a team role with the player link that holds it.
    /// </summary>
    public class CaptainAndKickersData
    {
        public TeamData.PlayerRole Role;
        public TeamPlayerLink PlayerLink;
    }

    public class SquadManagementViewController : ViewController
    {
        // Values
        private const float AXIS_THRESHOLD = 0.2f;

        public enum ScreenType
        {
            CaptainsAndKickers,
            SquadManagement,
            EditPlayer,
        }

        // Static Values - "Public" due inelegance of SceneManager implementation
        public static ScreenType SquadManagementScreenType = ScreenType.SquadManagement;  // switchover mechanism (SquadManagement = default)

        /// <summary>
        /// First pick selects a player or role; second pick selects the target to swap with or
        /// assign.
        /// </summary>
        public enum SquadManagementState
        {
            SelectingFirstPlayer,
            SelectingSecondPlayer,
        }
        private SquadManagementState state = SquadManagementState.SelectingFirstPlayer;

        public SquadManagerRightPanel RightPanel;   // right panel view object
        public SquadManagerLeftPanel LeftPanel;     // left panel (bench players) view object
        private InGameMenuManager inGameMenuManager;
        private RosterView players;                     //roster of players to display
        private TeamData currentTeam;                   // currently selected team

        //Directions Bar Logic
        private bool isInBackEnd = false;           // is the squad management screen entered from the in-game menu?
        public bool IsInBackend() { return isInBackEnd; }
        public void SetIsBackEnd(bool backEnd)
        {
            this.isInBackEnd = backEnd;
            // When entered from the in-game menu, the manager is looked up by object name. It
            // stays null if no such object exists, yet the back-end save and Start paths use it.
            if (isInBackEnd)
            {
                // this path only called when the squad management screen is loaded via in-game side menu
                GameObject inGameMenu = GameObject.Find("InGameMenus");
                if (inGameMenu != null)
                {
                    this.inGameMenuManager = inGameMenu.GetComponent<InGameMenuManager>();
                }
            }
            else
            {
                // finished with it, clear so we're not messing anything up before the next usage
                this.inGameMenuManager = null;
            }
        }

        private bool isSaving = false;  // latch to prevent making multiple saves at the same time
        
        // Widgets
        public UIPanel advanceButton;
        public UIPanel backButton;
        public UIPanel selectButton;

        //Button Bars
        public GameObject ButtonBarSelect;
        public GameObject ButtonBarStats;

        public bool IsInjury { get; set; }

        // Timer variables to get custom TOLL inputs for this screen, strictly.
        private bool isReadyForInput = true;
        private float inputScrollTimer = 0f;

        /********************** UNITY METHODS *********************/
        #region Unity
        public void Awake()
        {
            RegisterEventHandlers();                    // We need to listen for events, as the Squad Management mode select screen can change the UI.
            // Storage removal is handled by this screen through CheckForStorageRemoval while it is
            // open. CloseScreen turns the shared handling back on.
            FrontEndDataManager.GetInstance().HandleStorageRemoval = false;
            players = new RosterView();
        }

        public void Start()
        {
        }
        #endregion

        #region OnDestroy

        public void OnDestroy()
        {
            this.inGameMenuManager = null;
            // Listeners are removed here because the event manager outlives this screen and would
            // otherwise keep calling into a destroyed object.
            ReleaseEventHandlers();
            players.Destroy();
            players = null;
        }

        public void OnQuit()
        {
            // this is being called one level higher to ensure this gets done before exiting

            if (IsInjury)
            {
                // Gameplay paused for an injury is resumed before the screen closes.
                GameEventManager.Instance.FireEvent(new ResumeGameplay());
            }              

            this.StartCoroutine(CloseScreen());
        }

        private IEnumerator CloseScreen()
        {
            // The storage check finishes first, so the panel is only popped once any storage
            // selection flow has ended.
            yield return this.StartCoroutine(CheckForStorageRemoval());
            FrontEndDataManager.GetInstance().HandleStorageRemoval = true;
            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.SquadManagement);
            this.isSaving = false;  // we're leaving the screen, unset this latch so we're ready for a successful save next time!
        }
        #endregion

        #region SetTeam

        public void SetTeam(int TeamID)
        {
            // check how we've been invoked: on the backend, or from the frontend
            if (isInBackEnd)
            {
                // from the backend
                this.currentTeam = FrontEndDataManager.GetInstance().GetTeamData(TeamID);

                if (SquadManagementScreenType == ScreenType.SquadManagement)
                {
                    // The in-game squad screen builds its view with substitutions applied and no
                    // reserves. Every other case keeps the reserves.
                    players.ConstructViewSubsAppliedNoReserve(this.currentTeam.Roster);
                }
                else
                {
                    players.ConstructViewWithReserve(this.currentTeam.Roster);
                }
            }
            else
            {
                // from the frontend
                this.currentTeam = FrontEndDataManager.GetInstance().GetTeamData(TeamID);
                this.currentTeam.LoadRosterFromDB();

                // create substitutes in the player view
                players.ConstructViewWithReserve(this.currentTeam.Roster);
            }
            // load bench data
            LeftPanel.SetIsInBackend(isInBackEnd, inGameMenuManager);
            LeftPanel.SetCurrentTeam(this.currentTeam);
            LeftPanel.SetCurrentRosterView(players);

            if (SquadManagementScreenType == ScreenType.CaptainsAndKickers)
            {
                LeftPanel.ShowPlayersOVRS(false);
            }

            // make sure the UI is set up for the first person in the list to be selected right away
            RightPanel.InFocus(false);

            if (isInBackEnd)
            {
                // also need to set up the player icons if we're not starting out injured/subbed
                LeftPanel.UpdateIcons(TeamID);
            }

            CheckForInjuries();
        }

        private void CheckForInjuries()
        {
            if (currentTeam != null)
            {
                // check for injured players
                List<string> injuryNames = new List<string>();
                if (players.Count > 0)
                {
                    // check first fifteen only as injury subs exist in the [16, 22] indexes
                    for (int i = 0; i < 15; i++)
                    {
                        if (players[i].player.Injured)
                        {
                            injuryNames.Add(players[i].player.name);
                            // capping at 1, since we'll use the generic popup window.  This aids performance.
                            // Note this requires guarantees that the squad screen will NOT be reentrant (like if you unpaused mid-popup), or this popup will be duplicated
                            break;
                        }
                    }
                }

                // notify injuries
                if (injuryNames.Count > 0)
                {
                    List<CallOutButtonData> buttonDataList = new List<CallOutButtonData>();
                    buttonDataList.Add(new CallOutButtonData()
                    {
                        ButtonText = "STR_OK",
                        InputButton = InputType.aButton,
                        ButtonCallback = GenericPopUpViewController.CloseWindow,
                    });

                    GenericPopUpViewController.ShowNewPopUp(buttonDataList, GenericPopUpViewController.ButtonAlignment.Horizontal, "SQUAD_MANAGEMENT_INJURY_NOTIFICATION", injuryNames, null, true);                    
                }
            }
        }

        #endregion

        #region Save/Undo

        /// <summary>
        /// User has decided to undo their changes.
        /// </summary>
        /// <param name="data"></param>
        public void UndoChanges(InputData data)
        {
            GenericPopUpViewController.CloseWindow(data);
            OnQuit();
        }


        /// <summary>
        /// User has chosen to save changes.  Confirm the popup, save data.  If saving was a success, set us back to the manage mode screen (should still be on stack).  
        /// </summary>
        /// <param name="data"></param>
        public void OnSaveChanges(InputData data)
        {
            GenericPopUpViewController.CloseWindow(data);  // close the popup window first, to make sure save goes smoothly.
            // Set before anything else so that Close, reached again through OnQuit or a button,
            // does not start a second save. CloseScreen clears it again.
            this.isSaving = true; // save has successfully been initiated, no more saves should occur!
            
            FrontEndDataManager fedm = FrontEndDataManager.GetInstance(); 
            // Front-end data is only updated when entered from the front end; the in-game path
            // below updates the live teams instead.
            if (fedm != null && !isInBackEnd)   // the only thing that should be sent back to the frontend are the updated players and/or teams in the Frontend
            {                              
                // what to save shouldn't be determined by the state of the editor stack, because it has already been closed at this point.
                switch (SquadManagementScreenType)
                {
                    case ScreenType.CaptainsAndKickers:     // we're working with a team
                        fedm.UpdateTeams(this.currentTeam);
                        break;
                    case ScreenType.EditPlayer:             // we're working with a player
                        fedm.UpdatePlayers(players.RosterPlayers);
                        fedm.UpdateTeamOverall(this.currentTeam.id);
                        break;
                    case ScreenType.SquadManagement:        // we're working with subs, players, and roles
                        fedm.UpdateTeamPlayerLinks(players.RosterPlayers);
                        fedm.UpdateTeams(this.currentTeam);
                        break;
                }

            }

            // there are some gameObjects that need to be updated in the in-game scenario
            if (isInBackEnd)
            {                
                // current team data will be in one of two places, determine which team this is
                if (inGameMenuManager.RefereePointer.HomeTeam.Data.id == currentTeam.id)
                {
                    if (SquadManagementScreenType == ScreenType.SquadManagement)  // make necessary subs (do this BEFORE setting other data in next lines)
                    {
                        inGameMenuManager.RefereePointer.HomeTeam.DetermineNecessarySubstitutions(this.players.RosterPlayers);
                    }
                    // member data
                    inGameMenuManager.RefereePointer.HomeTeam.Data.CaptainId = currentTeam.CaptainId;
                    inGameMenuManager.RefereePointer.HomeTeam.Data.ViceCaptainId = currentTeam.ViceCaptainId;
                    inGameMenuManager.RefereePointer.HomeTeam.Data.LongGoalKickerId = currentTeam.LongGoalKickerId;
                    inGameMenuManager.RefereePointer.HomeTeam.Data.ShortGoalKickerId = currentTeam.ShortGoalKickerId;
                    inGameMenuManager.RefereePointer.HomeTeam.Data.LongPunterId = currentTeam.LongPunterId;
                    inGameMenuManager.RefereePointer.HomeTeam.Data.ShortPunterId = currentTeam.ShortPunterId;
                    inGameMenuManager.RefereePointer.HomeTeam.Data.KickoffTakerId = currentTeam.KickoffTakerId;
                }
                else
                {
                    if (SquadManagementScreenType == ScreenType.SquadManagement)
                    {
                        inGameMenuManager.RefereePointer.AwayTeam.DetermineNecessarySubstitutions(this.players.RosterPlayers);
                    }
                    inGameMenuManager.RefereePointer.AwayTeam.Data.CaptainId = currentTeam.CaptainId;
                    inGameMenuManager.RefereePointer.AwayTeam.Data.ViceCaptainId = currentTeam.ViceCaptainId;
                    inGameMenuManager.RefereePointer.AwayTeam.Data.LongGoalKickerId = currentTeam.LongGoalKickerId;
                    inGameMenuManager.RefereePointer.AwayTeam.Data.ShortGoalKickerId = currentTeam.ShortGoalKickerId;
                    inGameMenuManager.RefereePointer.AwayTeam.Data.LongPunterId = currentTeam.LongPunterId;
                    inGameMenuManager.RefereePointer.AwayTeam.Data.ShortPunterId = currentTeam.ShortPunterId;
                    inGameMenuManager.RefereePointer.AwayTeam.Data.KickoffTakerId = currentTeam.KickoffTakerId;
                }
            }

            // check if the game mode select (middle screen) is onscreen, and if so, update it with this team's data
            Widget modeSelectWidget = WidgetOverlayStack.GetInstance().GetPanelInStack(RUGBY_SCREENS.SquadManagementModeSelect);
            // The mode select screen is only refreshed if it is still on the overlay stack below
            // this screen.
            if (modeSelectWidget != null)
            {
                SquadManagementModeSelectViewController sqs = modeSelectWidget.GetComponent<SquadManagementModeSelectViewController>();
                sqs.SetTeamData(currentTeam.id);
            }

            // actually save the modified data to the db
            // Only save data if the storage device is available
            if (GameDataManager.StorageAvailable)
            {
                // force save
                this.StartCoroutine(SaveRoster());
            }
            else
            {
                OnQuit(); 
            }
        }

        public IEnumerator SaveRoster()
        {
            // only arrived at this point if there is a device to save to
            WidgetOverlayStack.GetInstance().GUIControl.SetFocusOnWidget(null);
            // Focus is taken off every widget for the whole save, so no button on this screen can
            // start a second save or close it mid-write.
            yield return this.StartCoroutine(CheckForStorageRemoval());

            // Save using GameDataManager so the data and db are in sync.
            FrontEndDataManager.GetInstance().IsDoneSavingRoster = false;

            // The flag is cleared before the save coroutine starts. Otherwise a stale true from an
            // earlier save would let the wait loop below exit at once.
            this.StartCoroutine(GameDataManager.SaveRoster());

            while( !FrontEndDataManager.GetInstance().IsDoneSavingRoster )
            {
                yield return null;
            }

            // Wait if there are any IOErrors
            while( !FrontEndDataManager.GetInstance().IOErrorHandled )
            {
                yield return null;
            }

            WidgetOverlayStack.GetInstance().GUIControl.SetFocusOnWidget(this.GetComponent<Widget>());

            // fire event indicating change in pending substitution - circumvents SM
            GameEventManager.Instance.FireEvent(new PendingSubstitution() { SubstitutionComplete = LeftPanel.AreTherePendingSubs(currentTeam.id) });

            OnQuit();
        }
        #endregion

        /********************** Widget Methods *********************/

        #region Init
        public override IEnumerator Init()
        {
            // Register input
            Widget widget = GetComponent<Widget>();
            widget.RegisterAction(InputType.analogStickOne, OnDPAD);
            widget.RegisterAction(InputType.dPad, OnDPAD);
            widget.RegisterAction(InputType.aButton, OnAButton);
            widget.RegisterAction(InputType.bButton, OnBButton);
            widget.RegisterAction(InputType.xButton, OnXButton);
            widget.RegisterAction(InputType.l1, OnLButton);
            widget.RegisterAction(InputType.r1, OnRButton);
            widget.RegisterAction(InputType.startButton, OnStartButton);
            yield break;
        }
        #endregion

        #region OnEnter

        public override IEnumerator OnEnter(ScreenTransitionData transitionData)
        {
            // Returning from a popup skips setup. Otherwise SetTeam would rebuild the roster and
            // the edits made before the popup would be lost.
            if (!transitionData.IsReturningFromPopUp())
            {
                // set up all local data
                SquadManagementData data = FrontEndDataManager.GetInstance().squadManagementData;
                // The order matters: SetTeam reads the back-end flag, the in-game menu manager and
                // the static screen type, all set by the two calls above.
                SetIsBackEnd(data.IsInBackEnd);
                this.IsInjury = data.IsInjury;
                SetScreenType(data.ScreenType);
                SetTeam(data.CurrentTeamID);
            }
            yield return WidgetOverlayStack.GetInstance().StartCoroutine(base.OnEnter(transitionData));

        }
        #endregion

        #region Screen Type Methods
        public void SetScreenType(ScreenType screenType)
        {
            // The static field outlives this instance, so OnSaveChanges and the input handlers
            // read whichever type was set last.
            SquadManagementScreenType = screenType;
            // All three widget sets are switched off before the chosen one is switched on, so only
            // one set is ever left active.
            RightPanel.EnableSquadManagementWidgets(ScreenType.SquadManagement, false);
            RightPanel.EnableSquadManagementWidgets(ScreenType.EditPlayer, false);
            RightPanel.EnableSquadManagementWidgets(ScreenType.CaptainsAndKickers, false);
            RightPanel.EnableSquadManagementWidgets(screenType, true);

            if (screenType == ScreenType.EditPlayer)
            {
                ButtonBarStats.SetActive(false);
            }
        }
        #endregion

        #region OnLButton

        public void OnLButton(InputData data)
        {
            switch (state)
            {
                // Navigate Left Panel
                case SquadManagementState.SelectingFirstPlayer:
                    // In the edit screen, paging while no player is picked also takes focus off
                    // the right panel.
                    if (SquadManagementScreenType == ScreenType.EditPlayer)
                    {
                        RightPanel.OnLButton(data);
                        RightPanel.InFocus(false);
                    }
                    else
                    {
                        RightPanel.OnLButton(data);
                    }
                    break;

                // Interact with the Right Panel or Equipment bar
                case SquadManagementState.SelectingSecondPlayer:
                    RightPanel.OnLButton(data);
                    break;
            }

        }

        #endregion

        #region OnRButton

        public void OnRButton(InputData data)
        {
            switch (state)
            {
                // Navigate Left Panel
                case SquadManagementState.SelectingFirstPlayer:
                    if (SquadManagementScreenType == ScreenType.EditPlayer)
                    {
                        RightPanel.OnRButton(data);
                        RightPanel.InFocus(false);
                    }
                    else
                    {
                        RightPanel.OnRButton(data);
                    }
                    break;

                // Interact with the Right Panel or Equipment bar
                case SquadManagementState.SelectingSecondPlayer:
                    RightPanel.OnRButton(data);
                    break;
            }
        }

        #endregion

        #region OnDPAD


        public void OnDPAD(InputData data)
        {
            // Special case handling for editable bars, and their use of TOLL for their inputs
            if (SquadManagementScreenType == ScreenType.EditPlayer && state != SquadManagementState.SelectingFirstPlayer && 
                RightPanel.GetCurrentlySelectedEditableBar().BarType == EditableBar.EditableBarType.Percentage)
            {
                // Pre-THRESHOLD filter
                data.axis.x = (data.axis.x < -AXIS_THRESHOLD ? -1f : data.axis.x > AXIS_THRESHOLD ? 1f : 0f);
                data.axis.y = (data.axis.y < -AXIS_THRESHOLD ? -1f : data.axis.y > AXIS_THRESHOLD ? 1f : 0f);
                // The bar gets this input before the repeat gate below, so percentage bars respond
                // on every call, not only when the timer allows.
                RightPanel.GetCurrentlySelectedEditableBar().OnDPAD(data);
            }

            // A fresh direction change within the tap window reopens input at once, so quick taps
            // aren't swallowed by the hold delay.
            if (data.HasAxisChanged())
            {
                if (inputScrollTimer < WidgetPanel.SCROLL_TIME_TAP)
                {
                    isReadyForInput = true;
                }
            }

            // Do not proceed if not allowed for timing sake
            if (!isReadyForInput) { return; }

            switch (SquadManagementScreenType)
            {
                case ScreenType.SquadManagement:        // navigate between subs, switch players here
                    if (RightPanel.IsShowingPlayerStats)
                    {
                        RightPanel.OnDPAD(data);
                    }
                    else
                    {
                        LeftPanel.OnDPAD(data);
                    }
                    break;

                case ScreenType.EditPlayer:             // navigation between sliders, options
                    if (state == SquadManagementState.SelectingFirstPlayer)
                    {
                        LeftPanel.OnDPAD(data);
                    }
                    else
                    {
                        RightPanel.OnDPAD(data);
                    }
                    break;
                case ScreenType.CaptainsAndKickers:     // navigation between roles
                    if (RightPanel.IsShowingPlayerStats)
                    {
                        RightPanel.OnDPAD(data);
                    }
                    else
                    {
                        LeftPanel.OnDPAD(data);
                    }
                    break;
            }

            // Mark for not accepting input
            isReadyForInput = false;
            inputScrollTimer = WidgetPanel.SCROLL_TIME_HOLD;
        }

        #endregion

        #region OnStartButton

        /// <summary>
        /// OnStartButton, double duties to do the solo back-end Squad Management.
        /// </summary>
        /// <param name="data"></param>
        public void OnStartButton(InputData data)
        {
            // Only is a start button on Selecting First Player...
            if( state != SquadManagementState.SelectingFirstPlayer )
            {
                return;
            }

            // List of popup buttons
            List<PopUpButtonData> popUpButtonDataList;

            // Check that the team roster is valid (has no injuries left)
            if( RosterIsValid() )
            {
                // With a valid roster, Start only does something in-game: it applies the
                // substitutions and then closes, which also saves. On the front end, a valid
                // roster makes Start do nothing.
                if (isInBackEnd)// User coming from the pause menu
                {
                    if (currentTeam.id == inGameMenuManager.RefereePointer.HomeTeam.Data.id)
                    {
                        inGameMenuManager.RefereePointer.HomeTeam.DetermineNecessarySubstitutions(this.players.RosterPlayers);
                    }
                    else
                    {
                        inGameMenuManager.RefereePointer.AwayTeam.DetermineNecessarySubstitutions(this.players.RosterPlayers);
                    }
                    // DetermineNecessarySubstitutions has already run above; Close runs it again
                    // through OnSaveChanges when the screen type is SquadManagement.
                    this.Close();
                }
            }
            // Show Popup that the roster is invalid
            else
            {
                // Initialize the popup button data variable
                popUpButtonDataList = new List<PopUpButtonData>();
                popUpButtonDataList.Add(new PopUpButtonData()
                {
                    ButtonText = "STR_OK",
                    ButtonCallback = OnInvalidRoster
                });

                // Show popup
                GenericPopUpViewController.ShowNewPopUp(popUpButtonDataList, GenericPopUpViewController.ButtonAlignment.Vertical, "STR_INVALID_ROSTER_INJURED", null);
            }
        }

        /// <summary>
        /// Attach to when the invalid roster popup is closed.
        /// </summary>
        public void OnInvalidRoster()
        {
            WidgetOverlayStack.GetInstance().GUIControl.SetFocusOnWidget(this.GetComponent<Widget>());
        }

        #endregion

        #region OnAButton

        public void OnAButton(InputData data)
        {
            // do nothing if player stats are visible (user is likely looking at a changed stat and thumbing around by accident)
            if (RightPanel.IsShowingPlayerStats) { return; }

            switch (SquadManagementScreenType)
            {
                case ScreenType.SquadManagement:
                    if (state == SquadManagementState.SelectingFirstPlayer)
                    {
                        RightPanel.InFocus(true);

                        //Change Directions Bar
                        ButtonBarStats.SetActive(false);
                    }
                    else
                    {
                        ButtonBarStats.SetActive(true);
                    }

                    
                    LeftPanel.SelectCurrentPlayer();
                    LeftPanel.UpdateIcons(currentTeam.id);
                    break;

                case ScreenType.CaptainsAndKickers:
                    if (state == SquadManagementState.SelectingFirstPlayer)
                    {
                        LeftPanel.SelectCurrentRole();
                        LeftPanel.PopulateList(SquadManagementState.SelectingSecondPlayer);
                        
                        LeftPanel.ShowPlayersOVRS(true);
                        RightPanel.InFocus(true);

                        //Change Directions Bar
                        ButtonBarStats.SetActive(false);
                    }
                    else
                    {
                        // set the data from the left panel (the source panel) to the player changed
                        LeftPanel.SetCurrentPlayerNewRole();
                        LeftPanel.PopulateList(SquadManagementState.SelectingFirstPlayer);

                        LeftPanel.ShowPlayersOVRS(false);
                        ButtonBarStats.SetActive(true);
                    }
                    break;

                case ScreenType.EditPlayer:

                    if (state == SquadManagementState.SelectingFirstPlayer)
                    {
                        LeftPanel.SelectCurrentPlayer();
                        LeftPanel.SelectCurrentPlayerUI();

                        RightPanel.InFocus( true );
                    }
                    else
                    {
                        RightPanel.OnAButton(data);
                    }
                    break;

            }

        }
        #endregion

        #region OnBButton
        public void OnBButton(InputData data)
        {
            switch (state)
            {
                case SquadManagementState.SelectingSecondPlayer:
                    RightPanel.OnBButton(data);
                    if (SquadManagementScreenType == ScreenType.CaptainsAndKickers)
                    {
                        LeftPanel.DeselectCurrentRole();

                        ButtonBarStats.SetActive(true);
                    }
                    else if (SquadManagementScreenType == ScreenType.SquadManagement)
                    {
                        ButtonBarStats.SetActive(true);

                        LeftPanel.DeSelectCurrentPlayerUI();
                        LeftPanel.DeselectCurrentPlayer();
                        LeftPanel.UpdateIcons(currentTeam.id);
                    }
                    else       // used to work case: can go from EditPlayer and BackendSM screens
                    {
                        // This branch covers EditPlayer, where the right panel also gives up
                        // focus.
                        if (SquadManagementScreenType == ScreenType.EditPlayer)
                        {
                            RightPanel.InFocus(false); 
                        }

                        // deselect current player and/or switched player in this scenario
                        LeftPanel.DeSelectCurrentPlayerUI();
                        LeftPanel.DeselectCurrentPlayer();
                        
                        LeftPanel.UpdateIcons(currentTeam.id);
                    }
                    break;

                // We really are trying to close the screen
                case SquadManagementState.SelectingFirstPlayer:

                    // Deselect the remaining player data
                    if (RightPanel.IsShowingPlayerStats)
                    {
                        // With the stats panel open, B closes only the panel; a second B then
                        // closes the screen.
                        RightPanel.ShowPlayerStatsPanel(false);
                        LeftPanel.DeSelectCurrentPlayerUI();
                        ButtonBarSelect.SetActive(true);
                        ButtonBarStats.SetActive(true);

                        GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Back });
                    }
                    else
                    {
                        this.Close();
                    }
                    break;

            }
        }
        #endregion

        #region OnXButton
        public void OnXButton(InputData data)
        {
            switch (SquadManagementScreenType)
            {
                case ScreenType.SquadManagement:
                case ScreenType.CaptainsAndKickers:
                    if (state == SquadManagementState.SelectingFirstPlayer)
                    {
                        // The accept sound plays only when opening the stats panel, not when it
                        // was already open.
                        if (!RightPanel.IsShowingPlayerStats)
                        {
                            GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Accept });
                        }
                        RightPanel.ShowPlayerStatsPanel(true);
                        // This branch follows the panel's state after the call, not the request,
                        // so the list highlight matches what is actually shown.
                        if (RightPanel.IsShowingPlayerStats)
                        {
                            LeftPanel.SelectCurrentPlayerUI();
                            ButtonBarSelect.SetActive(false);
                            ButtonBarStats.SetActive(false);
                        }
                        else
                        {
                            LeftPanel.DeSelectCurrentPlayerUI();
                        }
                    }
                    break;
            }
        }
        #endregion

        /********************** Back-end Methods *********************/
        #region Backend Methods

        private bool RosterIsValid()
        {
            bool result = true;

            // Only the first fifteen count. Injured players in the reserve slots do not make the
            // roster invalid, and the loop reads all fifteen even after the first injury.
            for (int i = 0; i < 15; i++)
            {
                if (players[i].player.Injured)
                {
                    result = false;
                }
            }

            return result;
        }

        public void Close()
        {
            GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Back });

            // don't invoke this if we've already saved this session
            if (!isSaving)
            {
                // must be back-end if we've come from inGame: close and save (inGame SM must always have a valid roster)
                if (isInBackEnd)
                {
                    // In-game, an injured starter blocks the squad screen from closing and shows a
                    // notice instead. The other screen types save even with injuries.
                    if (!RosterIsValid() && SquadManagementScreenType == ScreenType.SquadManagement)
                    {
                        // close and pop-up notification that there is a pending injury;
                        this.ShowPendingInjuryPopUp();
                    }
                    else
                    {
                        OnSaveChanges(default(InputData));
                    }                    
                }
                else
                {
                    // on Edit Screen only
                    if (SquadManagementScreenType == ScreenType.EditPlayer && RightPanel.StatsSwitched)
                    {
                        List<CallOutButtonData> buttonDataList = new List<CallOutButtonData>();
                        buttonDataList.Add(new CallOutButtonData()
                        {
                            ButtonText = "STR_POPUP_OPTION_CONFIRMCHANGESANDEXIT",
                            InputButton = InputType.aButton,
                            ButtonCallback = OnSaveChanges,
                        });
                        buttonDataList.Add(new CallOutButtonData()
                        {
                            ButtonText = "STR_POPUP_OPTION_CANCEL",
                            InputButton = InputType.bButton,
                            ButtonCallback = GenericPopUpViewController.CloseWindow,
                        });
                        buttonDataList.Add(new CallOutButtonData()
                        {
                            ButtonText = "STR_POPUP_OTION_UNDO",
                            InputButton = InputType.yButton,
                            ButtonCallback = UndoChanges,
                        });
                        GenericPopUpViewController.ShowNewPopUp(buttonDataList, GenericPopUpViewController.ButtonAlignment.Vertical, "STR_POPUP_EDITPLAYER_EXITCONFIRM");
                    }
                    else if (LeftPanel.PlayerSwitched)
                    {
                        // Subs screen only or Edit player
                        // Save subs screen modified jerseys
                        OnSaveChanges(default(InputData));
                    }
                    else
                    {
                        // exit with certainty there's no modifications underway
                        OnQuit();
                    }
                }
            }
        }
        
        /// <summary>
        /// The OK button has no callback; it only dismisses the notice, and the squad screen stays
        /// open.
        /// </summary>
        private void ShowPendingInjuryPopUp()
        {
            // List of popup buttons
            List<PopUpButtonData> popUpButtonDataList;

            // Initialize the popup button data variable
            popUpButtonDataList = new List<PopUpButtonData>();
            popUpButtonDataList.Add(new PopUpButtonData()
            {
                ButtonText = "STR_OK",
            });

            // Show popup
            GenericPopUpViewController.ShowNewPopUp(popUpButtonDataList, GenericPopUpViewController.ButtonAlignment.Vertical, "SQUAD_MANAGEMENT_INJURY_PENDING", null);
        }

        #endregion

        /********************** Default SM Event Handlers *********************/
        #region SM EventHandlers

        public void RegisterEventHandlers()
        {
            GameEventManager.Instance.AddEventListener<SquadManagerSelectPlayer>(OnSquadManagerShowPlayerStats);
            GameEventManager.Instance.AddEventListener<SquadManagerStateChange>(OnSquadManagerStateChange);
            GameEventManager.Instance.AddEventListener<SquadManagerSaveEditedPlayer>(OnSquadManagerSaveEditedPlayer);
            GameEventManager.Instance.AddEventListener<SquadManagerSwitchPlayer>(OnSquadManagerSwitchPlayer);
            GameEventManager.Instance.AddEventListener<SquadManagerSwitchPlayerRole>(OnSquadManagerSwitchPlayerRole);
        }

        public void ReleaseEventHandlers()
        {
            // safety first (when app is kicked, can get called when game event manager already off)
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<SquadManagerSelectPlayer>(OnSquadManagerShowPlayerStats);
                GameEventManager.Instance.RemoveEventListener<SquadManagerStateChange>(OnSquadManagerStateChange);
                GameEventManager.Instance.RemoveEventListener<SquadManagerSaveEditedPlayer>(OnSquadManagerSaveEditedPlayer);
                GameEventManager.Instance.RemoveEventListener<SquadManagerSwitchPlayer>(OnSquadManagerSwitchPlayer);
                GameEventManager.Instance.RemoveEventListener<SquadManagerSwitchPlayerRole>(OnSquadManagerSwitchPlayerRole);
            }
        }

        /// <summary>
        /// Set the new role of the player edited in the squad manager without directly saving it.
        /// </summary>
        /// <param name="eventData"></param>
        public void OnSquadManagerSwitchPlayerRole(SquadManagerSwitchPlayerRole eventData)
        {
            if (eventData.Player != null)
            {
                switch (eventData.Role)
                {
                    case TeamData.PlayerRole.CAPTAIN:
                        // The id and the player object are both kept current. The ids are what
                        // OnSaveChanges copies into the in-game team data.
                        this.currentTeam.CaptainId = eventData.Player.player.id;
                        this.currentTeam.Captain = eventData.Player.player;
                        break;

                    case TeamData.PlayerRole.KICKOFFTAKER:
                        this.currentTeam.KickoffTakerId = eventData.Player.player.id;
                        this.currentTeam.KickOffTaker = eventData.Player.player;
                        break;

                    case TeamData.PlayerRole.LONGGOALKICKER:
                        this.currentTeam.LongGoalKickerId = eventData.Player.player.id;
                        this.currentTeam.LongGoalKicker = eventData.Player.player;
                        break;

                    case TeamData.PlayerRole.LONGPUNTER:
                        this.currentTeam.LongPunterId = eventData.Player.player.id;
                        this.currentTeam.LongPunter = eventData.Player.player;
                        break;

                    case TeamData.PlayerRole.SHORTGOALKICKER:
                        this.currentTeam.ShortGoalKickerId = eventData.Player.player.id;
                        this.currentTeam.ShortGoalKicker = eventData.Player.player;
                        break;

                    case TeamData.PlayerRole.SHORTPUNTER:
                        this.currentTeam.ShortPunterId = eventData.Player.player.id;
                        this.currentTeam.ShortPunter = eventData.Player.player;
                        break;

                    case TeamData.PlayerRole.VICECAPTAIN:
                        this.currentTeam.ViceCaptainId = eventData.Player.player.id;
                        this.currentTeam.ViceCaptain = eventData.Player.player;
                        break;
                }
                // Refreshes the UI now that things have been switched.
                LeftPanel.SetCurrentTeam(this.currentTeam);
                LeftPanel.PopulateList(SquadManagementState.SelectingFirstPlayer);
            }
        }

        /// <summary>
        /// Modified the underlying data of the players that are switched.
        /// It does not do this at a SQL level, some internal SQL level work will need to be done.
        /// </summary>
        public void OnSquadManagerSwitchPlayer(SquadManagerSwitchPlayer eventData)
        {
            if (eventData.Player1 != null && eventData.Player2 != null)
            {
                // Gets player position
                int indexP1 = -1, indexP2 = -1;
                for (int i = 0; i < players.Count; i++)
                {
                    if (players[i] == eventData.Player1)
                        indexP1 = i;
                    if (players[i] == eventData.Player2)
                        indexP2 = i;
                }

                // Both players must already be in the roster view; their slots are swapped by
                // reference here, before their position and jersey fields are exchanged below.
                players[indexP1] = eventData.Player2;
                players[indexP2] = eventData.Player1;

                //Assume was changing non-subs for this block
                Position tmpPos = eventData.Player1.position;
                Position replacePos = eventData.Player2.position;

                // Change Non-Sub players...
                if (isInBackEnd)
                {
                    // In-game, only positions are exchanged; jersey numbers stay with the players.
                    for (int i = 0; i < players.Count; i++)
                    {
                        if (players[i].id == eventData.Player1.id)
                        {
                            players[i].position = replacePos;
                        }
                        if (players[i].id == eventData.Player2.id)
                        {
                            players[i].position = tmpPos;
                        }
                    }
                }
                // Change Subs, not stock, Stock doesnt matter
                else
                {
                    // Jerseys are captured up front for the same reason. Example: jerseys 4 and 18
                    // end up as 18 and 4, not as 18 and 18.
                    int jer1 = eventData.Player1.jerseyNumber;
                    int jer2 = eventData.Player2.jerseyNumber;

                    for (int i = 0; i < players.Count; i++)
                    {
                        if (players[i].id == eventData.Player1.id)
                        {
                            players[i].position = replacePos;
                            players[i].jerseyNumber = jer2;
                        }
                        if (players[i].id == eventData.Player2.id)
                        {
                            players[i].position = tmpPos;
                            players[i].jerseyNumber = jer1;
                        }
                    }
                }
                LeftPanel.DeselectCurrentPlayer();
            }


            // The roster view is pushed to the left panel and the second-player widget is hidden
            // even when either player was null.
            LeftPanel.SetCurrentRosterView(players);

            // turns off player data widget
            RightPanel.EnableSecondPlayerData(false);
        }

        /// <summary>
        /// Called when the player has been saved.
        /// So, update the values of the player list.
        /// </summary>
        /// <param name="eventData"></param>
        public void OnSquadManagerSaveEditedPlayer(SquadManagerSaveEditedPlayer eventData)
        {
            for (int i = 0; i < players.Count; i++)
            {
                // Every entry with this id is replaced, and the edited flag is raised even if no
                // entry matched.
                if (players[i].id == eventData.Player.id)
                {
                    players[i] = eventData.Player;
                }
            }
            LeftPanel.SetCurrentRosterView(players);
            RightPanel.StatsSwitched = true;
        }

        /// <summary>
        /// Called when a player has been selected from the list and wants the stats panel to show.
        /// </summary>
        /// <param name="eventData"></param>
        public void OnSquadManagerShowPlayerStats(SquadManagerSelectPlayer eventData)
        {
            // Display different panels based on screen type
            switch (SquadManagementScreenType)
            {
                case ScreenType.SquadManagement:
                    RightPanel.OnSquadManagerShowPlayerStats(eventData);
                    break;
                case ScreenType.CaptainsAndKickers:
                    RightPanel.OnSquadManagerShowCaptainAndKickerStats(eventData);
                    break;
                case ScreenType.EditPlayer:
                    RightPanel.OnSquadManagerEditPlayerStats(eventData);
                    break;

            }
        }

        /// <summary>
        /// Change the state of this controller.  The left panel uses this.
        /// </summary>
        /// <param name="eventData"></param>
        public void OnSquadManagerStateChange(SquadManagerStateChange eventData)
        {
            // This state is set only through the left panel's event. It decides whether the
            // buttons act on the first or the second pick.
            state = eventData.State;
        }
        #endregion

        /********************** Unity Calls *********************/
        #region Unity Calls
        
        public void Update()
        {
            //TOLL Specific anti-spam substitutes
            float dt = Time.deltaTime;

            // The timer only counts down while input is closed; once it drops below zero, the next
            // OnDPAD is let through.
            if (!isReadyForInput)
            {
                inputScrollTimer -= dt;
                if (inputScrollTimer < 0)
                {
                    isReadyForInput = true;
                }
            }
        }

        /// <summary>
        /// Check if the storage device has been removed.
        /// </summary>
        /// <returns></returns>
        private IEnumerator CheckForStorageRemoval()
        {
            // Check to see the Storage Device has been removed
            if (GameDataManager.manager.StorageDeviceRemoved())
            {
                // Go back to storage selection flow and wait for it to finish
                FrontEndDataManager.GetInstance().EnterStorageSelectionFlow();
                // Waits across frames until the storage selection flow ends. An extra frame is
                // always yielded afterwards, even when storage was present.
                while (FrontEndDataManager.GetInstance().IsInStorageSelectionFlow)
                {
                    yield return null;
                }
            }
            yield return null;
        }
        #endregion
    }
}
