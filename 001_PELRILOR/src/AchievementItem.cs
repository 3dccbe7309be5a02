using System;
using System.Collections.Generic;

public class AchievementItem
{
	public struct AchievementCondition
	{
		public enum Type
		{
			None,
			GreaterThanOrEqual
		}

		public enum TrackType
		{
			Total,
			Highest,
			Lowest,
		}

		public Type AchievementType;
		public TrackType Track;
		public PlayerStatData.Stats Stat;
		public int Value;
	}

	public List<AchievementCondition> Conditions;

	//Init Defaults
	public AchievementItem()
	{
		ID = String.Empty;
		Name = "New Achievement";
		Completed = false;
		Conditions = new List<AchievementCondition>();
	}

	public string ID { get; set; }
	public string Name { get; set; }
	public string SonyID { get; set; }
	public string XboxID { get; set; }
	public bool Completed { get; set; }

	/// <summary>
	/// Compares the current stat values to the conditional requirements
	/// and returns the raw progress of this achievement.
	/// </summary>
	/// <param name="stats">The Player's current stats</param>
	/// <returns>Progress - a float from 0.0f to 100.0f</returns>
	public float GetProgress(float[] stats)
	{
		var totals = new List<float>();

		for (int i = 0; i < Conditions.Count; i++)
		{
			var condition = Conditions[i];

			if (condition.AchievementType == AchievementCondition.Type.None)
				continue;

			var stat = 0f;

			// Only Total reads a stat; Highest and Lowest leave it at 0.
			if (condition.Track == AchievementCondition.TrackType.Total)
			{
				stat = stats[(int)condition.Stat];
			}

			var progress = (stat / condition.Value) * 100.0f;
			progress = progress < 0.0f ? 1.0f : progress;//make sure at least 1%.
			progress = progress > 100.0f ? 100.0f : progress;//ignore overages.

			//just in case!
			if (condition.Value <= 0)
				progress = 100.0f;

			totals.Add(progress);
		}

		var total = 0.0f;
		for (int i = 0, cnt = totals.Count; i < cnt; i++)
		{
			// Conditions weigh equally: 50% and 100% give 25 + 50 = 75. With no counted conditions
			// the result is 0.
			total += (totals[i] / cnt);
		}

		return total;
	}
}
