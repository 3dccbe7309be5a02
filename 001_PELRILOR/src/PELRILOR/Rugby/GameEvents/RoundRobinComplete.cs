/*
 * Event carrying the game mode whose round robin has completed.
 */
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.GameEvents
{
    public class RoundRobinComplete : Event
    {
        public FrontEndDataManager.GameModes SeasonType { get; set; }
    }
}
