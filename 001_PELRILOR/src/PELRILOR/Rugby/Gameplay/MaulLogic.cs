/*
 * Runs one player's part in a maul: coroutines that bring the player into the maul, update their
 * formation slot, take them out, fill a gate beside the maul or ground the ball, plus positions
 * measured from the maul's centre. The entry paths give a scrum half's role to the fly half, set
 * the MaulPlayer state and make the player the team's CoreMauler; FormMaul and
 * JoinMaulAsCoreMaulerAction then run EnterMaul, whose IsEnteringMaul flag stays set until
 * FinalizeEnterMaul. Mauling runs while that state lasts, and LeaveMaul waits on the slot's Exit.
 * Every position is offset along z by TargetGoalDirection, so it flips with the attacking
 * direction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	////////////////////////////////////////////////////////////////////////
	// class MaulLogic
	////////////////////////////////////////////////////////////////////////
	public class MaulLogic
	{
		#region Declarations

		public MaulLogic(Player player)
		{
			this.player = player;
		}

		private Player player;

		public Player Player { get { return player; } }

		/// <summary> True if the player is currently doing the LeaveMaul procedure. </summary>
		public bool IsLeavingMaul { get; set; }
		
		/// <summary> True if the player is currently doing the EnterMaul procedure. </summary>
		public bool IsEnteringMaul { get; set; }

		public bool BoundToMaul { get; set; }

		/// <summary>
		/// Derived from the player's state, so it turns false as soon as anything moves the player
		/// out of MaulPlayer.
		/// </summary>
		public bool IsInMaul { get { return Player.State == Player.PlayerState.MaulPlayer; } }

		public void OnDestroy()
		{
			player = null;
		}

		[System.Diagnostics.Conditional("DEBUGBUILD")]
		public void Log(string s)
		{
		}
		#endregion

		#region Position Calculations
		public bool IsScrumHalfAtMaulPosition()
		{
			Vector3 targetPosition = MaulScrumHalfPosition();
			// Compares only the flat position, within MovementLogic.CloseEnough, against
			// MaulScrumHalfPosition.
			if(Player.Position.FlatEquals(targetPosition, Player.MovementLogic.CloseEnough))
				return true;

			return false;
		}
		#endregion
		#region State

		/// <summary> Called when the first player first makes contact. </summary>
		public IEnumerator FormMaul()
		{
			// The swap happens only when ScrumHalf is both the assigned and the current role, so a
			// player already moved out of it is left alone.
			if (Player.Role == PlayerRole.ScrumHalf && Player.Role == Player.CurrentRole)
				Player.Team.SwapRole(Player, PlayerRole.FlyHalf);

			Player.StopDead();
			Player.State = Player.PlayerState.MaulPlayer;
			Player.Team.MaulTeam.CoreMauler = Player;
			Player.TackleLogic.IsTackling = false;
			Player.TackleLogic.IsBeingTackled = false;

			Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidProps;

			yield return EnterMaul();
			
			// Energy is charged only after the team's PlayerEnterMaul has finished;
			// JoinMaulAsCoreMaulerAction charges none.
			Player.UpdatePlayerEnergy(PlayerAttributes.EnergyModifyingEvent.Mauling);
		}

		/// <summary> Called when the player wants to join contact. </summary>
		public IEnumerator JoinMaulAsCoreMaulerAction()
		{
			if (Player.Role == PlayerRole.ScrumHalf && Player.Role == Player.CurrentRole)
				Player.Team.SwapRole(Player, PlayerRole.FlyHalf);

			Player.StopDead();
			Player.State = Player.PlayerState.MaulPlayer;
			Player.Team.MaulTeam.CoreMauler = Player;
			Player.JoinCoreMauler = false;
			Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidProps;

			Player.TackleLogic.IsTackling = false;
			Player.TackleLogic.IsBeingTackled = false;
			
			yield return EnterMaul();
		}

		/// <summary> Move to position without entering mode yet </summary>
		public IEnumerator JoinMaulNonTackle()
		{
			// Clears the flag that LineoutLogic.Update raises after a back-throw catch.
			Player.Referee.TriggerMaul = false;
			
			if (Player.Role == PlayerRole.ScrumHalf && Player.Role == Player.CurrentRole)
				Player.Team.SwapRole(Player, PlayerRole.FlyHalf);

			Player.State = Player.PlayerState.MaulPlayer;
			Player.Team.MaulTeam.CoreMauler = Player;

			// The target is recomputed each pass because the maul position can move while the
			// player walks in, facing the ball. Pathfinding is changed only on arrival, and this
			// path never calls EnterMaul.
			while(!Player.Position.FlatEquals(MaulDefaultMaulerPosition(), Player.MovementLogic.CloseEnough))
				yield return Player.MovementLogic.MoveToPointNoCollisions(MaulDefaultMaulerPosition(), Player.Ball.Position);

			Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidProps;
		}

		public IEnumerator EnterMaul()
		{
			IsEnteringMaul = true;
			// IsEnteringMaul stays true after this returns; only FinalizeEnterMaul clears it.
			yield return Player.Team.MaulTeam.PlayerEnterMaul(Player);
		}

		public IEnumerator Mauling()
		{
			while(Player.State == Player.PlayerState.MaulPlayer)
			{
				FormationPlayer formationPlayer = Player.Team.MaulTeam.GetPlayerInFormation(Player);
				// Players without a formation slot just wait out the frame.
				if(!object.ReferenceEquals(formationPlayer, null))
					formationPlayer.Update();

				yield return null;
			}
		}

		public void FinalizeEnterMaul()
		{
			IsEnteringMaul = false;
		}

		public IEnumerator EndMaul(IEnumerator action)
		{
			// A null action fires MaulEnded at once; otherwise the event waits for the action to
			// finish.
			if(action != null)
			{
				yield return action;
			}

			GameEventManager.Instance.FireEvent(new GameEvents.MaulEnded() { PlayerId = Player.PlayerId });
		}

		public IEnumerator LeaveMaul()
		{
			IsLeavingMaul = true;
			
			if (Player.Team.MaulTeam.GetPlayerInFormation(Player) != null)
			{
				// When the opponents hold the ball and their scrum half runs, the exit waits the
				// tuned delay and plays at the tuned speed; FinishLeavingMaul restores speed 1.0.
				if (Player.Team.OtherTeam.HasPossession && Player.Team.OtherTeam.FormationScrumHalfAction == Team.ScrumHalfAction.Run)
				{
					yield return Player.WaitSecondsAction(MaulTunables.GetInstance().GetDifficultyTunables().ScrumHalfRunBackRowEjectDelay);
					Player.Animator.PlaybackSpeed = MaulTunables.GetInstance().GetDifficultyTunables().ScrumHalfRunBackRowEjectSpeed;
					Player.ShouldJoinMaul = false;
					Player.BehaviourLogic.ForceBehaviourSearch = true;
				}
				
				// Blocking.
				yield return Player.Team.MaulTeam.GetPlayerInFormation(Player).Exit();
				// IsLeavingMaul is cleared only on this path; without a formation slot it stays
				// true.
				IsLeavingMaul = false;
			}
		}

		/// <summary> Fills the gate. </summary>
		public IEnumerator MoveToGate()
		{
			Player.MovementLogic.UsingFreeMovement = false;
			Player.MovementLogic.StopAtTarget = false;
			Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidOpponents;

			// Never ends by itself; the caller must stop it. The gate is read again every frame,
			// and within 2.5 m the player switches to free movement and faces 5 m past the gate
			// along the goal direction.
			while (true)
			{
				Vector3 gatePosition = Player.MaulLogic.MaulGatePosition();
				if (Player.Position.DistXZ(gatePosition) < 2.5f)
				{
					Player.MovementLogic.IgnoreAnimationForMovement = true;
					Player.MovementLogic.UsingFreeMovement = true;
					Player.MovementLogic.SetFaceTarget(gatePosition + new Vector3(0, 0, 5f * Player.TargetGoalDirection));
				}
				else
				{
					Player.MovementLogic.SetFaceTarget(gatePosition);
				}

				Player.MovementLogic.Target = gatePosition;

				yield return null;
			}
		}

		/// <summary> Grounds the ball. </summary>
		public IEnumerator GroundBall()
		{
			player.Animator.SetTrigger(PlayerAnimator.Collapse);

			// Waits for the base layer's transition to finish; only if it reached the lying-down
			// state is the touchdown fired and the ball released, otherwise nothing happens.
			while (player.Animator.IsInTransition(0))
				yield return null;

			if (player.Animator.IsInAnimState(PlayerAnimator.MaulLyingDown))
			{
				GameEventManager.Instance.FireEvent(new GameEvents.BallTouchedDown() { Player = player, Position = player.Ball.Position });
				player.ReleaseBall();
			}
		}
		#endregion

		#region Locations
		public void FinishLeavingMaul()
		{
			Player.Animator.PlaybackSpeed = 1.0f;
		}

		public Vector3 MaulScrumHalfPosition()
		{
			// Possession team stands 4 m behind the maul, the others 5 m; with the maul at z = 10
			// and TargetGoalDirection 1 the possession team's scrum half stands at z = 6.
			float offset = 4.0f;
			if (Player.Team != Player.Referee.PossessionTeam)
				offset = 5.0f;
			
			return Maul.GetInstance().MaulPosition - new Vector3(0, 0, offset * Player.TargetGoalDirection);
		}

		public Vector3 MaulScrumHalfTakeBallPosition()
		{
			float offset = MaulTunables.GetInstance().ScrumHalfBaseOffset;

			// More than 6 players adds the second-row offset and 5 or 6 the first-row offset; 4 or
			// fewer uses the base offset alone.
			int count = Player.Team.MaulTeam.PlayersInMaul;
			if(count > 6)
				offset += MaulTunables.GetInstance().ScrumHalfOffsetForSecondRow;
			else if(count > 4)
				offset += MaulTunables.GetInstance().ScrumHalfOffsetForFirstRow;

			if(Player.Team.FormationScrumHalfAction == Team.ScrumHalfAction.PickUp)
				offset -= MaulTunables.GetInstance().ScrumHalfPickupOffset;

			return Maul.GetInstance().MaulPosition - new Vector3(0, 0, offset * Player.TargetGoalDirection);
		}

		public Vector3 MaulDefaultMaulerPosition()
		{
			return Maul.GetInstance().MaulPosition - new Vector3(0, 0, 0.5f * Player.TargetGoalDirection);
		}

		public Vector3 MaulGatePosition()
		{
			// Gate sits 3 m to whichever side of the maul the player is on and offset behind it;
			// the two teams differ only in that offset. With the maul at x = 0, the player at x =
			// 2, direction 1 and offset 2, the gate is at (+3, 0, -2) from the maul, and a player
			// level with the maul's x takes the -x side.
			float offset = MaulTunables.GetInstance().PossessionTeamGateOffset;
			if (Player.Team != Player.Referee.PossessionTeam)
			{
				offset = MaulTunables.GetInstance().DefendingTeamGateOffset;
				if (Player.Position.x > Maul.GetInstance().MaulPosition.x)
				{
					return Maul.GetInstance().MaulPosition + new Vector3(3.0f, 0, offset * -Player.TargetGoalDirection);
				}
				return Maul.GetInstance().MaulPosition - new Vector3(3.0f, 0, offset * Player.TargetGoalDirection);
			}

			if (Player.Position.x > Maul.GetInstance().MaulPosition.x)
			{
				return Maul.GetInstance().MaulPosition + new Vector3(3.0f, 0, offset * -Player.TargetGoalDirection);
			}
			return Maul.GetInstance().MaulPosition - new Vector3(3.0f, 0, offset * Player.TargetGoalDirection);
		}
		#endregion
	}
}
