/*
 * Event carrying the Ball instance that struck the crossbar, for subscribers.
 */
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.GameEvents
{
    public class BallHitCrossbar : Event
    {
        public Ball Ball { get; set; }
    }
}
