/*
 * Event naming the Team given advantage, dispatched to listeners keyed by its exact type.
 */
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.GameEvents
{
    public class AdvantageBegin : Event
    {
        public Team AdvantageTeam { get; set; }
    }
}
