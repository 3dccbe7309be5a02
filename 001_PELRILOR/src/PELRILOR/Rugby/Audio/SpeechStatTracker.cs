using System.Collections.Generic;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// Counts the match's events for the commentary's stat lines, per team: 0 is the home team, 1 the
	/// away team, -1 no team (nothing is counted for it).
	/// </summary>
	public class SpeechStatTracker
	{
		private const int NoTeam = -1;
		private const int HomeTeam = 0;
		private const int AwayTeam = 1;

		private List<SpeechStatData> stats = new List<SpeechStatData>(256);

		/// <summary>
		/// The team number of one of the match's teams.
		/// </summary>
		public int GetTeam(Team team)
		{
			Referee referee = AudioHelpers.Instance.referee;
			if (team == null || referee == null)
			{
				return NoTeam;
			}
			if (team == referee.HomeTeam)
			{
				return HomeTeam;
			}
			return team == referee.AwayTeam ? AwayTeam : NoTeam;
		}

		/// <summary>
		/// The team number of the team the player (by player id) plays for.
		/// </summary>
		public int GetTeam(int playerId)
		{
			return GetTeam(AudioHelpers.Instance.GetPlayerTeam(playerId));
		}

		public void AddStat(SpeechStatData data)
		{
			if (data.Team != NoTeam && data.Stat != SpeechStatData.SpeechStat.Invalid)
			{
				stats.Add(data);
			}
		}

		/// <summary>
		/// How many times the team did it this match.
		/// </summary>
		public float GetStat(int team, SpeechStatData.SpeechStat stat)
		{
			return GetStat(team, stat, double.MaxValue, double.MaxValue);
		}

		/// <summary>
		/// How many times the team did it in the window seconds up to time (AudioSettings.dspTime).
		/// </summary>
		public float GetStat(int team, SpeechStatData.SpeechStat stat, double window, double time)
		{
			int count = 0;
			for (int i = 0; i < stats.Count; i++)
			{
				SpeechStatData data = stats[i];
				if (data.Team == team && data.Stat == stat && data.Time <= time && time - data.Time <= window)
				{
					count++;
				}
			}
			return count;
		}
	}
}
