/// <summary>
/// Stores one float per Stats member for a player, indexed by the member's integer value, alongside
/// a PlayerId. Values start at 0 and can be set, increased, reset, or copied as a whole into a new
/// or an existing instance.
/// </summary>
public class PlayerStatData 
{
	public enum Stats
	{
		NumberOfTries,
		NumberOfConversionsSucceeded,
		NumberOfConversions,
		NumberOfPenaltyGoals,
		NumberOfPenaltyGoalsSucceeded,
		NumberOfGoalKicks,
		NumberOfSuccessfulGoalKick,
		NumberOfDropGoals,
		NumberOfSuccessfulDropGoals,
		OverTimeShootOutScore,
		NumberOfYellowCards,
		NumberOfRedCards,
		NumberOfTackles,
		NumberOfPasses,
		NumberOfKicks,
		MetersGained,
		FailedTackles,
		TimesTackled,
		Possessions,
		Runs,
		Rucks,
		Scrums,
		Mauls,
		LineoutCatches,
		LineoutSteals,
		DistanceRun,
		DistanceRunWithBall,
		MetresGainedWithBall,
		LineBreaks,
		Intercepts,
		PassResultedInInterception,
		Knock_ons,
		ForwardPassPenalty,
		HandlingErrors,
		TacklesEvaded,
		Offsides,
		LongestGoalKick,
		LongestDropGoal,
		LongestGain,
		LongestTry,
		EasyMatchWon,
		EasyMatchDraw,
		EasyMatchLost,
		MediumMatchWon,
		MediumMatchDraw,
		MediumMatchLost,
		HardMatchWon,
		HardMatchDraw,
		HardMatchLost,
		LastMatchResult,
		LongestWinstreak,
		LongestLosestreak,
		CurrentStreak,
		TriesMatch,
		TimeInGame,
		MostPenaltyGoals,
		MostPointsMatch,
		LongestConversion,

		AchievementWinningStreak,
		WonFriendlyMatch,
		WonCustomCup,
		WonWorldCup,
		CompletedPro12,
		Completed6Countries,
		Completed4Nations,
		CompletedEuropeanTrophy,
		CompletedSouthern15,
		CompletedCustomCup,
		/// <summary>
		/// Must stay last. Its value equals the number of stats and sizes every array built from
		/// this enum. Inserting a member before it shifts the index of every later stat.
		/// </summary>
		Count
	};

	public const string PLAYER_STATS_TABLE = "[player_stats]";

	private float[] data;
	private int statCount;

	public PlayerStatData()
	{
		statCount = (int)Stats.Count;
		data = new float[statCount];
		Reset();
	}

	public int PlayerId
	{
		get;	
		set;
	}

	public void Reset()
	{
		for(int i = 0; i < statCount; ++i)
		{
			data[i] = 0.0f;
		}
	}

	public float Get(Stats stat)
	{
		return data[(int)stat];
	}

	public void Set(Stats stat, float value)
	{
		data[(int)stat] = value;
	}

	public void IncreaseBy(Stats stat, float by)
	{
		data[(int)stat] += by;
	}

	/// <summary>
	/// Copies only the values. The new object's PlayerId stays at 0.
	/// </summary>
	public PlayerStatData Copy() 
	{
		PlayerStatData o = new PlayerStatData();

		for(int i = 0; i < statCount; ++i)
		{
			o.data[i] = this.data[i];
		}
		return o;
	}

	/// <summary>
	/// other must be non-null and built from the same enum. The reference is not reassigned, and
	/// PlayerId is not copied.
	/// </summary>
	public void CopyTo(ref PlayerStatData other)
	{
		int len = statCount;
		for(int i = 0; i < len; ++i)
		{
			other.data[i] = this.data[i];
		}
	}

}
