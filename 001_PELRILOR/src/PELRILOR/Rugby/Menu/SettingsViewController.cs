/*
 * Runs the settings screen, which has a top level where focus moves between four panels (visual,
 * audio, camera and gameplay) and an editing mode for each panel, tracked in settingsMode.
 * Pressing A on a panel enters its mode and reroutes d-pad and stick input from panel focus to
 * OnDPAD, which throttles and quantizes the input before passing it to the active panel. Pressing
 * B leaves the mode or, from the top level, saves and closes the screen. LoadSettings copies
 * GameOptions into the panels during Init, and SaveSettingsData copies them back and then saves
 * the profile, waiting on storage and save flags. transitionOutStarted stops B and Y from starting
 * more than one exit.
 */
namespace PELRILOR.Rugby.Menu
{
    using PELRILOR.Rugby.Audio;
    using PELRILOR.Rugby.GameEvents;
    using System.Collections;
    using UnityEngine;

    public class SettingsViewController : ViewController
    {
        /// <summary>
        /// Stick deflection below this size counts as zero when OnDPAD quantizes the axis to -1, 0
        /// or 1.
        /// </summary>
        private const float AXIS_THRESHOLD = 0.2f;
        /// <summary>
        /// Seconds since input was last passed to a panel. Update grows it, and OnDPAD compares it
        /// with WidgetPanel's tap and hold scroll times.
        /// </summary>
        private float inputDelayTimer;

        public SettingsVisualViewController VisualSettingsPanel;
        public SettingsAudioViewController AudioSettingsPanel;
        public SettingsCameraViewController CameraSettingsPanel;
        public SettingsGamePlayViewController GameplaySettingsPanel;

        private SettingsMode settingsMode;
        private WidgetPanel widgetPanel;

        /// <summary>
        /// Set once a save-and-exit or a push to Credits has started, so further B or Y presses are
        /// ignored until OnEnter clears it.
        /// </summary>
        private bool transitionOutStarted;

        public enum SettingsMode
        {
            SelectingSettings = 0,
            ModifyingVisualSettings,
            ModifyingAudioSettings,
            ModifyingCameraSettings,
            ModifyingGamePlaySettings
        }

        /// <summary>
        /// widgetPanel must be assigned before EnableCustomDPADInput runs, because that method
        /// registers on the same field. Settings are loaded only here, so the panels show the
        /// options as they were at initialization; OnEnter does not reload them.
        /// </summary>
        public override IEnumerator Init()
        {
            var visualSettingsWidget = VisualSettingsPanel.GetComponent<Widget>();
            var audioSettingsWidget = AudioSettingsPanel.GetComponent<Widget>();
            var cameraSettingsWidget = CameraSettingsPanel.GetComponent<Widget>();
            var gameplaySettingsWidget = GameplaySettingsPanel.GetComponent<Widget>();
            widgetPanel = GetComponent<WidgetPanel>();

            visualSettingsWidget.RegisterAction(InputType.aButton, OnVisualSettingsSelect);
            audioSettingsWidget.RegisterAction(InputType.aButton, OnAudioSettingsSelect);
            cameraSettingsWidget.RegisterAction(InputType.aButton, OnCameraSettingsSelect);
            gameplaySettingsWidget.RegisterAction(InputType.aButton, OnGamePlaySettingsSelect);
            widgetPanel.RegisterAction(InputType.bButton, OnBButton);
            widgetPanel.RegisterAction(InputType.yButton, OnYButton);

            transitionOutStarted = false;
            EnableCustomDPADInput(false);

            LoadSettings();
            yield return null;
        }

        /// <summary>
        /// Reads every panel back into the GameManager's options, creating a new GameOptions if
        /// none exist, hands them to the GameManager and writes the user settings for the current
        /// user name. It then lets a removed storage device be reselected. Only if storage is
        /// available after that does it save the profile and wait until both the save-done flag and
        /// the I/O-error-handled flag are set. Without a GameManager nothing happens.
        /// </summary>
        private IEnumerator SaveSettingsData()
        {
            GameManager gameManager = GameManager.GetInstance();
            if (gameManager != null)
            {
                GameOptions gameOpts = gameManager.GetGameOptions();
                if (gameOpts == null)
                {
                    gameOpts = new GameOptions();
                }

                gameOpts.CommentaryVolume = AudioSettingsPanel.GetValue(SettingsAudioViewController.AudioSettings.COMMENTARY);
                gameOpts.SFXVolume = AudioSettingsPanel.GetValue(SettingsAudioViewController.AudioSettings.SFX);
                gameOpts.MusicVolume = AudioSettingsPanel.GetValue(SettingsAudioViewController.AudioSettings.MUSIC);
                gameOpts.OffsideMarkersEnabled = VisualSettingsPanel.GetValue(SettingsVisualViewController.VisualSettings.OFFSIDE_MARKER);
                gameOpts.PlayerInfoBarsEnabled = VisualSettingsPanel.GetValue(SettingsVisualViewController.VisualSettings.PLAYER_INFO_BARS);
                gameOpts.ControlHelpPromptsEnabled = VisualSettingsPanel.GetValue(SettingsVisualViewController.VisualSettings.CONTROL_HELP_PROMPTS);
                gameOpts.RadarEnabled = VisualSettingsPanel.GetValue(SettingsVisualViewController.VisualSettings.RADAR);
                
                gameOpts.VibrationEnabled = VisualSettingsPanel.GetValue(SettingsVisualViewController.VisualSettings.VIBRATION);

                gameOpts.KnockOnsEnabled = GameplaySettingsPanel.GetValue(SettingsGamePlayViewController.GameplaySettings.KNOCK_ONS);
                gameOpts.ForwardPassingEnabled = GameplaySettingsPanel.GetValue(SettingsGamePlayViewController.GameplaySettings.FORWARD_PASSING);
                gameOpts.OffsidesEnabled = GameplaySettingsPanel.GetValue(SettingsGamePlayViewController.GameplaySettings.OFFSIDES);
                gameOpts.FatigueEnabled = GameplaySettingsPanel.GetValue(SettingsGamePlayViewController.GameplaySettings.FATIGUE);
                gameOpts.InjuriesEnabled = GameplaySettingsPanel.GetValue(SettingsGamePlayViewController.GameplaySettings.INJURIES);
                gameOpts.UseDirectionalPassing = GameplaySettingsPanel.GetValue(SettingsGamePlayViewController.GameplaySettings.CLASSIC_CONTROLS);

                // Only END_ON is kept as such; any other camera choice is saved as SIDE_ON.
                gameOpts.CurrentCameraSettings = CameraSettingsPanel.GetValue(GameSettings.CameraSettings.END_ON) ? GameSettings.CameraSettings.END_ON : GameSettings.CameraSettings.SIDE_ON; 

                gameManager.SetGameOptions(gameOpts);

                GameDataManager.WriteUserSettingsToDB( FrontEndDataManager.GetInstance().GetUserName() );

                yield return StartCoroutine(CheckForStorageRemoval());
                if (GameDataManager.StorageAvailable)
                {
                    // Cleared before the save so the wait below sees this save finish rather than
                    // an earlier one. It is cleared again afterwards for the next save.
                    FrontEndDataManager.GetInstance().IsDoneSavingProfile = false;
                    yield return StartCoroutine(GameDataManager.SaveProfile());

                    while(!FrontEndDataManager.GetInstance().IsDoneSavingProfile)
                    {
                        yield return null;
                    }

                    // Holds the coroutine until any I/O error from the save has been handled, so
                    // SaveAndExit does not go on to pop the screen before then.
                    while(!FrontEndDataManager.GetInstance().IOErrorHandled)
                    {
                        yield return null;
                    }

                    FrontEndDataManager.GetInstance().IsDoneSavingProfile = false;
                }
            }
        }

        /// <summary>
        /// If the screen is entered again while a panel was still being edited, it first drops back
        /// to the top level, the same reset that OnBButton performs. The base transition runs on
        /// the overlay stack's coroutine host. transitionOutStarted is cleared only after that
        /// transition completes, so returning from Credits re-enables B and Y.
        /// </summary>
        public override IEnumerator OnEnter(ScreenTransitionData transitionData)
        {
            if (settingsMode != SettingsMode.SelectingSettings)
            {
                settingsMode = SettingsMode.SelectingSettings;
                EnableCustomDPADInput(false);
                // reset the bars
                AudioSettingsPanel.SetActive(false);
                CameraSettingsPanel.SetActive(false);
                VisualSettingsPanel.SetActive(false);
                GameplaySettingsPanel.SetActive(false);

                GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Back });
            }

            yield return WidgetOverlayStack.GetInstance().StartCoroutine(base.OnEnter(transitionData));
            this.transitionOutStarted = false;
        }

        /// <summary>
        /// Does nothing if there is no GameManager or it has no options yet, which leaves the
        /// panels at their scene defaults.
        /// </summary>
        public void LoadSettings()
        {
            GameManager gameManager = GameManager.GetInstance();
            if (gameManager != null)
            {
                GameOptions gameOpts = gameManager.GetGameOptions();

                if (gameOpts != null)
                {
                    AudioSettingsPanel.SetValue(SettingsAudioViewController.AudioSettings.COMMENTARY, gameOpts.CommentaryVolume);
                    AudioSettingsPanel.SetValue(SettingsAudioViewController.AudioSettings.SFX, gameOpts.SFXVolume);
                    AudioSettingsPanel.SetValue(SettingsAudioViewController.AudioSettings.MUSIC, gameOpts.MusicVolume);
                    VisualSettingsPanel.SetValue(SettingsVisualViewController.VisualSettings.OFFSIDE_MARKER, gameOpts.OffsideMarkersEnabled);
                    VisualSettingsPanel.SetValue(SettingsVisualViewController.VisualSettings.PLAYER_INFO_BARS, gameOpts.PlayerInfoBarsEnabled);
                    VisualSettingsPanel.SetValue(SettingsVisualViewController.VisualSettings.CONTROL_HELP_PROMPTS, gameOpts.ControlHelpPromptsEnabled);
                    VisualSettingsPanel.SetValue(SettingsVisualViewController.VisualSettings.RADAR, gameOpts.RadarEnabled);
                    VisualSettingsPanel.SetValue(SettingsVisualViewController.VisualSettings.VIBRATION, gameOpts.VibrationEnabled);
                    GameplaySettingsPanel.SetValue(SettingsGamePlayViewController.GameplaySettings.KNOCK_ONS, gameOpts.KnockOnsEnabled);
                    GameplaySettingsPanel.SetValue(SettingsGamePlayViewController.GameplaySettings.FORWARD_PASSING, gameOpts.ForwardPassingEnabled);
                    GameplaySettingsPanel.SetValue(SettingsGamePlayViewController.GameplaySettings.OFFSIDES, gameOpts.OffsidesEnabled);
                    GameplaySettingsPanel.SetValue(SettingsGamePlayViewController.GameplaySettings.FATIGUE, gameOpts.FatigueEnabled);
                    GameplaySettingsPanel.SetValue(SettingsGamePlayViewController.GameplaySettings.INJURIES, gameOpts.InjuriesEnabled);
                    GameplaySettingsPanel.SetValue(SettingsGamePlayViewController.GameplaySettings.CLASSIC_CONTROLS, gameOpts.UseDirectionalPassing);
                    // Mirrors the save: anything other than END_ON is shown as SIDE_ON.
                    CameraSettingsPanel.SetValue(gameOpts.CurrentCameraSettings == GameSettings.CameraSettings.END_ON ? GameSettings.CameraSettings.END_ON : GameSettings.CameraSettings.SIDE_ON );
                }
            }
        }

        /// <summary>
        /// The first A press at the top level opens this panel for editing. A further A press while
        /// any mode is active closes this panel and goes through OnBButton, which returns to the
        /// top level and hides all panels.
        /// </summary>
        public void OnVisualSettingsSelect(InputData data)
        {
            if (settingsMode == SettingsMode.SelectingSettings)
            {
                settingsMode = SettingsMode.ModifyingVisualSettings;
                VisualSettingsPanel.SetActive(true);
                EnableCustomDPADInput(true);
                GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Accept });
            }
            else
            {
                VisualSettingsPanel.SetActive(false);
                OnBButton(data);
            }
            
        }

        public void OnAudioSettingsSelect(InputData data)
        {
            if (settingsMode == SettingsMode.SelectingSettings)
            {
                settingsMode = SettingsMode.ModifyingAudioSettings;
                AudioSettingsPanel.SetActive(true);
                EnableCustomDPADInput(true);
                GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Accept });
            }
            else
            {
                AudioSettingsPanel.SetActive(false);
                OnBButton(data);
            }
        }

        public void OnCameraSettingsSelect(InputData data)
        {
            if (settingsMode == SettingsMode.SelectingSettings)
            {
                settingsMode = SettingsMode.ModifyingCameraSettings;
                CameraSettingsPanel.SetActive(true);
                EnableCustomDPADInput(true);
                GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Accept });
            }
            else
            {
                CameraSettingsPanel.SetActive(false);
                OnBButton(data);
            }
        }

        /// <summary>
        /// Follows the same flow as the other select handlers, except that input is rerouted before
        /// the panel is shown.
        /// </summary>
        public void OnGamePlaySettingsSelect(InputData data)
        {
            if (settingsMode == SettingsMode.SelectingSettings)
            {
                settingsMode = SettingsMode.ModifyingGamePlaySettings;
                EnableCustomDPADInput(true);
                GameplaySettingsPanel.SetActive(true);
                GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Accept });
            }
            else
            {
                GameplaySettingsPanel.SetActive(false);
                OnBButton(data);
            }
        }

        /// <summary>
        /// Works in two stages. Inside a panel it returns to the top level and restores focus
        /// navigation; at the top level it starts SaveAndExit once.
        /// </summary>
        public void OnBButton(InputData data)
        {
            if (settingsMode != SettingsMode.SelectingSettings)
            {
                settingsMode = SettingsMode.SelectingSettings;
                EnableCustomDPADInput(false);
                // reset the bars
                AudioSettingsPanel.SetActive(false);
                CameraSettingsPanel.SetActive(false);
                VisualSettingsPanel.SetActive(false);
                GameplaySettingsPanel.SetActive(false);

                GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Back });
            }
            else if (!this.transitionOutStarted)
            {
                this.transitionOutStarted = true;
                StartCoroutine(SaveAndExit());
                
            }
        }

        /// <summary>
        /// Pushes the Credits screen onto the overlay stack and blocks B and Y until this screen is
        /// entered again.
        /// </summary>
        public void OnYButton(InputData data)
        {
            if (!this.transitionOutStarted)
            {
                GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Accept });
                WidgetOverlayStack.GetInstance().StartCoroutine( WidgetOverlayStack.GetInstance().PushPanel( RUGBY_SCREENS.Credits, null));
                this.transitionOutStarted = true;
            }
        }

        /// <summary>
        /// The order matters. Options are saved, and the save is awaited, before SettingsChanged
        /// fires, so listeners read the new values; the screen is popped last.
        /// </summary>
        private IEnumerator SaveAndExit()
        {
            yield return StartCoroutine(SaveSettingsData());
            GameEventManager.Instance.FireEvent(new UISFXEvent() { SFXType = UiSfxManager.UIEventType.Back });

            GameEventManager.Instance.FireEvent(new SettingsChanged());

            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.Settings);
        }

        /// <summary>
        /// Horizontal input in the audio panel bypasses the delay timer, so a volume slider gets
        /// input every frame and its hold acceleration can build up. Other input passes if the axis
        /// changed and more than the tap time has passed, or whenever more than the hold time has
        /// passed (&amp;&amp; binds before ||). The axis is then snapped using the 0.2 threshold: x
        /// = 0.15 becomes 0 and x = -0.5 becomes -1. The timer restarts only when a nonzero
        /// direction was passed to a panel.
        /// </summary>
        public void OnDPAD(InputData data)
        {
            if (settingsMode == SettingsMode.ModifyingAudioSettings &&
                Mathf.Abs(data.axis.x) > Mathf.Abs(data.axis.y))
            {
                data.axis.x = data.axis.x < -AXIS_THRESHOLD ? -1f : data.axis.x > AXIS_THRESHOLD ? 1f : 0;
                data.axis.y = data.axis.y < -AXIS_THRESHOLD ? -1f : data.axis.y > AXIS_THRESHOLD ? 1f : 0;
                AudioSettingsPanel.OnDpad(data);
            }
            else if (inputDelayTimer > WidgetPanel.SCROLL_TIME_TAP && data.HasAxisChanged()
                || inputDelayTimer > WidgetPanel.SCROLL_TIME_HOLD)
            {
                data.axis.x = data.axis.x < -AXIS_THRESHOLD ? -1f : data.axis.x > AXIS_THRESHOLD ? 1f : 0;
                data.axis.y = data.axis.y < -AXIS_THRESHOLD ? -1f : data.axis.y > AXIS_THRESHOLD ? 1f : 0;

                if (data.axis != Vector2.zero)
                {
                    switch (settingsMode)
                    {
                        case SettingsMode.ModifyingAudioSettings:
                            AudioSettingsPanel.OnDpad(data);
                            inputDelayTimer = 0f;
                            break;
                        case SettingsMode.ModifyingVisualSettings:
                            VisualSettingsPanel.OnDpad(data);
                            inputDelayTimer = 0f;
                            break;
                        case SettingsMode.ModifyingGamePlaySettings:
                            GameplaySettingsPanel.OnDpad(data);
                            inputDelayTimer = 0f;
                            break;
                        case SettingsMode.ModifyingCameraSettings:
                            CameraSettingsPanel.OnDpad(data);
                            inputDelayTimer = 0f;
                            break;
                    }
                }
            }
        }

        public void Update()
        {
            inputDelayTimer += Time.deltaTime;
        }

        /// <summary>
        /// Sets what the d-pad and the first analog stick do. While a panel is being edited they go
        /// to OnDPAD; at the top level they go to the panel's SelectClosestWidget, which moves
        /// focus between panels.
        /// </summary>
        public void EnableCustomDPADInput(bool enabled)
        {
            if (enabled)
            {
                widgetPanel.RegisterAction(InputType.dPad, OnDPAD);
                widgetPanel.RegisterAction(InputType.analogStickOne, OnDPAD);
            }
            else
            {
                widgetPanel.RegisterAction(InputType.dPad, widgetPanel.SelectClosestWidget);
                widgetPanel.RegisterAction(InputType.analogStickOne, widgetPanel.SelectClosestWidget);
            }
        }

        /// <summary>
        /// If storage was available but the device is reported removed, it starts the storage
        /// selection flow and waits until that flow ends and the system UI is no longer active;
        /// otherwise it finishes at once. The caller then checks StorageAvailable again.
        /// </summary>
        private IEnumerator CheckForStorageRemoval()
        {
            if (GameDataManager.StorageAvailable && GameDataManager.manager.StorageDeviceRemoved())
            {
                FrontEndDataManager.GetInstance().EnterStorageSelectionFlow();

                while (FrontEndDataManager.GetInstance().IsInStorageSelectionFlow)
                {
                    yield return null;
                }

                while(SystemUIManager.GetInstance().GetCurrentSystemUIState() == SystemUIManager.SystemUIState.Active)
                {
                    yield return null;
                }
            }
        }
    }
}
