namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// What WidgetOverlayStack hands a view controller's OnEnter: the screen entered, the screen it
    /// came from and that screen's panel type, and whether a push or a pop brought it there.
    /// </summary>
    public class ScreenTransitionData
    {
        public RUGBY_SCREENS newScreenID;
        public RUGBY_SCREENS previousScreenID;
        public ViewController.PanelType previousScreenPanelType;
        public PanelAction.ActionType actionType;

        /// <summary>
        /// True when the screen is entered again because a popup above it was popped.
        /// </summary>
        public bool IsReturningFromPopUp()
        {
            return actionType == PanelAction.ActionType.POP && previousScreenPanelType == ViewController.PanelType.POPUP;
        }
    }
}
