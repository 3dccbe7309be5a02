/*
 * Event carrying the Ball instance that bounced, for GameEventManager subscribers.
 */
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.GameEvents
{
    public class BallBounce : Event
    {
        public Ball Ball { get; set; }
    }
}
