using UnityEngine;
using PELRILOR.Rugby.Gameplay;
using static PELRILOR.Rugby.Gameplay.Kicking;

namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// The play-by-play cues' conditions that CommonConditions does not have: how the ball came
	/// loose, the kind of kick, the tackle's place and outcome, possession, and the stats behind
	/// the colour lines. Like the other condition classes, checks on the trigger's CustomData read
	/// what the event handler stored, and the second value of each pair is true.
	/// </summary>
	public class PlayByPlayConditions : CommonConditions
	{
		/// <summary>
		/// Pitch lines: the touchlines and dead-ball lines, and the band before the goal line
		/// (FieldConstants.GoalLineZ) counted as close to it.
		/// </summary>
		private const float TouchLineX = 31.82f;
		private const float DeadBallLineZ = 64.15f;
		private const float CloseToGoalLineZ = 40.0f;
		/// <summary>
		/// A tackle within this many metres either side of the gain line is near it.
		/// </summary>
		private const float NearGainLine = 2.0f;
		/// <summary>
		/// Seconds since one of the player's own samples played for a player to be called again.
		/// </summary>
		private const double PlayerAgainThreshold = 10.0;
		/// <summary>
		/// More ruck turnovers than this is a high count.
		/// </summary>
		private const float HighTurnovers = 5.0f;
		/// <summary>
		/// A defence missing no more than this share of its tackles is strong.
		/// </summary>
		private const float StrongDefenseMissedShare = 0.15f;

		public PlayByPlayConditions(SpeechManager speechManager) : base(speechManager)
		{
		}

		#region BALL RELEASE

		/// <summary>
		/// The ball bounced because the carrier dropped it in open play.
		/// </summary>
		public ConditionPair BallReleaseDrop(SpeechContext context)
		{
			return new ConditionPair(HasBounceReason(context, AudioBounceReason.Dropped), true);
		}

		/// <summary>
		/// The ball bounced from a kick.
		/// </summary>
		public ConditionPair BallReleaseKick(SpeechContext context)
		{
			return new ConditionPair(HasBounceReason(context, AudioBounceReason.Kicked), true);
		}

		/// <summary>
		/// The ball bounced from a pass: nobody caught it.
		/// </summary>
		public ConditionPair IsBadPass(SpeechContext context)
		{
			return new ConditionPair(HasBounceReason(context, AudioBounceReason.Passed), true);
		}

		private bool HasBounceReason(SpeechContext context, AudioBounceReason reason)
		{
			SpeechTriggerData customData = context.Trigger.CustomData;
			return customData != null && customData.BounceReason == reason;
		}

		#endregion

		#region KICK TYPES

		public ConditionPair IsKickOff(SpeechContext context)
		{
			return new ConditionPair(IsKickType(context, KickType.Kickoff), true);
		}

		public ConditionPair IsNotKickOff(SpeechContext context)
		{
			ConditionPair pair = IsKickOff(context);
			pair[0] = !pair[0];
			return pair;
		}

		public ConditionPair IsKickTypeChip(SpeechContext context)
		{
			return new ConditionPair(IsKickType(context, KickType.Chip), true);
		}

		public ConditionPair IsKickTypeUpUnder(SpeechContext context)
		{
			return new ConditionPair(IsKickType(context, KickType.UpUnder), true);
		}

		public ConditionPair IsKickTypeNotATap(SpeechContext context)
		{
			return new ConditionPair(!IsKickType(context, KickType.TapKick), true);
		}

		private bool IsKickType(SpeechContext context, KickType kickType)
		{
			SpeechTriggerData customData = context.Trigger.CustomData;
			return customData != null && customData.KickType == kickType;
		}

		#endregion

		#region POSSESSION

		/// <summary>
		/// The ball carrier's team has just won the ball: the player who had it before was on the
		/// other side.
		/// </summary>
		public ConditionPair IsNewPossession(SpeechContext context)
		{
			bool result = false;
			Ball ball = audioHelpers.referee.Ball;
			if (ball.IsHeld)
			{
				result = ball.LastHoldingTeam != ball.HoldingPlayer.Team;
			}
			return new ConditionPair(result, true);
		}

		/// <summary>
		/// The ball carrier (the trigger's player) was called by name a moment ago: one of his own
		/// samples played within the last PlayerAgainThreshold seconds.
		/// </summary>
		public ConditionPair IsPlayerAgain(SpeechContext context)
		{
			bool result = false;
			if (context.Params != null && context.Params.Count > 0 && context.Params[0].Length > 0)
			{
				string player = context.Params[0][0] as string;
				for (int i = 0; i < speechManager.PlayerMultibank.Count && !result; i++)
				{
					BankDefEntry entry = speechManager.PlayerMultibank[i];
					result = entry.Parameters[0] == player && entry.TimeStamp > 0 &&
						AudioSettings.dspTime - entry.TimeStamp < PlayerAgainThreshold;
				}
			}
			return new ConditionPair(result, true);
		}

		#endregion

		#region TACKLES

		public ConditionPair IsTackleInBounds(SpeechContext context)
		{
			bool result = false;
			SpeechTriggerData customData = context.Trigger.CustomData;
			if (customData != null)
			{
				result = Mathf.Abs(customData.TacklePosition.x) <= TouchLineX && Mathf.Abs(customData.TacklePosition.z) <= DeadBallLineZ;
			}
			return new ConditionPair(result, true);
		}

		public ConditionPair IsTackleNotInEZ(SpeechContext context)
		{
			bool result = false;
			SpeechTriggerData customData = context.Trigger.CustomData;
			if (customData != null)
			{
				result = Mathf.Abs(customData.TacklePosition.z) < FieldConstants.GoalLineZ;
			}
			return new ConditionPair(result, true);
		}

		/// <summary>
		/// The carrier was stopped within 10 metres of the line his team attacks.
		/// </summary>
		public ConditionPair IsTackleCloseEZ(SpeechContext context)
		{
			bool result = false;
			SpeechTriggerData customData = context.Trigger.CustomData;
			if (customData != null)
			{
				float z = customData.TacklePosition.z * audioHelpers.referee.PossessionTeam.TargetDirection;
				result = z > CloseToGoalLineZ && z < FieldConstants.GoalLineZ;
			}
			return new ConditionPair(result, true);
		}

		public ConditionPair IsTackleNearGainline(SpeechContext context)
		{
			bool result = false;
			SpeechTriggerData customData = context.Trigger.CustomData;
			if (customData != null)
			{
				result = Mathf.Abs(customData.TacklePosition.z - audioHelpers.referee.GainLinePosition.z) < NearGainLine;
			}
			return new ConditionPair(result, true);
		}

		/// <summary>
		/// No tackle has been broken since the last tackle started.
		/// </summary>
		public ConditionPair IsTackleNotBroken(SpeechContext context)
		{
			bool result = true;
			for (int i = 0; i < speechManager.TriggerHistory.Count && result; i++)
			{
				SpeechTriggerHistory history = speechManager.TriggerHistory[i];
				result = history.TriggerName != SpeechContextManager.SpeechTrigger.TackleBroken ||
					history.TriggerTime < audioHelpers.LastTackleImpact;
			}
			return new ConditionPair(result, true);
		}

		#endregion

		#region STATS

		/// <summary>
		/// The team that won the ruck has turned the ball over more than HighTurnovers times.
		/// </summary>
		public ConditionPair IsStatsHighTurnovers(SpeechContext context)
		{
			int team = audioHelpers.SpeechStatTracker.GetTeam(audioHelpers.referee.Ball.LastHoldingTeam);
			bool result = audioHelpers.SpeechStatTracker.GetStat(team, SpeechStatData.SpeechStat.RuckTurnover) > HighTurnovers;
			return new ConditionPair(result, true);
		}

		/// <summary>
		/// The tackler's team has missed no more than 15% of its tackles.
		/// </summary>
		public ConditionPair IsStrongDefense(SpeechContext context)
		{
			bool result = false;
			SpeechTriggerData customData = context.Trigger.CustomData;
			if (customData != null)
			{
				int team = audioHelpers.SpeechStatTracker.GetTeam(customData.TacklerID);
				float attempts = audioHelpers.SpeechStatTracker.GetStat(team, SpeechStatData.SpeechStat.TackleAttempt);
				float successes = audioHelpers.SpeechStatTracker.GetStat(team, SpeechStatData.SpeechStat.TackleSuccess);
				result = attempts > 0 && (attempts - successes) / attempts <= StrongDefenseMissedShare;
			}
			return new ConditionPair(result, true);
		}

		#endregion
	}
}
