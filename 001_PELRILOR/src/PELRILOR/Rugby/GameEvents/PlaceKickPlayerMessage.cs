using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.GameEvents
{
    /// <summary>
    /// The place kicker reached a step of his kick (ball placed, ready, kicked).
    /// </summary>
    public class PlaceKickPlayerMessage : Event
    {
        public Player KickingPlayer { get; set; }
        public PlaceKicks.PlaceKickSignal PlaceKickStep { get; set; }
    }
}
