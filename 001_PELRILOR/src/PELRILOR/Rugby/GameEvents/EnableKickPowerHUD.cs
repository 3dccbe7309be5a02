using PELRILOR.Rugby.Menu;

namespace PELRILOR.Rugby.GameEvents
{
    /// <summary>
    /// Shows or hides the kick power bar on one side of the HUD, with the power to show (0 to 1)
    /// and how long the bar stays up.
    /// </summary>
    public class EnableKickPowerHUD : Event
    {
        public GameHudViewController.Side side;
        public bool enabled;
        public float power;
        public float displayTime;
    }
}
