/*
 * Event carrying the scorer, both updated team scores, which side scored and the kick distance.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class ScoreDropGoal : Event
    {
        public int ScorerId { get; set; }
        public int HomeTeamScore { get; set; }
        public int AwayTeamScore { get; set; }
        public bool DidHomeTeamScore { get; set; }
        public float Distance { get; set; }
    }
}
