/*
 * Drives rows of paired percentage bars with labels: the left bar for a first player, the right
 * bar for a second. Row i addresses StatisticbarsLeft[i], StatisticbarsRight[i] and
 * StatisticbarLabels[i] together. Each array is bounds-checked on its own, so arrays of different
 * lengths are tolerated and out-of-range rows are ignored. Callers set values per row, colours per
 * side, and enable single rows, the right side or all bars.
 */
using UnityEngine;

public class SquadManagerStatisticsBarManager : MonoBehaviour 
{
	public PercentageBar[] StatisticbarsLeft;
	public PercentageBar[] StatisticbarsRight;
	public UILabel[] StatisticbarLabels;

	private const float ONE_HUNDRED_PERCENT = 100.0f;
	
	public void SetLeftBarsForegroundColor(Color newColor)
	{
		for (int i = 0; i < StatisticbarsLeft.Length; i++)
		{
			StatisticbarsLeft[i].SetForeGroundColor(newColor);
		}
	}

	public void SetLeftBarsBackgroundColor(Color newColor)
	{
		for (int i = 0; i < StatisticbarsLeft.Length; i++)
		{
			StatisticbarsLeft[i].SetBackgroundColor(newColor);
		}
	}

	public void SetRightBarsForegroundColor(Color newColor)
	{
		for (int i = 0; i < StatisticbarsRight.Length; i++)
		{
			StatisticbarsRight[i].SetForeGroundColor(newColor);
		}
	}

	public void SetRightBarsBackgroundColor(Color newColor)
	{
		for (int i = 0; i < StatisticbarsRight.Length; i++)
		{
			StatisticbarsRight[i].SetBackgroundColor(newColor);
		}
	}

	/// <summary>
	/// Statistics are on a 0–100 scale and are stored as fractions, so 75 becomes 0.75. A negative
	/// player2 value, such as the -1 callers pass when there is no second player, hides the right
	/// bar instead of setting it.
	/// </summary>
	public void SetStatistics(int position, float player1Stats, float player2Stats, string statisticName)
	{
		if (position >= 0 && position < StatisticbarsLeft.Length)
		{
			StatisticbarsLeft[position].Percentage = player1Stats/ONE_HUNDRED_PERCENT;
		}

		if (position >= 0 && position < StatisticbarsRight.Length)
		{
			if (player2Stats < 0)
			{
				StatisticbarsRight[position].SetEnabled(false);
			}
			else 
			{
				StatisticbarsRight[position].SetEnabled(true);
				StatisticbarsRight[position].Percentage = player2Stats/ONE_HUNDRED_PERCENT;
			}	
		}
		
		if (position >= 0 && position < StatisticbarLabels.Length)
		{
			StatisticbarLabels[position].text = statisticName;
		}
	}

	/// <summary>
	/// Hides both bar sides and the labels of every row; this has the same effect as
	/// EnableAllBars(false).
	/// </summary>
	public void HideAllBars()
	{
		for (int i = 0; i < StatisticbarsRight.Length; i++)
		{
			StatisticbarsRight[i].SetEnabled(false);
		}

		for (int i = 0; i < StatisticbarsLeft.Length; i++)
		{
			StatisticbarsLeft[i].SetEnabled(false);
		}

		for (int i = 0; i < StatisticbarLabels.Length; i++)
		{
			StatisticbarLabels[i].enabled = false;
		}
	}
	
	public void EnableAllBars(bool enabled)
	{
		for (int i = 0; i < StatisticbarsRight.Length; i++)
		{
			StatisticbarsRight[i].SetEnabled(enabled);
		}
		
		for (int i = 0; i < StatisticbarsLeft.Length; i++)
		{
			StatisticbarsLeft[i].SetEnabled(enabled);
		}
		
		for (int i = 0; i < StatisticbarLabels.Length; i++)
		{
			StatisticbarLabels[i].enabled = enabled;
		}
	}

	/// <summary>
	/// Toggles one row on both sides along with its label; a row id outside an array is skipped for
	/// that array only.
	/// </summary>
	public void EnableRow(int rowID, bool enabled)
	{
		if (rowID >= 0 && rowID < StatisticbarsLeft.Length)
		{
			StatisticbarsLeft[rowID].SetEnabled(enabled);
		}
		
		if (rowID >= 0 && rowID < StatisticbarsRight.Length)
		{
			StatisticbarsRight[rowID].SetEnabled(enabled);
		}
		
		if (rowID >= 0 && rowID < StatisticbarLabels.Length)
		{
			StatisticbarLabels[rowID].enabled = enabled;
		}
	}

	/// <summary>
	/// Affects only the right bars; left bars and labels keep their current state.
	/// </summary>
	public void EnableRightSideBars(bool enabled)
	{
		for (int i = 0; i < StatisticbarsRight.Length; i++)
		{
			StatisticbarsRight[i].SetEnabled(enabled);
		}
	}
}
