/// <summary>
/// Per-game tally for one player: integer counts of tries, kicks, goals, cards, tackles, passes and
/// runs, plus float distances and gains. Every value has a getter and setter except MetersGained,
/// which only grows through IncrementMeterGained. The constructor and ResetStats set every field to
/// zero. Attempt and success counts are separate fields, and nothing here keeps them consistent
/// with each other.
/// </summary>
public class PlayerGameStats
{
	private int numberOfTries;
	private int numberOfConversionsSucceeded;
	private int numberOfConversions;
	private int numberOfPenaltyGoals;
	private int numberOfPenaltyGoalsSucceeded;
	private int numberOfSuccessFulGoalKick;
	private int numberOfDropGoals;
	private int numberOfSuccessfulDropGoals;
	private int overTimeShootOutScore;
	private int numberOfYellowCards;
	private int numberOfRedCards;
	private int numberOfTackles;
	private int numberOfPasses;
	private int numberOfKicks;
	/// <summary>
	/// Has no setter. Only IncrementMeterGained changes it, and ResetStats sets it back to 0.
	/// </summary>
	private float metersGained;
	private float distanceRun;
	private float distanceRunWithBall;
	private float metresGainedWithBall;
	private int numberOfRuns;
	private float longestGain;

	public PlayerGameStats ()
	{
		ResetStats();
	}

	public int NumberOfTries {
		get {
			return numberOfTries;
		}
		set {
			numberOfTries = value;
		}
	}
	public int NumberOfConversionsSucceeded {
		get {
			return numberOfConversionsSucceeded;
		}
		set {
			numberOfConversionsSucceeded = value;
		}
	}
	public int NumberOfConversions {
		get {
			return numberOfConversions;
		}
		set {
			numberOfConversions = value;
		}
	}
	public int NumberOfPenaltyGoals {
		get {
			return numberOfPenaltyGoals;
		}
		set {
			numberOfPenaltyGoals = value;
		}
	}
	public int NumberOfPenaltyGoalsSucceeded {

		get {
			return numberOfPenaltyGoalsSucceeded;
		}
		set {
			numberOfPenaltyGoalsSucceeded = value;
		}
	}
	public int NumberOfSuccessFulGoalKick {
		get {
			return numberOfSuccessFulGoalKick;
		}
		set {
			numberOfSuccessFulGoalKick = value;
		}
	}
	public int NumberOfDropGoals {
		get {
			return numberOfDropGoals;
		}
		set {
			numberOfDropGoals = value;
		}
	}
	public int NumberOfSuccessfulDropGoals {
		get {
			return numberOfSuccessfulDropGoals;
		}
		set {
			numberOfSuccessfulDropGoals = value;
		}
	}
	public int OverTimeShootOutScore {
		get {
			return overTimeShootOutScore;
		}
		set {
			overTimeShootOutScore = value;
		}
	}
	public int NumberOfYellowCards {
		get {
			return numberOfYellowCards;
		}
		set {
			numberOfYellowCards = value;
		}
	}
	public int NumberOfRedCards {
		get {
			return numberOfRedCards;
		}
		set {
			numberOfRedCards = value;
		}
	}
	public int NumberOfTackles {
		get {
			return numberOfTackles;
		}
		set {
			numberOfTackles = value;
		}
	}
	public int NumberOfPasses {
		get {
			return numberOfPasses;
		}
		set {
			numberOfPasses = value;
		}
	}
	public int NumberOfKicks {
		get {
			return numberOfKicks;
		}
		set {
			numberOfKicks = value;
		}
	}
	public float MetersGained {
		get {
			return metersGained;
		}
	}
	public float DistanceRun {
		get {
			return distanceRun;
		}
		set {
			distanceRun = value;
		}
	}

	public float DistanceRunWithBall {
		get {
			return distanceRunWithBall;
		}
		set {
			distanceRunWithBall = value;
		}
	}

	public float MetresGainedWithBall {
		get {
			return metresGainedWithBall;
		}
		set {
			metresGainedWithBall = value;
		}
	}

	public int NumberOfRuns {
		get {
			return numberOfRuns;
		}
		set {
			numberOfRuns = value;
		}
	}

	public float LongestGain {
		get {
			return longestGain;
		}
		set {
			longestGain = value;
		}
	}

	/// <summary>
	/// Zeroes every counter and distance, MetersGained included, so the same instance can start a
	/// new game.
	/// </summary>
	public void ResetStats()
	{
		numberOfTries = 0;
		numberOfConversions = 0;
		numberOfPenaltyGoals = 0;
		numberOfPenaltyGoalsSucceeded = 0;
		numberOfConversions = 0;
		numberOfConversionsSucceeded = 0;
		numberOfSuccessFulGoalKick = 0;
		numberOfDropGoals = 0;
		numberOfSuccessfulDropGoals = 0;
		overTimeShootOutScore = 0;
		numberOfYellowCards = 0;
		numberOfRedCards = 0;
		numberOfTackles = 0;
		numberOfPasses = 0;
		numberOfKicks = 0;
		metersGained = 0;
		distanceRun = 0;
		distanceRunWithBall = 0;
		metresGainedWithBall = 0;
		numberOfRuns = 0;

		longestGain = 0;
	}

	/// <summary>
	/// Adds the value as given, so a negative argument lowers the total.
	/// </summary>
	public void IncrementMeterGained(float meter)
	{
		metersGained += meter;
	}
}
