/*
 * Runs the main menu screen: Init wires each assigned button to a handler, and each handler sets
 * FrontEndDataManager.GameMode before it pushes a panel or starts a cup. A cup start checks for a
 * save file for the mode's slot and then shows a Continue/New Game popup or goes straight to a new
 * game. A new game is routed by mode to the custom cup panel, the tournament splash, or the team
 * selector, whose result builds the cup roster. The hasStartedCup flag is shared by all handlers
 * and blocks further presses while a cup is starting. The SeasonLoaded listener is added before
 * the load and removed by OnSeasonLoaded or ClearHandler, and OnSeasonLoaded then replaces the
 * menu with a season hub.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PELRILOR.Rugby.Audio;

namespace PELRILOR.Rugby.Menu
{
    public class MainMenuViewController : ViewController
    {
        /// <summary>
        /// Buttons assigned in the inspector; Init wires each one only when it is assigned, so any
        /// of them may be left empty except ExitButton.
        /// </summary>
        [SerializeField]
        private Widget tournamentMatchButton = null;
        [SerializeField]
        private Widget friendlyMatchButton = null;           // The main single player button
        [SerializeField]
        private Widget TrainingButton = null;
        [SerializeField]
        private Widget customCupButton = null;                           //  Custom Cup
        [SerializeField]
        private Widget SquadsButton = null;                  //  squad editing
        [SerializeField]
        private Widget SettingsButton = null;                      //  settings
        /// <summary>
        /// Must be assigned, because Init registers its action without a null check.
        /// </summary>
        [SerializeField]
        private Widget ExitButton = null;                        //  Quit game

        /// <summary>
        /// Fetched from this GameObject in Init; OnEnter makes it the parent of every child widget
        /// so that d-pad selection works across them.
        /// </summary>
        private WidgetPanel widgetPanel = null;
        private UiSfxManager uiSfxManager = null;
        private bool fileDeleteComplete = false;
        /// <summary>
        /// True from the moment a cup start begins until OnEnter, CancelTeamSelected, storage
        /// removal or an interrupted StartCupAsync clears it; every button handler returns early
        /// while it is set, so a second press cannot start a second flow.
        /// </summary>
        private bool hasStartedCup = false;
        /// <summary>
        /// Set by OnPrimaryUserSignOut only while a cup is starting; StartCupAsync checks it after
        /// its waits and abandons the start.
        /// </summary>
        private bool startCupInterrupted = false;

        public override IEnumerator Init()
        {
            widgetPanel = GetComponent<WidgetPanel>();

            // D-pad input moves the selection to the nearest widget in the pressed direction.
            widgetPanel.RegisterAction(InputType.dPad, widgetPanel.SelectClosestWidget);
            widgetPanel.RegisterAction(InputType.r3 , OnRightStickClick);

            uiSfxManager = FindObjectOfType<UiSfxManager>();

            if (tournamentMatchButton != null)
            {
                tournamentMatchButton.RegisterAction(InputType.aButton, TournamentButtonPressed);
            }

            if (friendlyMatchButton != null)
            {
                friendlyMatchButton.RegisterAction(InputType.aButton, FriendlyMatchButtonPressed);
            }
            
            if (customCupButton != null)
            {
                customCupButton.RegisterAction(InputType.aButton, CustomCupButtonPressed);
            }

            if (SettingsButton != null)
            {
                SettingsButton.RegisterAction( InputType.aButton , ShowOptions);
            }

            if (TrainingButton != null)
            {
                TrainingButton.RegisterAction( InputType.aButton , OnTrainingButtonPressed );
            }
    
            if (SquadsButton != null )
            {
                SquadsButton.RegisterAction( InputType.aButton , OnSquadsButtonPressed );
            }
                                                            
            ExitButton.RegisterAction( InputType.aButton , OnExitGame );
            // Drops any SeasonLoaded or sign-out listener left from an earlier cup start before
            // the menu takes input.
            ClearHandler();
            // Subscription is removed in OnDestroy.
            GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.SystemStorageRemoved>(OnSystemStorageRemoved);

            yield break;
        }

        private void OnDestroy()
        {
            ClearHandler();
            // Guarded so that no listener removal is attempted once the event manager no longer
            // exists during teardown.
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<PELRILOR.Rugby.GameEvents.SystemStorageRemoved>(OnSystemStorageRemoved);
            }
        }

        /// <summary>
        /// Only acts while a cup is starting: it clears the flag so the menu responds again and
        /// closes the Continue/New Game popup, which is found by the same mode localization key
        /// StartCup(bool) used as its title.
        /// </summary>
        public void OnSystemStorageRemoved(PELRILOR.Rugby.GameEvents.SystemStorageRemoved data)
        {
            if (hasStartedCup)
            {
                hasStartedCup = false;

                if (GenericPopUpViewController.IsPopupShowing(FrontEndDataManager.GetGameModeLocalizationKey(false)))
                {
                    GenericPopUpViewController.CloseWindow();
                }
            }
        }

        public void FriendlyMatchButtonPressed( InputData inputData)
        {            
            if (hasStartedCup)
            {
                return;
            }

            // The controller that pressed the button becomes the lead controller for the friendly
            // match; no cup flow starts, so hasStartedCup stays false.
            FrontEndDataManager.GetInstance().LeadController = new SystemControllerIndex(inputData.controllerId);

            GameEventManager.Instance.FireEvent(new PELRILOR.Rugby.GameEvents.UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
            FrontEndDataManager.GetInstance().GameMode = FrontEndDataManager.GameModes.FRIENDLY_MATCH;
            StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.FriendlyMatch));
        }

        /// <summary>
        /// Cup buttons share one pattern: guard, set GameMode, StartCup, then the accept sound.
        /// GameMode must be set first because StartCup reads it for the loading screen and the save
        /// slot.
        /// </summary>
        public void AvivaButtonPressed(InputData inputData)
        {
            if (hasStartedCup)
            {
                return;
            }

            FrontEndDataManager.GetInstance().GameMode = FrontEndDataManager.GameModes.AVIVA_CUP;
            StartCup();

            GameEventManager.Instance.FireEvent(new PELRILOR.Rugby.GameEvents.UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
        }

        /// <summary>
        /// Same pattern as AvivaButtonPressed, for TOP14_CUP.
        /// </summary>
        public void Top14ButtonPressed(InputData inputData)
        {
            if (hasStartedCup)
            {
                return;
            }

            FrontEndDataManager.GetInstance().GameMode = FrontEndDataManager.GameModes.TOP14_CUP;
            StartCup();

            GameEventManager.Instance.FireEvent(new PELRILOR.Rugby.GameEvents.UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
        }

        /// <summary>
        /// Same pattern, for PROD2_CUP.
        /// </summary>
        public void ProD2ButtonPressed(InputData inputData)
        {
            if (hasStartedCup)
            {
                return;
            }

            FrontEndDataManager.GetInstance().GameMode = FrontEndDataManager.GameModes.PROD2_CUP;
            StartCup();

            GameEventManager.Instance.FireEvent(new PELRILOR.Rugby.GameEvents.UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
        }

        /// <summary>
        /// Same pattern, for PRO12_CUP.
        /// </summary>
        public void Pro12ButtonPressed(InputData inputData)
        {
            if (hasStartedCup)
            {
                return;
            }

            FrontEndDataManager.GetInstance().GameMode = FrontEndDataManager.GameModes.PRO12_CUP;
            StartCup();

            GameEventManager.Instance.FireEvent(new PELRILOR.Rugby.GameEvents.UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
        }

        /// <summary>
        /// Same pattern, for EUROPEAN_TROPHY.
        /// </summary>
        public void EuropeanTrophyButtonPressed(InputData inputData)
        {
            if (hasStartedCup)
            {
                return;
            }

            FrontEndDataManager.GetInstance().GameMode = FrontEndDataManager.GameModes.EUROPEAN_TROPHY;
            StartCup();

            GameEventManager.Instance.FireEvent(new PELRILOR.Rugby.GameEvents.UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
        }

        /// <summary>
        /// Same pattern, for SIX_COUNTRIES_CUP.
        /// </summary>
        public void SixCountriesButtonPressed(InputData inputData)
        {
            if (hasStartedCup)
            {
                return;
            }

            FrontEndDataManager.GetInstance().GameMode = FrontEndDataManager.GameModes.SIX_COUNTRIES_CUP;
            StartCup();

            GameEventManager.Instance.FireEvent(new PELRILOR.Rugby.GameEvents.UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
        }

        /// <summary>
        /// Same pattern, for FOUR_NATIONS_CUP.
        /// </summary>
        public void FourNationsButtonPressed(InputData inputData)
        {
            if (hasStartedCup)
            {
                return;
            }

            FrontEndDataManager.GetInstance().GameMode = FrontEndDataManager.GameModes.FOUR_NATIONS_CUP;
            StartCup();

            GameEventManager.Instance.FireEvent(new PELRILOR.Rugby.GameEvents.UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
        }

        /// <summary>
        /// Same pattern, for CUSTOM_CUP; NewGamePressed later sends this mode to the CustomCup
        /// panel instead of the team selector.
        /// </summary>
        public void CustomCupButtonPressed( InputData inputData)
        {
            if (hasStartedCup)
            {
                return;
            }

            FrontEndDataManager.GetInstance().GameMode = FrontEndDataManager.GameModes.CUSTOM_CUP;
            StartCup();

            GameEventManager.Instance.FireEvent(new PELRILOR.Rugby.GameEvents.UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
        }

        /// <summary>
        /// Same pattern, for SOUTHERN15_CUP.
        /// </summary>
        public void Southern15ButtonPressed(InputData inputData)
        {
            if (hasStartedCup)
            {
                return;
            }

            FrontEndDataManager.GetInstance().GameMode = FrontEndDataManager.GameModes.SOUTHERN15_CUP;
            StartCup();

            GameEventManager.Instance.FireEvent(new PELRILOR.Rugby.GameEvents.UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
        }

        /// <summary>
        /// Synchronous cup start: it resets season data, decides whether a save exists, registers
        /// for SeasonLoaded and hands off to StartCup(bool).
        /// </summary>
        private void StartCup()
        {
            if (hasStartedCup)
            {
                return;
            }

            StaticLoadingScreen.GetInstance().SetMode( FrontEndDataManager.GetInstance().GameMode );
            // Set before any further work so that presses arriving during the flow are ignored.
            hasStartedCup = true;
            SeasonDataManager seasonDataManager = SeasonDataManager.GetInstance();

            if (seasonDataManager != null)
            {
                // Season data is cleared before the continue/new choice, so both paths start from
                // an empty season.
                seasonDataManager.ResetSeasonData();

                // Without available storage, no file is looked up and the flow behaves as if no
                // save exists, going straight to a new game.
                bool isFileExist = false;
                if (GameDataManager.StorageAvailable)
                {
                    int slotId = FrontEndDataManager.GetInstance().GetSlotIdForMode();
                    isFileExist = GameDataManager.DoesFileExist(GameDataManager.GetFileNameForSlot(slotId));
                }

                // Registered before StartCup(bool) so that the SeasonLoaded raised later by
                // Continue or roster creation reaches OnSeasonLoaded.
                GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.SeasonLoaded>(OnSeasonLoaded);

                StartCup(isFileExist);
            }
        }

        /// <summary>
        /// Coroutine variant of StartCup that sets the flag and the SeasonLoaded listener first.
        /// With storage available, it also listens for sign-out, runs the database existence check,
        /// and polls once per frame until the roster has loaded and any IO error has been handled.
        /// </summary>
        public IEnumerator StartCupAsync()
        {
            hasStartedCup = true;
            GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.SeasonLoaded>(OnSeasonLoaded);

            var doesFileExist = false;
            if (GameDataManager.StorageAvailable)
            {
                GameEventManager.Instance.AddEventListener<PELRILOR.SystemEvents.PrimaryUserSignedOut>(OnPrimaryUserSignOut);
                yield return StartCoroutine(GameDataManager.DoesGameDatabaseFileExist(DatabaseManager.GetGameDatabase()));
                while (!FrontEndDataManager.GetInstance().IsDoneLoadingRoster) { yield return null; }
                while (!FrontEndDataManager.GetInstance().IOErrorHandled) { yield return null; }
                // A sign-out during the waits clears both flags and ends the coroutine without
                // showing any popup.
                if (startCupInterrupted) {
                    hasStartedCup = false;
                    startCupInterrupted = false;
                    yield break;
                }
                // The existence result is read from FrontEndDataManager, where the check leaves
                // it, not from the coroutine.
                doesFileExist = FrontEndDataManager.GetInstance().DoesFileExist;
            }

            StartCup(doesFileExist);

            yield return null;
        }

        /// <summary>
        /// With a save present, a popup titled with the mode's localization key offers Continue
        /// (ContinuePressed) or New Game (NewGamePressedOverwrite), with ClearHandler passed as its
        /// callback. Without a save, it goes straight to a new game with no overwrite prompt.
        /// </summary>
        private void StartCup(bool fileExist)
        {
            if (fileExist)
            {
                var mode = FrontEndDataManager.GetGameModeLocalizationKey(false);
                var buttonData = new List<PopUpButtonData>
                {
                    new PopUpButtonData { ButtonText = "STR_CONTINUE", ButtonCallback = ContinuePressed},
                    new PopUpButtonData { ButtonText = "STR_NEW_GAME" , ButtonCallback = NewGamePressedOverwrite }
                };

                GenericPopUpViewController.ShowNewPopUp(buttonData, GenericPopUpViewController.ButtonAlignment.Vertical, mode, ClearHandler);
            }
            else
            {
                NewGamePressed(false);
            }
        }

        /// <summary>
        /// Removes both cup-flow listeners; it is guarded by Exists because it also runs from
        /// OnDestroy.
        /// </summary>
        private void ClearHandler()
        {
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<PELRILOR.Rugby.GameEvents.SeasonLoaded>(OnSeasonLoaded);
                GameEventManager.Instance.RemoveEventListener<PELRILOR.SystemEvents.PrimaryUserSignedOut>(OnPrimaryUserSignOut);
            }
        }

        /// <summary>
        /// Static, so it can be added and removed as the same delegate from any instance. It
        /// unsubscribes itself first so that a later SeasonLoaded does not repeat the transition,
        /// then closes the popup and any team selector.
        /// </summary>
        private static void OnSeasonLoaded(PELRILOR.Rugby.GameEvents.SeasonLoaded eventData)
        {
            GameEventManager.Instance.RemoveEventListener<PELRILOR.Rugby.GameEvents.SeasonLoaded>(OnSeasonLoaded);
            GenericPopUpViewController.CloseWindow(default(InputData));

            if (WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.TeamSelector))
            {
                WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.TeamSelector);
            }
            
            // Run on the overlay stack instead of this component, since ShowSeasonHUB pops the
            // main menu panel this controller belongs to.
            WidgetOverlayStack.GetInstance().StartCoroutine(ShowSeasonHUB());
        }

        private static IEnumerator ShowSeasonHUB()
        {
            // Order matters: the menu pop completes, the team selector must be gone, and unused
            // widget assets are unloaded and awaited before the hub is pushed.
            yield return FrontEndDataManager.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PopPanelAsync(RUGBY_SCREENS.Main));

            while (WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.TeamSelector))
            {
                yield return null;
            }

            WidgetOverlayStack.UnloadUnusedWidgetsAsset();

            while (WidgetOverlayStack.GetInstance().IsUnloadingAssets())
            {
                yield return null;
            }

            // Checks Exists first so that a missing season manager counts as having no next match.
            bool nextGameExists = SeasonDataManager.Exists() && SeasonDataManager.GetInstance().FindNextUserMatch() != null;

            // The end hub is shown when playoffs have a winner or the user has no match left. For
            // example, a league with no next user match goes to SeasonHubEnd even outside
            // playoffs; otherwise the regular SeasonHub is pushed.
            if ((SeasonDataManager.GetInstance().IsInPlayoffs() && PlayoffsDataManager.GetInstance().GetPlayoffsWinningTeam() != null) || !nextGameExists)
            {
                yield return WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.SeasonHubEnd));
            }
            else
            {
                yield return WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.SeasonHub));
            }
        }

        public void ShowOptions( InputData inputData )
        {
            if (hasStartedCup)
            {
                return;
            }

            GameEventManager.Instance.FireEvent(new PELRILOR.Rugby.GameEvents.UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
            // Non-cup screens reset GameMode to NONE so that no cup mode carries into them.
            FrontEndDataManager.GetInstance().GameMode = FrontEndDataManager.GameModes.NONE;
            WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.Settings));
        }

        private void OnSquadsButtonPressed(InputData data)
        {
            if (hasStartedCup)
            {
                return;
            }

            GameEventManager.Instance.FireEvent(new PELRILOR.Rugby.GameEvents.UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
            FrontEndDataManager.GetInstance().GameMode = FrontEndDataManager.GameModes.NONE;
            WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.SquadsHub));
        }

        /// <summary>
        /// WORLD_CUP mode; after the save check, NewGamePressed sends it to the tournament splash.
        /// </summary>
        private void TournamentButtonPressed(InputData data)
        {
            if (hasStartedCup)
            {
                return;
            }

            FrontEndDataManager.GetInstance().GameMode = FrontEndDataManager.GameModes.WORLD_CUP;
            StartCup();
                                                       
            GameEventManager.Instance.FireEvent(new PELRILOR.Rugby.GameEvents.UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
        }

        private void OnTrainingButtonPressed(InputData data)
        {
            if (hasStartedCup)
            {
                return;
            }

            GameEventManager.Instance.FireEvent(new PELRILOR.Rugby.GameEvents.UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
            FrontEndDataManager.GetInstance().GameMode = FrontEndDataManager.GameModes.NONE;
            WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.TrainingHub));
        }

        /// <summary>
        /// Continues a saved custom cup by loading its schedule behind the loading screen. Unlike
        /// ContinuePressed, it neither clears queued popups nor loads custom cup settings from the
        /// database.
        /// </summary>
        public void ContinueCustomCupPressed()
        {
            hasStartedCup = true;
            GenericPopUpViewController.CloseWindow();
            GameEventManager.Instance.FireEvent(new PELRILOR.Rugby.GameEvents.UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
            StaticLoadingScreen.SetVisible(true);

            SeasonDataManager seasonDataManager = SeasonDataManager.GetInstance();

            if (seasonDataManager != null)
            {
                StartCoroutine(seasonDataManager.LoadSchedule(FrontEndDataManager.GetInstance().GameMode));
            }
        }

        /// <summary>
        /// Clears queued popups and closes the current one before the new-game flow. Passing true
        /// makes the team selector close through the overwrite warning.
        /// </summary>
        public void NewGamePressedOverwrite() {
            GenericPopUpViewController.ClearMessageQueue();
            GenericPopUpViewController.CloseWindow();
            NewGamePressed(true);
        }

        /// <summary>
        /// Routes a new game by mode; fileExist only matters for league modes. Custom cup replaces
        /// the menu with the CustomCup panel, while World Cup pushes the splash on top and leaves
        /// Main in the stack.
        /// </summary>
        public void NewGamePressed(bool fileExist)
        {
            if (FrontEndDataManager.GetInstance().GameMode == FrontEndDataManager.GameModes.CUSTOM_CUP)
            {
                GenericPopUpViewController.CloseWindow();
                ClearHandler();
                WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.CustomCup));
                WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.Main);
            }
            else if( FrontEndDataManager.GetInstance().GameMode == FrontEndDataManager.GameModes.WORLD_CUP )
            {
                GenericPopUpViewController.CloseWindow();
                ClearHandler();
                WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.TournamentSplash));
            }
            else
            {
                // League modes pick the league from GameMode. The selector's close callback
                // decides whether an overwrite warning appears before the roster is built.
                TeamData.LeagueInformation leagueInfo = TeamData.GetLeagueForGameMode( FrontEndDataManager.GetInstance().GameMode );

                if (fileExist) {
                    TeamSelectorViewController.ShowTeamSelectScreen(TeamSelectorViewController.TeamSelectorType.SELECT_TEAMS, leagueInfo, OnTeamSelectorCloseOverwrite, false, false, false);
                } else {
                    TeamSelectorViewController.ShowTeamSelectScreen(TeamSelectorViewController.TeamSelectorType.SELECT_TEAMS, leagueInfo, OnTeamSelectorClose, false, false, false);
                }
            }
        }

        private void OnTeamSelectorCloseOverwrite(List<TeamUIData> teamList)
        {
            OnTeamSelected(teamList, true);
        }

        private void OnTeamSelectorClose(List<TeamUIData> teamList)
        {
            OnTeamSelected(teamList, false);
        }

        /// <summary>
        /// A null team list means the selector closed without a choice, so only the cup listeners
        /// are removed.
        /// </summary>
        private void OnTeamSelected( List<TeamUIData> teamList , bool shouldPromptOverwrite )
        {
            if( teamList == null )
            {
                ClearHandler();
                return;
            }

            SeasonDataManager seasonDataManager = SeasonDataManager.GetInstance();

            if( seasonDataManager != null )
            {
                // Merges the user's chosen team into the list before the roster is built.
                seasonDataManager.UpdateTeamUIListWithUserControlledTeam(teamList);

                // With an existing save, Continue (A) builds the roster over it and Back (B)
                // cancels; otherwise the roster is built at once with an empty InputData.
                if (shouldPromptOverwrite) { 
                    List<CallOutButtonData> buttonData = new List<CallOutButtonData>();
                    buttonData.Add( new CallOutButtonData { ButtonText = "STR_CONTINUE", InputButton = InputType.aButton, ButtonCallback = CreateNewCupRoster });            
                    buttonData.Add( new CallOutButtonData { ButtonText = "STR_BACK", InputButton = InputType.bButton, ButtonCallback = CancelTeamSelected });
                    GenericPopUpViewController.ShowNewPopUp(buttonData, GenericPopUpViewController.ButtonAlignment.Vertical, "STR_SAVEGAME_WARNING", null, true);
                } else {
                    CreateNewCupRoster(new InputData {});
                }
            }
        }

        private void CreateNewCupRoster( InputData data )
        {
            GenericPopUpViewController.CloseWindow();
            // Hosted on Static.GuiRoot, not this component; the coroutine pops Main itself when it
            // finishes.
            Static.GuiRoot.StartCoroutine(CreateNewCupRosterAsync(data));
        }

        /// <summary>
        /// Shows the loading screen, waits out any storage reselection, builds the roster for the
        /// current GameMode, and only then pops the menu and removes the cup listeners.
        /// </summary>
        private IEnumerator CreateNewCupRosterAsync(InputData data) {
            StaticLoadingScreen.SetVisible(true);
            yield return Static.GuiRoot.StartCoroutine(CheckForStorageRemoval());
            FrontEndDataManager frontEndManager = FrontEndDataManager.GetInstance();

            if( frontEndManager != null )
                {
                yield return Static.GuiRoot.StartCoroutine(SeasonDataManager.GetInstance().CreateCupRoster(FrontEndDataManager.GetInstance().GameMode));
            }

            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.Main);
            ClearHandler();
        }

        /// <summary>
        /// If the storage device was removed, it enters the storage selection flow and waits frame
        /// by frame until that flow ends. It always yields one more frame before returning.
        /// </summary>
        private IEnumerator CheckForStorageRemoval()
        {
            if (GameDataManager.manager.StorageDeviceRemoved())
            {
                FrontEndDataManager.GetInstance().EnterStorageSelectionFlow();
                while (FrontEndDataManager.GetInstance().IsInStorageSelectionFlow)
                {
                    yield return null;
                }
            }
            yield return null;
        }
        
        /// <summary>
        /// Backing out of the overwrite warning clears the flag so the menu accepts presses again,
        /// closes the popup with its listeners, and removes the team selector if it is still
        /// stacked.
        /// </summary>
        private void CancelTeamSelected( InputData data )
        {
            hasStartedCup = false;
            OnPopupClose(data);
            if (WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.TeamSelector))
            {
                WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.TeamSelector);
            }
        }

        /// <summary>
        /// For World Cup, the World Cup background is pushed if absent and the animated background
        /// is popped if present before loading.
        /// </summary>
        public void ContinuePressed()
        {
            if( FrontEndDataManager.GetInstance().GameMode == FrontEndDataManager.GameModes.WORLD_CUP )
            {
                if( !WidgetOverlayStack.GetInstance().IsPanelInStack( RUGBY_SCREENS.WorldCupBackground ) )
                {
                    StartCoroutine( WidgetOverlayStack.GetInstance().PushPanel( RUGBY_SCREENS.WorldCupBackground ) );
                }

                if( WidgetOverlayStack.GetInstance().IsPanelInStack( RUGBY_SCREENS.AnimatedBackground ) )
                {
                    WidgetOverlayStack.GetInstance().PopPanel( RUGBY_SCREENS.AnimatedBackground );
                }
            }

            hasStartedCup = true;
            GenericPopUpViewController.ClearMessageQueue();
            GenericPopUpViewController.CloseWindow();

            if (FrontEndDataManager.GetInstance().GameMode == FrontEndDataManager.GameModes.CUSTOM_CUP) {
                // Custom cup settings are read from the database for the current user name before
                // the schedule load.
                GameDataManager.LoadCCSettingsFromDB(FrontEndDataManager.GetInstance().GetUserName());
            }

            SeasonDataManager seasonDataManager = SeasonDataManager.GetInstance();

            if ( seasonDataManager != null )
            {
                StaticLoadingScreen.SetVisible(true);
                // The load's SeasonLoaded event is caught by the listener added in StartCup, which
                // moves on to the season hub.
                StartCoroutine(seasonDataManager.LoadSchedule(FrontEndDataManager.GetInstance().GameMode));
            }
        }

        private void OnPopupClose(InputData data)
        {
            GenericPopUpViewController.CloseWindow(data);
            ClearHandler();
        }
        
        /// <summary>
        /// One-shot: it marks an in-progress cup start as interrupted for StartCupAsync,
        /// unsubscribes itself, and closes any open popup.
        /// </summary>
        private void OnPrimaryUserSignOut(PELRILOR.SystemEvents.PrimaryUserSignedOut eventInfo) {
            if (hasStartedCup) {
                startCupInterrupted = true;
            }
            GameEventManager.Instance.RemoveEventListener<PELRILOR.SystemEvents.PrimaryUserSignedOut>(OnPrimaryUserSignOut);
            if (GenericPopUpViewController.IsPopupShowing()) {
                GenericPopUpViewController.CloseWindow();
            }
        }

        /// <summary>
        /// Registered for r3 in Init, so the right-stick click is consumed without any action.
        /// </summary>
        private void OnRightStickClick( InputData inputData )
        {
        }

        public override IEnumerator OnEnter( ScreenTransitionData transitionData )
        {
            // Entering the menu always re-enables the buttons, even when a previous cup start
            // never finished.
            hasStartedCup = false;

            if (panelActivationType == WidgetOverlayStack.PanelActivationType.DEACTIVATE_ON_TRANSITION_OFF)
            {
                this.gameObject.SetActive(true);
            }

            if (!WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.HelpBar))
            {
                yield return WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.HelpBar));
            }

            yield return StartCoroutine( base.OnEnter( transitionData ) );
            StaticLoadingScreen.ClearAllLoadingIcons();

            // GetComponentsInChildren also returns components on this GameObject, so the panel
            // itself is removed before the rest are parented to it.
            List<Widget> childrenWidgets = GetComponentsInChildren<Widget>().ToList();
            childrenWidgets.Remove(widgetPanel);

            for( int i = 0; i < childrenWidgets.Count; ++i )
            {
                childrenWidgets[i].parentWidget = widgetPanel;
            }

            GameManager gameManager = GameManager.GetInstance();

            if( gameManager != null )
            {
                gameManager.ResetData();
            }

            // Competition data and user settings are reset and reloaded only on a real entry, not
            // when the menu reappears after a popup closes.
            if( !transitionData.IsReturningFromPopUp() )
            {
                CompetitionDataManager competitionDataManager = CompetitionDataManager.GetInstance();

                if( competitionDataManager != null )
                {
                    competitionDataManager.ResetData();
                    competitionDataManager.ResetTeams();
                }

                FrontEndDataManager frontEndDM = FrontEndDataManager.GetInstance();

                if( frontEndDM != null )
                {
                    frontEndDM.LoadUserSettings();
                }
            }

            GameEventManager.Instance.FireEvent(new PELRILOR.Rugby.GameEvents.MainMenuEntered());
        }

        /// <summary>
        /// Two overloads, one for the button's input callback and one for the parameterless popup
        /// callback.
        /// </summary>
        private void OnExitGame( InputData data )
        {
            Application.Quit();
        }

        private void OnExitGame()
        {
            Application.Quit();
        }

        public void Update()
        {
            // Escape opens the quit confirmation only when no popup is showing, so repeated
            // presses do not stack popups. Yes quits and No closes the window.
            if (Input.GetKeyDown(KeyCode.Escape) && !GenericPopUpViewController.IsPopupShowing())
            {
                GameEventManager.Instance.AddEventListener<PELRILOR.Rugby.GameEvents.SeasonLoaded>(OnSeasonLoaded);
                var buttonData = new List<PopUpButtonData>
                 {
                     new PopUpButtonData { ButtonText = "STR_YES", ButtonCallback = OnExitGame },
                    new PopUpButtonData { ButtonText = "STR_NO" , ButtonCallback = GenericPopUpViewController.CloseWindow }
                };
                GenericPopUpViewController.ShowNewPopUp(buttonData, GenericPopUpViewController.ButtonAlignment.Vertical, "STR_POPUP_QUITFRIENDLYMATCHCONFIRM", ClearHandler);
                GenericPopUpViewController.allowKeyboardControls = true;
            }
        }
    }
}
