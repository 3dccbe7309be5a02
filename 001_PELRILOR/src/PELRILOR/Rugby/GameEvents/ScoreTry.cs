/*
 * Event carrying the try scorer, a distance, the relative Z start position, both team scores and
 * which side scored.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class ScoreTry : Event
    {
        public int ScorerId { get; set; }
        public float Distance { get; set; }
        public float RelativeZStartPosition { get; set; }
        public int HomeTeamScore { get; set; }
        public int AwayTeamScore { get; set; }
        public bool DidHomeTeamScore { get; set; }

    }
}
