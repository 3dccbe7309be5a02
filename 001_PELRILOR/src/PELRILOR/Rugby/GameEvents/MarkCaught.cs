/*
 * Event naming the Team whose player caught the mark, for subscribers.
 */
namespace PELRILOR.Rugby.GameEvents
{
    using PELRILOR.Rugby.Gameplay;
    public class MarkCaught : Event
    {
        public Team CatchingTeam { get; set; }
    }
}
