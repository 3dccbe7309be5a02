using UnityEngine;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// The match facts a speech trigger carries for the conditions of its cues, as the event
	/// handler in SpeechEventDispatcher saw them. Each handler sets only what its cues read; the
	/// rest keep their defaults. Positions are pitch positions; TargetDirection is the sign of z
	/// towards the goal the team concerned attacks.
	/// </summary>
	public class SpeechTriggerData
	{
		public int TargetDirection;
		public Vector3 BallPosition;
		public Vector3 BallKickedPosition;
		public Vector3 OutOfBoundsPosition;
		public Team PossessionTeam;
		public Referee.GameState GameState;
		public Kicking.KickType KickType;
		public Player KickedBy;
		public bool KickHitPost;
		public bool KickHitCross;
		public AudioBounceReason BounceReason;
		public bool IsBallHeld;
		public bool BallPassed;
		public int TacklerID;
		public Vector3 TacklePosition;
		public float TryDistance;
		public float PlayerFacingRadians;
		public bool IsOnBreakaway;
		public bool IsTackleActive;
		public bool IsDropGoalSuccessful;
		public CardManager.CardType CardType;
		public Referee.StoppageTypes StoppageType;
		public AudioStoppageType AudioStoppageType;
		public AudioStoppageReason AudioStoppageReason;

		/// <summary>
		/// Drops the match objects it holds and puts every value back to its default, so a pooled
		/// trigger carries nothing over to its next use.
		/// </summary>
		public void ReleaseReferences()
		{
			TargetDirection = 0;
			BallPosition = Vector3.zero;
			BallKickedPosition = Vector3.zero;
			OutOfBoundsPosition = Vector3.zero;
			PossessionTeam = null;
			GameState = default(Referee.GameState);
			KickType = default(Kicking.KickType);
			KickedBy = null;
			KickHitPost = false;
			KickHitCross = false;
			BounceReason = AudioBounceReason.Invalid;
			IsBallHeld = false;
			BallPassed = false;
			TacklerID = 0;
			TacklePosition = Vector3.zero;
			TryDistance = 0f;
			PlayerFacingRadians = 0f;
			IsOnBreakaway = false;
			IsTackleActive = false;
			IsDropGoalSuccessful = false;
			CardType = default(CardManager.CardType);
			StoppageType = default(Referee.StoppageTypes);
			AudioStoppageType = default(AudioStoppageType);
			AudioStoppageReason = AudioStoppageReason.Generic;
		}
	}
}
