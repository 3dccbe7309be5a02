/*
 * Drives a settings menu for building a custom rugby competition and turns the chosen values into
 * a CompetitionData object. Every row is a CustomCupSettingsButton that holds a list of options,
 * and each option carries an integer EnumID and a text or localization key. UpdateMode rebuilds
 * the team-total choices for the chosen format, enables the rows that format uses, and then
 * rebuilds the dependent rows in a fixed order: pools and teams per pool, then playoff places,
 * then playoff qualification. D-pad input moves the selection between active rows or steps the
 * current row's option, and changing a row rebuilds the rows that depend on it. A and B buttons
 * start, confirm or cancel editing the competition name, passing TextInputComplete events through
 * GameEventManager.
 */
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using System;
using System.Collections.Generic;
using UnityEngine;
using CompData = CompetitionData;
namespace PELRILOR.Rugby.Menu
{
    public class CustomCupSettingsViewController : MonoBehaviour
    {
        /// <summary>
        /// Analog axis values between -0.2 and 0.2 count as no movement, and anything beyond counts
        /// as a full step in that direction.
        /// </summary>
        private const float AXIS_THRESHOLD = 0.2f;
        /// <summary>
        /// Smallest pool count offered for tournaments, so a tournament always has at least two
        /// pools.
        /// </summary>
        private const int MIN_NUMBER_OF_POOLS = 2;
        /// <summary>
        /// Largest league team total; it is also used as a threshold and as an option value when
        /// building playoff places.
        /// </summary>
        private const int LEAGUE_MAX_NUMBER_OF_TEAM = 16;
        private const int LEAGUE_MIN_NUMBER_OF_TEAM = 4;
        private const int DEPTH = 110;
        /// <summary>
        /// Longest competition name allowed; it is passed to the text input and enforced again in
        /// UpdateCompetitionName.
        /// </summary>
        private const int MAX_CHARACTERS = 18;

        /// <summary>
        /// Each member name, prefixed with "STR_", becomes the localization key of an option, so
        /// renaming a member changes the text it looks up.
        /// </summary>
        public enum TEAMS_CATEGORY
        {
            CUSTOM_CUP_TEAMS_CATEGORY_0,
            CUSTOM_CUP_TEAMS_CATEGORY_1,
            CUSTOM_CUP_TEAMS_CATEGORY_2,
            /// <summary>
            /// Equals the number of real members and serves only as a loop bound when building
            /// option lists; it is never offered as an option.
            /// </summary>
            MAX
        }

        public enum ROUND_ROBIN
        {
            CUSTOM_CUP_ROUND_ROBIN_0,
            CUSTOM_CUP_ROUND_ROBIN_1,
            MAX
        }

        /// <summary>
        /// The option built from each member stores member value + 1 as its EnumID, which gives 1
        /// or 2 playoff legs.
        /// </summary>
        public enum PLAY_OFF_LEGS
        {
            CUSTOM_CUP_PLAYOFF_LEGS_0,
            CUSTOM_CUP_PLAYOFF_LEGS_1,
            MAX
        }

        /// <summary>
        /// The options offered are filtered by RecalculatePlayoffQualificationOptions, which
        /// compares the number of playoff places with the number of pools.
        /// </summary>
        public enum PLAY_OFF_QUALIFY
        {
            CUSTOM_CUP_PLAYOFF_QUALIFICATION_0,
            CUSTOM_CUP_PLAYOFF_QUALIFICATION_1,
            CUSTOM_CUP_PLAYOFF_QUALIFICATION_2,
            MAX
        }

        public enum PLAY_OFF_TIE_BREAK
        {
            CUSTOM_CUP_PLAYOFF_TIEBREAK_0,
            CUSTOM_CUP_PLAYOFF_TIEBREAK_1,
            MAX
        }

        /// <summary>
        /// The first member means playoffs are on; both GetCompetitionSetting and
        /// MoveSelectorHorizontal test against it.
        /// </summary>
        public enum PLAY_OFFS
        {
            CUSTOM_CUP_PLAYOFFS_0,
            CUSTOM_CUP_PLAYOFFS_1,
            MAX
        }

        /// <summary>
        /// Identifies which setting a row edits; rows are found by this type through
        /// GetSettingsButtonByType, not by their position in SettingsButtons.
        /// </summary>
        public enum CompetitionSettings
        {
            NAME,
            TEAMS_TOTAL,
            NUMBER_OF_POOLS,
            TEAMS_PER_POOL,
            TEAMS_CATEGORY,
            ROUND_ROBIN,
            PLAY_OFFS,
            PLAY_OFF_PLACES,
            PLAY_OFF_QUALIFY,
            PLAY_OFF_LEGS,
            PLAY_OFF_TIE_BREAK
        }
        /// <summary>
        /// Gates D-pad handling only; SetSettingsButtonsToDefaultValues clears it, and other code
        /// turns it on through IsActive.
        /// </summary>
        private bool isActive = false;
        /// <summary>
        /// Index into SettingsButtons of the focused row; vertical moves keep it on active rows and
        /// wrap around both ends.
        /// </summary>
        private int optionIndex;
        /// <summary>
        /// Seconds since the last accepted D-pad move; Update adds to it and every accepted move
        /// resets it to zero.
        /// </summary>
        private float inputDelayTimer;
        private string competitionName = string.Empty;
        /// <summary>
        /// Name to restore when a name edit is cancelled or ends with empty text.
        /// </summary>
        private string previousCompetitionName = string.Empty;

        public TextInputManager TextInput;

        /// <summary>
        /// Static, so its value is shared by every instance; while it is true, D-pad movement is
        /// ignored.
        /// </summary>
        public static bool editingCompetitionName = false;

        /// <summary>
        /// The rows of the menu; index order sets vertical navigation order and the order used when
        /// rows are restacked.
        /// </summary>
        public CustomCupSettingsButton[] SettingsButtons;

        private EventDelegate keyboardInputChangeDelegate;

        /// <summary>
        /// Setup order matters: default lists come first, then the initial name fills the NAME row,
        /// and UpdateMode runs last to replace the team totals for the current format and reset
        /// every row to its first option.
        /// </summary>
        public void Start()
        {
            // Hides the text input at startup; -1 is passed as the controller index.
            ShowTextInput(false, -1);
            previousCompetitionName = LocalizedTextObject.GetLocalizedText("STR_CUSTOM_CUP").ToUpper();
            SetSettingsButtonsToDefaultValues();
            UpdateCompetitionName(LocalizedTextObject.GetLocalizedText("STR_NEW_CUSTOM_CUP_NAME").ToUpper());
            RecalculatePoolOptions();
            RecalculatePlayoffPlacesOptions();
            RecalculatePlayoffQualificationOptions();
            UpdateText();

            editingCompetitionName = false;
            EnableAllHighlights(false);

            UpdateMode(CustomCupViewController.CompetitionFormat);
        }

        /// <summary>
        /// Returns the settings type of the focused row; optionIndex must be a valid index into
        /// SettingsButtons.
        /// </summary>
        public CustomCupSettingsViewController.CompetitionSettings GetCurrentlySelectedButtonType()
        {
            return SettingsButtons[optionIndex].settingsType;
        }

        /// <summary>
        /// Linear search that returns the first row with the given type, or null if none match;
        /// callers such as UpdateActiveSettings use the result without a null check.
        /// </summary>
        public CustomCupSettingsButton GetSettingsButtonByType(CustomCupSettingsViewController.CompetitionSettings type)
        {
            for (int i = 0; i < SettingsButtons.Length; i++)
            {
                if (SettingsButtons[i].settingsType == type)
                {
                    return SettingsButtons[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Clears every row and refills the fixed option lists; NAME, NUMBER_OF_POOLS,
        /// TEAMS_PER_POOL and PLAY_OFF_PLACES are left empty here and are filled later by
        /// UpdateCompetitionName and the Recalculate methods.
        /// </summary>
        public void SetSettingsButtonsToDefaultValues()
        {
            // Turns D-pad handling off while the lists are rebuilt.
            IsActive = false;

            for (int i = 0; i < SettingsButtons.Length; i++)
            {
                SettingsButtons[i].ClearStringList();
                switch (SettingsButtons[i].SettingsType)
                {
                    case CustomCupSettingsViewController.CompetitionSettings.TEAMS_TOTAL:
                        {
                            // These three totals are placeholders: UpdateMode clears the
                            // TEAMS_TOTAL row and refills it for the current format.
                            SettingsButtons[i].AddString(new CustomCupSettingsData(LEAGUE_MIN_NUMBER_OF_TEAM, "4"));
                            SettingsButtons[i].AddString(new CustomCupSettingsData(8, "8"));
                            SettingsButtons[i].AddString(new CustomCupSettingsData(LEAGUE_MAX_NUMBER_OF_TEAM, "16"));
                            break;
                        }
                    // Only one team category is offered; its EnumID is the enum value of
                    // CATEGORY_2.
                    case CustomCupSettingsViewController.CompetitionSettings.TEAMS_CATEGORY:
                        {
                            CustomCupSettingsData settingsData = new CustomCupSettingsData();
                            settingsData.LocalizationID = "STR_" + CustomCupSettingsViewController.TEAMS_CATEGORY.CUSTOM_CUP_TEAMS_CATEGORY_2.ToString();
                            settingsData.EnumID = (int)CustomCupSettingsViewController.TEAMS_CATEGORY.CUSTOM_CUP_TEAMS_CATEGORY_2;
                            SettingsButtons[i].AddString(settingsData);
                            break;
                        }
                    case CustomCupSettingsViewController.CompetitionSettings.ROUND_ROBIN:
                        {
                            for (int j = 0; j < (int)CustomCupSettingsViewController.ROUND_ROBIN.MAX; j++)
                            {
                                CustomCupSettingsData settingsData = new CustomCupSettingsData();
                                settingsData.LocalizationID = "STR_" + ((CustomCupSettingsViewController.ROUND_ROBIN)j).ToString();
                                settingsData.EnumID = j;
                                SettingsButtons[i].AddString(settingsData);
                            }
                            break;
                        }
                    case CustomCupSettingsViewController.CompetitionSettings.PLAY_OFFS:
                        {
                            for (int j = 0; j < (int)CustomCupSettingsViewController.PLAY_OFFS.MAX; j++)
                            {
                                CustomCupSettingsData settingsData = new CustomCupSettingsData();
                                settingsData.LocalizationID = "STR_" + ((CustomCupSettingsViewController.PLAY_OFFS)j).ToString();
                                settingsData.EnumID = j;
                                SettingsButtons[i].AddString(settingsData);
                            }
                            break;
                        }
                    case CustomCupSettingsViewController.CompetitionSettings.PLAY_OFF_LEGS:
                        {
                            for (int j = 0; j < (int)CustomCupSettingsViewController.PLAY_OFF_LEGS.MAX; j++)
                            {
                                CustomCupSettingsData settingsData = new CustomCupSettingsData();
                                settingsData.LocalizationID = "STR_" + ((CustomCupSettingsViewController.PLAY_OFF_LEGS)j).ToString();
                                // Stores j + 1 so the EnumID is the leg count itself;
                                // GetCompetitionSetting copies it directly into playoffLegs.
                                settingsData.EnumID = j + 1;
                                SettingsButtons[i].AddString(settingsData);
                            }
                            break;
                        }
                    case CustomCupSettingsViewController.CompetitionSettings.PLAY_OFF_QUALIFY:
                        {
                            for (int j = 0; j < (int)CustomCupSettingsViewController.PLAY_OFF_QUALIFY.MAX; j++)
                            {
                                CustomCupSettingsData settingsData = new CustomCupSettingsData();
                                settingsData.LocalizationID = "STR_" + ((CustomCupSettingsViewController.PLAY_OFF_QUALIFY)j).ToString();
                                settingsData.EnumID = j;
                                SettingsButtons[i].AddString(settingsData);
                            }
                            break;
                        }
                    case CustomCupSettingsViewController.CompetitionSettings.PLAY_OFF_TIE_BREAK:
                        {
                            for (int j = 0; j < (int)CustomCupSettingsViewController.PLAY_OFF_TIE_BREAK.MAX; j++)
                            {
                                CustomCupSettingsData settingsData = new CustomCupSettingsData();
                                settingsData.LocalizationID = "STR_" + ((CustomCupSettingsViewController.PLAY_OFF_TIE_BREAK)j).ToString();
                                settingsData.EnumID = j;
                                SettingsButtons[i].AddString(settingsData);
                            }
                            break;
                        }
                }
            }

            UpdateText();
        }

        /// <summary>
        /// Asks every row to refresh its label; call it after changing option lists or indexes so
        /// the displayed values stay current.
        /// </summary>
        public void UpdateText()
        {
            for (int i = 0; i < SettingsButtons.Length; i++)
            {
                SettingsButtons[i].UpdateText();
            }
        }

        /// <summary>
        /// Switches the menu to a competition format and rebuilds everything that depends on it;
        /// the format is also written to the shared CustomCupViewController.CompetitionFormat,
        /// which the Recalculate methods and GetCompetitionSetting read.
        /// </summary>
        public void UpdateMode(CompData.FormatType format)
        {
            CustomCupViewController.CompetitionFormat = format;

            switch (format)
            {
                case CompData.FormatType.LEAGUE:
                    // Builds 13 totals from 4 to 16: index 0 gives 4 and index 12 gives 16.
                    int[] leagueTeamsTotals = new int[13];
                    CustomCupSettingsButton leagueSettingsButton = GetSettingsButtonByType(CustomCupSettingsViewController.CompetitionSettings.TEAMS_TOTAL);
                    if (leagueSettingsButton != null)
                    {
                        leagueSettingsButton.ClearStringList();
                        for (int leagueLp = 0; leagueLp < leagueTeamsTotals.Length; leagueLp++)
                        {
                            CustomCupSettingsData settingsData = new CustomCupSettingsData();
                            leagueTeamsTotals[leagueLp] = leagueLp + 4;
                            settingsData.EnumID = leagueTeamsTotals[leagueLp];
                            settingsData.LocalizationID = leagueTeamsTotals[leagueLp].ToString();
                            leagueSettingsButton.AddString(settingsData);
                        }
                    }
                    break;
                case CompData.FormatType.PLAYOFFS:
                    // The PLAYOFFS format offers only powers of two, from 2 to 16.
                    int[] playoffsTeamsTotals = new int[] { 2, 4, 8, 16 };
                    CustomCupSettingsButton playoffsSettingsButton = GetSettingsButtonByType(CustomCupSettingsViewController.CompetitionSettings.TEAMS_TOTAL);
                    if (playoffsSettingsButton != null)
                    {
                        playoffsSettingsButton.ClearStringList();
                        for (int playoffsLp = 0; playoffsLp < playoffsTeamsTotals.Length; playoffsLp++)
                        {
                            CustomCupSettingsData settingsData = new CustomCupSettingsData();
                            settingsData.EnumID = playoffsTeamsTotals[playoffsLp];
                            settingsData.LocalizationID = playoffsTeamsTotals[playoffsLp].ToString();
                            playoffsSettingsButton.AddString(settingsData);
                        }
                    }
                    break;
                case CompData.FormatType.TOURNAMENT:
                    // Tournament totals step by 4 from 4 to 20; the pool options later offer only
                    // counts that divide the chosen total evenly.
                    int[] tournamentTotals = new int[] { 4, 8, 12, 16, 20 };
                    CustomCupSettingsButton tournamentSettingsButton = GetSettingsButtonByType(CustomCupSettingsViewController.CompetitionSettings.TEAMS_TOTAL);
                    if (tournamentSettingsButton != null)
                    {
                        tournamentSettingsButton.ClearStringList();
                        for (int tournamentLp = 0; tournamentLp < tournamentTotals.Length; tournamentLp++)
                        {
                            CustomCupSettingsData settingsData = new CustomCupSettingsData();
                            settingsData.EnumID = tournamentTotals[tournamentLp];
                            settingsData.LocalizationID = tournamentTotals[tournamentLp].ToString();
                            tournamentSettingsButton.AddString(settingsData);
                        }
                    }
                    break;

            }

            UpdateActiveSettings(format);

            // Indexes are reset before the Recalculate calls, so each dependent row is built from
            // the first option of the rows it reads.
            ResetAllIndexes();
            // Order matters: pools must exist before playoff places are built, and playoff places
            // before qualification, because each step reads the current option of the step before
            // it.
            RecalculatePoolOptions();
            RecalculatePlayoffPlacesOptions();
            RecalculatePlayoffQualificationOptions();
            RecalculateTeamsCategoryOptions();
            UpdateText();

            // Restacks the active rows so that rows disabled for this format leave no gaps.
            RealignButtons();
        }


        /// <summary>
        /// Sets which rows are enabled for each format; PLAY_OFF_LEGS is disabled in all three
        /// formats, and TEAMS_CATEGORY is not changed here. A format not listed changes nothing.
        /// </summary>
        public void UpdateActiveSettings(CompData.FormatType format)
        {
            switch (format)
            {
                case CompData.FormatType.LEAGUE:
                    GetSettingsButtonByType(CompetitionSettings.NAME).SetEnabled(true);
                    GetSettingsButtonByType(CompetitionSettings.NUMBER_OF_POOLS).SetEnabled(false);
                    GetSettingsButtonByType(CompetitionSettings.PLAY_OFF_LEGS).SetEnabled(false);
                    GetSettingsButtonByType(CompetitionSettings.PLAY_OFF_PLACES).SetEnabled(true);
                    GetSettingsButtonByType(CompetitionSettings.PLAY_OFF_QUALIFY).SetEnabled(false);
                    GetSettingsButtonByType(CompetitionSettings.PLAY_OFF_TIE_BREAK).SetEnabled(true);
                    GetSettingsButtonByType(CompetitionSettings.PLAY_OFFS).SetEnabled(true);
                    GetSettingsButtonByType(CompetitionSettings.ROUND_ROBIN).SetEnabled(true);
                    GetSettingsButtonByType(CompetitionSettings.TEAMS_PER_POOL).SetEnabled(false);
                    GetSettingsButtonByType(CompetitionSettings.TEAMS_TOTAL).SetEnabled(true);
                    break;

                case CompData.FormatType.PLAYOFFS:
                    GetSettingsButtonByType(CompetitionSettings.NAME).SetEnabled(true);
                    GetSettingsButtonByType(CompetitionSettings.NUMBER_OF_POOLS).SetEnabled(false);
                    GetSettingsButtonByType(CompetitionSettings.PLAY_OFF_LEGS).SetEnabled(false);
                    GetSettingsButtonByType(CompetitionSettings.PLAY_OFF_PLACES).SetEnabled(false);
                    GetSettingsButtonByType(CompetitionSettings.PLAY_OFF_QUALIFY).SetEnabled(false);
                    GetSettingsButtonByType(CompetitionSettings.PLAY_OFF_TIE_BREAK).SetEnabled(true);
                    GetSettingsButtonByType(CompetitionSettings.PLAY_OFFS).SetEnabled(false);
                    GetSettingsButtonByType(CompetitionSettings.ROUND_ROBIN).SetEnabled(false);
                    GetSettingsButtonByType(CompetitionSettings.TEAMS_PER_POOL).SetEnabled(false);
                    GetSettingsButtonByType(CompetitionSettings.TEAMS_TOTAL).SetEnabled(true);
                    break;

                case CompData.FormatType.TOURNAMENT:
                    GetSettingsButtonByType(CompetitionSettings.NAME).SetEnabled(true);
                    GetSettingsButtonByType(CompetitionSettings.NUMBER_OF_POOLS).SetEnabled(true);
                    GetSettingsButtonByType(CompetitionSettings.PLAY_OFF_LEGS).SetEnabled(false);
                    GetSettingsButtonByType(CompetitionSettings.PLAY_OFF_PLACES).SetEnabled(true);
                    GetSettingsButtonByType(CompetitionSettings.PLAY_OFF_QUALIFY).SetEnabled(true);
                    GetSettingsButtonByType(CompetitionSettings.PLAY_OFF_TIE_BREAK).SetEnabled(true);
                    GetSettingsButtonByType(CompetitionSettings.PLAY_OFFS).SetEnabled(true);
                    GetSettingsButtonByType(CompetitionSettings.ROUND_ROBIN).SetEnabled(true);
                    GetSettingsButtonByType(CompetitionSettings.TEAMS_PER_POOL).SetEnabled(true);
                    GetSettingsButtonByType(CompetitionSettings.TEAMS_TOTAL).SetEnabled(true);
                    break;
            }
        }

        /// <summary>
        /// Builds a CompetitionData from the current option of each relevant row, filling in fixed
        /// values for settings the format does not use.
        /// </summary>
        public CompData GetCompetitionSetting()
        {
            CompData data = new CompData();

            data.name = competitionName;
            if (CustomCupViewController.CompetitionFormat == CompData.FormatType.TOURNAMENT)
            {
                data.numberOfPools = GetNumberOfPools();
            }
            else
            {
                // League and playoffs formats are treated as a single pool.
                data.numberOfPools = 1;
            }

            if (CustomCupViewController.CompetitionFormat != CompData.FormatType.PLAYOFFS)
            {
                // Checks the option index rather than the EnumID; the two match because the
                // PLAY_OFFS options are added with EnumID equal to their position.
                if (GetSettingsButtonByType(CompetitionSettings.PLAY_OFFS).CurrentIndex == (int)CustomCupSettingsViewController.PLAY_OFFS.CUSTOM_CUP_PLAYOFFS_0)
                {
                    data.playoffs = true;
                }
                else
                {
                    data.playoffs = false;
                }
            }
            else
            {
                // A playoffs-only format always has playoffs, whatever the PLAY_OFFS row holds.
                data.playoffs = true;
            }

            // Defaults kept when playoffs are off; a bronze final is always false in this method.
            data.playoffLegs = 1;
            data.playoffPlaces = 0;
            data.playoffQualify = CompData.PlayoffQualifyType.NONE;
            data.playoffTieBreak = CompData.PlayoffTieBreakType.EXTRA_TIME_PLUS_SUDDEN_DEATH;
            data.hasBronzeFinal = false;


            if (data.playoffs)
            {
                // Read even though the PLAY_OFF_LEGS row is disabled in every format; after
                // UpdateMode resets indexes, the first option gives 1 leg.
                data.playoffLegs = GetSettingsButtonByType(CompetitionSettings.PLAY_OFF_LEGS).GetCurrentData().EnumID;

                if (CustomCupViewController.CompetitionFormat != CompData.FormatType.PLAYOFFS)
                {
                    data.playoffPlaces = GetSettingsButtonByType(CompetitionSettings.PLAY_OFF_PLACES).GetCurrentData().EnumID;
                }
                else
                {
                    // In the playoffs format every team enters the playoffs, so places equal the
                    // team total; for example, 8 teams gives 8 playoff places.
                    data.playoffPlaces = GetSettingsButtonByType(CompetitionSettings.TEAMS_TOTAL).GetCurrentData().EnumID;
                }

                if (CustomCupViewController.CompetitionFormat == CompData.FormatType.TOURNAMENT)
                {
                    // Qualification is read only for tournaments; other formats keep NONE.
                    data.playoffQualify = (CompData.PlayoffQualifyType)GetSettingsButtonByType(CompetitionSettings.PLAY_OFF_QUALIFY).GetCurrentData().EnumID;
                }
                data.playoffTieBreak = (CompData.PlayoffTieBreakType)GetSettingsButtonByType(CompetitionSettings.PLAY_OFF_TIE_BREAK).GetCurrentData().EnumID;
            }

            data.roundRobinType = (CompData.RoundRobinType)GetSettingsButtonByType(CompetitionSettings.ROUND_ROBIN).GetCurrentData().EnumID;
            data.teamCount = GetTotalTeamCount();

            if (CustomCupViewController.CompetitionFormat == CompData.FormatType.LEAGUE)
            {
                // A league is a single pool holding every team.
                data.teamsPerPool = data.teamCount;
            }
            else
            {
                data.teamsPerPool = GetTeamsPerPool();
            }

            // The team category is always INTERNATIONAL here; the TEAMS_CATEGORY row is not read.
            data.teamCategory = CompData.TeamCategoryType.INTERNATIONAL;
            return data;
        }

        /// <summary>
        /// Handles A only on the NAME row: the first press opens the name editor and the second
        /// press confirms it.
        /// </summary>
        public void OnAButton(InputData data)
        {
            if (GetCurrentlySelectedButtonType() == CustomCupSettingsViewController.CompetitionSettings.NAME)
            {
                GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Toggle });
                if (editingCompetitionName == false)
                {
                    // Saves the current name so OnCompetitionNameInput can restore it, then clears
                    // the name shown while typing.
                    previousCompetitionName = competitionName;
                    UpdateCompetitionName(string.Empty);
                    ShowTextInput(true, -1);
                    editingCompetitionName = true;
                    // The listener is removed again in OnCompetitionNameInput, so each edit
                    // session handles one completion event.
                    GameEventManager.Instance.AddEventListener<TextInputComplete>(new GameEventManager.EventDelegate<TextInputComplete>(OnCompetitionNameInput));
                }
                else
                {
                    // Confirms the edit; OnCompetitionNameInput accepts the typed text unless it
                    // is empty.
                    GameEventManager.Instance.FireEvent(new TextInputComplete() { IsValid = true });
                }
            }
        }

        /// <summary>
        /// Cancels a name edit in progress; the invalid completion event makes
        /// OnCompetitionNameInput restore previousCompetitionName.
        /// </summary>
        public void OnBButton(InputData data)
        {
            if (GetCurrentlySelectedButtonType() == CustomCupSettingsViewController.CompetitionSettings.NAME && editingCompetitionName == true)
            {
                editingCompetitionName = false;
                GameEventManager.Instance.FireEvent(new TextInputComplete() { IsValid = false });
            }
        }

        /// <summary>
        /// Ends a name edit: unsubscribes, clears the editing flag, keeps the typed text only if it
        /// is not empty and the event is valid, then hides the input.
        /// </summary>
        private void OnCompetitionNameInput(TextInputComplete eventData)
        {
            GameEventManager.Instance.RemoveEventListener<TextInputComplete>(new GameEventManager.EventDelegate<TextInputComplete>(OnCompetitionNameInput));
            editingCompetitionName = false;
            if (string.IsNullOrEmpty(TextInput.GetText()) || eventData.IsValid == false)
            {
                UpdateCompetitionName(previousCompetitionName);
            }
            else
            {
                UpdateCompetitionName(TextInput.GetText());
            }
            ShowTextInput(false, -1);
        }

        /// <summary>
        /// Shows or hides the shared text input with the localized prompt and the 18-character
        /// limit; showing it also announces an empty name.
        /// </summary>
        private void ShowTextInput(bool show, int controllerIndex)
        {
            if (show)
            {
                GameEventManager.Instance.FireEvent(new CustomCupNameChanged() { Name = string.Empty });
            }
            // The field is set to null before it is passed, so the text input receives a null
            // change delegate.
            keyboardInputChangeDelegate = null;
            TextInput.ShowTextInput(show, controllerIndex, LocalizedTextObject.GetLocalizedText("STR_CUSTOM_CUP_COMPETITION_NAME"), LocalizedTextObject.GetLocalizedText("STR_CUSTOM_CUP_COMPETITION_NAME"), MAX_CHARACTERS, keyboardInputChangeDelegate);
        }

        /// <summary>
        /// Stores a new name and puts it on the NAME row as its only option; a name longer than
        /// MAX_CHARACTERS takes the other branch.
        /// </summary>
        private void UpdateCompetitionName(string str = null)
        {
            competitionName = str;
            CustomCupSettingsData data = new CustomCupSettingsData();
            data.LocalizationID = competitionName;

            // The NAME row's single option has no numeric meaning, so its EnumID is 0.
            data.EnumID = 0;

            // For example, a 20-character name is cut to its first 18 characters; in this branch
            // the NAME row and the name-changed event are not updated, and a warning popup opens
            // instead.
            if (competitionName.Length > MAX_CHARACTERS)
            {
                competitionName = competitionName.Remove(MAX_CHARACTERS);

                // Detaches the change delegate while the popup is open;
                // CompetitionNameLimitWarningClosed adds it back.
                TextInput.TextInput.onChange.Remove(keyboardInputChangeDelegate);
                System.Collections.Generic.List<CallOutButtonData> buttons = new System.Collections.Generic.List<CallOutButtonData>();
                buttons.Add(new CallOutButtonData
                {
                    ButtonText = "STR_CONTINUE",
                    InputButton = InputType.aButton,
                    ButtonCallback = new Action<InputData>(CompetitionNameLimitWarningClosed)
                });
                GenericPopUpViewController.ShowNewPopUp(buttons, GenericPopUpViewController.ButtonAlignment.Vertical, "STR_CUSTOM_CUP_NAME_LIMIT", null, true);
            }
            else
            {
                CustomCupSettingsButton button = GetSettingsButtonByType(CustomCupSettingsViewController.CompetitionSettings.NAME);
                button.ClearStringList();
                button.AddString(data);
                // Announces the new name to other listeners; the NAME row holds the raw string as
                // its LocalizationID.
                GameEventManager.Instance.FireEvent(new CustomCupNameChanged() { Name = data.LocalizationID });
            }
        }

        /// <summary>
        /// Closes the length warning and writes the truncated name back into the text field before
        /// listening for changes again, so the field shows at most 18 characters.
        /// </summary>
        private void CompetitionNameLimitWarningClosed(InputData data)
        {
            GenericPopUpViewController.CloseWindow(data);
            TextInput.TextInput.value = competitionName;
            TextInput.TextInput.onChange.Add(keyboardInputChangeDelegate);
        }

        /// <summary>
        /// The row always holds one read-only option equal to GetTeamsPerPool; for example, 12
        /// teams in 3 pools gives 4.
        /// </summary>
        private void RecalculateTeamsPerPoolOptions()
        {
            CustomCupSettingsButton button = GetSettingsButtonByType(CustomCupSettingsViewController.CompetitionSettings.TEAMS_PER_POOL);
            button.ClearStringList();

            CustomCupSettingsData data = new CustomCupSettingsData();
            int numberTeamPerPool = GetTeamsPerPool();
            data.EnumID = numberTeamPerPool;
            data.LocalizationID = numberTeamPerPool.ToString();
            button.AddString(data);
        }

        /// <summary>
        /// Turns D-pad input into at most one selection or value step per accepted press; does
        /// nothing while the menu is inactive or a name is being edited.
        /// </summary>
        public void OnDPAD(InputData data)
        {
            if (!isActive)
                return;

            // Snaps each axis to -1, 0 or 1; for example, x = 0.15 becomes 0 and y = -0.6 becomes
            // -1.
            data.axis.x = (data.axis.x < -AXIS_THRESHOLD) ? -1.0f : (data.axis.x > AXIS_THRESHOLD) ? 1.0f : 0.0f;
            data.axis.y = (data.axis.y < -AXIS_THRESHOLD) ? -1.0f : (data.axis.y > AXIS_THRESHOLD) ? 1.0f : 0.0f;
            // A new direction is accepted after the tap delay, and a held direction repeats after
            // the longer hold delay.
            if ((inputDelayTimer > WidgetPanel.SCROLL_TIME_TAP && data.HasAxisChanged()) || inputDelayTimer > WidgetPanel.SCROLL_TIME_HOLD)
            {
                if (editingCompetitionName == false)
                {
                    // Vertical only when y is strictly larger in magnitude; equal magnitudes,
                    // including both zero, go to horizontal handling.
                    if (Mathf.Abs(data.axis.x) < Mathf.Abs(data.axis.y))
                    {
                        MoveSelectorVertical(data);
                        inputDelayTimer = 0.0f;
                    }
                    else
                    {
                        MoveSelectorHorizontal(data);
                        inputDelayTimer = 0.0f;
                    }
                }
            }
        }

        /// <summary>
        /// Advances the input delay every frame; OnDPAD compares it with the WidgetPanel scroll
        /// times.
        /// </summary>
        public void Update()
        {
            inputDelayTimer += Time.deltaTime;
        }

        public bool IsActive
        {
            get
            {
                return isActive;
            }

            set
            {
                isActive = value;
            }
        }

        /// <summary>
        /// Gives focus to the row at optionIndex and removes it from every other row.
        /// </summary>
        public void UpdateHighlight()
        {
            for (int i = 0; i < SettingsButtons.Length; i++)
            {
                SettingsButtons[i].GetComponent<Button>().InFocus = (i == optionIndex);
            }
        }

        /// <summary>
        /// Restacks active rows from the top in array order, spaced by the gap between the two
        /// highest distinct y positions; inactive rows keep their positions.
        /// </summary>
        public void RealignButtons()
        {
            // bottomY also starts at the lowest float so that the first lower row found replaces
            // it.
            float topY = float.MinValue;
            float bottomY = float.MinValue;

            for (int j = 0; j < SettingsButtons.Length; j++)
            {
                if (SettingsButtons[j].transform.localPosition.y > topY)
                {
                    topY = SettingsButtons[j].transform.localPosition.y;
                }
            }

            for (int j = 0; j < SettingsButtons.Length; j++)
            {
                if (SettingsButtons[j].transform.localPosition.y > bottomY)
                {
                    if (SettingsButtons[j].transform.localPosition.y != topY)
                    {
                        bottomY = SettingsButtons[j].transform.localPosition.y;
                    }
                }
            }

            // For example, with the top row at y = 100 and the next row at y = 60, the spacing is
            // 40, and active rows go to 100, 60, 20 and so on.
            float diff = topY - bottomY;

            int activeButtonLp = 0;
            for (int j = 0; j < SettingsButtons.Length; j++)
            {
                if (SettingsButtons[j].IsActive)
                {
                    SettingsButtons[j].transform.localPosition = new Vector3(SettingsButtons[j].transform.localPosition.x, topY - (activeButtonLp * diff), SettingsButtons[j].transform.localPosition.z);
                    ++activeButtonLp;
                }
            }
        }

        /// <summary>
        /// Moves focus up for positive y and down for negative y, wrapping at both ends and
        /// skipping inactive rows.
        /// </summary>
        public void MoveSelectorVertical(InputData data)
        {
            int oldIndex = optionIndex;
            if (data.axis.y > 0.0f)
            {
                // The oldIndex test forces at least one step even when the current row is active,
                // so the selection always leaves the current row.
                while (!SettingsButtons[optionIndex].IsActive || oldIndex == optionIndex)
                {
                    optionIndex--;
                    if (optionIndex < 0)
                    {
                        optionIndex = SettingsButtons.Length - 1;
                    }
                }
                GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.MenuUp });
            }
            else if (data.axis.y < 0.0f)
            {
                while (!SettingsButtons[optionIndex].IsActive || oldIndex == optionIndex)
                {
                    optionIndex++;
                    if (optionIndex > SettingsButtons.Length - 1)
                    {
                        optionIndex = 0;
                    }
                }
                GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.MenuDown });

            }

            UpdateHighlight();
        }

        /// <summary>
        /// Lets the focused row step its own option, then rebuilds the rows that depend on that
        /// row's new value.
        /// </summary>
        public void MoveSelectorHorizontal(InputData data)
        {
            SettingsButtons[optionIndex].MoveController(data);
            GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Toggle });
            if (SettingsButtons[optionIndex].settingsType == CompetitionSettings.TEAMS_TOTAL)
            {
                // The cascade runs in dependency order: pools and teams per pool, then playoff
                // places, then qualification.
                RecalculatePoolOptions();
                RecalculatePlayoffPlacesOptions();
                RecalculatePlayoffQualificationOptions();
                RecalculateTeamsCategoryOptions();

                if (CustomCupViewController.CompetitionFormat == CompData.FormatType.PLAYOFFS)
                {
                    // playoff format only allow one play off option that same as Team Total
                    CustomCupSettingsButton playoffPlaces = GetSettingsButtonByType(CustomCupSettingsViewController.CompetitionSettings.PLAY_OFF_PLACES);
                    // Copies the team total's EnumID and label, so playoff places match it; for
                    // example, a total of 8 gives one playoff places option of 8.
                    CustomCupSettingsData settingsData = new CustomCupSettingsData();
                    settingsData.EnumID = SettingsButtons[optionIndex].GetCurrentData().EnumID;
                    settingsData.LocalizationID = SettingsButtons[optionIndex].GetCurrentData().LocalizationID;
                    playoffPlaces.ClearStringList();
                    playoffPlaces.AddString(settingsData);
                }
                UpdateText();
            }
            else if (SettingsButtons[optionIndex].settingsType == CustomCupSettingsViewController.CompetitionSettings.NUMBER_OF_POOLS)
            {
                // Teams per pool, playoff places and qualification all depend on the pool count,
                // so all three are rebuilt.
                RecalculateTeamsPerPoolOptions();
                RecalculatePlayoffPlacesOptions();
                RecalculatePlayoffQualificationOptions();
                UpdateText();
            }
            else if (SettingsButtons[optionIndex].settingsType == CustomCupSettingsViewController.CompetitionSettings.PLAY_OFFS)
            {
                // Enables the playoff rows only when the playoffs-on option is selected;
                // qualification is changed only in tournaments, where it is a visible row.
                bool playoff = GetSettingsButtonByType(CustomCupSettingsViewController.CompetitionSettings.PLAY_OFFS).GetCurrentData().EnumID == (int)CustomCupSettingsViewController.PLAY_OFFS.CUSTOM_CUP_PLAYOFFS_0;
                GetSettingsButtonByType(CustomCupSettingsViewController.CompetitionSettings.PLAY_OFF_PLACES).SetEnabled(playoff);
                GetSettingsButtonByType(CustomCupSettingsViewController.CompetitionSettings.PLAY_OFF_TIE_BREAK).SetEnabled(playoff);
                if (CustomCupViewController.CompetitionFormat == CompData.FormatType.TOURNAMENT)
                {
                    GetSettingsButtonByType(CustomCupSettingsViewController.CompetitionSettings.PLAY_OFF_QUALIFY).SetEnabled(playoff);
                }
                // Restacks because the set of enabled rows may have changed; the labels are not
                // refreshed in this branch.
                RealignButtons();
            }
            else if (SettingsButtons[optionIndex].settingsType == CustomCupSettingsViewController.CompetitionSettings.PLAY_OFF_PLACES)
            {
                // Qualification choices depend on the number of places compared with the pool
                // count.
                RecalculatePlayoffQualificationOptions();
                UpdateText();
            }
        }

        /// <summary>
        /// Only for tournaments: lists each pool count from 2 up that divides the team total evenly
        /// and fits the data manager's limits, then rebuilds teams per pool; for example, 12 teams
        /// gives 2, 3, 4 and 6 when the limits allow them.
        /// </summary>
        private void RecalculatePoolOptions()
        {
            CompetitionDataManager dataManager = CompetitionDataManager.GetInstance();
            int maxPool = int.MaxValue;
            int maxNumberTeam = int.MaxValue;

            // Without a data manager, both limits stay at int.MaxValue, so only the divisibility
            // test filters.
            if (dataManager != null)
            {
                maxPool = dataManager.MaxNumberOfPools;
                maxNumberTeam = dataManager.MaxNumberOfTeamPerPool;
            }
            if (CustomCupViewController.CompetitionFormat == CompData.FormatType.TOURNAMENT)
            {
                CustomCupSettingsButton button = GetSettingsButtonByType(CustomCupSettingsViewController.CompetitionSettings.NUMBER_OF_POOLS);
                button.ClearStringList();
                int totalTeam = GetTotalTeamCount();

                // pool must have at least 2 team and number of pools cannot be more than half total teams
                for (int numPools = MIN_NUMBER_OF_POOLS; numPools < totalTeam; numPools++)
                {
                    // A divisor smaller than the total is at most half of it, so every pool ends
                    // up with at least 2 teams.
                    if (totalTeam % numPools == 0 && totalTeam / numPools <= maxNumberTeam && numPools <= maxPool)
                    {
                        CustomCupSettingsData data = new CustomCupSettingsData();
                        data.EnumID = numPools;
                        data.LocalizationID = numPools.ToString();
                        //  Add to String list
                        button.AddString(data);
                    }
                }

                RecalculateTeamsPerPoolOptions();
            }
        }

        /// <summary>
        /// Returns the EnumID of the selected team total, or 0 if the row or its current option is
        /// missing.
        /// </summary>
        private int GetTotalTeamCount()
        {
            int teamTotal = 0;
            CustomCupSettingsButton totalTeamButton = GetSettingsButtonByType(CustomCupSettingsViewController.CompetitionSettings.TEAMS_TOTAL);

            if (totalTeamButton != null)
            {
                CustomCupSettingsData data = totalTeamButton.GetCurrentData();
                if (data != null)
                {
                    teamTotal = data.EnumID;
                }
            }

            return teamTotal;
        }

        /// <summary>
        /// Returns 1 for any format other than tournament, and also when the pools row or its
        /// option is missing.
        /// </summary>
        private int GetNumberOfPools()
        {
            int numPool = 1;
            if (CustomCupViewController.CompetitionFormat == CompData.FormatType.TOURNAMENT)
            {
                CustomCupSettingsButton numPoolButton = GetSettingsButtonByType(CustomCupSettingsViewController.CompetitionSettings.NUMBER_OF_POOLS);
                if (numPoolButton != null)
                {
                    CustomCupSettingsData data = numPoolButton.GetCurrentData();
                    if (data != null)
                    {
                        numPool = data.EnumID;
                    }
                }
            }
            return numPool;
        }

        /// <summary>
        /// In a tournament, the total is divided by the pool count with integer division; the pool
        /// options are exact divisors, so nothing is lost. The zero check guards the division.
        /// </summary>
        private int GetTeamsPerPool()
        {
            int totalTeam = GetTotalTeamCount();
            int numberOfPools = GetNumberOfPools();

            if (CustomCupViewController.CompetitionFormat != CompData.FormatType.TOURNAMENT)
            {
                return totalTeam;
            }
            if (numberOfPools > 0)
            {
                return totalTeam / numberOfPools;
            }
            return 0;
        }

        /// <summary>
        /// Different type of competition would have different options.
        /// </summary>
        private void RecalculatePlayoffQualificationOptions()
        {
            // Starts from all three qualification types and removes the ones that cannot apply to
            // the current places and pool count.
            if (CustomCupViewController.CompetitionFormat == CompData.FormatType.TOURNAMENT)
            {
                int poolCount = GetNumberOfPools();
                // If the places row is missing or empty, one playoff place is assumed.
                int playoffPlaces = 1;
                CustomCupSettingsButton playoffPlacesButton = GetSettingsButtonByType(CustomCupSettingsViewController.CompetitionSettings.PLAY_OFF_PLACES);
                if (playoffPlacesButton != null)
                {
                    CustomCupSettingsData data = playoffPlacesButton.GetCurrentData();
                    if (data != null)
                    {
                        playoffPlaces = data.EnumID;
                    }
                }

                List<CustomCupSettingsViewController.PLAY_OFF_QUALIFY> playOffQualify = new List<PLAY_OFF_QUALIFY>();
                for (int lp = 0; lp < (int)CustomCupSettingsViewController.PLAY_OFF_QUALIFY.MAX; ++lp)
                {
                    playOffQualify.Add((CustomCupSettingsViewController.PLAY_OFF_QUALIFY)lp);
                }

                // One place per pool leaves only QUALIFICATION_0; for example, 4 places with 4
                // pools.
                if (playoffPlaces == poolCount)
                {
                    playOffQualify.Remove(CustomCupSettingsViewController.PLAY_OFF_QUALIFY.CUSTOM_CUP_PLAYOFF_QUALIFICATION_1);
                    playOffQualify.Remove(CustomCupSettingsViewController.PLAY_OFF_QUALIFY.CUSTOM_CUP_PLAYOFF_QUALIFICATION_2);
                }
                else if (playoffPlaces > poolCount)
                {
                    playOffQualify.Remove(CustomCupSettingsViewController.PLAY_OFF_QUALIFY.CUSTOM_CUP_PLAYOFF_QUALIFICATION_0);

                    
                    // With more places than pools, QUALIFICATION_1 stays only when places are
                    // exactly twice the pools; for example, 4 pools with 8 places keeps 1 and 2,
                    // while 4 pools with 6 places keeps only 2.
                    if (poolCount * 2 != playoffPlaces)
                    {
                        playOffQualify.Remove(CustomCupSettingsViewController.PLAY_OFF_QUALIFY.CUSTOM_CUP_PLAYOFF_QUALIFICATION_1);
                    }
                }

                CustomCupSettingsButton qualifyButton = GetSettingsButtonByType(CompetitionSettings.PLAY_OFF_QUALIFY);
                // The list is rebuilt from scratch; fewer places than pools keeps all three types.
                qualifyButton.ClearStringList();

                foreach (CustomCupSettingsViewController.PLAY_OFF_QUALIFY entry in playOffQualify)
                {
                    CustomCupSettingsData data = new CustomCupSettingsData();
                    data.LocalizationID = "STR_" + entry.ToString();
                    data.EnumID = (int)entry;
                    qualifyButton.AddString(data);
                }
            }
        }

        /// <summary>
        /// Called after a team total or format change, but it has no body, so the single team
        /// category option is left as it is.
        /// </summary>
        private void RecalculateTeamsCategoryOptions()
        {
        }

        /// <summary>
        /// Builds the playoff places options from the team total and pool count; each threshold
        /// adds one value. For example, a 12-team tournament with 3 pools gives 4 and 6, and a
        /// 16-team league gives 2, 4, 6 and 8.
        /// </summary>
        private void RecalculatePlayoffPlacesOptions()
        {
            bool isLeague = CustomCupViewController.CompetitionFormat == CompData.FormatType.LEAGUE;
            int totalTeams = GetTotalTeamCount();
            int poolCount = GetNumberOfPools();

            // change option when user move around the team total
            CustomCupSettingsButton button = GetSettingsButtonByType(CustomCupSettingsViewController.CompetitionSettings.PLAY_OFF_PLACES);
            button.ClearStringList();

            // A league counts as one pool, so the isLeague test is what offers it 2 places.
            if (poolCount == 2 || isLeague)
            {
                CustomCupSettingsData newSettingData = new CustomCupSettingsData();
                newSettingData.EnumID = 2;
                newSettingData.LocalizationID = 2.ToString();
                button.AddString(newSettingData);
            }

            // In the playoffs format with fewer than 8 teams, no test passes and the list stays
            // empty; MoveSelectorHorizontal replaces it with the team total when the total
            // changes.
            if (totalTeams >= 8 && poolCount <= 4)
            {
                CustomCupSettingsData newSettingData = new CustomCupSettingsData();
                newSettingData.EnumID = 4;
                newSettingData.LocalizationID = 4.ToString();
                button.AddString(newSettingData);
            }

            if (totalTeams >= 12 && poolCount <= 6)
            {
                CustomCupSettingsData newSettingData = new CustomCupSettingsData();
                newSettingData.EnumID = 6;
                newSettingData.LocalizationID = 6.ToString();
                button.AddString(newSettingData);
            }

            if (totalTeams >= LEAGUE_MAX_NUMBER_OF_TEAM && poolCount <= 8)
            {
                CustomCupSettingsData newSettingData = new CustomCupSettingsData();
                newSettingData.EnumID = 8;
                newSettingData.LocalizationID = 8.ToString();
                button.AddString(newSettingData);
            }

            if (totalTeams >= 32 && poolCount <= LEAGUE_MAX_NUMBER_OF_TEAM)
            {
                CustomCupSettingsData newSettingData = new CustomCupSettingsData();
                newSettingData.EnumID = LEAGUE_MAX_NUMBER_OF_TEAM;
                newSettingData.LocalizationID = LEAGUE_MAX_NUMBER_OF_TEAM.ToString();
                button.AddString(newSettingData);
            }
        }

        /// <summary>
        /// Selects the first option of every row and removes focus from all of them; UpdateMode
        /// calls it before rebuilding the dependent lists.
        /// </summary>
        public void ResetAllIndexes()
        {
            for (int i = 0; i < SettingsButtons.Length; i++)
            {
                SettingsButtons[i].CurrentIndex = 0;
            }

            for (int i = 0; i < SettingsButtons.Length; i++)
            {
                SettingsButtons[i].GetComponent<Button>().InFocus = false;
            }
        }

        /// <summary>
        /// With true, every row is first set in focus, and UpdateHighlight then leaves only the
        /// selected row highlighted; with false, no row is highlighted.
        /// </summary>
        public void EnableAllHighlights(bool enabled)
        {
            for (int i = 0; i < SettingsButtons.Length; i++)
            {
                SettingsButtons[i].GetComponent<Button>().InFocus = enabled;
            }

            if (enabled)
            {
                UpdateHighlight();
            }
        }
    }
}
