/*
 * Fills each settings row from a GameSettings enum when the screen opens, and saves the rows back
 * into the game settings when play is pressed. Init turns every enum value below its MAX member
 * into a localized string and selects the value currently stored. GetOptions, GetSetting and
 * SetSetting map a row's SettingsType to its enum, its read and its write, and they cover the same
 * nine types. The matchStarting flag, set by the first play press, blocks any further play and
 * back presses for the rest of this screen's life.
 */
using System;
using System.Collections;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using UnityEngine;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// The match settings after the match set-up: one row per setting (half length, difficulty,
    /// time, weather, wind, tie-break, rules, pitch, stadium), each cycling through its GameSettings
    /// values with left and right. Play (A on the play row, or Start) writes them to the game
    /// settings, draws the conditions chosen as random, and starts the match; B goes back to the
    /// set-up.
    /// </summary>
    public class MatchSettingsViewController : ViewController
    {
        /// <summary>
        /// These are the rows in the prefab. A row whose type GetOptions does not know keeps its
        /// prefab strings and gets no d-pad action of its own.
        /// </summary>
        public MatchSettingsButton[] SettingsButtons = new MatchSettingsButton[0];
        public Widget PlayButton;

        /// <summary>
        /// Set by the first OnPlay and never cleared in this class, so only one transition is ever
        /// queued.
        /// </summary>
        private bool matchStarting;

        public override IEnumerator Init()
        {
            GameSettings gameSettings = GameManager.GetInstance().GetGameSettings();
            WidgetPanel widgetPanel = GetComponent<WidgetPanel>();

            for (int i = 0; i < SettingsButtons.Length; i++)
            {
                MatchSettingsButton button = SettingsButtons[i];
                Type options = GetOptions(button.SettingsType);
                if (options == null)
                {
                    continue;
                }

                button.ClearStringList();
                // Each options enum needs a member named MAX, or Enum.Parse throws. MAX and every
                // value numbered from it up are left out, so an enum numbered 0, 1, 2 with MAX = 3
                // yields three strings.
                int max = (int)Enum.Parse(options, "MAX");
                foreach (object value in Enum.GetValues(options))
                {
                    if ((int)value < max)
                    {
                        // The key is STR_ plus the member's name. EnumID keeps the number that
                        // SetSetting later casts back to the enum.
                        button.AddString(new MatchSettingsButtonString { EnumID = (int)value, LocalizationID = "STR_" + value });
                    }
                }
                // The row starts on the stored value, so reopening the screen shows the last
                // choice.
                button.CurrentValue = GetSetting(gameSettings, button.SettingsType);

                // Left and right change the row's value; up and down move to another row.
                Widget row = button.GetComponent<Widget>();
                if (row != null)
                {
                    // button is declared inside the loop body, so each closure keeps its own row
                    // rather than the last one.
                    row.RegisterAction(InputType.dPad, data => OnRowDPad(button, widgetPanel, data));
                }
            }

            if (PlayButton != null)
            {
                PlayButton.RegisterAction(InputType.aButton, OnPlay);
            }
            if (widgetPanel != null)
            {
                widgetPanel.RegisterAction(InputType.dPad, widgetPanel.SelectClosestWidget);
            }
            RegisterAction(InputType.startButton, OnPlay);
            RegisterAction(InputType.bButton, OnBack);
            yield break;
        }

        private void OnRowDPad(MatchSettingsButton button, WidgetPanel widgetPanel, InputData data)
        {
            // Horizontal wins only when strictly larger: (0.9, 0.2) changes the value, while (0.5,
            // 0.5) and (0.1, -0.8) go to row navigation.
            if (Mathf.Abs(data.axis.x) > Mathf.Abs(data.axis.y))
            {
                // Only a changed direction moves the value, so holding right steps once instead of
                // every frame.
                if (data.HasAxisChanged())
                {
                    button.MoveController(data);
                    GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Toggle });
                }
            }
            else if (widgetPanel != null)
            {
                widgetPanel.SelectClosestWidget(data);
            }
        }

        private void OnPlay(InputData data)
        {
            if (matchStarting)
            {
                return;
            }
            matchStarting = true;

            GameManager gameManager = GameManager.GetInstance();
            GameSettings gameSettings = gameManager.GetGameSettings();
            for (int i = 0; i < SettingsButtons.Length; i++)
            {
                // Every row is written, in array order. A row without a GetOptions type matches no
                // case in SetSetting and changes nothing.
                SetSetting(gameSettings, SettingsButtons[i].SettingsType, SettingsButtons[i].CurrentValue);
            }

            // The time of day goes first: the weather drawn depends on it.
            gameSettings.GenerateTimeOfDay();
            gameSettings.GenerateWeather();
            gameSettings.GenerateWind();
            // The edited settings go back to the manager before the loading state is queued.
            gameManager.SetGameSettings(gameSettings);

            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.MusicStop });
            Static.ApplicationFlow.QueueTransitionTo(Static.States.matchLoadingState);
        }

        private void OnBack(InputData data)
        {
            // Once play has been pressed, B is ignored, so the screen cannot be popped after the
            // transition is queued.
            if (!matchStarting)
            {
                GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Back });
                WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.MatchSettings);
            }
        }

        /// <summary>
        /// The GameSettings enum a row cycles through; null for rows that are not a value.
        /// </summary>
        private static Type GetOptions(GameSettings.SettingsTypes type)
        {
            // A type needs a case here and in both GetSetting and SetSetting to be shown, read and
            // saved.
            switch (type)
            {
                case GameSettings.SettingsTypes.WINDTYPE: return typeof(GameSettings.WindType);
                case GameSettings.SettingsTypes.TIME: return typeof(GameSettings.TimeType);
                case GameSettings.SettingsTypes.WEATHER: return typeof(GameSettings.WeatherType);
                case GameSettings.SettingsTypes.HALF_LENGTH: return typeof(GameSettings.HalfLength);
                case GameSettings.SettingsTypes.AI_DIFFICULTY: return typeof(GameSettings.AIDifficulty);
                case GameSettings.SettingsTypes.PITCH_TYPE: return typeof(GameSettings.PitchType);
                case GameSettings.SettingsTypes.TIEBREAK_SETTINGS: return typeof(GameSettings.TieBreakSettings);
                case GameSettings.SettingsTypes.ENABLE_RULES: return typeof(GameSettings.EnableRules);
                case GameSettings.SettingsTypes.STADIUM: return typeof(GameSettings.Stadiums);
                default: return null;
            }
        }

        /// <summary>
        /// Types without a case read as 0.
        /// </summary>
        private static int GetSetting(GameSettings settings, GameSettings.SettingsTypes type)
        {
            switch (type)
            {
                case GameSettings.SettingsTypes.WINDTYPE: return (int)settings.ChosenWind;
                case GameSettings.SettingsTypes.TIME: return (int)settings.ChosenTime;
                case GameSettings.SettingsTypes.WEATHER: return (int)settings.ChosenWeather;
                case GameSettings.SettingsTypes.HALF_LENGTH: return (int)settings.CurrentHalfLength;
                case GameSettings.SettingsTypes.AI_DIFFICULTY: return (int)settings.CurrentAIDifficulty;
                case GameSettings.SettingsTypes.PITCH_TYPE: return (int)settings.CurrentPitchType;
                case GameSettings.SettingsTypes.TIEBREAK_SETTINGS: return (int)settings.CurrentTieBreakSetting;
                case GameSettings.SettingsTypes.ENABLE_RULES: return (int)settings.CurrentRulesCondition;
                case GameSettings.SettingsTypes.STADIUM: return (int)settings.CurrentStadiumType;
                default: return 0;
            }
        }

        private static void SetSetting(GameSettings settings, GameSettings.SettingsTypes type, int value)
        {
            switch (type)
            {
                case GameSettings.SettingsTypes.WINDTYPE: settings.ChosenWind = (GameSettings.WindType)value; break;
                case GameSettings.SettingsTypes.TIME: settings.ChosenTime = (GameSettings.TimeType)value; break;
                case GameSettings.SettingsTypes.WEATHER: settings.ChosenWeather = (GameSettings.WeatherType)value; break;
                case GameSettings.SettingsTypes.HALF_LENGTH: settings.CurrentHalfLength = (GameSettings.HalfLength)value; break;
                case GameSettings.SettingsTypes.AI_DIFFICULTY: settings.CurrentAIDifficulty = (GameSettings.AIDifficulty)value; break;
                case GameSettings.SettingsTypes.PITCH_TYPE: settings.CurrentPitchType = (GameSettings.PitchType)value; break;
                case GameSettings.SettingsTypes.TIEBREAK_SETTINGS: settings.CurrentTieBreakSetting = (GameSettings.TieBreakSettings)value; break;
                case GameSettings.SettingsTypes.ENABLE_RULES: settings.CurrentRulesCondition = (GameSettings.EnableRules)value; break;
                case GameSettings.SettingsTypes.STADIUM: settings.CurrentStadiumType = (GameSettings.Stadiums)value; break;
            }
        }
    }
}
