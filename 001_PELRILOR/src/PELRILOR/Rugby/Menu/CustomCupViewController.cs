/*
 * Drives the custom cup setup screen, which holds three sub-panels (format, logo and settings),
 * each with its own view controller fetched in Init. Pressing A on a panel enters an edit mode
 * tracked by one of three flags. While a flag is set, the raycast widget selector is off and B or
 * Start ends editing; otherwise B asks for confirmation before returning to the main screen. Start
 * writes the settings, format, name, logo and logo colour into the competition data, then moves on
 * to pool selection. Name-change and settings-update events keep the title label, the season name
 * and the settings panel in step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Audio;

namespace PELRILOR.Rugby.Menu
{
    public class CustomCupViewController : ViewController
    {
        public GameObject FormatPanel;
        public GameObject LogoPanel;
        public GameObject SettingsPanel;
        public UISprite Format;
        public UISprite Logo;
        public UISprite TitleLogo;
        public UILabel CompetitionName;

        public GameObject PoolSelectionPrefab;

        private enum CompetitionSettings
        {
            FORMAT,
            TEAMS_TOTAL,
            POOLS,
            TEAMS_PER_POOL,
            TEAMS_CATEGORY,
            ROUND_ROBIN,
            PLAY_OFFS,
            PLAY_OFF_PLACES,
            PLAY_OFF_QUALIFY,
            PLAY_OFF_LEGS,
            PLAY_OFF_TIE_BREAK
        };

        private CustomCupFormatViewController formatViewController;
        private CustomCupLogoViewController logoViewController;
        private CustomCupSettingsViewController settingsViewController;

        /// <summary>
        /// Edit-mode flags. Each is set by its matching Enter handler, and all three are cleared
        /// together by OnBButton or OnStartButton; while editingSettings is set, directional input
        /// goes to the settings panel instead of widget selection.
        /// </summary>
        private bool editingSettings;
        private bool editingLogo;
        private bool editingFormat;

        /// <summary>
        /// Static and public, so it is shared by every instance and can be changed from outside;
        /// this class only reads it, in UpdateFormat and SaveTournamentSettings.
        /// </summary>
        public static CompetitionData.FormatType CompetitionFormat = CompetitionData.FormatType.TOURNAMENT;

        /// <summary>
        /// Listeners are added here and removed in OnDestroy; UpdateFormat relies on
        /// settingsViewController, which is only assigned in Init.
        /// </summary>
        public void Start()
        {
            GameEventManager.Instance.AddEventListener<CustomCupSettingsUpdate>(UpdateFormat);
            GameEventManager.Instance.AddEventListener<CustomCupNameChanged>(UpdateCompetitionName);
        }

        public void OnDestroy()
        {
            // Skips unsubscribing when the event manager no longer exists.
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.RemoveEventListener<CustomCupSettingsUpdate>(UpdateFormat);
                GameEventManager.Instance.RemoveEventListener<CustomCupNameChanged>(UpdateCompetitionName);
            }
        }

        public override IEnumerator Init()
        {
            //register button functions
            Widget overlayStack = GetComponent<Widget>();
            Widget formatPanel = FormatPanel.GetComponent<Widget>();
            Widget settingsPanel = SettingsPanel.GetComponent<Widget>();
            Widget logoPanel = LogoPanel.GetComponent<Widget>();
            WidgetPanel widgetPanel = GetComponent<WidgetPanel>();

            // A on each sub-panel enters that panel's edit mode, while B, Start and directional
            // input are handled at screen level so they work whichever panel is selected.
            formatPanel.RegisterAction(InputType.aButton, OnFormatEnter);
            settingsPanel.RegisterAction(InputType.aButton, OnSettingsEnter);
            logoPanel.RegisterAction(InputType.aButton, OnLogoEnter);
            overlayStack.RegisterAction(InputType.bButton, OnBButton);
            overlayStack.RegisterAction(InputType.startButton, OnStartButton);
            // Both the d-pad and the first analog stick go through OnDPad, which chooses between
            // the settings panel and widget selection.
            overlayStack.RegisterAction(InputType.dPad, OnDPad);
            overlayStack.RegisterAction(InputType.analogStickOne, OnDPad);

            widgetPanel.RegisterAction(InputType.dPad, widgetPanel.SelectClosestWidget);

            // The sub-panel controllers live on the same objects as the panel widgets.
            formatViewController = formatPanel.GetComponent<CustomCupFormatViewController>();
            settingsViewController = settingsPanel.GetComponent<CustomCupSettingsViewController>();
            logoViewController = logoPanel.GetComponent<CustomCupLogoViewController>();

            // Starts with all settings highlights off, matching the not-editing state.
            EnableSettingsHighLight(false);

            yield break;
        }

        private void OnDPad(InputData data)
        {
            if (editingSettings)
            {
                settingsViewController.OnDPAD(data);
            }
            else
            {
                WidgetPanel widgetPanel = GetComponent<WidgetPanel>();
                widgetPanel.SelectClosestWidget(data);
            }
        }

        private void OnStartButton(InputData data)
        {
            //Exit any edit mode
            if (editingFormat || editingLogo || editingSettings)
            {
                // Leaves every edit mode the way OnBButton does, but without forwarding the press
                // to the settings panel or playing the back sound.
                if (settingsViewController != null)
                {
                    settingsViewController.IsActive = false;
                    EnableSettingsHighLight(false);
                    editingSettings = false;

                    WidgetPanel tempWidgetPanel = GetComponent<WidgetPanel>();
                    if (tempWidgetPanel != null)
                    {
                        tempWidgetPanel.UseRayCastWidgetSelector = true;
                    }
                }

                if (formatViewController != null)
                {
                    formatViewController.IsActive = false;
                    editingFormat = false;
                }

                if (logoViewController != null)
                {
                    logoViewController.IsActive = false;
                    editingLogo = false;
                }
            }

            // Runs whether or not an edit mode was open.
            SaveTournamentSettings();

            //make sure the unused list is actually unused
            CompetitionDataManager compDataManager = CompetitionDataManager.GetInstance();
            if (compDataManager != null)
            {
                // Rebuilds the unused team list from the category stored in the competition data,
                // which SaveTournamentSettings has just replaced.
                compDataManager.CreateUnusedTeamList(compDataManager.GetData().teamCategory);
            }

            GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
            // The push runs as a coroutine on the overlay stack, so the transition to pool
            // selection continues on that object rather than on this controller.
            WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.PoolSelect));
        }

        private void OnFormatEnter(InputData data)
        {
            // A second A press on the same panel counts as done editing and goes through
            // OnBButton.
            if (!editingFormat)
            {
                editingFormat = true;
                GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });

                WidgetPanel widgetPanel = GetComponent<WidgetPanel>();
                if (widgetPanel != null)
                {
                    // Turned off while editing; it is turned back on only inside the settings
                    // branch of OnBButton or OnStartButton, which needs settingsViewController to
                    // have been found in Init.
                    widgetPanel.UseRayCastWidgetSelector = false;
                }

                if (formatViewController != null)
                {
                    formatViewController.IsActive = true;
                }
            }
            else
            {
                OnBButton(data); //done editing
            }
        }

        private void OnLogoEnter(InputData data)
        {
            if (!editingLogo)
            {
                editingLogo = true;
                GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });

                WidgetPanel widgetPanel = GetComponent<WidgetPanel>();
                if (widgetPanel != null)
                {
                    widgetPanel.UseRayCastWidgetSelector = false;
                }

                if (logoViewController != null)
                {
                    logoViewController.IsActive = true;
                }
            }
            else
            {
                OnBButton(data); //done editing
            }
        }

        private void OnSettingsEnter(InputData data)
        {
            if (!editingSettings)
            {
                
                editingSettings = true;
                GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });

                WidgetPanel widgetPanel = GetComponent<WidgetPanel>();
                if (widgetPanel != null)
                {
                    widgetPanel.UseRayCastWidgetSelector = false;
                }

                if (settingsViewController != null)
                {
                    settingsViewController.IsActive = true;
                }

                EnableSettingsHighLight(true);
            }
            else
            {
                // In settings edit mode, A on the name button edits the name; on any other
                // button it ends editing.
                if(settingsViewController.GetCurrentlySelectedButtonType() == CustomCupSettingsViewController.CompetitionSettings.NAME)
                {
                    settingsViewController.OnAButton(data);
                }
                else//done editing
                {
                    OnBButton(data);
                }
            }
        }

        public void OnBButton(InputData data)
        {
            // Every open edit mode is closed, not just the one that was entered: each controller
            // is deactivated and all three flags are cleared.
            if (editingFormat || editingLogo || editingSettings)
            {
                GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Back });

                if (settingsViewController != null)
                {
                    // The settings panel receives the B press before it is deactivated.
                    settingsViewController.OnBButton(data);
                    settingsViewController.IsActive = false;
                    EnableSettingsHighLight(false);
                    editingSettings = false;

                    WidgetPanel tempWidgetPanel = GetComponent<WidgetPanel>();
                    if (tempWidgetPanel != null)
                    {
                        tempWidgetPanel.UseRayCastWidgetSelector = true;
                    }
                }

                if (formatViewController != null)
                {
                    formatViewController.IsActive = false;
                    editingFormat = false;
                }

                if (logoViewController != null)
                {
                    logoViewController.IsActive = false;
                    editingLogo = false;
                }
            }
            else
            {
                // Outside edit mode, B opens a confirmation pop-up in which A runs OnConfirmLeave
                // and B just closes the pop-up.
                List<CallOutButtonData> data2 = new List<CallOutButtonData>();
                data2.Add(new CallOutButtonData { ButtonText = "STR_YES", InputButton = InputType.aButton, ButtonCallback = OnConfirmLeave });
                data2.Add(new CallOutButtonData { ButtonText = "STR_NO", InputButton = InputType.bButton, ButtonCallback = GenericPopUpViewController.CloseWindow });
                GameEventManager.Instance.FireEvent<UISFXEvent>(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Back });
                GenericPopUpViewController.ShowNewPopUp(data2, GenericPopUpViewController.ButtonAlignment.Vertical, "STR_POPUP_QUITFRIENDLYMATCHCONFIRM", null, true);
            }
        }

        private void OnConfirmLeave(InputData obj)
        {
            GenericPopUpViewController.CloseWindow(obj);
            // The main screen is pushed before this screen is popped from the overlay stack.
            WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.Main));
            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.CustomCup);
        }

        public void UpdateCompetitionName(CustomCupNameChanged eventData)
        {
            // Both the label and the season name are updated; SaveTournamentSettings later takes
            // the competition name from this label.
            CompetitionName.text = eventData.Name;

            SeasonDataManager seasonDataManager = SeasonDataManager.GetInstance();
            seasonDataManager.GetSeasonData().Name = eventData.Name;
        }

        public void UpdateFormat(CustomCupSettingsUpdate eventData)
        {
            // The event payload is not read; the mode comes from the static CompetitionFormat.
            settingsViewController.UpdateMode(CompetitionFormat);
        }

        private void SaveTournamentSettings()
        {
            CompetitionDataManager compDataManager = CompetitionDataManager.GetInstance();
            if (compDataManager != null)
            {
                // The fetched data only serves as a null check; the object saved is the one built
                // by the settings panel, overlaid with the format, name and logo values below.
                CompetitionData currentData = compDataManager.GetData();
                if (currentData != null)
                {
                    currentData = settingsViewController.GetCompetitionSetting();
                    currentData.format = CompetitionFormat;
                    currentData.name = CompetitionName.text;
                    currentData.ColourIndex = logoViewController.ColourIndex;
                    // ColourIndex selects the LogoColors entry whose red, green and blue parts are
                    // stored next to the index, so it must be a valid index into that list.
                    currentData.ColourRed = logoViewController.LogoColors[logoViewController.ColourIndex].r;
                    currentData.ColourGreen = logoViewController.LogoColors[logoViewController.ColourIndex].g;
                    currentData.ColourBlue = logoViewController.LogoColors[logoViewController.ColourIndex].b;
                    currentData.logo = logoViewController.GetLogoName();
                    compDataManager.SaveData(currentData);
                }
            }
        }

        private void EnableSettingsHighLight(bool enabled)
        {
            if (settingsViewController != null)
            {
                settingsViewController.EnableAllHighlights(enabled);
            }
        }

        public override IEnumerator OnEnter(ScreenTransitionData transitionData)
        {
            // Only panels of type SCREEN are activated here.
            if (panelType == PanelType.SCREEN)
            {
                gameObject.SetActive(true);
            }

            CompetitionDataManager compDataManager = CompetitionDataManager.GetInstance();
            if (compDataManager != null)
            {
                // Teams are reset before the base transition runs, each time the screen is
                // entered.
                compDataManager.ResetTeams();
            }

            yield return StartCoroutine(base.OnEnter(transitionData));

            // Waits one extra frame after the base transition finishes.
            yield return null;
        }
    }
}
