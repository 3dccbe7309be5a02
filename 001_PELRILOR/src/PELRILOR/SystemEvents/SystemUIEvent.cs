namespace PELRILOR.SystemEvents
{
    /// <summary>
    /// The system's own UI (an overlay drawn over the game) changed: CLOSE while it closes the
    /// game off, OPEN when the game is back.
    /// </summary>
    public class SystemUIEvent : Event
    {
        public enum SYSTEM_UI_STATE
        {
            OPEN,
            CLOSE,
        }

        public SYSTEM_UI_STATE SystemUIState { get; set; }
    }
}
