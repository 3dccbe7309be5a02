/*
 * Runs the splash screen that starts a new world cup roster. On entry it sets up the backgrounds
 * and restarts a looping chain of city marker animations. A opens a team selector for
 * international teams. If a season save already exists, the chosen teams go through an overwrite
 * warning popup; otherwise the roster is created at once behind the loading screen. A static
 * SeasonLoaded listener is added on each A press. When a season loads it removes itself, pops the
 * splash and team selector, unloads unused widget assets and pushes the season hub. Cancel paths
 * remove the listener through ClearHandler.
 */
using System.Collections;
using PELRILOR.Rugby.ApplicationFlow;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// Class responsbile for controlling the splash screen responsible for creating a world cup roster.
    /// </summary>
    public class TournamentSplashViewController : ViewController
    {
        [SerializeField]
        private Animator[] CityMarkerAnimations;

        /// <summary>
        /// Index of the marker currently animating. -1 means none has started, so the first
        /// AnimateNextCityMarker call lands on 0.
        /// </summary>
        int currentCityMarkerIndex = -1;

        public override IEnumerator Init()
        {
            WidgetPanel widgetPanel = GetComponent<WidgetPanel>();
            if (widgetPanel != null)
            {
                widgetPanel.RegisterAction(InputType.aButton, OnAButton);
                widgetPanel.RegisterAction(InputType.bButton, Close);
            }
			
            yield break;
        }

        /// <summary>
        /// B backs out of the splash and first sets the loading screen mode to NONE.
        /// </summary>
        private void Close(InputData data)
        {
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Back });
            StaticLoadingScreen.GetInstance().SetMode(FrontEndDataManager.GameModes.NONE);
            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.TournamentSplash);
        }

        /// <summary>
        /// Pushes the animated background only if it is missing and does not wait for that push. It
        /// does wait for the help bar to be removed and for the base entry to finish before
        /// restarting the marker animations.
        /// </summary>
        public override IEnumerator OnEnter(ScreenTransitionData transitionData)
        {
            if (WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.WorldCupBackground))
            {
                WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.WorldCupBackground);
            }

            if (!WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.AnimatedBackground))
            {
                WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.AnimatedBackground));
            }
            yield return WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PopPanelAsync(RUGBY_SCREENS.HelpBar));
            yield return WidgetOverlayStack.GetInstance().StartCoroutine(base.OnEnter(transitionData));

            ResetAnimations();
        }

        public override IEnumerator OnExit()
        {
            return base.OnExit();
        }

        /// <summary>
        /// Each marker's TournamentSplashCityMarker sets its animator's Transition to -1. Null
        /// slots and markers without that component are skipped. The chain then restarts from index
        /// 0.
        /// </summary>
        private void ResetAnimations()
        {
            for (int i = 0; i < CityMarkerAnimations.Length; ++i)
            {
                if (CityMarkerAnimations[i] != null)
                {
                    TournamentSplashCityMarker citymarkerBehavior = CityMarkerAnimations[i].GetComponent<TournamentSplashCityMarker>();
                    if (citymarkerBehavior != null)
                    {
                        citymarkerBehavior.Reset();
                    }
                }
            }
            currentCityMarkerIndex = -1;
            AnimateNextCityMarker();
        }

        /// <summary>
        /// Advances the index with wrap-around and sets Transition to 0 on that marker. Each marker
        /// calls back here from OnAnimationComplete, so the markers play one after another in a
        /// loop. Example with three markers: index 2 becomes 3, which wraps to 0.
        /// </summary>
        public void AnimateNextCityMarker()
        {
            currentCityMarkerIndex++;
            if (currentCityMarkerIndex >= CityMarkerAnimations.Length)
            {
                currentCityMarkerIndex = 0;
            }

            // With an empty array the index wraps to 0, and this bounds check stops the access.
            if (currentCityMarkerIndex < CityMarkerAnimations.Length && CityMarkerAnimations[currentCityMarkerIndex] != null)
            {
                CityMarkerAnimations[currentCityMarkerIndex].SetInteger("Transition", 0);
            }
        }

        /// <summary>
        /// The SeasonLoaded listener is added before the selector opens. Whether a save file exists
        /// only decides which close callback the selector gets; the overwrite one adds a warning
        /// popup.
        /// </summary>
        private void OnAButton(InputData data)
        {
            bool doesSeasonExist = FrontEndDataManager.GetInstance().DoesFileExist;

            WidgetOverlayStack widgetOverlayStack = WidgetOverlayStack.GetInstance();

            GameEventManager.Instance.AddEventListener<SeasonLoaded>(OnSeasonLoaded);

            if (doesSeasonExist)
            {
                TeamSelectorViewController.ShowTeamSelectScreen(TeamSelectorViewController.TeamSelectorType.SELECT_TEAMS, TeamData.LeagueInformation.INTERNATIONAL,
                    OnTeamSelectorCloseOverwrite, false, false, false);
            }
            else
            {
                TeamSelectorViewController.ShowTeamSelectScreen(TeamSelectorViewController.TeamSelectorType.SELECT_TEAMS, TeamData.LeagueInformation.INTERNATIONAL,
                    OnTeamSelectorClose, false, false, false);

            }

            // These three screen changes are started without waiting: the world cup background
            // goes in, the animated background goes out, and the help bar returns on
            // FrontEndDataManager's object.
            widgetOverlayStack.StartCoroutine(widgetOverlayStack.PushPanel(RUGBY_SCREENS.WorldCupBackground));
            widgetOverlayStack.StartCoroutine(widgetOverlayStack.PopPanelAsync(RUGBY_SCREENS.AnimatedBackground));
            FrontEndDataManager.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.HelpBar));
        }

        private void OnTeamSelectorCloseOverwrite(System.Collections.Generic.List<TeamUIData> teamList)
        {
            OnTeamSelected(teamList, true);
        }

        private void OnTeamSelectorClose(System.Collections.Generic.List<TeamUIData> teamList)
        {
            OnTeamSelected(teamList, false);
        }

        /// <summary>
        /// A null list means the selector closed without a choice, so only the SeasonLoaded
        /// listener is removed.
        /// </summary>
        private void OnTeamSelected(System.Collections.Generic.List<TeamUIData> teamList, bool shouldPromptOverwrite)
        {
            if (teamList == null)
            {
                ClearHandler();
            }
            else
            {
                SeasonDataManager seasonDataManager = SeasonDataManager.GetInstance();

                if (seasonDataManager != null)
                {
                    seasonDataManager.UpdateTeamUIListWithUserControlledTeam(teamList);

                    // Continue (A) creates the roster and Back (B) cancels. Without the prompt,
                    // the roster is created at once with an empty InputData.
                    if (shouldPromptOverwrite)
                    {
                        System.Collections.Generic.List<CallOutButtonData> callOutButtons = new System.Collections.Generic.List<CallOutButtonData>();
                        callOutButtons.Add(new CallOutButtonData { ButtonText = "STR_CONTINUE", InputButton = InputType.aButton, ButtonCallback = CreateNewCupRoster });
                        callOutButtons.Add(new CallOutButtonData { ButtonText = "STR_BACK", InputButton = InputType.bButton, ButtonCallback = CancelTeamSelected });

                        GenericPopUpViewController.ShowNewPopUp(callOutButtons, GenericPopUpViewController.ButtonAlignment.Vertical,
                                                                "STR_SAVEGAME_WARNING", null, true);
                    }
                    else
                    {
                        CreateNewCupRoster(new InputData());
                    }
                }
            }
        }

        /// <summary>
        /// Closes the warning popup, if there is one. It starts the creation on the GUI root so the
        /// coroutine keeps running after this splash panel is popped at its end.
        /// </summary>
        private void CreateNewCupRoster(InputData data)
        {
            GenericPopUpViewController.CloseWindow();
            Static.GuiRoot.StartCoroutine(CreateNewCupRosterAsync(data));
        }

        /// <summary>
        /// Shows the loading screen, waits for any storage re-selection, and creates the cup roster
        /// for the current game mode. Then it pops the splash and removes the listener.
        /// </summary>
        private IEnumerator CreateNewCupRosterAsync(InputData data)
        {
            StaticLoadingScreen.SetVisible(true);
            yield return Static.GuiRoot.StartCoroutine(CheckForStorageRemoval());

            FrontEndDataManager frontEndManager = FrontEndDataManager.GetInstance();
            if (frontEndManager != null)
            {
               yield return Static.GuiRoot.StartCoroutine(SeasonDataManager.GetInstance().CreateCupRoster(FrontEndDataManager.GetInstance().GameMode));
            }

            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.TournamentSplash);
            ClearHandler();
        }

        /// <summary>
        /// If the storage device was removed, it enters the storage selection flow and polls once
        /// per frame until the flow ends. Either way it yields one more frame before finishing.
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
        /// Uses the event manager only when one exists.
        /// </summary>
        private void ClearHandler()
        {
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<SeasonLoaded>(OnSeasonLoaded);
            }
        }

        /// <summary>
        /// Unregisters itself first, so one registration handles one load. It then closes any popup
        /// and pops the team selector if it is still there. It runs ShowSeasonHUB on the overlay
        /// stack, because a static method has no coroutine host of its own.
        /// </summary>
        private static void OnSeasonLoaded(SeasonLoaded eventData)
        {
            GameEventManager.Instance.RemoveEventListener<SeasonLoaded>(OnSeasonLoaded);
            GenericPopUpViewController.CloseWindow(new InputData());

            if (WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.TeamSelector))
            {
                WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.TeamSelector);
            }

            WidgetOverlayStack.GetInstance().StartCoroutine(ShowSeasonHUB());
        }

        /// <summary>
        /// Sets the loading screen to WORLD_CUP and waits for the splash pop and for the team
        /// selector to leave the stack. Only then does it unload unused widget assets, and it
        /// pushes the season hub after unloading finishes.
        /// </summary>
        private static IEnumerator ShowSeasonHUB()
        {
            WidgetOverlayStack widgetOverlayStack = WidgetOverlayStack.GetInstance();

            StaticLoadingScreen.GetInstance().SetMode(FrontEndDataManager.GameModes.WORLD_CUP);

            yield return widgetOverlayStack.StartCoroutine(widgetOverlayStack.PopPanelAsync(RUGBY_SCREENS.TournamentSplash));
            while (widgetOverlayStack.IsPanelInStack(RUGBY_SCREENS.TeamSelector))
            {
                yield return null;
            }

            WidgetOverlayStack.UnloadUnusedWidgetsAsset();

            while (widgetOverlayStack.IsUnloadingAssets())
            {
                yield return null;
            }

            yield return widgetOverlayStack.StartCoroutine(widgetOverlayStack.PushPanel(RUGBY_SCREENS.SeasonHub));
        }

        /// <summary>
        /// Backing out of the warning closes the popup, removes the listener and pops the team
        /// selector if it is in the stack, leaving the splash open.
        /// </summary>
        private void CancelTeamSelected(InputData data)
        {
            OnPopupClose(data);

            if (WidgetOverlayStack.GetInstance().IsPanelInStack(RUGBY_SCREENS.TeamSelector))
            {
                WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.TeamSelector);
            }
        }

        private void OnPopupClose(InputData data)
        {
            GenericPopUpViewController.CloseWindow(data);
            ClearHandler();
        }
    }
}
