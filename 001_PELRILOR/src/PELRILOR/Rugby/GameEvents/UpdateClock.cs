/*
 * Event carrying the MatchClock instance for clock update subscribers.
 */
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.GameEvents
{
    public class UpdateClock : Event
    {
        public MatchClock Clock { get; set; }
    }
}
