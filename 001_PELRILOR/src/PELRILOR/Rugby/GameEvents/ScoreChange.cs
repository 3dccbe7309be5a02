/*
 * Event carrying the home and away scores after a change.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class ScoreChange : Event
    {
        public int HomeScore { get; set; }
        public int AwayScore { get; set; }
    }
}
