/*
 * Event naming a HUD side; LetTimerFinish stays false unless set.
 */
namespace PELRILOR.Rugby.GameEvents
{
    using Rugby.Menu;
    public class HideRefereeMessage : Event
    {
        public GameHudViewController.Side Side { get; set; }
        public bool LetTimerFinish = false;
    }
}
