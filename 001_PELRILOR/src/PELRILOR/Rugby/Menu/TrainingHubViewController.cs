/*
 * Runs the training hub. A on the practice button opens a team selector. Its completion handler
 * turns the chosen team into GameData and GameSettings for a practice game, then queues the
 * practice loading state. Controls and tutorials open their own panels over the hub, and B closes
 * it. The game data and settings are reused from GameManager when present and created otherwise,
 * then handed back to it.
 */
using System.Collections;
using System.Collections.Generic;
using PELRILOR.Rugby.ApplicationFlow;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// Class responsible for controlling UI from Training screen.
    /// </summary>
    public class TrainingHubViewController : ViewController
    {
        public GameObject practiceButton;
        public GameObject controlsButton;
        public GameObject tutorialsButton;

        private List<TeamUIData> teamList;
        private bool isDbOpRunning;

        public override IEnumerator Init()
        {
            practiceButton.GetComponent<Widget>().RegisterAction(InputType.aButton, OnPractice);
            controlsButton.GetComponent<Widget>().RegisterAction(InputType.aButton, OnControls);
            tutorialsButton.GetComponent<Widget>().RegisterAction(InputType.aButton, OnTutorials);

            WidgetPanel widgetPanel = GetComponent<WidgetPanel>();
            if (widgetPanel != null)
            {
                widgetPanel.RegisterAction(InputType.bButton, CloseWindow);
                widgetPanel.RegisterAction(InputType.dPad, widgetPanel.SelectClosestWidget);
            }
			
            yield break;
        }

        /// <summary>
        /// Sets the game mode to PRACTICE before the selector opens, in REPLACE_TEAM mode over the
        /// WORLD_CUP league.
        /// </summary>
        public void OnPractice(InputData data)
        {
            FrontEndDataManager.GetInstance().GameMode = FrontEndDataManager.GameModes.PRACTICE;

            TeamSelectorViewController.ShowTeamSelectScreen(TeamSelectorViewController.TeamSelectorType.REPLACE_TEAM,
                TeamData.LeagueInformation.WORLD_CUP, OnPracticeTeamSelectionComplete, false, false, false);
        }

        /// <summary>
        /// A null list means the selector was cancelled, so nothing is changed.
        /// </summary>
        public void OnPracticeTeamSelectionComplete(System.Collections.Generic.List<TeamUIData> teamList)
        {
            if (teamList == null)
            {
                return;
            }

            System.Collections.Generic.List<LeagueData> leagueDataList = FrontEndDataManager.GetInstance().GetTeamDataLists();
            GameManager manager = GameManager.GetInstance();

            GameData gameData = manager.GetGameData();
            GameSettings gameSettings = manager.GetGameSettings();

            if (gameData == null)
            {
                gameData = new GameData();
            }

            //Set home team as currently selected user team option - which for the moment is a single team.
            if (teamList.Count > 0)
            {
                // Home and away are the same team: the first entry in the list. An empty list
                // falls back to a fixed entry of the league data list.
                gameData.HomeTeam = teamList[0].mData;
                gameData.AwayTeam = teamList[0].mData;
            }
            else
            {
                //get defaultteams
                gameData.HomeTeam = leagueDataList[5].TeamDataList[1];
                gameData.AwayTeam = leagueDataList[5].TeamDataList[1];
            }
            gameData.GameCondition = GameData.GameType.PRACTICE;
            GameManager.GetInstance().SetGameData(gameData);

            if (gameSettings == null)
            {
                gameSettings = new GameSettings();
            }

            // These fixed practice conditions overwrite whatever reused settings held: medium AI,
            // five-minute halves, rules on, day, clear weather, no wind and the home team's
            // stadium.
            gameSettings.CurrentAIDifficulty = GameSettings.AIDifficulty.AI_DIFFICULTY_MEDIUM;
            gameSettings.CurrentHalfLength = GameSettings.HalfLength.HALF_LENGTH_FIVE_MINUTES;
            gameSettings.CurrentRulesCondition = GameSettings.EnableRules.ENABLED;
            gameSettings.GenerateTimeOfDay(GameSettings.TimeType.TIME_DAY);
            gameSettings.GenerateWeather(GameSettings.WeatherType.CONDITIONS_CLEAR);
            gameSettings.GenerateWind(GameSettings.WindType.WINDTYPE_NONE);

            gameSettings.CurrentStadiumData = FrontEndDataManager.GetInstance().GetStadiumData(gameData.HomeTeam.StadiumDataId);

            // Four controller slots. Any slot not set below keeps the enum's zero value.
            GameSettings.ControllerSettings[] controllerSetting = new GameSettings.ControllerSettings[4];

            // -1 marks an invalid controller. It stays in place when there is no
            // FrontEndDataManager or its lead controller is not valid.
            SystemControllerIndex leadController = new SystemControllerIndex(-1);

            if (FrontEndDataManager.Exists())
            {
                if (FrontEndDataManager.GetInstance().LeadController.IsValid())
                {
                    leadController = FrontEndDataManager.GetInstance().LeadController;
                }
            }

            // Only slot 0 of the map gets the lead controller; the other three stay at -1.
            SystemControllerIndex[] controllerMap = new SystemControllerIndex[4] { new SystemControllerIndex(-1), new SystemControllerIndex(-1), new SystemControllerIndex(-1), new SystemControllerIndex(-1) };
            controllerMap[0] = leadController;
            gameSettings.SetActiveControllerIdxMap(controllerMap);

            // The lead controller's game slot is marked HOME when that slot is valid and below 4;
            // otherwise slot 0 is marked HOME. Example: if the lookup returns game index 2, slot 2
            // becomes HOME.
            GameControllerIndex gameIndex = gameSettings.GetGameIndexForSystemIndex(leadController);
            if (gameIndex.IsValid() && gameIndex.GameIndex < controllerSetting.Length)
            {
                controllerSetting[gameIndex.GameIndex] = GameSettings.ControllerSettings.HOME;
            }
            else
            {
                controllerSetting[0] = GameSettings.ControllerSettings.HOME;
            }

            // The same controller array goes to the settings and, after the settings are stored,
            // to the global controller manager.
            gameSettings.SetControllerStatus(controllerSetting);
            GameManager.GetInstance().SetGameSettings(gameSettings);
            GlobalControllerManager.GetInstance().SetControllerSettings(controllerSetting);


            // The music is stopped before the queued move to the practice loading state.
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MusicStop });
            Static.ApplicationFlow.QueueTransitionTo(Static.States.practiceLoadingState);
        }

        /// <summary>
        /// The static callback is set before Tutorial00 is pushed. The help bar stays popped until
        /// OnShowTutorialsComplete clears the callback and pushes it back.
        /// </summary>
        public void OnTutorials(InputData data)
        {
            TutorialViewController.TutorialCompleteCallback = OnShowTutorialsComplete;
            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.HelpBar);
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
            StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.Tutorial00));
        }

        public void OnShowTutorialsComplete()
        {
            TutorialViewController.TutorialCompleteCallback = null;
            StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.HelpBar));
		}

        public void OnControls(InputData data)
        {
            WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.Controls));
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
        }

        /// <summary>
        /// Static, so it uses only singletons: it plays the back sound and pops the TrainingHub
        /// panel.
        /// </summary>
        public static void CloseWindow(InputData data)
        {
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Back });
            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.TrainingHub);
        }
    }
}
