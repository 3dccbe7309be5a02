using System.Collections;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// The overlays the pre-match and end-of-period camera pans show (CameraParameters): each type
    /// is one overlay screen, pushed on ShowOverlay and popped on HideOverlay.
    /// </summary>
    public class CutSceneOverlayViewController : ViewController
    {
        public enum CutSceneOverlayType
        {
            NONE,
            INTRO,
            LINEUP_HOME,
            LINEUP_AWAY,
            END_OF_PERIOD
        }

        /// <summary>
        /// NONE, the type of a pan without an overlay, gives NULL.
        /// </summary>
        private static RUGBY_SCREENS GetScreen(CutSceneOverlayType type)
        {
            switch (type)
            {
                case CutSceneOverlayType.INTRO:
                    return RUGBY_SCREENS.IntroOverlay;
                case CutSceneOverlayType.LINEUP_HOME:
                    return RUGBY_SCREENS.LineUp_HomeOverlay;
                case CutSceneOverlayType.LINEUP_AWAY:
                    return RUGBY_SCREENS.LineUp_AwayOverlay;
                case CutSceneOverlayType.END_OF_PERIOD:
                    return RUGBY_SCREENS.EndOfPeriod;
                default:
                    return RUGBY_SCREENS.NULL;
            }
        }

        public static void ShowOverlay(CutSceneOverlayType type)
        {
            RUGBY_SCREENS screen = GetScreen(type);
            if (screen != RUGBY_SCREENS.NULL && WidgetOverlayStack.Exists() && !WidgetOverlayStack.GetInstance().IsPanelInStack(screen))
            {
                WidgetOverlayStack stack = WidgetOverlayStack.GetInstance();
                stack.StartCoroutine(stack.PushPanel(screen));
            }
        }

        public static void HideOverlay(CutSceneOverlayType type)
        {
            RUGBY_SCREENS screen = GetScreen(type);
            if (screen != RUGBY_SCREENS.NULL && WidgetOverlayStack.Exists())
            {
                WidgetOverlayStack.GetInstance().PopPanel(screen);
            }
        }
    }
}
