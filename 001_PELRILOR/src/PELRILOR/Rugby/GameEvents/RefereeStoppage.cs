/*
 * Event carrying which referee stoppage type occurred, for subscribers.
 */
namespace PELRILOR.Rugby.GameEvents
{
    using PELRILOR.Rugby.Gameplay;
    public class RefereeStoppage : Event
    {
        public Referee.StoppageTypes StoppageType { get; set; }
    }
}
