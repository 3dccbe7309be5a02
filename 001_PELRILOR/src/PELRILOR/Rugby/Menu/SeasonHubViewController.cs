/*
 * Drives the season hub menu screen. Init wires the buttons to input actions, OnEnter refreshes
 * the league, playoff and top-scorer panels, and season progress is saved after CPU games are
 * simulated. A shared saveInProgress flag blocks the navigation buttons and the close and simulate
 * confirmations while a save coroutine runs, and OnSeasonSaveComplete clears it. Update switches
 * the top-scorer list between try and point leaders every five seconds and, once playoff games are
 * grouped into pairs, rotates the two playoff panels through those pairs. A simulated match runs
 * the season manager's sim and save, and a MatchSimulationEvent listener added at the end of
 * OnEnter then moves to match results once the save flag clears; closing asks for confirmation,
 * saves, resets season data and returns to the main menu.
 */
namespace PELRILOR.Rugby.Menu
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using PELRILOR.Rugby.GameEvents;
    using PELRILOR.Rugby.Audio;

    /// <summary>
    /// Reads and writes season state through the SeasonDataManager and PlayoffsDataManager
    /// singletons, and pushes or pops screens through WidgetOverlayStack. The same class serves
    /// both the SeasonHub and SeasonHubEnd screen IDs, which are told apart by ScreenType.
    /// </summary>
    public class SeasonHubViewController : ViewController
    {
        /// <summary>
        /// Seconds each pair of playoff games stays on the two playoff panels before
        /// UpdatePlayoffsGames moves on to the next pair.
        /// </summary>
        private const float PLAYOFFS_PANEL_UPDATE_TIME = 5f;
        /// <summary>
        /// Seconds between switches of the leading-scorer list between try scorers and point
        /// scorers.
        /// </summary>
        private const float TOP_SCORER_CYCLE_TIME = 5f;
        /// <summary>
        /// Caps both how many scorer entries are fetched from the season manager and how many
        /// LeadingScorerList slots are filled; slots past the fetched count are disabled.
        /// </summary>
        private const int numberOfTopScorerPlayersToShow = 6;

        public GameObject squadButton;
        public GameObject standingsButton;
        public GameObject fixturesAndResultsButton;
        public GameObject statsButton;
        public GameObject playMatchButton;
        public GameObject simMatchButton;
        /// <summary>
        /// Refreshed by UpdateUIPanels when the screen is not SeasonHubEnd.
        /// </summary>
        public UpdateNextMatchPanel nextMatchDetailButton;
        public GameObject PlayoffsGamesPanel;
        public PlayoffsPanel PlayoffsGame1;
        public PlayoffsPanel PlayoffsGame2;
        public LeagueStatsPanel LeagueTablePanel;
        public GameObject LeadingScorersPanel;
        /// <summary>
        /// Filled in order by the scorer updates; slots past the sixth are not touched and null
        /// slots are skipped.
        /// </summary>
        public LeadingScorerViewController[] LeadingScorerList;
        /// <summary>
        /// Checked by SetWinningTeam; nothing in this class sets it, so its value comes from
        /// outside the class.
        /// </summary>
        public bool IsSeasonOver = false;

        private WidgetPanel widgetPanel;
        private WidgetOverlayStack widgetOverlayStack;
        private Vector3 leadingScorersDefaultPos = default(Vector3);
        /// <summary>
        /// True while a save started here is running; the button handlers, CloseWindow and the
        /// simulate callbacks return early while it is set, and TransitionToMatchResults waits for
        /// it to clear.
        /// </summary>
        private bool saveInProgress = false;
        /// <summary>
        /// Set once DispatchSeasonEndEvent has run; after that, UpdateUIPanels does nothing while
        /// the screen is the SeasonHub.
        /// </summary>
        private bool IsSeasonComplete = false;

        private SeasonDataManager seasonDataManager;
        /// <summary>
        /// Screen ID this instance was entered as, taken from the transition data in OnEnter;
        /// SeasonHubEnd selects the winner display instead of the next-match panel.
        /// </summary>
        private RUGBY_SCREENS ScreenType = RUGBY_SCREENS.NONE;

        /// <summary>
        /// Playoff games grouped two per entry by PopulatePlayoffMatchPanelList and shown one entry
        /// at a time by UpdatePlayoffsGames.
        /// </summary>
        private List<MatchPanelData> gamePanelList = new List<MatchPanelData>();
        /// <summary>
        /// Counts down in UpdateCyclingTopScorers; because it starts at zero, the list switches on
        /// the very first frame.
        /// </summary>
        private float TopScorerCycleTimer = 0f;
        private List<FilteredLeadingTryScorers> sortedLeadingTryScorersList = new List<FilteredLeadingTryScorers>();
        private List<FilteredLeadingTryScorers> sortedLeadingPointScorersList = new List<FilteredLeadingTryScorers>();
        /// <summary>
        /// Flipped before each refresh, so the first timer expiry shows point scorers and the next
        /// one shows try scorers.
        /// </summary>
        private bool isShowingTopScorers = false;

        /// <summary>
        /// Heading above the scorer slots; its text switches between the try title and the points
        /// title.
        /// </summary>
        [SerializeField]
        private LeadingScorerViewController TopScorersTitleLabel;
        public PlayoffsResultPanel PlayoffsResult;

        /// <summary>
        /// Enabled once playoff games have been collected and cleared in OnExit, so the panel
        /// rotation runs only in playoff or post-season states.
        /// </summary>
        private bool isPlayoffsPanelUpdating = false;
        /// <summary>
        /// Starts at zero, so the first pair is shown on the first frame after rotation is enabled.
        /// </summary>
        private float updatePlayOffsTimer;
        /// <summary>
        /// Index into gamePanelList of the pair to show next; it wraps to zero when it reaches the
        /// list count.
        /// </summary>
        private int currentPlayOffPanelndex = 0;
        /// <summary>
        /// Texture that receives the winner's logo; it is kept so OnDestroy can unload it.
        /// </summary>
        private UITexture winningTeamlogo = null;
        /// <summary>
        /// Set by the logo loader callback; SetWinningTeam polls it each frame.
        /// </summary>
        private bool LeftLogoLoadComplete = false;
        /// <summary>
        /// Stops a second simulate confirmation popup from opening while one is already open; it is
        /// cleared when that popup closes or when the screen is entered again.
        /// </summary>
        private bool simulatePopUpDisplayed;
        static private bool pausedForPopup = false;

        /// <summary>
        /// Runs once to wire up the screen: each button that is present gets its aButton action,
        /// the standings button is disabled for post-season-only seasons, and the panel gets back
        /// and d-pad actions. Stale panels are then removed and focus moves here before the logo
        /// atlases load.
        /// </summary>
        public override IEnumerator Init()
        {
            widgetOverlayStack = WidgetOverlayStack.GetInstance();
            seasonDataManager = SeasonDataManager.GetInstance();
            if (seasonDataManager == null)
            {
            }

            // The playoff panel titles are not localized on start because UpdatePlayoffsGame sets
            // their localized string from each game's condition.
            PlayoffsGame1.Title.GetComponent<LocalizedTextObject>().LocalizeOnStart = false;
            PlayoffsGame2.Title.GetComponent<LocalizedTextObject>().LocalizeOnStart = false;

            if (squadButton != null)
            {
                Widget sb = squadButton.GetComponent<Widget>();
                sb.RegisterAction(InputType.aButton, SquadButtonPressed);
            }

            if (statsButton != null)
            {
                Widget stats = statsButton.GetComponent<Widget>();
                stats.RegisterAction(InputType.aButton, StatsButtonPressed);
            }

            if (playMatchButton != null)
            {
                Widget playMatch = playMatchButton.GetComponent<Widget>();
                playMatch.RegisterAction(InputType.aButton, PlayMatchButtonPressed);
            }

            if (simMatchButton != null)
            {
                Widget simMatch = simMatchButton.GetComponent<Widget>();
                simMatch.RegisterAction(InputType.aButton, SimMatchButtonPressed);
            }

            if (fixturesAndResultsButton != null)
            {
                Widget fixtures = fixturesAndResultsButton.GetComponent<Widget>();
                fixtures.RegisterAction(InputType.aButton, FixturesAndResultsButtonPressed);
            }

            if (standingsButton != null)
            {
                Button standingsButtonComp = standingsButton.GetComponent<Button>();

                // When PostSeasonOnly is true, the button is disabled and gets no action, so
                // pressing it does nothing.
                if (!seasonDataManager.PostSeasonOnly())
                {
                    Widget standings = standingsButton.GetComponent<Widget>();
                    standingsButtonComp.IsDisabled = false;
                    standings.RegisterAction(InputType.aButton, StandingsButtonPressed);
                }
                else
                {
                    standingsButtonComp.IsDisabled = true;
                }
            }

            widgetPanel = GetComponent<WidgetPanel>();
            if (widgetPanel != null)
            {
                // B acts as back, going through the exit confirmation in CloseWindow.
                widgetPanel.RegisterAction(InputType.bButton, CloseWindow);
                widgetPanel.RegisterAction(InputType.dPad, widgetPanel.SelectClosestWidget);
            }

            // Pops the team selector, custom cup and pool select screens and closes any generic
            // popup if they are in the stack, before focus is set on this panel.
            DestroyPanelsBetweenThisAndMain();
            widgetOverlayStack.GUIControl.SetFocusOnWidget(GetComponent<Widget>());
            widgetOverlayStack.LogoLoader.LoadLogoAtlases();

            yield break;
        }

        /// <summary>
        /// Removes the simulation listener, so a sim that completes after leaving cannot push match
        /// results, and stops the playoff panel rotation. It then runs the base exit on the overlay
        /// stack's coroutine runner.
        /// </summary>
        public override IEnumerator OnExit()
        {
            PELRILOR.GameEventManager.Instance.RemoveEventListener<MatchSimulationEvent>(OnMatchSimulationReceived);
            isPlayoffsPanelUpdating = false;

            yield return WidgetOverlayStack.GetInstance().StartCoroutine(base.OnExit());
        }

        /// <summary>
        /// Entry sequence: refresh the panels, optionally sim CPU games, possibly redirect to
        /// SeasonHubEnd, load scorer data, build the UI, run the base entry, then start a save. The
        /// help bar check and the listener registration run on every entry.
        /// </summary>
        public override IEnumerator OnEnter(ScreenTransitionData transitionData)
        {
            ScreenType = transitionData.newScreenID;
            simulatePopUpDisplayed = false;
            // Returning from a popup leaves the panels as they were; only the help bar check and
            // the listener registration below run.
            if (!transitionData.IsReturningFromPopUp())
            {
                // This refresh uses whatever lists are already held; on first entry they are
                // empty, so every scorer slot is disabled until fresh data arrives below.
                LeagueTablePanel.OnEnter();
                UpdateLeadingTryScorers();

                // CPU games are simmed and fixtures saved only when the previous screen is not one
                // of the hub's own sub-screens; see ShouldSaveProgress.
                if (ShouldSaveProgress(transitionData))
                {
                    UpdateCPUGames();
                }

                // On the hub, once the playoffs have a winner the screen is swapped for
                // SeasonHubEnd and nothing else here runs, including the listener registration at
                // the end.
                if (ScreenType == RUGBY_SCREENS.SeasonHub && SeasonDataManager.GetInstance().IsInPlayoffs() && PlayoffsDataManager.GetInstance().GetPlayoffsWinningTeam() != null)
                {
                    TransitionToSeasonHubEnd();
                    yield break;
                }

                // Fresh scorer lists are fetched only now, after the CPU games have been
                // simulated, so they include those results.
                GetTryandPointsScorerData();
                UpdateLeadingTryScorers();

                // Fill in the team logos
                yield return WidgetOverlayStack.GetInstance().StartCoroutine(UpdateUIPanels());
                // The base entry runs only after the panels are filled.
                yield return WidgetOverlayStack.GetInstance().StartCoroutine(base.OnEnter(transitionData));

                // The save starts only after the UI is built and only if the object is still
                // active; saveInProgress blocks the buttons until OnSeasonSaveComplete clears it.
                if (ShouldSaveProgress(transitionData) && gameObject.activeInHierarchy)
                {
					saveInProgress = true;
					WidgetOverlayStack.GetInstance().StartCoroutine(seasonDataManager.SaveSeasonProgress(OnSeasonSaveComplete));
				}
            }

            // The help bar is pushed only when it is absent, so it is never stacked twice.
            if (!WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.HelpBar))
            {
                yield return WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.HelpBar, null));
            }

            // Registered on every entry, including returns from popups; OnMatchSimulationReceived
            // removes it after a completed sim, and OnExit, OnDestroy and CloseWindowAsync also
            // remove it.
            GameEventManager.Instance.AddEventListener<MatchSimulationEvent>(OnMatchSimulationReceived);
        }

        /// <summary>
        /// Completion callback passed to SaveSeasonProgress; clearing the flag re-enables the
        /// buttons.
        /// </summary>
        private void OnSeasonSaveComplete()
        {
			saveInProgress = false;
        }

        /// <summary>
        /// Close callback of the simulate confirmation popup; it clears queued popup messages and
        /// lets the popup be shown again.
        /// </summary>
        private void OnSimConfirmationPopUpClose()
        {
            GenericPopUpViewController.ClearMessageQueue();
            simulatePopUpDisplayed = false;
        }

        /// <summary>
        /// When IsSeasonOver is set, fills the playoffs result panel with the winner. That is the
        /// playoff winner if the season has a post-season; otherwise it is the table winner, at
        /// season end or when no game has been played. The coroutine then waits frame by frame
        /// until the left-flag logo load reports completion, so a caller that yields on it
        /// continues only once the logo is in place.
        /// </summary>
        private IEnumerator SetWinningTeam()
        {
            if (IsSeasonOver)
            {
                GameData lastGameData = seasonDataManager.GetLastGamePlayed();
                TeamData winningTeamData = null;

                if (seasonDataManager.HasPostSeason())
                {
                    winningTeamData = PlayoffsDataManager.GetInstance().GetPlayoffsWinningTeam();
                }
                else if (seasonDataManager.IsEndOfSeason() || lastGameData == null)
                {
                    winningTeamData = seasonDataManager.GetSeasonWinningTeam();
                }

                // With no winner found or no result panel, nothing is shown and the coroutine ends
                // at once.
                if (PlayoffsResult != null && winningTeamData != null)
                {
                    PlayoffsResult.TeamName.text = winningTeamData.GetTeamName();
                    PlayoffsResult.SetTrophy();
                    winningTeamlogo = PlayoffsResult.TeamLogo.GetComponent<UITexture>();
                    // Reset before the load request so a completion left over from an earlier call
                    // cannot end the wait early.
                    LeftLogoLoadComplete = false;
                    WidgetOverlayStack.GetInstance().LogoLoader.LoadLogo(winningTeamlogo, winningTeamData.AssetName, LogoLoaderAction.LogoType.LeftFlag, OnLeftLogoLoadComplete);
                    while (!LeftLogoLoadComplete)
                    {
                        yield return null;
                    }
                }
            }
        }

        private void OnLeftLogoLoadComplete()
        {
            LeftLogoLoadComplete = true;
        }

        /// <summary>
        /// Unity calls this every frame; both the scorer cycling and the playoff panel rotation are
        /// driven from here.
        /// </summary>
        public void Update()
        {
            UpdateCyclingTopScorers();
        }

        /// <summary>
        /// Example with a deltaTime of 0.02: the timer starts at 0 and drops to -0.02 on the first
        /// frame, so the flag flips to true and point scorers show. Five seconds later it flips
        /// back to try scorers, and so on.
        /// </summary>
        public void UpdateCyclingTopScorers()
        {
            TopScorerCycleTimer -= Time.deltaTime;
            if (TopScorerCycleTimer < 0)
            {
                isShowingTopScorers = !isShowingTopScorers;
                if (isShowingTopScorers)
                {
                    UpdateTopPointScorers();
                }
                else
                {
                    UpdateLeadingTryScorers();
                }

                TopScorerCycleTimer = TOP_SCORER_CYCLE_TIME;
            }

            // The playoff rotation runs on its own timer and only after
            // PopulatePlayoffMatchPanelList has enabled it.
            if (isPlayoffsPanelUpdating)
            {
                updatePlayOffsTimer -= Time.deltaTime;
                if (updatePlayOffsTimer < 0)
                {
                    UpdatePlayoffsGames();
                    //reset Timer
                    updatePlayOffsTimer = PLAYOFFS_PANEL_UPDATE_TIME;
                }
            }
        }

        /// <summary>
        /// CPU games are simmed first so that the fixture save and the user-team update that follow
        /// see their results.
        /// </summary>
        private void UpdateCPUGames()
        {
            // simulate any cpu games that happened since the last time
            seasonDataManager.SimToUserMatch(false);

            // save fixtures
            seasonDataManager.SaveFixtures();

            // update
            seasonDataManager.UpdateUserControlledTeams();
        }

        /// <summary>
        /// Builds the playoff pairs and the scorer list, then either shows the season winner and
        /// fires the season-end event on SeasonHubEnd or refreshes the next-match panel. It hides
        /// the loading screen at the end. After the season-end event has fired, a call on the
        /// SeasonHub screen returns at once and leaves the loading screen as it is.
        /// </summary>
        private IEnumerator UpdateUIPanels()
        {
            if (IsSeasonComplete && ScreenType == RUGBY_SCREENS.SeasonHub)
            {
                yield break;
            }

            PopulatePlayoffMatchPanelList();

            UpdateLeadingTryScorers();

            if (ScreenType == RUGBY_SCREENS.SeasonHubEnd)   // game screen - all season games have been played
            {
                yield return WidgetOverlayStack.GetInstance().StartCoroutine(SetWinningTeam());
                DispatchSeasonEndEvent();
            }
            else if (nextMatchDetailButton != null)         // hub screen or game screen, games still to be played
            {
                yield return WidgetOverlayStack.GetInstance().StartCoroutine(nextMatchDetailButton.UpdateNextMatchPanelData());
            }
            StaticLoadingScreen.SetVisible(false);
        }

        /// <summary>
        /// Frees the winner logo and the logo atlases loaded in Init and drops the singleton
        /// references. The simulation listener is removed only if the event manager still exists at
        /// teardown.
        /// </summary>
        public void OnDestroy()
        {
            if (widgetOverlayStack != null)
            {
                if (winningTeamlogo != null)
                {
                    widgetOverlayStack.LogoLoader.UnLoadLogo(winningTeamlogo);
                }
                widgetOverlayStack.LogoLoader.UnloadLogoAtlases();
            }

            winningTeamlogo = null;

            seasonDataManager = null;
            widgetOverlayStack = null;
            if (PELRILOR.GameEventManager.Exists())
            {
                PELRILOR.GameEventManager.Instance.RemoveEventListener<MatchSimulationEvent>(OnMatchSimulationReceived);
            }
        }

        /// <summary>
        /// Exit sequence after the player confirms leaving: the listener is removed, progress is
        /// saved and season data reset. Front-end data is then reloaded, the background, help bar
        /// and main screens are made sure of, and finally both hub screens are popped.
        /// </summary>
        private IEnumerator CloseWindowAsync(InputData data)
        {
            if (PELRILOR.GameEventManager.Exists())
            {
                PELRILOR.GameEventManager.Instance.RemoveEventListener<MatchSimulationEvent>(OnMatchSimulationReceived);
            }

            // No completion callback is passed to this save, so the flag stays set and the hub's
            // buttons stay blocked for the rest of the exit.
            saveInProgress = true;
            yield return WidgetOverlayStack.GetInstance().StartCoroutine(seasonDataManager.SaveSeasonProgress(null));
            SeasonDataManager.GetInstance().ResetSeasonData();

            // With these set to null, UpdatePlayoffsGames skips its work and the scorer updates
            // treat the lists as empty.
            sortedLeadingTryScorersList = null;
            sortedLeadingPointScorersList = null;
            gamePanelList = null;

            FrontEndDataManager frontEndDataManager = FrontEndDataManager.GetInstance();
            // The mode is reset first, so the loading screen mode set below comes from this reset
            // value.
            frontEndDataManager.GameMode = FrontEndDataManager.GameModes.NONE;

            // Without storage, the game database is loaded through the season manager; otherwise
            // the roster is reloaded through the front-end manager.
            if (GameDataManager.StorageAvailable == false)
            {
                yield return WidgetOverlayStack.GetInstance().StartCoroutine(seasonDataManager.LoadGameDatabase());
            }
            else if (frontEndDataManager != null)
            {
                yield return WidgetOverlayStack.GetInstance().StartCoroutine(frontEndDataManager.LoadRoster(1, true));
            }
            StaticLoadingScreen.GetInstance().SetMode(frontEndDataManager.GameMode);

            if (!WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.AnimatedBackground))
            {
                yield return StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.AnimatedBackground));
            }

            if (WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.WorldCupBackground))
            {
                yield return StartCoroutine(WidgetOverlayStack.GetInstance().PopPanelAsync(RUGBY_SCREENS.WorldCupBackground));
            }

            if (!WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.HelpBar))
            {
                yield return WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.HelpBar, null));
            }

            // Main is pushed only if it is absent, and the hub screens are popped last so the main
            // menu is already underneath them.
            if (!widgetOverlayStack.IsPanelInStack(RUGBY_SCREENS.Main))
            {
                yield return WidgetOverlayStack.GetInstance().StartCoroutine(widgetOverlayStack.PushPanel(RUGBY_SCREENS.Main));
            }

            widgetOverlayStack.PopPanel(RUGBY_SCREENS.SeasonHub);
            widgetOverlayStack.PopPanel(RUGBY_SCREENS.SeasonHubEnd);
        }

        /// <summary>
        /// Back action: while a save runs the press is ignored; otherwise a yes/no exit popup is
        /// shown, where yes runs OnCloseWindowYes and no just closes the popup.
        /// </summary>
        public void CloseWindow(InputData data)
        {
            if (saveInProgress)
            {
                return;
            }

            List<CallOutButtonData> buttonListPopUp = new List<CallOutButtonData>();

            buttonListPopUp.Add(new CallOutButtonData
            {
                ButtonText = "STR_YES",
                InputButton = InputType.aButton,
                ButtonCallback = OnCloseWindowYes
            });

            buttonListPopUp.Add(new CallOutButtonData
            {
                ButtonText = "STR_NO",
                InputButton = InputType.bButton,
                ButtonCallback = OnCloseWindowNo
            });

            GameEventManager.Instance.FireEvent(new UISFXEvent
            {
                SFXType = UiSfxManager.UIEventType.Back
            });

            GenericPopUpViewController.ShowNewPopUp(buttonListPopUp, GenericPopUpViewController.ButtonAlignment.Vertical, "STR_POPUP_EXITCONFIRM");
        }

        /// <summary>
        /// Switches the layout to playoff mode and groups the current playoff games into panel
        /// pairs, then enables the timed rotation in UpdateCyclingTopScorers.
        /// </summary>
        private void PopulatePlayoffMatchPanelList()
        {
            // Outside the playoffs and the end of the post-season, the league table layout stays
            // and no rotation starts.
            if (!seasonDataManager.IsInPlayoffs() && !seasonDataManager.IsEndOfPostSeason())
            {
                return;
            }

            PlayoffsGamesPanel.SetActive(true);
            LeagueTablePanel.gameObject.SetActive(false);
            // The scorer panel moves into the place of the now hidden league table.
            LeadingScorersPanel.transform.localPosition = LeagueTablePanel.transform.localPosition;
            StaticLoadingScreen.SetVisible(false);
            List<GameData> gamesList = new List<GameData>();

            // The next match decides which round is shown; when there is none left, the last game
            // played is used instead.
            GameData nextMatch = seasonDataManager.FindNextMatch();
            if (nextMatch ==null)
            {
                nextMatch = seasonDataManager.GetLastGamePlayed();
            }
            if (nextMatch != null)
            {
                int round = PlayoffsDataManager.GetInstance().GetRoundForGame(nextMatch);
                // A completed match lists only its own round; an unplayed one passes round - 1 and
                // round, so an unplayed round-3 match passes 2 and 3.
                if (nextMatch.Completed)
                {
                    gamesList = PlayoffsDataManager.GetInstance().GetGamesListForRound(round, round);
                }
                else
                {
                    gamesList = PlayoffsDataManager.GetInstance().GetGamesListForRound(round - 1, round);
                }
            }

            // Sorting by GameCondition keeps games of the same condition next to each other, so
            // they tend to share a pair.
            gamesList = gamesList.OrderBy(x => x.GameCondition).ToList();
            gamePanelList.Clear();
            int i = 0;
            // With an odd count, the first game gets an entry of its own with game2 null, which
            // shows as a blank panel, and the rest pair up. Example with five games g0 to g4: the
            // entries are (g0, null), then game2 g1 with game1 g2, then game2 g3 with game1 g4.
            if (gamesList.Count % 2 == 1)
            {
                MatchPanelData mpd = new MatchPanelData();
                mpd.game1 = gamesList[0];
                mpd.game2 = null;
                gamePanelList.Add(mpd);
                i = 1;
            }

            for (; i < gamesList.Count; i++)
            {
                MatchPanelData mpd = new MatchPanelData();
                mpd.game2 = gamesList[i];
                // The pre-increment takes the second game of the pair, so together with the loop's
                // increment, i advances by two on each pass.
                mpd.game1 = gamesList[++i];
                gamePanelList.Add(mpd);
            }

            isPlayoffsPanelUpdating = true;
        }

        /// <summary>
        /// Marks the season complete, finds the winner by game mode, checks whether a
        /// user-controlled team won, and fires SeasonComplete with the primary user's controller.
        /// </summary>
        private void DispatchSeasonEndEvent()
        {
            IsSeasonComplete = true;
            FrontEndDataManager mainMenuData = FrontEndDataManager.GetInstance();
            if (mainMenuData != null)
            {
                bool isHumanWinner = false;
                TeamData winningData = null;
                FrontEndDataManager.GameModes mode = mainMenuData.GameMode;
                // Cup modes, and custom cups whose competition data has playoffs set, take the
                // playoff winner; the league modes listed below and custom cups without playoffs
                // take the table winner. Any other mode leaves the winner null, so no event is
                // fired.
                if (mode == FrontEndDataManager.GameModes.AVIVA_CUP ||
                    mode == FrontEndDataManager.GameModes.EUROPEAN_TROPHY ||
                    mode == FrontEndDataManager.GameModes.PRO12_CUP ||
                    mode == FrontEndDataManager.GameModes.SOUTHERN15_CUP ||
                    mode == FrontEndDataManager.GameModes.TOP14_CUP ||
                    mode == FrontEndDataManager.GameModes.WORLD_CUP ||
                    (mode == FrontEndDataManager.GameModes.CUSTOM_CUP && CompetitionDataManager.GetInstance().GetData().playoffs))
                {
                    winningData = PlayoffsDataManager.GetInstance().GetPlayoffsWinningTeam();
                }
                else if (mode == FrontEndDataManager.GameModes.PROD2_CUP ||
                    mode == FrontEndDataManager.GameModes.FOUR_NATIONS_CUP ||
                    mode == FrontEndDataManager.GameModes.SIX_COUNTRIES_CUP ||
                    (mode == FrontEndDataManager.GameModes.CUSTOM_CUP && !CompetitionDataManager.GetInstance().GetData().playoffs))
                {
                    winningData = seasonDataManager.GetSeasonWinningTeam();
                }

                if (winningData == null)
                {
                    return;
                }

                // The winner counts as human if its id matches any team in the user-controlled
                // list; an empty list leaves it false.
                List<int> usersCTList = seasonDataManager.GetUserControlledTeamList();
                for (int i = 0; i < usersCTList.Count; ++i)
                {
                    int teamID = usersCTList[i];
                    if (winningData.id == teamID)
                    {
                        isHumanWinner = true;
                        break;
                    }
                }

                FrontEndDataManager.GameModes modeType = mainMenuData.GameMode;

                GameEventManager.Instance.FireEvent(new SeasonComplete
                {
                    SeasonType = modeType,
                    ControllerID = UserManager.GetInstance().GetPrimaryUser().controllerIndex,
                    HumanControlledWinner = isHumanWinner
                });
            }
        }

        /// <summary>
        /// Shows the pair at the current index on the two panels and then advances. Example with
        /// three pairs: calls show indices 0, 1 and 2, then the index reaches 3 and wraps to 0 on
        /// the next call. An empty list leaves the panels untouched.
        /// </summary>
        public void UpdatePlayoffsGames()
        {
            if (gamePanelList != null)
            {
                if (currentPlayOffPanelndex >= gamePanelList.Count)
                {
                    currentPlayOffPanelndex = 0;
                }

                if (gamePanelList.Count > currentPlayOffPanelndex)
                {
                    UpdatePlayoffsGame(PlayoffsGame1, gamePanelList[currentPlayOffPanelndex].game1);
                    UpdatePlayoffsGame(PlayoffsGame2, gamePanelList[currentPlayOffPanelndex].game2);
                }
                currentPlayOffPanelndex++;
            }
        }

        /// <summary>
        /// A null game blanks all panel text and hides both logos. Otherwise the title uses the key
        /// STR_ plus the game condition, and a home score of 24 with an away score of 17 shows as
        /// "24 - 17". A HomeScore or HomeShootoutScore of -1 shows " - " instead.
        /// </summary>
        public void UpdatePlayoffsGame(PlayoffsPanel playoffsPanel, GameData gameData)
        {
            if (playoffsPanel != null)
            {
                if (gameData == null)
                {
                    playoffsPanel.Title.text = string.Empty;
                    playoffsPanel.AwayTeamName.text = string.Empty;
                    playoffsPanel.HomeTeamName.text = string.Empty;
                    playoffsPanel.ResultGame.text = string.Empty;
                    playoffsPanel.ResultShootout.text = string.Empty;
                    playoffsPanel.AwayTeamLogo.SetActive(false);
                    playoffsPanel.HomeTeamLogo.SetActive(false);
                }
                else
                {
                    playoffsPanel.Title.GetComponent<LocalizedTextObject>().SetLocalizedString("STR_" + gameData.GameCondition.ToString());
                    playoffsPanel.AwayTeamName.text = gameData.AwayTeam.GetTeamName();
                    playoffsPanel.HomeTeamName.text = gameData.HomeTeam.GetTeamName();
                    playoffsPanel.ResultGame.text = gameData.HomeScore != -1 ? gameData.HomeScore + " - " + gameData.AwayScore : " - ";
                    playoffsPanel.ResultShootout.text = gameData.HomeShootoutScore != -1 ? gameData.HomeShootoutScore + " - " + gameData.AwayShootoutScore : " - ";
                    // The logos load in a coroutine on this component while both logo objects are
                    // shown straight away.
                    StartCoroutine(playoffsPanel.SetLogos(gameData.HomeTeam.AssetName, gameData.AwayTeam.AssetName));
                    playoffsPanel.AwayTeamLogo.SetActive(true);
                    playoffsPanel.HomeTeamLogo.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Swaps this hub and any match results screen for SeasonHubEnd. The push runs as a
        /// coroutine on the overlay stack, and season data is reloaded from the database right
        /// after the push starts.
        /// </summary>
        private void TransitionToSeasonHubEnd()
        {
            widgetOverlayStack.PopPanel(RUGBY_SCREENS.SeasonHub);
            widgetOverlayStack.PopPanel(RUGBY_SCREENS.MatchResults);
            widgetOverlayStack.StartCoroutine(widgetOverlayStack.PushPanel(RUGBY_SCREENS.SeasonHubEnd));
            GameDataManager.LoadSeasonDataFromDB();
        }

        /// <summary>
        /// Fetches up to six leaders of each kind; the display methods read these lists later.
        /// </summary>
        private void GetTryandPointsScorerData()
        {
            sortedLeadingTryScorersList = seasonDataManager.GetLeadingTryScorers(numberOfTopScorerPlayersToShow);
            sortedLeadingPointScorersList = seasonDataManager.GetTopPointScorers(numberOfTopScorerPlayersToShow);
        }

        /// <summary>
        /// Fills the scorer slots with dense ranks, where the rank goes up only when the try count
        /// differs from the entry before. Example: tries 7, 7, 5, 4 give ranks 1, 1, 2, 3. Slots
        /// with no entry are disabled.
        /// </summary>
        private void UpdateLeadingTryScorers()
        {
            int rank = 0;
            int tries = -1;

            for (int i = 0; i < numberOfTopScorerPlayersToShow; ++i)
            {
                if (sortedLeadingTryScorersList != null && sortedLeadingTryScorersList.Count > i && sortedLeadingTryScorersList[i] != null)
                {
                    if (LeadingScorerList.Length > i && LeadingScorerList[i] != null)
                    {
                        if (sortedLeadingTryScorersList[i].Tries != tries)
                        {
                            ++rank;
                            tries = sortedLeadingTryScorersList[i].Tries;
                        }

                        LeadingScorerList[i].SetData(new LeadingScorerData
                        {
                            playerName = sortedLeadingTryScorersList[i].PlayerName,
                            TeamName = sortedLeadingTryScorersList[i].AssetName,
                            points = sortedLeadingTryScorersList[i].Tries,
                            rank = rank
                        });

                        LeadingScorerList[i].SetEnabled(true);
                    }
                }

                else if (LeadingScorerList.Length > i && LeadingScorerList[i] != null)
                {
                    LeadingScorerList[i].SetEnabled(false);
                }

            }

            // The title is set on every call, so switching lists also switches the heading.
            TopScorersTitleLabel.SetTitle(LocalizedTextObject.GetLocalizedText("STR_LEADING_SCORERS").ToUpper());
        }

        /// <summary>
        /// Uses the same dense ranking as the try list, applied to the point-scorer list; the value
        /// shown and ranked is each entry's Tries field.
        /// </summary>
        private void UpdateTopPointScorers()
        {
            int rank = 0;
            int points = -1;

            for (int i = 0; i < numberOfTopScorerPlayersToShow; ++i)
            {
                if (sortedLeadingPointScorersList != null && sortedLeadingPointScorersList.Count > i &&
                    sortedLeadingPointScorersList[i] != null)
                {
                    if (LeadingScorerList.Length > i && LeadingScorerList[i] != null)
                    {
                        if (sortedLeadingPointScorersList[i].Tries != points)
                        {
                            ++rank;
                            points = sortedLeadingPointScorersList[i].Tries;
                        }

                        LeadingScorerList[i].SetData(new LeadingScorerData
                        {
                            playerName = sortedLeadingPointScorersList[i].PlayerName,
                            TeamName = sortedLeadingPointScorersList[i].AssetName,
                            points = sortedLeadingPointScorersList[i].Tries,
                            rank = rank
                        });

                        LeadingScorerList[i].SetEnabled(true);
                    }
                }

                else if (LeadingScorerList.Length > i && LeadingScorerList[i] != null)
                {
                    LeadingScorerList[i].SetEnabled(false);
                }
            }

            TopScorersTitleLabel.SetTitle(LocalizedTextObject.GetLocalizedText("STR_LEADING_POINT_SCORERS").ToUpper());
        }

        /// <summary>
        /// Opens a popup with no buttons and with the loading icon while matches simulate; it is
        /// static, so it can be called without a hub instance.
        /// </summary>
        public static void ShowSimInProgress()
        {
            GenericPopUpViewController.ShowLoadingIcon = true;
            GenericPopUpViewController.ShowNewPopUp(new List<CallOutButtonData>(), GenericPopUpViewController.ButtonAlignment.Vertical, "STR_SIMULATING_MATCHES", true);
        }

        private void DestroyPanelsBetweenThisAndMain()
        {
            if (widgetOverlayStack.IsPanelInStack(RUGBY_SCREENS.TeamSelector))
            {
                widgetOverlayStack.PopPanel(RUGBY_SCREENS.TeamSelector);
            }

            if (widgetOverlayStack.IsPanelInStack(RUGBY_SCREENS.GenericPopUp))
            {
                GenericPopUpViewController.CloseWindow();
            }

            if (widgetOverlayStack.IsPanelInStack(RUGBY_SCREENS.CustomCup))
            {
                widgetOverlayStack.PopPanel(RUGBY_SCREENS.CustomCup);
            }

            if (widgetOverlayStack.IsPanelInStack(RUGBY_SCREENS.PoolSelect))
            {
                widgetOverlayStack.PopPanel(RUGBY_SCREENS.PoolSelect);
            }
        }

        /// <summary>
        /// With more than one user-controlled team, builds a single pool of international teams not
        /// under user control and opens the team selector in REPLACE_TEAM mode, handing the result
        /// to OnTeamSelectorClose. With one team, the human side of the next user match (or of the
        /// last one if none is left) is selected and squad management opens; the home side is taken
        /// when both sides are human.
        /// </summary>
        public void SquadButtonPressed(InputData data)
        {
            if (saveInProgress)
            {
                // The selected state is cleared so the ignored press does not leave the button
                // selected.
                squadButton.GetComponent<Button>().IsSelected = false;
                return;
            }

            List<int> usersCTList = seasonDataManager.GetUserControlledTeamList();
            if (usersCTList.Count > 1)
            {
                List<TeamData> internationalTeamDataList = FrontEndDataManager.GetInstance().GetTeamDataListForLeague(TeamData.LeagueInformation.INTERNATIONAL);
                CompetitionDataManager compDataMamager = CompetitionDataManager.GetInstance();
                if (compDataMamager != null)
                {
                    CompetitionData compData = compDataMamager.GetData();
                    // The pools list is replaced rather than added to, so any earlier pools in the
                    // competition data are dropped.
                    compData.pools = new List<List<TeamUIData>>();
                    compData.pools.Add(new List<TeamUIData>());

                    for (int i = 0; i < internationalTeamDataList.Count; ++i)
                    {
                        if (!usersCTList.Contains(internationalTeamDataList[i].id))
                        {
                            compData.pools[0].Add(new TeamUIData(internationalTeamDataList[i]));
                        }
                    }
                }

                TeamSelectorViewController.ShowTeamSelectScreen(TeamSelectorViewController.TeamSelectorType.REPLACE_TEAM, TeamData.LeagueInformation.INTERNATIONAL,
                    OnTeamSelectorClose, true, true, true);
            }
            else
            {
                GameData nextMatchData = seasonDataManager.FindNextUserMatch();

                if (nextMatchData == null)
                {
                    nextMatchData = seasonDataManager.FindLastUserMatch();
                }
                if (nextMatchData != null)
                {
                    if (nextMatchData.IsHomeTeamHumanControlled)
                    {
                        FrontEndDataManager.GetInstance().SetSelectedTeam(nextMatchData.HomeTeam);
                        GameEventManager.Instance.FireEvent(new UISFXEvent
                        {
                            SFXType = UiSfxManager.UIEventType.Accept
                        });
                        WidgetOverlayStack.GetInstance().StartCoroutine(
                            widgetOverlayStack.PushPanel(RUGBY_SCREENS.SquadManagementModeSelect));
                    }
                    else if (nextMatchData.IsAwayTeamHumanControlled)
                    {
                        FrontEndDataManager.GetInstance().SetSelectedTeam(nextMatchData.AwayTeam);
                        GameEventManager.Instance.FireEvent(new UISFXEvent
                        {
                            SFXType = UiSfxManager.UIEventType.Accept
                        });
                        WidgetOverlayStack.GetInstance().StartCoroutine(
                            widgetOverlayStack.PushPanel(RUGBY_SCREENS.SquadManagementModeSelect));
                    }
                }
            }
        }

        /// <summary>
        /// Only the first returned team is used; a null or empty list does nothing.
        /// </summary>
        private void OnTeamSelectorClose(List<TeamUIData> teamList)
        {
            if (teamList != null && teamList.Count > 0)
            {
                FrontEndDataManager.GetInstance().SetSelectedTeam(teamList[0].mData);
                GameEventManager.Instance.FireEvent(new UISFXEvent
                {
                    SFXType = UiSfxManager.UIEventType.Accept
                });
                WidgetOverlayStack.GetInstance().StartCoroutine(
                    widgetOverlayStack.PushPanel(RUGBY_SCREENS.SquadManagementModeSelect));
            }
        }

        public void StatsButtonPressed(InputData data)
        {
            if (saveInProgress)
            {
                statsButton.GetComponent<Button>().IsSelected = false;
                return;
            }

            GameEventManager.Instance.FireEvent(new UISFXEvent
            {
                SFXType = UiSfxManager.UIEventType.Accept
            });

            StartCoroutine(widgetOverlayStack.PushPanel(RUGBY_SCREENS.Stats));
        }

        /// <summary>
        /// Records the lead controller, hands the next user match to the GameManager, sets the
        /// playoff tie-break rule, then opens the FriendlyMatch screen.
        /// </summary>
        public void PlayMatchButtonPressed(InputData data)
        {
            if (saveInProgress)
            {
                playMatchButton.GetComponent<Button>().IsSelected = false;
                return;
            }

            if (FrontEndDataManager.Exists())
            {
                // The primary user's controller is preferred; otherwise the controller that
                // pressed the button becomes the lead.
                if (UserManager.GetInstance().GetPrimaryUser().controllerIndex.IsValid())
                {
                    FrontEndDataManager.GetInstance().LeadController = UserManager.GetInstance().GetPrimaryUser().controllerIndex;
                }
                else
                {
                    FrontEndDataManager.GetInstance().LeadController = new SystemControllerIndex(data.controllerId);
                }
            }

            if (seasonDataManager != null)
            {
                GameData gameData = seasonDataManager.FindNextUserMatch();

                GameManager gameManager = GameManager.GetInstance();
                if (gameManager)
                {
                    gameManager.SetGameData(gameData);

                    //We need an extra time check for
                    // the finals as they are to the death
                    if (gameData.IsPlayoffsGame())
                    {
                        SeasonData seasonData = seasonDataManager.GetSeasonData();
                        GameSettings gameSettings = gameManager.GetGameSettings();
                        // Only SUDDEN_DEATH maps to sudden death. Every other playoff tie-break
                        // type becomes extra time plus sudden death.
                        GameSettings.TieBreakSettings type = seasonData.PlayoffTieBreak == CompetitionData.PlayoffTieBreakType.SUDDEN_DEATH ? GameSettings.TieBreakSettings.TIEBREAK_SETTINGS_SUDDEN_DEATH : GameSettings.TieBreakSettings.TIEBREAK_SETTINGS_EXTRA_TIME_PLUS_SUDDEN_DEATH;
                        gameSettings.CurrentTieBreakSetting = type;
                    }
                }
            }

            GameEventManager.Instance.FireEvent(new UISFXEvent
            {
                SFXType = UiSfxManager.UIEventType.Accept
            });

            StartCoroutine(widgetOverlayStack.PushPanel(RUGBY_SCREENS.FriendlyMatch));
        }

        public void FixturesAndResultsButtonPressed(InputData data)
        {
            if (saveInProgress)
            {
                fixturesAndResultsButton.GetComponent<Button>().IsSelected = false;
                return;
            }

            GameEventManager.Instance.FireEvent(new UISFXEvent
            {
                SFXType = UiSfxManager.UIEventType.Accept
            });

            StartCoroutine(widgetOverlayStack.PushPanel(RUGBY_SCREENS.FixturesAndResults));
        }

        public void StandingsButtonPressed(InputData data)
        {
            if (saveInProgress)
            {
                standingsButton.GetComponent<Button>().IsSelected = false;
                return;
            }

            GameEventManager.Instance.FireEvent(new UISFXEvent
            {
                SFXType = UiSfxManager.UIEventType.Accept
            });

            StartCoroutine(widgetOverlayStack.PushPanel(RUGBY_SCREENS.Standings));
        }

        /// <summary>
        /// Shows the simulate confirmation at most once at a time; the flag set here is cleared by
        /// OnSimConfirmationPopUpClose or on the next OnEnter.
        /// </summary>
        public void SimMatchButtonPressed(InputData data)
        {
            if (saveInProgress)
            {
                simMatchButton.GetComponent<Button>().IsSelected = false;
                return;
            }

            if (!simulatePopUpDisplayed)
            {
                simulatePopUpDisplayed = true;
            }
            else
            {
                return;
            }

            List<CallOutButtonData> buttonListPopUp = new List<CallOutButtonData>();
            buttonListPopUp.Add(new CallOutButtonData
            {
                ButtonText = "STR_YES",
                InputButton = InputType.aButton,
                ButtonCallback = OnSimulateGameYes
            });

            buttonListPopUp.Add(new CallOutButtonData
            {
                ButtonText = "STR_NO",
                InputButton = InputType.bButton,
                ButtonCallback = OnSimulateGameNo
            });

            GameEventManager.Instance.FireEvent(new UISFXEvent
            {
                SFXType = UiSfxManager.UIEventType.Accept
            });

            GenericPopUpViewController.ShowNewPopUp(buttonListPopUp, GenericPopUpViewController.ButtonAlignment.Vertical, "STR_POPUP_MATCHSIMCONFIRM", OnSimConfirmationPopUpClose);
        }

        /// <summary>
        /// Closes the popup, drops focus so no further input reaches the hub, and runs the exit as
        /// a coroutine on the overlay stack rather than on this object, whose panel is popped
        /// during the exit.
        /// </summary>
        private void OnCloseWindowYes(InputData obj)
        {
            GenericPopUpViewController.CloseWindow(obj);
            widgetOverlayStack.GUIControl.SetFocusOnWidget(null);
            WidgetOverlayStack.GetInstance().StartCoroutine(CloseWindowAsync(obj));
        }

        private void OnCloseWindowNo(InputData obj)
        {
            GenericPopUpViewController.CloseWindow(obj);
        }


        /// <summary>
        /// Sets the save flag before closing the popup, so repeated presses are ignored. It then
        /// simulates up to the user's match and saves, with the save running on the season manager.
        /// When the MatchSimulationEvent reports completion, OnMatchSimulationReceived takes over.
        /// </summary>
        private void OnSimulateGameYes(InputData obj)
        {
            if (saveInProgress)
            {
                return;
            }
            saveInProgress = true;

            GenericPopUpViewController.CloseWindow(obj);

            GameEventManager.Instance.FireEvent(new UISFXEvent
            {
                SFXType = UiSfxManager.UIEventType.Accept
            });

            seasonDataManager.SimToUserMatch(true);
            seasonDataManager.StartCoroutine(seasonDataManager.SaveSeasonProgress(OnSeasonSaveComplete));
        }

        private void OnSimulateGameNo(InputData obj)
        {
            // While a save is running, the popup is left open.
            if (saveInProgress)
            {
                return;
            }
            GenericPopUpViewController.CloseWindow(obj);
        }

        /// <summary>
        /// Only the Complete state acts: the listener is removed so the transition happens once,
        /// and the results screen is pushed after saving ends.
        /// </summary>
        public void OnMatchSimulationReceived(MatchSimulationEvent eventData)
        {
            switch (eventData.state)
            {
                case MatchSimulationEvent.SimulationState.Complete:
                    PELRILOR.GameEventManager.Instance.RemoveEventListener<MatchSimulationEvent>(OnMatchSimulationReceived);
                    WidgetOverlayStack.GetInstance().StartCoroutine(TransitionToMatchResults());
                    break;
            }
        }
		
		/// <summary>
		/// Polls each frame until OnSeasonSaveComplete clears the flag, so match results appear
		/// only after progress has been saved.
		/// </summary>
		private IEnumerator TransitionToMatchResults()
		{
			while (saveInProgress)
			{
				yield return null;
			}
			
			WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.MatchResults));
		}

        /// <summary>
        /// Example: coming back from Stats gives false, while coming from MatchResults, or any
        /// other screen not listed, gives true.
        /// </summary>
        private bool ShouldSaveProgress(ScreenTransitionData transitionData)
        {
            // Don't save the season progress if transitioning to another screen after entering a new season
            switch (transitionData.previousScreenID)
            {
                case RUGBY_SCREENS.FixturesAndResults:
                case RUGBY_SCREENS.FriendlyMatch:
                case RUGBY_SCREENS.GenericPopUp:
                case RUGBY_SCREENS.SquadManagementModeSelect:
                case RUGBY_SCREENS.Standings:
                case RUGBY_SCREENS.Stats:
                {
                    return false;
                }
                default:
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// One page of the playoff panels: game1 fills PlayoffsGame1 and game2 fills PlayoffsGame2;
        /// game2 is null for the single game placed first when the count is odd.
        /// </summary>
        private struct MatchPanelData
        {
            public GameData game1;
            public GameData game2;
        }
    }
}
