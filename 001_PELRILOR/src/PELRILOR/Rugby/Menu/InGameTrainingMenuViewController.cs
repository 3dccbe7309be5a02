/*
 * Runs the training menu shown over a training session in a match. Drill buttons restart play with
 * a chosen drill. Other buttons open tutorials, controls or settings, or ask for confirmation
 * before quitting. Every handler plays a UI sound through the shared event manager and changes
 * screens through the WidgetOverlayStack singleton. A drill choice and a B-button resume both end
 * in CloseMenu, which removes the scrim, the help bar and this menu panel. The tutorial path
 * passes a callback to TutorialViewController through a static field; the completion handler
 * clears it and pushes the scrim and help bar again.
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
    /// Class responsible for controlling UI from training screen while playing a friendly match.
    /// </summary>
    public class InGameTrainingMenuViewController : ViewController
    {
        public Button FreePlayButton;
        public Button RucksButton;
        public Button ScrumsButton;
        public Button LineoutsButton;
        public Button MaulsButton;
        public Button GoalKicksButton;

        public Button TutorialsButton;
        public Button ControlsButton;
        public Button SettingsButton;
        public Button QuitButton;

        private bool isQuittingGame;

        /// <summary>
        /// Each button reacts only to A. B and the d-pad are registered on the panel instead. Init
        /// finishes in one step because it yields nothing.
        /// </summary>
        public override IEnumerator Init()
        {
            FreePlayButton.RegisterAction(InputType.aButton, OnFreePlay);
            RucksButton.RegisterAction(InputType.aButton, OnRucks);
            ScrumsButton.RegisterAction(InputType.aButton, OnScrums);
            LineoutsButton.RegisterAction(InputType.aButton, OnLineOuts);
            MaulsButton.RegisterAction(InputType.aButton, OnMauls);
            GoalKicksButton.RegisterAction(InputType.aButton, OnGoalKicks);

            TutorialsButton.RegisterAction(InputType.aButton, OnTutorials);
            ControlsButton.RegisterAction(InputType.aButton, OnControls);
            SettingsButton.RegisterAction(InputType.aButton, OnSettings);
            QuitButton.RegisterAction(InputType.aButton, OnQuit);

            // The panel component is optional: without a WidgetPanel, B and the d-pad are not
            // registered here.
            WidgetPanel widgetPanel = GetComponent<WidgetPanel>();
            if (widgetPanel != null)
            {
                widgetPanel.RegisterAction(InputType.bButton, OnResume);
                widgetPanel.RegisterAction(InputType.dPad, widgetPanel.SelectClosestWidget);
            }
			
            yield break;
        }

        /// <summary>
        /// The callback is set before the tutorial panel is pushed, so the tutorial screen can
        /// report back here. The help bar is popped here and pushed again in
        /// OnShowTutorialsComplete.
        /// </summary>
        private void OnTutorials(InputData data)
        {
            TutorialsButton.IsSelected = false;
            TutorialViewController.TutorialCompleteCallback = OnShowTutorialsComplete;
            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.HelpBar);
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
            StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.Tutorial00));
        }

        /// <summary>
        /// Clears the static callback so a tutorial opened later from another screen does not call
        /// into this menu. Then it pushes the scrim and help bar, both as coroutines on this
        /// controller.
        /// </summary>
        private void OnShowTutorialsComplete()
        {
            TutorialViewController.TutorialCompleteCallback = null;
            StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.BackEndScrim));
            StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.HelpBar));
        }

        private void OnSettings(InputData data)
        {
            // The push coroutine runs on the overlay stack's object, so it keeps running even if
            // this panel's GameObject is deactivated. The tutorial handlers start theirs on this
            // controller instead.
            WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.Settings));
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
        }

        private void OnControls(InputData data)
        {
            WidgetOverlayStack.GetInstance().StartCoroutine(WidgetOverlayStack.GetInstance().PushPanel(RUGBY_SCREENS.Controls));
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
        }

        /// <summary>
        /// Each drill handler clears its button's selected state, then passes its drill type to
        /// ResumeNewDrill.
        /// </summary>
        private void OnFreePlay(InputData data)
        {
            FreePlayButton.IsSelected = false;
            ResumeNewDrill(PracticeReferee.DrillType.FREEPLAY);
        }

        private void OnRucks(InputData data) 
        {
            RucksButton.IsSelected = false;
            ResumeNewDrill(PracticeReferee.DrillType.RUCK);
        }

        private void OnScrums(InputData data)
        {
            ScrumsButton.IsSelected = false;
            ResumeNewDrill(PracticeReferee.DrillType.SCRUM);
        }

        private void OnLineOuts(InputData data)
        {
            LineoutsButton.IsSelected = false;
            ResumeNewDrill(PracticeReferee.DrillType.LINEOUT);
        }

        private void OnMauls(InputData data)
        {
            MaulsButton.IsSelected = false;
            ResumeNewDrill(PracticeReferee.DrillType.MAUL);
        }

        private void OnGoalKicks(InputData data)
        {
            GoalKicksButton.IsSelected = false;
            ResumeNewDrill(PracticeReferee.DrillType.PLACE_KICK);
        }

        /// <summary>
        /// Resuming with B plays the back sound instead of accept. It closes the menu the same way
        /// a drill choice does, but fires no StartDrill event.
        /// </summary>
        private void OnResume(InputData data)
        {
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Back });
            GameEventManager.Instance.FireEvent(new ResumeGameplay());
            CloseMenu();
        }

        /// <summary>
        /// Nothing is quit here. The popup's yes choice (A) calls QuitToMenu, and no (B) only
        /// closes the popup, so this menu stays open.
        /// </summary>
        private void OnQuit(InputData data)
        {
            GameEventManager.Instance.FireEvent(new UISFXEvent{ SFXType = UiSfxManager.UIEventType.Accept });
            
            System.Collections.Generic.List<CallOutButtonData> callOutButtons = new System.Collections.Generic.List<CallOutButtonData>();
            callOutButtons.Add(new CallOutButtonData { ButtonText = "STR_YES", InputButton = InputType.aButton, ButtonCallback = QuitToMenu });
            callOutButtons.Add(new CallOutButtonData { ButtonText = "STR_NO", InputButton = InputType.bButton, ButtonCallback = GenericPopUpViewController.CloseWindow });

            GenericPopUpViewController.ShowNewPopUp(	callOutButtons, 
                                                        GenericPopUpViewController.ButtonAlignment.Vertical,
                                                        "STR_POPUP_QUITFRIENDLYMATCHCONFIRM",
				                                        null, true);
        }

        /// <summary>
        /// The running game's referee performs the exit, and the accept sound is fired after that
        /// call.
        /// </summary>
        private void QuitToMenu(InputData data)
        {
            PELRILOR.Rugby.Gameplay.RugbyGame.GetInstance().Referee.QuitToMenu();
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
        }

        /// <summary>
        /// Fires, in this order, the accept sound, a StartDrill event carrying the chosen type, and
        /// ResumeGameplay, then pops the menu panels. For example, the Scrums button sends
        /// StartDrill with DrillType.SCRUM.
        /// </summary>
        private void ResumeNewDrill(PracticeReferee.DrillType newDrillType)
        {
            GameEventManager.Instance.FireEvent(new UISFXEvent { SFXType = UiSfxManager.UIEventType.Accept });
            GameEventManager.Instance.FireEvent(new StartDrill { NewDrillType = newDrillType });
            GameEventManager.Instance.FireEvent(new ResumeGameplay());
            
            CloseMenu();
        }

        /// <summary>
        /// Pops the scrim, then the help bar, then the menu itself. These PopPanel calls are not
        /// awaited, unlike the PopPanelAsync coroutines used elsewhere.
        /// </summary>
        private void CloseMenu()
        {
            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.BackEndScrim);
            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.HelpBar);
            WidgetOverlayStack.GetInstance().PopPanel(RUGBY_SCREENS.TrainingInGameMenu);
        }
    }
}
