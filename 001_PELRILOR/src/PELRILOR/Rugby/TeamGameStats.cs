namespace PELRILOR.Rugby
{
    /// <summary>
    /// One side's totals for a finished match, as the referee hands them to GameManager.
    /// </summary>
    public class TeamGameStats
    {
        public string TeamName;
        public int TeamScore;
        public int NumOfTries;
        public int NumOfConversions;
        public int NumOfConversionAttempts;
        public int NumOfPenalties;
        public int NumOfPenaltyAttempts;
        public int NumOfDropGoals;
        public int OverTimeShootOutScore;
    }
}
