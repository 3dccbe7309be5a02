namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// One entry of WidgetOverlayStack's stack or prefab cache: the screen, its Resources path and
    /// its widget (the loaded prefab in the cache, the live instance in the stack).
    /// </summary>
    public class WidgetResourceDefinition
    {
        public RUGBY_SCREENS screenType;
        public string ResourcePath;
        public Widget Widget;
        /// <summary>
        /// FreeHiddenWidgets keeps the instance of an entry marked so.
        /// </summary>
        public bool StayLoaded;
        /// <summary>
        /// The panel type of the instance, kept for after it is destroyed.
        /// </summary>
        public ViewController.PanelType viewControllerPanelType;

        public WidgetResourceDefinition()
        {
        }

        public WidgetResourceDefinition(string path, RUGBY_SCREENS screen)
        {
            ResourcePath = path;
            screenType = screen;
        }
    }
}
