/*
 * Event naming the Player who broke the tackle, for subscribers.
 */
namespace PELRILOR.Rugby.GameEvents
{
    using PELRILOR.Rugby.Gameplay;

    public class TackleBroken : Event
    {
        public Player BreakingPlayer { get; set; }
    }
}
