using System;

namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// One push or pop that WidgetOverlayStack runs or queues while another action is running.
    /// </summary>
    public class PanelAction
    {
        public enum ActionType
        {
            PUSH,
            POP
        }

        public RUGBY_SCREENS screenID;
        public ActionType actionType = ActionType.PUSH;
        /// <summary>
        /// Called with the new screen's widget once a push has created it.
        /// </summary>
        public Action<Widget> onLoadComplete;
    }
}
