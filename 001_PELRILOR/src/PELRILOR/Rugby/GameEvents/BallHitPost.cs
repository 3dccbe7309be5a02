/*
 * Event carrying the Ball instance that struck a post, for subscribers.
 */
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.GameEvents
{
    public class BallHitPost : Event
    {
        public Ball Ball { get; set; }
    }
}
