/*
 * Event carrying the current pregame pan index and its duration.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class PregameCameraChange : Event
    {
        public int CurrentPan { get; set; }
        public float PanDuration { get; set; }
    }
}
