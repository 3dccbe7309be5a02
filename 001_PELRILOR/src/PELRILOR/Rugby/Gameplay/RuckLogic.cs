/*
 * Drives one player's part in a rugby ruck: setting up a ruck from a tackle, a tackler joining, or
 * a dive on the ball; coroutines that hold position near the gate, play the entry animation and
 * later leave; and actions that release the ball and update the HUD meters. The methods share the
 * Ruck singleton, the team's RuckTeam and the flags held here. A ruck must be set up and formed
 * before EnterRuckAction runs, since that coroutine does nothing without a RuckTeam slot for the
 * player. LeaveRuck keeps IsLeavingRuck true for its whole exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.Menu;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	public class RuckLogic
	{
		private Player player;
		private bool hasEnteredRuck;

		public RuckLogic( Player player )
		{
			this.player = player;
		}

		public Player Player { get { return player; } }

		Team Team
		{
			get
			{
				return Player.Team;
			}
		}

		// WARNING: when this is true, even though this player has exited the ruck, 
		//			they may still need to be processed with the ruck logic. If they're  
		//			not, was a bug where the player took forever to leave the ruck
		public bool IsLeavingRuck
		{
			get;
			set;
		}

		public bool HasEnteredRuck
		{
			get
			{
				return hasEnteredRuck;
			}

			set
			{
				hasEnteredRuck = value;
			}
		}

		/// <summary>
		/// Derived only from the player's state, which the ruck-starting methods and
		/// EnterRuckAction set at their start, so this is already true before the entry animation
		/// finishes.
		/// </summary>
		public bool IsInRuck
		{
			get
			{
				return Player.State == Player.PlayerState.RuckPlayer;
			}
		}

		// WARNING: Seen only on defensive players
		public bool IsFrozenForRuck
		{
			get;
			set;
		}

		/// <summary>
		/// EnterRuckAction checks Player for null after each yield so that it stops cleanly once
		/// this runs; the other members use Player without such checks.
		/// </summary>
		public void OnDestroy()
		{
			player = null;
		}

		/// <summary>
		/// The Conditional attribute removes every call to this method unless DEBUGBUILD is
		/// defined.
		/// </summary>
		[System.Diagnostics.Conditional( "DEBUGBUILD" )]
		public void Log( string s )
		{
		}
		public IEnumerator StayGoalSideOfPendingRuck()
		{
			// The tunables are read once, so changes made while the coroutine runs are not picked
			// up.
			float xOffsetFromTargetToFaceForward = RuckTunables.GetInstance().OffsetFromTargetToFaceForward;
			float xOffsetScale = RuckTunables.GetInstance().PreRuckGateOffsetScaleX;
			float zOffsetScale = RuckTunables.GetInstance().PreRuckGateOffsetScaleZ;
			// This loop never ends; the caller must stop the coroutine.
			while ( true )
			{
				Vector3 gatePosition = Player.Team.RuckTeam.RuckGatePosition( Player );
				Vector3 ballToGate = gatePosition - Player.Ball.Position;
				// Each axis of the ball-to-gate vector is scaled separately; with the ball at
				// (0,0,10), the gate at (2,0,8) and scales 0.5 and 2, the offset is (1,0,-4) and
				// the target is (1,0,6).
				Vector3 scaledOffset = new Vector3( ballToGate.x * xOffsetScale, 0.0f, ballToGate.z * zOffsetScale );
				Vector3 targetPosition = Player.Ball.Position + scaledOffset;
				Player.MovementLogic.Target = targetPosition;

				// Compares distances from the centre line (absolute x values), not signed
				// positions.
				float xOffsetFromTarget = Mathf.Abs( targetPosition.x ) - Mathf.Abs( Player.Position.x );
				// The player only turns to face the attacking direction while level with the
				// target and behind the ball from their team's point of view.
				if ( ( Player.Team.TargetDirection > 0.0f && Player.Position.z < Player.Ball.Position.z )
					|| ( Player.Team.TargetDirection < 0.0f && Player.Position.z > Player.Ball.Position.z )
					)
				{
					if ( Mathf.Abs( xOffsetFromTarget ) <= xOffsetFromTargetToFaceForward )
					{
						Vector3 faceTarget = new Vector3(
							Player.Position.x,
							0.0f,
							Player.Position.z + Player.Team.TargetDirection );
						Player.MovementLogic.SetFaceTarget( faceTarget );
					}
				}

				yield return null;
			}
		}

		/// <summary>
		/// Does nothing outside open play or when the ball carrier is found to be in touch; an
		/// injured player keeps the Injured state but still becomes the main rucker.
		/// </summary>
		public void TackleeFormRuck()
		{
			if ( Player.Referee.State != Referee.GameState.OpenPlay )
			{
				return;
			}

			if ( Player.Referee.RulesManager.OutOfBoundsHelper.CheckBallCarrierForTouchBeforeRuck() )
			{
				return;
			}

			if ( Player.State != Player.PlayerState.Injured )
			{
				Player.State = Player.PlayerState.RuckPlayer;
			}

			Player.Team.RuckTeam.MainRucker = Player;

			// The ruck is set up at the tackled player's position before the team forms around it.
			Ruck.GetInstance().SetupRuck( Player.Position, Player.Team );
			Player.Team.RuckTeam.FormRuck( Player );
			Player.TackleLogic.IsTackling = false;
			Player.TackleLogic.IsBeingTackled = false;
		}

		/// <summary>
		/// Unlike the other entry points, this skips the open-play and touch checks and does not
		/// call SetupRuck; it forces the RuckPlayer state even on an injured player and blocks the
		/// get-up animation.
		/// </summary>
		public void TacklerJoinRuck()
		{
			Player.Animator.SetBool( PlayerAnimator.CanGetUp, false );
			Player.State = Player.PlayerState.RuckPlayer;

			Player.Team.RuckTeam.MainRucker = Player;

			Player.Team.RuckTeam.FormRuck( Player );
			Player.TackleLogic.IsTackling = false;
			Player.TackleLogic.IsBeingTackled = false;
		}

		public void InitiateRuckFromDiveOnBall()
		{
			if ( Player.Referee.State != Referee.GameState.OpenPlay )
			{
				return;
			}

			if ( Player.Referee.RulesManager.OutOfBoundsHelper.CheckBallCarrierForTouchBeforeRuck() )
			{
				return;
			}

			if ( Player.State != Player.PlayerState.Injured )
			{
				Player.State = Player.PlayerState.RuckPlayer;
			}

			Player.Team.RuckTeam.MainRucker = Player;

			Ruck.GetInstance().SetupRuck( Player.Position, Player.Team );
			Player.Team.RuckTeam.FormRuck( Player );

			// The nearest available opponent is also made a main rucker, so both teams form their
			// side of the ruck.
			Player otherTeamPlayer = Player.Team.GetClosestAvailableOpposingPlayer();
			otherTeamPlayer.State = Player.PlayerState.RuckPlayer;
			otherTeamPlayer.Team.RuckTeam.MainRucker = otherTeamPlayer;
			otherTeamPlayer.Team.RuckTeam.FormRuck( otherTeamPlayer );
		}

		public IEnumerator EnterRuckAction()
		{
			RuckTeam.RuckPlayer ruckPlayer = Player.Team.RuckTeam.GetRuckPlayer( Player );
			// The player has no RuckTeam slot, so there is nothing to enter.
			if ( ruckPlayer == null )
			{
				yield break;
			}

			Player.Animator.SetBool( PlayerAnimator.CanGetUp, false );
			Player.State = Player.PlayerState.RuckPlayer;

			Transform transformToMatchWith = Player.Team.FormationLocationRig
				.GetPlayerFormationTransform( ( ruckPlayer.Index + 1 ) );

			// note: ruckPlayer index is 0-7, playerFromation() wants 1-15
			Player.Animator.CrossFadeNormalizedTransition( ruckPlayer.RuckEnterAnimation, 0.2f );

			// Gives the animator a frame to begin the cross-fade before IsInTransition is polled.
			yield return null;
			while ( Player != null && Player.Animator.IsInTransition( 0 ) )
			{
				yield return null;
			}

			if ( Player != null )
			{
				// Root matching is applied only while the team's formation rig is in ruck
				// formation.
				if ( Player.Team.FormationLocationRig.FormationType == FormationType.Ruck )
				{
					Player.Animator.MatchTarget( transformToMatchWith.position, transformToMatchWith.rotation,
						AvatarTarget.Root, new MatchTargetWeightMask( Vector3.one, 1.0f ), 0.0f,
						ruckPlayer.RuckIdleBlendTimeInEnter );
				}
			}

			// loop until we've reached the idle animation desired
			while ( Player != null && !Player.Animator.IsInAnimState( ruckPlayer.RuckIdleAnimation ) )
			{
				if ( !Player.ShouldJoinRuck )
				{
					// If the match target corner has broke in which case the player is
					// entering an area they shouldn't -> quit the match target
					if ( Player.Animator.Animator.isMatchingTarget )
					{
						Player.Animator.Animator.InterruptMatchTarget( true );
					}
				}
				yield return null;
			}

			if ( Player != null )
			{
				// The team is told the player has joined only after the ruck idle animation is
				// reached.
				Player.Team.RuckTeam.PlayerJoined( Player );
			}
		}

		public IEnumerator LeaveRuck()
		{
			IsLeavingRuck = true;

			RuckTeam.RuckPlayer ruckPlayer = Player.Team.RuckTeam.GetRuckPlayer( Player );

			// wait a sec for the sake of the player looking like they're leaving, but not stopping helping us
			if ( ruckPlayer != null )
			{
				// The slot index is read before Reset so that the delay still reflects the slot
				// the player held.
				int ruckPlayerIndex = ruckPlayer.Index;
				ruckPlayer.Reset();
				// Delay = exit minimum + random variation + k × additional time, where k is 0 for
				// slots above 2, 1 for slot 2, and 2 for slots 0 and 1 or for no slot; for example
				// 0.5 + 0.1 + 2 × 0.4 = 1.4 s for slot 1.
				if ( ruckPlayerIndex > 2 )
				{
					yield return Player.WaitSecondsAction( RuckTunables.GetInstance().RuckPlayerExitTimeMin + UnityEngine.Random.Range( 0, RuckTunables.GetInstance().RuckPlayerExitTimeVariation ) );
				}
				else if ( ruckPlayerIndex > 1 )
				{
					yield return Player.WaitSecondsAction( RuckTunables.GetInstance().RuckPlayerExitTimeMin + UnityEngine.Random.Range( 0, RuckTunables.GetInstance().RuckPlayerExitTimeVariation ) + ( 1 * RuckTunables.GetInstance().RuckPlayerExitTimeAdditionalTime ) );
				}
				else
				{
					// give the guy who initiated on the ruck more time to leave
					yield return Player.WaitSecondsAction( RuckTunables.GetInstance().RuckPlayerExitTimeMin + UnityEngine.Random.Range( 0, RuckTunables.GetInstance().RuckPlayerExitTimeVariation ) + ( 2 * RuckTunables.GetInstance().RuckPlayerExitTimeAdditionalTime ) );
				}
			}
			else
			{
				yield return Player.WaitSecondsAction( RuckTunables.GetInstance().RuckPlayerExitTimeMin + UnityEngine.Random.Range( 0, RuckTunables.GetInstance().RuckPlayerExitTimeVariation ) + ( 2 * RuckTunables.GetInstance().RuckPlayerExitTimeAdditionalTime ) );
			}

			// NOTE: Transition responsible for exiting the ruck comes as a result of the FreeToMove
			// issued as a result of the Tackle State Machine (see Hit code)
			Player.Animator.SetBool( PlayerAnimator.CanGetUp, true );

			IsFrozenForRuck = false;

			// An injured player skips the stand-up but is still set to Free.
			if ( !Player.IsInjured )
			{
				yield return Player.GetStandUpAction();
			}

			Player.State = Player.PlayerState.Free;

			// Cleared last, so the flag stays true through the wait and the stand-up.
			IsLeavingRuck = false;
		}

		public void RuckPreventSteal()
		{
			// Only the ball holder can set the team's hold-to-prevent-steal flag.
			if ( !Player.HasBall )
			{
				return;
			}

			Player.Team.RuckTeam.RuckBallHeldToPreventSteal = true;
		}

		/// <summary>
		/// Releases the ball at once, without the arm-layer fade that RuckReleaseBall uses.
		/// </summary>
		public void RuckReleaseBallAction()
		{
			if ( !Player.HasBall )
			{
				return;
			}

			Player.ReleaseBall();
			Ruck.GetInstance().RuckBallReleased = true;
			Ruck.GetInstance().DisplayMeters();
			FormationMeterManager.GetInstance().SetRuckClockEnabled( false );
			FormationMeterManager.GetInstance().FormationPrompt.SetEnabled( false );

			GameSettings.ControllerSettings controllerSettings = Player.Referee.IsHomeTeam( Player.Team ) ? GameSettings.ControllerSettings.HOME : GameSettings.ControllerSettings.AWAY;
			// The HUD meter side belonging to this player's team, home or away, is set to full
			// opacity.
			FormationMeterManager.GetInstance().SetMeterSideOpacity( GameHudViewController.GetInstance().GetTeamGUISide( controllerSettings ), 1.0f );

			Player.Team.RuckTeam.RuckBallHeldToPreventSteal = false;
		}

		public IEnumerator RuckScrumHalfMoveToPostSecurePosition()
		{
			// The target is read twice; the face target is one unit past it in the direction of
			// the goal the player attacks.
			Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;

			yield return Player.MovementLogic.MoveToPointHighPriorityFreeNoPathfinding(
				Player.Team.RuckTeam.RuckScrumHalfPostSecurePosition(),
				Player.Team.RuckTeam.RuckScrumHalfPostSecurePosition() + new Vector3( 0, 0, Player.TargetGoalDirection ) );

			// WARNING: If you ever change the way this function ends, make sure 
			// the ruck animations dont end up waiting for a function that never happens!
			// (which they did for a week...)
			while ( true )
			{
				yield return null;
			}
		}

		/// <summary>
		/// ruckCenterX holds a z value: the ruck's z moved OffsideOffset back toward the player's
		/// own side; multiplying by TargetGoalDirection makes one test cover both directions, so
		/// with the ruck at z 20, an offset of 2 and direction -1 the line is 22 and a player at z
		/// 21 is offside.
		/// </summary>
		public bool IsRuckOffside()
		{
			float ruckCenterX = Ruck.GetInstance().RuckPosition.z - RuckTunables.GetInstance().OffsideOffset * Player.TargetGoalDirection;
			if ( Player.Position.z * Player.TargetGoalDirection > ruckCenterX * Player.TargetGoalDirection )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// RuckBallReleased is set before the fade, but the ball only leaves the player's hands
		/// after it.
		/// </summary>
		public IEnumerator RuckReleaseBall()
		{
			float weight = 1.0f;
			Player.Animator.SetBool( PlayerAnimator.MaskArms, false );

			FormationMeterManager.GetInstance().SetRuckClockEnabled( false );
			FormationMeterManager.GetInstance().FormationPrompt.SetEnabled( false );

			GameSettings.ControllerSettings controllerSettings = Player.Referee.IsHomeTeam( Player.Team ) ? GameSettings.ControllerSettings.HOME : GameSettings.ControllerSettings.AWAY;
			FormationMeterManager.GetInstance().SetMeterSideOpacity( GameHudViewController.GetInstance().GetTeamGUISide( controllerSettings ), 1.0f );

			Ruck.GetInstance().RuckBallReleased = true;

			// Each frame the weight keeps 90% of its value; after 22 frames it reaches about 0.098
			// and the loop stops, so the layers are left at that weight, not at zero.
			while ( weight > 0.1f )
			{
				weight = Mathf.Lerp( weight, 0.0f, .1f );
				Player.Animator.SetLayerWeight( 1, weight );
				Player.Animator.SetLayerWeight( 2, weight );
				yield return null;
			}

			Player.ReleaseBall();
			Ruck.GetInstance().DisplayMeters();
			Player.Team.RuckTeam.RuckBallHeldToPreventSteal = false;
		}

		/// <summary>
		/// Can run after the ball is already gone: it releases only if the player holds the ball
		/// and shows the ruck meters only when no formation meter is active.
		/// </summary>
		public void FinalizeRuckReleaseBall()
		{
			FormationMeterManager.GetInstance().SetRuckClockEnabled( false );
			FormationMeterManager.GetInstance().FormationPrompt.SetEnabled( false );

			GameSettings.ControllerSettings controllerSettings = Player.Referee.IsHomeTeam( Player.Team ) ? GameSettings.ControllerSettings.HOME : GameSettings.ControllerSettings.AWAY;
			FormationMeterManager.GetInstance().SetMeterSideOpacity( GameHudViewController.GetInstance().GetTeamGUISide( controllerSettings ), 1.0f );

			Ruck.GetInstance().RuckBallReleased = true;

			if ( Player.HasBall )
			{
				Player.ReleaseBall();
			}

			if ( FormationMeterManager.GetInstance().ActiveStatus ==
				FormationMeterManager.FormationMeterStatus.None )
			{
				Ruck.GetInstance().DisplayMeters();
			}

			Player.Team.RuckTeam.RuckBallHeldToPreventSteal = false;
		}

		/// <summary>
		/// This loop never ends. Within 2.5 units of the gate the player switches to free movement,
		/// ignores animation for movement and faces 5 units past the gate toward the attacking
		/// direction. These settings stay in place if the player later moves away.
		/// </summary>
		public IEnumerator MoveToGate()
		{
			Player.MovementLogic.UsingFreeMovement = false;
			Player.MovementLogic.StopAtTarget = true;
			Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidOpponents;

			while ( true )
			{
				Vector3 gatePosition = Team.RuckTeam.RuckGatePosition( Player );
				if ( Player.Position.DistXZ( gatePosition ) < 2.5f )
				{
					Player.MovementLogic.IgnoreAnimationForMovement = true;
					Player.MovementLogic.UsingFreeMovement = true;
					Player.MovementLogic.SetFaceTarget(
						gatePosition + new Vector3( 0, 0, 5.0f * Team.TargetDirection ) );
				}
				else
				{
					Player.MovementLogic.SetFaceTarget( gatePosition );
				}

				Vector3 personalPosition = Team.RuckTeam.RuckGatePosition( player );
				// The slot's position offset is added only while the referee reports a tackle in
				// progress.
				if ( Player.Referee.IsTackleOccuring() )
				{
					RuckTeam.RuckPlayer ruckPlayerScratch = Team.RuckTeam.GetRuckPlayer( player );
					if ( !object.ReferenceEquals( ruckPlayerScratch, null ) )
					{
						personalPosition += ruckPlayerScratch.PositionOffset;
					}
				}
				Player.MovementLogic.Target = personalPosition;

				yield return null;
			}
		}
	}
}
