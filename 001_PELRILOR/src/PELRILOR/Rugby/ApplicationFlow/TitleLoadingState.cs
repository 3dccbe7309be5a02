using System.Collections;
using PELRILOR.Rugby.Menu;
using UnityEngine;

namespace PELRILOR.Rugby.ApplicationFlow
{
    /// <summary>
    /// The title: on the first run the splash screens, one after the other, then the title screen,
    /// which waits for a press of A or Start. Profile and roster setup starts on entry (again, for
    /// the new user, when the flow comes back here). The controller that presses becomes the lead
    /// controller, and once setup is done the flow goes on to the main menu.
    /// </summary>
    public class TitleLoadingState : State
    {
        public const string SceneName = "Title";

        /// <summary>
        /// Seconds each splash screen stays up.
        /// </summary>
        public const float SplashTime = 2f;

        private static readonly RUGBY_SCREENS[] splashScreens =
        {
            RUGBY_SCREENS.RugbylogoLogoSplash,
            RUGBY_SCREENS.UnityLogoSplash,
            RUGBY_SCREENS.PublisherLogoSplash,
            RUGBY_SCREENS.HBStudiosSplash,
            RUGBY_SCREENS.LegalSplash
        };

        private bool leaving;

        public TitleLoadingState() : base("Title")
        {
        }

        public override IEnumerator Enter(ApplicationFlowController flow, State previous)
        {
            bool firstRun = previous == null;
            leaving = false;

            if (!firstRun)
            {
                StaticLoadingScreen.SetVisible(true);
                ClearScreens();
                yield return flow.StartCoroutine(LoadScene(SceneName));
                StaticLoadingScreen.SetVisible(false);
            }

            if (FrontEndDataManager.GetInstance() != null)
            {
                FrontEndDataManager.GetInstance().SetupProfileAndRoster(!firstRun);
            }

            WidgetOverlayStack stack = WidgetOverlayStack.GetInstance();
            if (firstRun)
            {
                for (int i = 0; i < splashScreens.Length; i++)
                {
                    yield return flow.StartCoroutine(PushScreen(splashScreens[i]));
                    yield return new WaitForSeconds(SplashTime);
                    yield return stack.StartCoroutine(stack.PopPanelAsync(splashScreens[i]));
                }
            }

            yield return flow.StartCoroutine(PushScreen(RUGBY_SCREENS.TitleSplash));
            Widget titleScreen = stack.GetPanelInStack(RUGBY_SCREENS.TitleSplash);
            if (titleScreen != null)
            {
                titleScreen.RegisterAction(InputType.aButton, data => OnPressStart(flow, data));
                titleScreen.RegisterAction(InputType.startButton, data => OnPressStart(flow, data));
            }
        }

        private void OnPressStart(ApplicationFlowController flow, InputData data)
        {
            if (leaving)
            {
                return;
            }
            leaving = true;

            if (FrontEndDataManager.GetInstance() != null)
            {
                FrontEndDataManager.GetInstance().LeadController = new SystemControllerIndex(data.controllerId);
            }
            flow.StartCoroutine(LeaveTitle(flow));
        }

        private IEnumerator LeaveTitle(ApplicationFlowController flow)
        {
            FrontEndDataManager frontEndDataManager = FrontEndDataManager.GetInstance();
            if (frontEndDataManager != null)
            {
                StaticLoadingScreen.SetVisible(true);
                yield return flow.StartCoroutine(frontEndDataManager.WaitForSetup());
            }
            flow.QueueTransitionTo(Static.States.menuLoadingState);
        }
    }
}
