/*
 * Builds the in-match menu each time it opens. Init reads the mode from the referee's menu
 * manager, shows only the buttons that GetOptions lists for that mode, and binds each button's A
 * press to the action GetCallBack picks. The actions push another screen onto the shared
 * WidgetOverlayStack, toggle the statistics panel, or hand control back to the Referee. Restart,
 * and quitting before the match is over, first go through a yes/no popup built by Confirm. A
 * static instance lets other code reach the open menu, and the leaving flag keeps the resume path
 * from running twice.
 */
using System.Collections;
using System.Collections.Generic;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// The in-match menu (RUGBY_SCREENS.Pause): the pause menu, and the menu between periods and
    /// at the end of the match. The mode the referee's InGameMenuManager was asked for decides the
    /// options shown; each option is a HalfTimeMenuButton of the prefab, and A on it runs it.
    /// </summary>
    public class HalfTimeMenuViewController : ViewController
    {
        public enum HalfTimeScreenMode
        {
            Pause,
            HalfTime,
            FullTime,
            ExtraTime1,
            ExtraTime2,
            SuddenDeath,
            GameOver
        }

        /// <summary>
        /// These are the buttons the prefab holds. Init hides any button whose Type the current
        /// mode does not list, and an option type with no button here never appears.
        /// </summary>
        public HalfTimeMenuButton[] Buttons = new HalfTimeMenuButton[0];
        public LocalizedTextObject Title;
        /// <summary>
        /// Init hides this panel on every open, and the statistics option toggles it.
        /// </summary>
        public GameObject StatisticsPanel;

        /// <summary>
        /// Awake overwrites this, so the menu that woke last wins. GetInstance returns null before
        /// any Awake and after that menu's OnDestroy.
        /// </summary>
        private static HalfTimeMenuViewController instance;

        private HalfTimeScreenMode mode;
        private bool leaving;

        public static HalfTimeMenuViewController GetInstance()
        {
            return instance;
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            // Clears the slot only if it still points here, so a newer menu that woke before this
            // one is destroyed keeps its registration.
            if (instance == this)
            {
                instance = null;
            }
        }

        private static Referee Referee
        {
            // Looked up afresh on each use, so it follows whatever referee RugbyGame holds at that
            // moment.
            get { return RugbyGame.GetInstance().Referee; }
        }

        public override IEnumerator Init()
        {
            // The mode is read once per open, so changing GameMenuManager.mode after Init does not
            // change the buttons shown.
            mode = Referee.GameMenuManager.mode;
            if (Title != null)
            {
                // The key is built from the enum name: HalfTime gives STR_HALFTIME and SuddenDeath
                // gives STR_SUDDENDEATH.
                Title.SetLocalizedString("STR_" + mode.ToString().ToUpper());
            }
            // Each open starts with the statistics hidden, whatever state they were left in.
            NGUITools.SetActive(StatisticsPanel, false);

            List<HalfTimeMenuOptionData.HalfTimeMenuButtonType> options = GetOptions(mode);
            for (int i = 0; i < Buttons.Length; i++)
            {
                HalfTimeMenuButton button = Buttons[i];
                // A button whose type the mode's list lacks is deactivated and gets no callback
                // and no A binding.
                bool shown = options.Contains(button.Type);
                button.gameObject.SetActive(shown);
                if (shown)
                {
                    button.CallBack = GetCallBack(button.Type);
                    // The A binding goes on the button's own Widget, so a button without one is
                    // shown but gets no A press from this code.
                    Widget widget = button.GetComponent<Widget>();
                    if (widget != null)
                    {
                        widget.RegisterAction(InputType.aButton, button.CallBack);
                    }
                }
            }

            WidgetPanel widgetPanel = GetComponent<WidgetPanel>();
            if (widgetPanel != null)
            {
                // The d-pad moves the selection between the visible buttons.
                widgetPanel.RegisterAction(InputType.dPad, widgetPanel.SelectClosestWidget);
            }
            // B and Start resume only in pause. Between periods and after the match, the menu can
            // only be left through its options.
            if (mode == HalfTimeScreenMode.Pause)
            {
                RegisterAction(InputType.bButton, OnResume);
                RegisterAction(InputType.startButton, OnResume);
            }
            yield break;
        }

        /// <summary>
        /// Every option while paused; between periods all but tutorial and restart; once the match
        /// is over, statistics and quit.
        /// </summary>
        private static List<HalfTimeMenuOptionData.HalfTimeMenuButtonType> GetOptions(HalfTimeScreenMode mode)
        {
            List<HalfTimeMenuOptionData.HalfTimeMenuButtonType> options = new List<HalfTimeMenuOptionData.HalfTimeMenuButtonType>();
            // The finished match offers just two options, returned before the full list is built.
            if (mode == HalfTimeScreenMode.GameOver)
            {
                options.Add(HalfTimeMenuOptionData.HalfTimeMenuButtonType.STATISTICS);
                options.Add(HalfTimeMenuOptionData.HalfTimeMenuButtonType.QUIT);
                return options;
            }

            // Any other mode starts from every value of the button type enum in declaration order,
            // and pause keeps all of them.
            options.AddRange((HalfTimeMenuOptionData.HalfTimeMenuButtonType[])System.Enum.GetValues(typeof(HalfTimeMenuOptionData.HalfTimeMenuButtonType)));
            if (mode != HalfTimeScreenMode.Pause)
            {
                // Between periods and at full or extra time, tutorial and restart are dropped.
                options.Remove(HalfTimeMenuOptionData.HalfTimeMenuButtonType.TUTORIAL);
                options.Remove(HalfTimeMenuOptionData.HalfTimeMenuButtonType.RESTART_MATCH);
            }
            return options;
        }

        private System.Action<InputData> GetCallBack(HalfTimeMenuOptionData.HalfTimeMenuButtonType type)
        {
            // Any type without its own case, QUIT among them, falls through to OnQuit.
            switch (type)
            {
                case HalfTimeMenuOptionData.HalfTimeMenuButtonType.RESUME: return OnResume;
                case HalfTimeMenuOptionData.HalfTimeMenuButtonType.SQUAD_MANAGEMENT: return OnSquadManagement;
                case HalfTimeMenuOptionData.HalfTimeMenuButtonType.STATISTICS: return OnStatistics;
                case HalfTimeMenuOptionData.HalfTimeMenuButtonType.SETTINGS: return data => Push(RUGBY_SCREENS.Settings);
                case HalfTimeMenuOptionData.HalfTimeMenuButtonType.SELECT_SIDES: return OnSelectSides;
                case HalfTimeMenuOptionData.HalfTimeMenuButtonType.TUTORIAL: return OnTutorial;
                case HalfTimeMenuOptionData.HalfTimeMenuButtonType.CONTROLS: return data => Push(RUGBY_SCREENS.Controls);
                // Restart needs a yes on the popup, and RestartMatch then closes that popup.
                case HalfTimeMenuOptionData.HalfTimeMenuButtonType.RESTART_MATCH: return data => Confirm("STR_POPUP_RESTARTMATCHCONFIRM", RestartMatch);
                default: return OnQuit;
            }
        }

        private void Push(RUGBY_SCREENS screen)
        {
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
            // The coroutine runs on the overlay stack's MonoBehaviour, so it is tied to the
            // stack's lifetime rather than this menu's.
            WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(screen));
        }

        /// <summary>
        /// Play goes on: after the break the referee starts the next period.
        /// </summary>
        private void OnResume(InputData data)
        {
            // Resume can come from the button, from B and from Start. The flag keeps a second
            // press from popping the panels or firing ResumeGameplay again, and nothing in this
            // class sets it back.
            if (leaving)
            {
                return;
            }
            leaving = true;

            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Back });
            // The panels come off before ResumeGameplay is fired.
            CloseMenu();
            GameEventManager.Instance.FireEvent(new ResumeGameplay());
        }

        /// <summary>
        /// The squad of the team the pressing pad plays for.
        /// </summary>
        private void OnSquadManagement(InputData data)
        {
            // Any pad not set to away opens the home squad, and that includes unassigned pads.
            Team team = IsAwayPad(data) ? Referee.AwayTeam : Referee.HomeTeam;

            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
            // The pressing pad's id goes to the manager together with the chosen team's id.
            Referee.GameMenuManager.SpawnSquadManagementModeSelectMenu(team.Data.id, data.controllerId);
        }

        private void OnStatistics(InputData data)
        {
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Toggle });
            // Flips the panel's state on each press, so a second press hides it again.
            NGUITools.SetActive(StatisticsPanel, !NGUITools.GetActive(StatisticsPanel));
        }

        /// <summary>
        /// The side selection replaces this menu and opens it again when it closes.
        /// </summary>
        private void OnSelectSides(InputData data)
        {
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
            // This panel is popped before the team select is spawned.
            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.Pause);
            Referee.GameMenuManager.SpawnTeamSelect();
        }

        private void OnTutorial(InputData data)
        {
            // The callback is set before the push, so the tutorial finds it when it completes;
            // OnTutorialComplete clears it again.
            TutorialViewController.TutorialCompleteCallback = OnTutorialComplete;
            // The help bar comes off for the tutorial, and OnTutorialComplete pushes it back.
            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.HelpBar);
            Push(RUGBY_SCREENS.Tutorial00);
        }

        private void OnTutorialComplete()
        {
            TutorialViewController.TutorialCompleteCallback = null;
            WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.HelpBar));
        }

        private void RestartMatch(InputData data)
        {
            // The popup is closed first, because this is reached from its Yes button.
            GenericPopUpViewController.CloseWindow(data);
            Referee.RestartMatch();
        }

        /// <summary>
        /// A friendly goes back to the main menu. A cup match goes back to the season hub: played
        /// out when the match is over, forfeited by the quitting side before that.
        /// </summary>
        private void OnQuit(InputData data)
        {
            // After the match, Quit runs at once; before that, a yes/no popup stands between the
            // press and Quit.
            if (mode == HalfTimeScreenMode.GameOver)
            {
                Quit(data);
            }
            else
            {
                Confirm("STR_POPUP_QUITFRIENDLYMATCHCONFIRM", Quit);
            }
        }

        private void Quit(InputData data)
        {
            // A popup is open when Quit is reached through Confirm's Yes; on the game-over path
            // there is none.
            if (GenericPopUpViewController.IsPopupShowing())
            {
                GenericPopUpViewController.CloseWindow(data);
            }

            FrontEndDataManager.GameModes gameMode = FrontEndDataManager.GetInstance().GameMode;
            // A cup match here means any mode other than NONE, FRIENDLY_MATCH and PRACTICE.
            bool cupMatch = gameMode != FrontEndDataManager.GameModes.NONE && gameMode != FrontEndDataManager.GameModes.FRIENDLY_MATCH && gameMode != FrontEndDataManager.GameModes.PRACTICE;
            if (!cupMatch)
            {
                Referee.QuitToMenu();
            }
            else if (mode == HalfTimeScreenMode.GameOver)
            {
                Referee.OnQuitToSeasonMenu();
            }
            else
            {
                // The argument is true unless the pad in data is set to away, so an unassigned pad
                // counts as home. On the confirm path, data is the input the popup passes to its
                // Yes callback.
                Referee.ForfeitTournamentMatch(!IsAwayPad(data));
                Referee.QuitToSeasonMenu();
            }
        }

        private static bool IsAwayPad(InputData data)
        {
            GameSettings gameSettings = GameManager.GetInstance().GetGameSettings();
            GameControllerIndex gameIndex = gameSettings.GetGameIndexForSystemIndex(new SystemControllerIndex(data.controllerId));
            // An invalid index means the pad has no game slot, which gives false.
            return gameIndex.IsValid() && gameSettings.GetControllerStatus(gameIndex) == GameSettings.ControllerSettings.AWAY;
        }

        private static void Confirm(string message, System.Action<InputData> onYes)
        {
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
            List<CallOutButtonData> buttons = new List<CallOutButtonData>();
            // Yes only runs onYes, and both onYes handlers in this class close the popup
            // themselves. No closes it and does nothing else.
            buttons.Add(new CallOutButtonData { ButtonText = "STR_YES", InputButton = InputType.aButton, ButtonCallback = onYes });
            buttons.Add(new CallOutButtonData { ButtonText = "STR_NO", InputButton = InputType.bButton, ButtonCallback = GenericPopUpViewController.CloseWindow });
            GenericPopUpViewController.ShowNewPopUp(buttons, GenericPopUpViewController.ButtonAlignment.Vertical, message, null, true);
        }

        /// <summary>
        /// Pops the scrim, the help bar and the menu, the panels SpawnPauseMenu pushed.
        /// </summary>
        private static void CloseMenu()
        {
            // The panels come off in this order: scrim, then help bar, then the menu itself.
            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.BackEndScrim);
            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.HelpBar);
            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.Pause);
        }
    }
}
