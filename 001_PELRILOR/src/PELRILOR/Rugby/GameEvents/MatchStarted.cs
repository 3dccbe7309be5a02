/*
 * Event carrying the stadium ID and whether the match is practice.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class MatchStarted : Event
    {
        public int StadiumId { get; set; }
        public bool IsPractice { get; set; }
    }
}
