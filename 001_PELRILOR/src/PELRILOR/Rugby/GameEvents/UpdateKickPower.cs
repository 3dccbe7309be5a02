using PELRILOR.Rugby.Menu;

namespace PELRILOR.Rugby.GameEvents
{
    /// <summary>
    /// The power (0 to 1) of the kick being charged, for the bar on that side of the HUD.
    /// </summary>
    public class UpdateKickPower : Event
    {
        public GameHudViewController.Side side;
        public float power;
    }
}
