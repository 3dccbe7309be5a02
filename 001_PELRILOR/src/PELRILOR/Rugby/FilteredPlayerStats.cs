/*
 * Holds one player's rugby stats: name, positions, tries, cards, and made and missed kicks, plus
 * two derived values, Points and GoalKickPercentage. EvaluateCalculatedProperties recomputes both
 * derived values from the counts, so it has to run after any count changes. The full constructor
 * calls it, while the empty constructor leaves both at 0 until the caller does.
 * GoalKickPercentageString turns the stored percentage into display text.
 */
using System;

namespace PELRILOR.Rugby
{
	public class FilteredPlayerStats 
	{
		/// <summary>
		/// Points per scoring event, read by EvaluateCalculatedProperties each time it runs.
		/// </summary>
		public static int CONVERSION_KICK_VALUE = 2;
		public static int TRY_VALUE = 5;
		public static int PENALTY_KICK_VALUE = 3;
		public static int DROP_GOAL_KICK_VALUE = 3;

		public static float MAX_KICK_GOAL_PERCENT = 100.0f;
		/// <summary>
		/// Marks a percentage with no goal kicks behind it; GoalKickPercentageString shows it as a
		/// dash.
		/// </summary>
		public static float INVALID_KICK_GOAL_PERCENT = -1.0f;

		public string FirstName;
		public string LastName;
		public Position Position;
		public Position PrimaryPosition;
		public int Tries = 0;
		public int Points = 0;
		public int RedCards = 0;
		public int YellowCards = 0;
		public int SuccessfulConversions = 0;
		public int FailedConversions = 0;
		public int SuccessfulPenaltyKicks = 0;
		public int FailedPenaltyKicks = 0;
		public int SuccessfulDropGoals = 0;
		public int FailedDropGoals = 0;
		public float GoalKickPercentage = 0;


		public FilteredPlayerStats()
		{
		}

		public FilteredPlayerStats( string firstName, string lastName, Position position, Position primaryPosition, int tries, int successfulConversions, int failedConversions, int successfulPenaltyKicks, int failedPenaltyKicks, int successfulDropGoals, int failedDropGoals, int yellowCards, int redCards )
		{
			this.FirstName = firstName;
			this.LastName = lastName;
			this.Position = position;
			this.PrimaryPosition = primaryPosition;
			this.Tries = tries;
			this.YellowCards = yellowCards;
			this.RedCards = redCards;
			this.SuccessfulConversions = successfulConversions;
			this.FailedConversions = failedConversions;
			this.SuccessfulDropGoals = successfulDropGoals;
			this.FailedDropGoals = failedDropGoals;		
			this.SuccessfulPenaltyKicks = successfulPenaltyKicks;
			this.FailedPenaltyKicks = failedPenaltyKicks;
			EvaluateCalculatedProperties();
		}


		public string GetName()
		{
			string playerName = string.Empty;
			playerName += FirstName+" "+LastName;
			return playerName;
		}

		/// <summary>
		/// Points sums each successful event times its value, e.g. 2 tries, 3 conversions and 1
		/// penalty give 10 + 6 + 3 = 19. Only conversions and penalties count as goal kicks, so
		/// drop goals add points but never change the percentage.
		/// </summary>
		public void EvaluateCalculatedProperties()
		{
			float calculatedGoalKickPercentage = INVALID_KICK_GOAL_PERCENT;
			int calculatedPoints = Tries*TRY_VALUE + SuccessfulConversions*CONVERSION_KICK_VALUE + SuccessfulDropGoals*DROP_GOAL_KICK_VALUE + SuccessfulPenaltyKicks*PENALTY_KICK_VALUE;
			// With no goal kicks the -1 marker is kept. With no misses the result is exactly 100.
			// Otherwise, e.g., 3 made of 4 gives 75, and 2 of 3 gives 66.67 after rounding to two
			// places.
			if( TotalGoalKicks > 0 )
			{
				calculatedGoalKickPercentage = MAX_KICK_GOAL_PERCENT;
				if( (FailedPenaltyKicks+FailedConversions) != 0 )
				{
					float goalKicksSucceeded = SuccessfulPenaltyKicks+SuccessfulConversions;
					calculatedGoalKickPercentage = (goalKicksSucceeded/TotalGoalKicks)*100.0f;
					calculatedGoalKickPercentage = (float)System.Math.Round((double)calculatedGoalKickPercentage,2);
				}
			}

			Points = calculatedPoints;
			GoalKickPercentage = calculatedGoalKickPercentage;
		}

		private int TotalGoalKicks
		{
			get
			{
				return SuccessfulConversions + SuccessfulPenaltyKicks + FailedConversions + FailedPenaltyKicks;
			}
		}

		public string GoalKickPercentageString
		{
			get
			{
				// Gives a dash when there are no goal kicks or the percentage still holds the -1
				// marker; otherwise the float's default text, e.g. 66.67.
				if( TotalGoalKicks > 0 && GoalKickPercentage != INVALID_KICK_GOAL_PERCENT )
				{
					return GoalKickPercentage.ToString();
				}
				else
				{
					return "-";
				}
			}
		}
	
	}
}
