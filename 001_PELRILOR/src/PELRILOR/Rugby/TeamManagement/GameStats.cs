namespace PELRILOR.Rugby.TeamManagement
{
	/// <summary>
	/// One player's counters for a simulated match, with his state in it (substituted, carded,
	/// stamina left). Attempts include the kicks that scored.
	/// </summary>
	public class GameStats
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
		public int Tackles;
		public int LineoutTakes;
		public int FlyHalfRuns;
		public int FlyHalfKicks;
		public int FlyHalfPasses;
		public bool HasBeenSubbed;
		public bool IsCurrentlyCarded;
		public float CurrentStamina;
	}
}
