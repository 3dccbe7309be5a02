using InputLib;

using UnityEngine;

namespace PELRILOR.Rugby
{
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Menu;

/** A class for managing controllers.
 */
public class ControllerManager
{
    /// Private Data ///

    // The total number of controllers.
    private int numberOfConnectedControllers;

    // Constants.
    private const int INVALID_TEAM_IDX = -1;
    /// <summary>
    /// The literal 0 and 1 passed to AddController elsewhere rely on these values.
    /// </summary>
    private const int HOME_TEAM_IDX = 0;
    private const int AWAY_TEAM_IDX = 1;
    private const int NUM_TEAMS = 2;

    // Structures holding the team data.
    private TeamControllerManager[] teamControllers;

    // Are we currently paused?
    private bool isPaused = false;

    // Hometeam and Awayteam.
    private Team homeTeam;
    private Team awayTeam;

    // The in game menu manager.
    private InGameMenuManager inGameMenuManager;

    /// Construction ///
    public void OnDestroy()
    {
        // Listeners are removed only while the event manager still exists, since it may already be
        // gone during teardown.
        if (GameEventManager.Exists())
        {
            GameEventManager.Instance.RemoveEventListener<GamePauseChange>(OnPauseChange);
            GameEventManager.Instance.RemoveEventListener<ControllerAssignmentChanged>(OnControllerAssignmentChange);
            GameEventManager.Instance.RemoveEventListener<PeripheralStatusChanged>(OnPeripheralStatusChanged);
            GameEventManager.Instance.RemoveEventListener<GameReadyToStart>(OnGameStart);
        }

        // Remove team control managers refs..
        if (!object.ReferenceEquals(homeTeam, null))
        {
            // Teams drop their link before the managers are destroyed, so nothing reaches a
            // manager after its OnDestroy.
            homeTeam.TeamControllerManager = null;
        }

        if (!object.ReferenceEquals(awayTeam, null))
        {
            awayTeam.TeamControllerManager = null;
        }

        if (teamControllers != null)
        {
            if (!object.ReferenceEquals(teamControllers[HOME_TEAM_IDX], null))
            {
                teamControllers[HOME_TEAM_IDX].OnDestroy();
                teamControllers[HOME_TEAM_IDX] = null;
            }
            if (!object.ReferenceEquals(teamControllers[AWAY_TEAM_IDX], null))
            {
                teamControllers[AWAY_TEAM_IDX].OnDestroy();
                teamControllers[AWAY_TEAM_IDX] = null;
            }
        }

        teamControllers = null;

        homeTeam = null;
        awayTeam = null;

        inGameMenuManager = null;
    }

    /// <summary>
    /// Must run before other calls, because most methods index teamControllers without checking it.
    /// Both teams must be non-null.
    /// </summary>
    public void Init(Team homeTeamData, Team awayTeamData)
    {
        // Grab a reference to the teamdata.
        homeTeam = homeTeamData;
        awayTeam = awayTeamData;

        // Add our events.
        GameEventManager.Instance.AddEventListener<GamePauseChange>(OnPauseChange);
        GameEventManager.Instance.AddEventListener<ControllerAssignmentChanged>(OnControllerAssignmentChange);
        GameEventManager.Instance.AddEventListener<PeripheralStatusChanged>(OnPeripheralStatusChanged);
        GameEventManager.Instance.AddEventListener<GameReadyToStart>(OnGameStart);

        teamControllers = new TeamControllerManager[NUM_TEAMS];

        // Create the team controller manager.
        teamControllers[HOME_TEAM_IDX] = new TeamControllerManager();
        teamControllers[HOME_TEAM_IDX].Init(homeTeam);

        // Set up our link for the teamcontrollermanager.
        homeTeam.TeamControllerManager = teamControllers[HOME_TEAM_IDX];

        // Do the same for awayteam.
        teamControllers[AWAY_TEAM_IDX] = new TeamControllerManager();
        teamControllers[AWAY_TEAM_IDX].Init(awayTeam);
        awayTeam.TeamControllerManager = teamControllers[AWAY_TEAM_IDX];

        // Check to see if there are any controllers connected.
        if (ControlTunables.GetInstance().AIvsAI || ControlTunables.GetInstance().ControlAwayTeam || ControlTunables.GetInstance().ControlHomeTeam)
        {
            int numControllers = GamePad.GetNumberOfConnectedControllers();
            if (numControllers > 4)
            {
                numControllers = 4;
            }

            // With both teams controlled and two or more pads, pad 0 goes home and every other pad
            // goes away. For example, 3 pads give home {0} and away {1, 2}.
            if (numControllers > 1 && ControlTunables.GetInstance().ControlAwayTeam && ControlTunables.GetInstance().ControlHomeTeam)
            {
                AddController(0, new SystemControllerIndex(0));
                for (int i = 1; i < numControllers; ++i)
                {
                    AddController(1, new SystemControllerIndex(i));
                }
            }
            else if (numControllers > 0 && ControlTunables.GetInstance().AIvsAI == false)
            {
                // Every pad joins one team: away if ControlAwayTeam is set, else home. With AIvsAI
                // set, pads are assigned only by the branch above.
                for (int i = 0; i < numControllers; ++i)
                {
                    // Add the controller to the appropriate controller.
                    if (ControlTunables.GetInstance().ControlAwayTeam == true)
                    {
                        // Just add it to the away team.
                        AddController(1, new SystemControllerIndex(i));
                    }
                    else
                    {
                        // Just add it to the home team.
                        AddController(0, new SystemControllerIndex(i));
                    }
                }
            }
        }
        else
        {
            // Create a control manager based on the controller settings.
            GameManager gameManager = GameManager.GetInstance();
            // Each game index follows its saved status; UNASSIGNED entries add nothing.
            if (!ReferenceEquals(gameManager, null))
            {
                GameSettings gameSettings = gameManager.GetGameSettings();
                ActiveControllerMap controllerMap = gameSettings.GetActiveControllerIdxMap();
                GameSettings.ControllerSettings[] controllerStatus = gameSettings.GetControllerStatus();

                for (int i = 0; i < controllerStatus.Length; ++i)
                {
                    // This could be time consuming to call if we have a ton of controllers, but that's improbable.
                    SystemControllerIndex systemGameIndex = controllerMap.GetSystemIndexForGameIndex(new GameControllerIndex(i));
                    if (controllerStatus[i] == GameSettings.ControllerSettings.HOME)
                    {
                        AddController(0, systemGameIndex);
                    }
                    else if (controllerStatus[i] == GameSettings.ControllerSettings.AWAY)
                    {
                        AddController(1, systemGameIndex);
                    }
                }
            }
        }
    }

    /** Return the TeamControllerManager for the given team index.
     */
    public TeamControllerManager GetTeamControllerManager(int index)
    {
        // An out-of-range index or an uninitialised manager gives null rather than throwing.
        if (!ReferenceEquals(teamControllers, null) && index >= 0 && index < teamControllers.Length)
        {
            return teamControllers[index];
        }
        return null;
    }

    /** Return the team controller manager that for the given controller index.
    */
    public TeamControllerManager GetTeamControllerManagerForController(SystemControllerIndex controllerIndex)
    {
        // Go through both team contollers.
        if (teamControllers[0].ContainsController(controllerIndex))
        {
            // Contains the controller.
            return teamControllers[0];
        }
        else if (teamControllers[1].ContainsController(controllerIndex))
        {
            // Home is checked first, so a controller held by both teams resolves to home. The
            // result is null when neither team holds it.
            return teamControllers[1];
        }
        return null;
    }

    // Add a controller to the given teamIdx (0 for home team, 1 for away team)
    public void AddController(int teamIdx, SystemControllerIndex sysIndex)
    {
        // Update the teamindex data structure to let it know that it needs to contain this controller.
        GameSettings gameSettings = GameManager.GetInstance().GetGameSettings();
        // Looked up before the count check, so the status below is written even when the cap of
        // four stops the team assignment.
        GameControllerIndex gameIndex = gameSettings.GetGameIndexForSystemIndex(sysIndex);

        // Contains the controller if the subsequent call is true.
        if (numberOfConnectedControllers < 4)
        {
            // We have room for another controller.
            if (teamControllers[teamIdx].AddController(sysIndex))
            {
                // Controller wasn't aleady in the playerControllers data structure.
                numberOfConnectedControllers++;
            }
        }

        if (!object.ReferenceEquals(gameSettings, null))
        {
            GameSettings.ControllerSettings[] controllerStatus = gameSettings.GetControllerStatus();
            GameControllerIndex gameControllerIndex = gameIndex;
            // A game index of -1 or past the array leaves statuses unchanged, but the settings are
            // still written back.
            if (gameControllerIndex.GameIndex > -1 && gameControllerIndex.GameIndex < controllerStatus.Length)
            {
                // Any teamIdx other than 0 or 1 records UNASSIGNED.
                if (teamIdx == 0)
                {
                    controllerStatus[gameControllerIndex.GameIndex] = GameSettings.ControllerSettings.HOME;
                }
                else if (teamIdx == 1)
                {
                    controllerStatus[gameControllerIndex.GameIndex] = GameSettings.ControllerSettings.AWAY;
                }
                else
                {
                    controllerStatus[gameControllerIndex.GameIndex] = GameSettings.ControllerSettings.UNASSIGNED;
                }
            }

            // Written back through GameManager so the assignment is kept in the game settings.
            gameSettings.SetControllerStatus(controllerStatus);
            GameManager.GetInstance().SetGameSettings(gameSettings);
        }
    }

    // Remove the controller.
    public void RemoveController(SystemControllerIndex sysControllerId)
    {
        // Controller went away update our data structure.
        GlobalControllerManager.GetInstance().SetUserControllerStatus(sysControllerId, GameSettings.ControllerSettings.UNASSIGNED);
        // Checks both teams and decrements once per team that held the controller. The global
        // status is set UNASSIGNED before removal.
        for (int idx = 0; idx < NUM_TEAMS; ++idx)
        {
            // The controller got removed from the data structure so decrement our count.
            if (teamControllers[idx].RemoveController(sysControllerId))
            {
                numberOfConnectedControllers--;
            }
        }
    }

    /** Return the controller team for the current index.
     */
    public GameSettings.ControllerSettings GetControllerTeam(SystemControllerIndex controllerIndex)
    {
        // Go through both team contollers.
        if (teamControllers[0].ContainsController(controllerIndex))
        {
            // Contains the controller.
            return GameSettings.ControllerSettings.HOME;
        }
        else if (teamControllers[1].ContainsController(controllerIndex))
        {
            // Home wins ties, as in GetTeamControllerManagerForController.
            return GameSettings.ControllerSettings.AWAY;
        }

        // Controller is not assigned to a team.
        return GameSettings.ControllerSettings.UNASSIGNED;
    }

    /// <summary>
    /// Restores this slot's status from the global settings without touching team membership. The
    /// game index must be valid for both arrays; -1 throws.
    /// </summary>
    private void ControllerConnected(SystemControllerIndex controllerIdx)
    {
        GameSettings gameSettings = GameManager.GetInstance().GetGameSettings();
        GameSettings.ControllerSettings[] controllerStatuses = gameSettings.GetControllerStatus();
        GameControllerIndex gameControllerIndex = gameSettings.GetGameIndexForSystemIndex(controllerIdx);
        GameSettings.ControllerSettings[] controllerStuffs = GlobalControllerManager.GetInstance().GetControllerSettings();

        controllerStatuses[gameControllerIndex.GameIndex] = controllerStuffs[gameControllerIndex.GameIndex];

        gameSettings.SetControllerStatus(controllerStatuses);
    }

    private void ControllerDisconnected(SystemControllerIndex sysIndex)
    {
        RemoveController(sysIndex);
    }

    /// Message Handlers ///

    /** Called when InputLib notifies us of new connections or disconnects.
     */
    private void OnPeripheralStatusChanged(PeripheralStatusChanged controllerData)
    {
        // Validate controller connectivity
        CheckForControllerChanges();

        // Only handle this if the game is loaded (non-splash screen)
        if (GameManager.GetInstance().IsGameLoaded)
        {
            // The side-select screen hears about every pad change, assigned or not. The rest of
            // this handler runs only for pads already on a team.
            Widget w = WidgetOverlayStack.GetInstance().GetPanelInStack(RUGBY_SCREENS.SelectSides);
            if(w != null)
            {
                SelectSidesViewController scoreBoard = w.GetComponent<SelectSidesViewController>();
                if (scoreBoard != null)
                {
                    scoreBoard.OnPeripheralStatusChange(controllerData.PeripheralIndex, controllerData.IsConnected);
                }
            }

            // Handle the message.
            if (IsControllerAssignedToATeam(controllerData.PeripheralIndex))
            {
                // Cached after the first lookup; a scene object named "InGameMenus" must exist.
                if (inGameMenuManager == null)
                {
                    // Just grab the first one.
                    inGameMenuManager = GameObject.Find("InGameMenus").GetComponent<InGameMenuManager>();
                }

                // While side select is open, connects and disconnects are left to that screen.
                if (w == null)
                {
                    // A connect only reaches here for a pad a team still holds, since unassigned
                    // pads were filtered out above.
                    if (controllerData.IsConnected == true) {
                        // A controller was plugged, but is contained in our system.  This is our starting point.
                        ControllerConnected(controllerData.PeripheralIndex);
                    }
                    else
                    {
                        // A controller was unplugged from our system.
                        ControllerDisconnected(controllerData.PeripheralIndex);
                    }
                }

                // Losing a team pad pauses play: practice gets the pause menu and other modes get
                // side select. If only the pause menu is open outside practice, side select is
                // forced on top. Nothing happens when side select is already showing, or the pause
                // menu is open in practice.
                if (controllerData.IsConnected == false)
                {
                    // See if we are already in a menu.
                    bool openMenu = WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.Pause) ||
                                    WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.SelectSides);

                    if (!openMenu)
                    {
                        GameEventManager.Instance.FireEvent(new PauseGameplay
                        {
                            ShowPauseMenu = RugbyGame.IsPracticeMode(),
                            ShowSideSelect = !RugbyGame.IsPracticeMode(),
                        });
                    }
                    else if (!WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.SelectSides) && !RugbyGame.IsPracticeMode())
                    {
                        GameEventManager.Instance.FireEvent(new PauseGameplay
                        {
                            ShowSideSelect = true,
                            ForceNewMenu = true,
                        });
                    }
                }
            }
        }
    }

    /** Reads the number of connected controllers, capped at four.
     */
    private void CheckForControllerChanges()
    {
        int numControllers = GamePad.GetNumberOfConnectedControllers();
        if (numControllers > 4)
        {
            numControllers = 4;
        }
    }

    /** Validates that the controllers assigned have the correct SystemControllerIndex.
    */
    private bool ValidateControllerAssignment()
    {
        bool didDisconnect = false;
        // Checks game indices 0 to 3 only. A null pad state is skipped, not treated as a
        // disconnect.
        for (int idx = 0; idx < 4; ++idx)
        {
            GameControllerIndex gameConIdx = new GameControllerIndex(idx);
            SystemControllerIndex sysConIdx = GameManager.GetInstance().GetGameSettings().GetSystemIndexForGameIndex(gameConIdx);
            IPadState conBitmap = GamePad.GetState(sysConIdx);

            if (!ReferenceEquals(conBitmap, null))
            {
                for (int tIdx = 0; tIdx < NUM_TEAMS; ++tIdx)
                {
                    // RemoveController clears the pad from both teams, so the second team check
                    // then finds nothing.
                    if (teamControllers[tIdx].ContainsController(sysConIdx) && !conBitmap.IsConnected)
                    {
                        GlobalControllerManager.GetInstance().SetUserControllerStatus(sysConIdx, GameSettings.ControllerSettings.UNASSIGNED);
                        RemoveController(sysConIdx);
                        didDisconnect = true;
                    }
                }
            }
        }
        // True when at least one assigned pad was found unplugged.
        return didDisconnect;
    }

    /** Check to see if the given controllerId is assigned to a team.
     *  @return : if the controller is assigned for at least one team, return true. False otherwise.
     */
    private bool IsControllerAssignedToATeam(SystemControllerIndex controllerId)
    {
        bool isAssigned = false;

        for (int i = 0; i < NUM_TEAMS; ++i)
        {
            if (teamControllers[i].ContainsController(controllerId))
            {
                isAssigned = true;
                break;
            }
        }

        return isAssigned;
    }

    /** Called when we are to pauseGame, and then unpause.
     */
    private void OnPauseChange(GamePauseChange eventData)
    {
        isPaused = eventData.Paused;

        // Rumble is stopped on pause so pads don't keep vibrating while play is halted; unpausing
        // restarts nothing.
        if (isPaused)
        {
            // We just paused the game.
            for (int idx = 0; idx < NUM_TEAMS; ++idx)
            {
                teamControllers[idx].StopAllPadVibration();
            }
        }
    }

    /** Event handler for GameEvents.ControllerAssignmentChanged.
    */
    private void OnControllerAssignmentChange(ControllerAssignmentChanged eventData)
    {
        GameManager gameManager = GameManager.GetInstance();
        if (gameManager != null)
        {
            GameSettings gameSettings = gameManager.GetGameSettings();
            GameSettings.ControllerSettings[] currentStatuses = gameSettings.GetControllerStatus();
            // eventData.ControllerStatuses must have at least as many entries as the current
            // status array.
            for (int idx = 0; idx < currentStatuses.Length; ++idx)
            {
                GameSettings.ControllerSettings newSetting = eventData.ControllerStatuses[idx];
                ActiveControllerMap activeMap = gameSettings.GetActiveControllerIdxMap();

                // Go ahead and re-assign the index.
                SystemControllerIndex oldSysId = new SystemControllerIndex(idx);
                SystemControllerIndex newSysId = new SystemControllerIndex(idx);

                // Without a new map, the old and new ids both equal the game index. With one, the
                // old id comes from the current active map and the new id from the event.
                if (eventData.NewActiveControllerMap != null && idx < eventData.NewActiveControllerMap.Length)
                {
                    oldSysId = activeMap.GetSystemIndexForGameIndex(new GameControllerIndex(idx));
                    newSysId = eventData.NewActiveControllerMap[idx];
                }

                // Handles a pad moving from a team to UNASSIGNED. The later UNASSIGNED branch runs
                // only when the status was already UNASSIGNED.
                if (newSetting == GameSettings.ControllerSettings.UNASSIGNED &&
                    currentStatuses[idx] != GameSettings.ControllerSettings.UNASSIGNED)
                {
                    bool didRemove = false;
                    if (teamControllers[HOME_TEAM_IDX].ContainsController(oldSysId))
                    {
                        didRemove = teamControllers[HOME_TEAM_IDX].RemoveController(oldSysId);
                    }
                    if (teamControllers[AWAY_TEAM_IDX].ContainsController(oldSysId))
                    {
                        didRemove = teamControllers[AWAY_TEAM_IDX].RemoveController(oldSysId);
                    }
                }
                else if (newSetting == GameSettings.ControllerSettings.HOME)
                {
                    // These direct adds and removes go straight to the team managers, so
                    // numberOfConnectedControllers is not adjusted here.
                    if (!teamControllers[HOME_TEAM_IDX].ContainsController(newSysId))
                    {
                        teamControllers[HOME_TEAM_IDX].AddController(newSysId);
                    }

                    // Moving a pad to home takes its old id off the away team.
                    if (oldSysId.IsValid() && teamControllers[AWAY_TEAM_IDX].ContainsController(oldSysId))
                    {
                        teamControllers[AWAY_TEAM_IDX].RemoveController(oldSysId);
                    }
                }
                else if (newSetting == GameSettings.ControllerSettings.AWAY)
                {
                    if (!teamControllers[AWAY_TEAM_IDX].ContainsController(newSysId))
                    {
                        teamControllers[AWAY_TEAM_IDX].AddController(newSysId);

                    }

                    if (oldSysId.IsValid() && teamControllers[HOME_TEAM_IDX].ContainsController(oldSysId))
                    {
                        teamControllers[HOME_TEAM_IDX].RemoveController(oldSysId);
                    }
                }
                else if (newSetting == GameSettings.ControllerSettings.UNASSIGNED)
                {
                    // Controller exists, but isn't assigned make sure it isn't in either team.
                    if (oldSysId.IsValid() && teamControllers[HOME_TEAM_IDX].ContainsController(oldSysId))
                    {
                        teamControllers[HOME_TEAM_IDX].RemoveController(oldSysId);
                    }
                    if (oldSysId.IsValid() && teamControllers[AWAY_TEAM_IDX].ContainsController(oldSysId))
                    {
                        teamControllers[AWAY_TEAM_IDX].RemoveController(oldSysId);
                    }
                }
            }
        }

        // Update the global controller settings with this new information.
        GlobalControllerManager.GetInstance().SetControllerSettings(eventData.ControllerStatuses);
    }

    /** Event handler for GameEvents.GameReadyToStart.
     */
    private void OnGameStart(GameReadyToStart eventData)
    {
        // Confirm the controller states.
        bool needControllerReinit = ValidateControllerAssignment();

        // If needControllerReinit, we need to pause and force the user to go through plug in 2 controllers again.
        if (needControllerReinit)
        {

            // A pad lost before kickoff sends players back to side select.
            GameEventManager.Instance.FireEvent(new PauseGameplay
            {
                ShowSideSelect = true,
            });
        }

    }
}

}
