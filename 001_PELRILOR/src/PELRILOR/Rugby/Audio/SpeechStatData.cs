using UnityEngine;

namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// One match event the commentary counts: which team (SpeechStatTracker.GetTeam), what, and when
	/// (AudioSettings.dspTime when it was made).
	/// </summary>
	public class SpeechStatData
	{
		public enum SpeechStat
		{
			Invalid,
			GoalKickFail,
			GoalKickSuccess,
			LineBreakMid,
			LineBreakSide,
			LineoutThrow,
			LineoutWin,
			PassMade,
			PassReceived,
			RuckTurnover,
			ScrumWin,
			SetPieceWin,
			TackleAttempt,
			TackleSuccess,
			TouchFull,
			TouchGain
		}

		public SpeechStatData(int team, SpeechStat stat)
		{
			Team = team;
			Stat = stat;
			Time = AudioSettings.dspTime;
		}

		public int Team { get; private set; }

		public SpeechStat Stat { get; private set; }

		public double Time { get; private set; }
	}
}
