namespace PELRILOR.Rugby.TeamManagement
{
	/// <summary>
	/// One player's counters over a season. Attempts include the kicks that scored.
	/// </summary>
	public class LeagueStats
	{
		public int Tries;
		public int Conversions;
		public int ConversionAttempts;
		public int Penalties;
		public int PenaltyAttempts;
		public int DropGoals;
		public int DropGoalAttempts;
		public int YellowCards;
		public int RedCards;
		public int PlayerOfMatch;
	}
}
