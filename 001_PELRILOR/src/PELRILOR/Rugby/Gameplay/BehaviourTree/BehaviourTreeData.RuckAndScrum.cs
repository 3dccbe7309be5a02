/*
 * Builds the behaviour-tree nodes used while the referee is in the ruck or scrum state, plus
 * helpers that map a set-piece to pass types and start scrum-half passes, kicks and runs. Each
 * node has a weight delegate that scores it for the current context, with 0 meaning it does not
 * apply, and either an action or a Children delegate. RuckTree and ScrumTree score 10 when the
 * referee state matches, and their children split players by state, role, possession and human
 * control. Child arrays are built on the first call to Children and cached in fields, so nodes
 * listed in them, including ones assigned later in the same method or elsewhere, only need to
 * exist by then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay.BehaviourTree
{

	public partial class BehaviourTreeData
	{
		/// <summary>
		/// Nodes here reference nodes assigned further down, such as RuckReleaseBall inside
		/// RuckTreeOffense's children. This works because child arrays are built only when Children
		/// first runs, not during this method.
		/// </summary>
		public void InitializeRuckData()
		{
			WaitAtRuck = new BehaviourNode();
			WaitAtRuck.Name = "WaitAtRuck";
			// A constant 1 keeps WaitAtRuck available under every parent that lists it. Nodes
			// whose condition holds score higher: RuckLeave scores 3 and RuckPlay scores 2.
			WaitAtRuck.Weight = (ctxt) => { return 1.0f; };
			WaitAtRuck.Action = (ctxt, args) => { return ctxt.Player.Wait(); };
			
			RuckLeave = new BehaviourNode();
			RuckLeave.Name = "RuckLeave";
			// Scores 3 when the player should not join the ruck and 0 when it should. Inside
			// RuckPlayerTree it competes with WaitAtRuck, which scores 1.
			RuckLeave.Weight = (ctxt) => { return (ctxt.Player.ShouldJoinRuck ? 0.0f : 3.0f);};
			RuckLeave.Action = (ctxt, args) => { return ctxt.Player.RuckLogic.LeaveRuck(); };
			
			RuckTreeOffense = new BehaviourNode();
			RuckTreeOffense.Name = "RuckTreeOffense";
			RuckTreeOffense.Weight = (ctxt) => { return ctxt.Team.HasPossession ? 1.0f : 0.0f;};
			// The ??= pattern builds the array once and returns that same array on every later
			// call. Reassigning a child node field after this first call does not change the
			// cached list.
			RuckTreeOffense.Children = () => RuckTreeOffenseChildren ??
				(RuckTreeOffenseChildren = new [] { JoinOffensiveLine, MoveWithPassline, MoveWithSupportLine, FullbackTree, RuckReleaseBall, ScrumHalfHangBackAction});
			
			RuckTreeDefense = new BehaviourNode();
			RuckTreeDefense.Name = "RuckTreeDefense";
			RuckTreeDefense.Weight = (ctxt) => { return ctxt.Team.HasPossession ? 0.0f : 1.0f;};
			RuckTreeDefense.Children = () => RuckTreeDefenseChildren ??
				(RuckTreeDefenseChildren = new [] { GetOnside, JoinDefensiveWall, DefensiveWall, MarkUp, Guard, FullbackTree, ScrumHalfHangBackAction });
			
			RuckMoveToGate = new BehaviourNode();
			RuckMoveToGate.Name = "RuckMoveToGate";
			// The conditional operator binds last, so the whole && expression is the condition.
			// Scores 1.1 while the player has not entered the ruck and is either more than
			// CloseEnough from its gate or facing more than 20 degrees off target. It is the exact
			// complement of EnterTheRuck's position and facing test.
			RuckMoveToGate.Weight = (ctxt) => { return 
					!ctxt.Player.RuckLogic.HasEnteredRuck 
					&& (!ctxt.Player.Position.FlatEquals(ctxt.Team.RuckTeam.RuckGatePosition(ctxt.Player), CloseEnough) || 
					    !ctxt.Player.FacingDirectionRadians.EqualsFloat(ctxt.Player.TargetFacingDirectionRadians, 20f * Mathf.Deg2Rad)) ? 
						1.1f : 0f; };
			RuckMoveToGate.Action = (ctxt, args) => { return ctxt.Player.RuckLogic.MoveToGate();};
			// When the node finishes, it sets IgnoreAnimationForMovement to false whatever
			// MoveToGate left it at.
			RuckMoveToGate.FinalAction = (plyr) => { plyr.MovementLogic.IgnoreAnimationForMovement = false; };
			
			EnterTheRuck = new BehaviourNode();
			EnterTheRuck.Name = "EnterTheRuck";
			// Marked uninterruptible once chosen. Example: a player within CloseEnough of the gate
			// and within 20 degrees of its target facing gets 0 here, 0 from RuckMoveToGate and 2
			// from this node. Once HasEnteredRuck is true, both of these nodes drop to 0.
			EnterTheRuck.Uninterruptible = true;
			EnterTheRuck.Weight = (ctxt) => 
			{
				return 
					!ctxt.Player.RuckLogic.HasEnteredRuck 
					&& ctxt.Player.Position.FlatEquals(ctxt.Team.RuckTeam.RuckGatePosition(ctxt.Player), CloseEnough) 
					&& ctxt.Player.FacingDirectionRadians.EqualsFloat(ctxt.Player.TargetFacingDirectionRadians, 20f * Mathf.Deg2Rad) ? 2.0f : 0f; 
			};
			EnterTheRuck.Action = (ctxt, args) => { return ctxt.Player.RuckLogic.EnterRuckAction();};
			
			RuckAddPlayer = new BehaviourNode();
			RuckAddPlayer.Name = "RuckAddPlayer";
			// Needs both the join flag and a non-null ruck player entry for this player. Without
			// that entry the gate position lookups in its children are never reached.
			RuckAddPlayer.Weight = (ctxt) => { return ctxt.Player.ShouldJoinRuck && ctxt.Team.RuckTeam.GetRuckPlayer(ctxt.Player) != null ? 2.0f : 0f;};
			RuckAddPlayer.Children = () => RuckAddPlayerChildren ?? (RuckAddPlayerChildren = new [] {RuckMoveToGate, EnterTheRuck, WaitAtRuck});
			
			RuckPreventSteal = new BehaviourNode();
			RuckPreventSteal.Name = "RuckPreventSteal";
			RuckPreventSteal.Weight = (ctxt) => 
			{
				// Applies to the ball carrier during the first second of the ruck while the
				// scrum-half is not yet at the ruck. Between 0.5 and 1.0 seconds, RuckReleaseBall
				// can also score 3 if the power margin is met, and then neither node outranks the
				// other.
				return ctxt.Player.HasBall 
				       && Ruck.GetInstance().TotalRuckTime < 1.0f 
				       && !ctxt.Team.RuckTeam.IsScrumHalfAtRuckPosition() 
						? 3.0f : 0f;
			};
			// Uses StartAction rather than Action, so it sets up the player once and no per-tick
			// action is given here.
			RuckPreventSteal.StartAction = (plyr, args) => { plyr.RuckLogic.RuckPreventSteal(); };
			
			RuckReleaseBall = new BehaviourNode();
			RuckReleaseBall.Name = "RuckReleaseBall";
			RuckReleaseBall.Weight = (ctxt) => 
			{
				return ctxt.Player.HasBall 
				       && Ruck.GetInstance().TotalRuckTime > 0.5f 
				       && (ctxt.Team.RuckTeam.TotalRuckPower - ctxt.Team.OtherTeam.RuckTeam.TotalRuckPower > RuckTunables.GetInstance().RuckPowerWinThreshold 
				          || ctxt.Team.RuckTeam.IsScrumHalfAtRuckPosition()) 
						? 3.0f : 0f;
			};
			RuckReleaseBall.StartAction = (plyr, args) => { plyr.RuckLogic.RuckReleaseBallAction(); };
			// FinalizeRuckReleaseBall runs when the node ends, pairing with the setup done in
			// StartAction.
			RuckReleaseBall.FinalAction = (plyr) => { plyr.RuckLogic.FinalizeRuckReleaseBall(); };
			
			RuckPlayerHuman = new BehaviourNode();
			RuckPlayerHuman.Name = "RuckPlayerHuman";
			// Scores 1 for a human-controlled player whose team is defending. No action or
			// children are given here.
			RuckPlayerHuman.Weight = (ctxt) =>  {return ctxt.Player.IsHuman && !ctxt.Team.HasPossession ? 1f : 0f;};
			
			RuckPlay = new BehaviourNode();
			RuckPlay.Name = "RuckPlay";
			// Integer literals 2 and 0 convert to float weights. Applies only to teams not
			// controlled by a human, while the ball is held.
			RuckPlay.Weight = (ctxt) => { return ctxt.Ball.IsHeld && !ctxt.Team.IsHumanControlled ? 2 : 0;};
			RuckPlay.Children = () => RuckPlayChildren ?? (RuckPlayChildren = new[] { RuckPreventSteal, RuckReleaseBall, WaitAtRuck });
			
			RuckScrumHalfMoveToPreSecurePosition = new BehaviourNode();
			RuckScrumHalfMoveToPreSecurePosition.Weight = (ctxt) =>
			{
				// Applies before the ruck is decided, or after the other team wins it. It uses a
				// 10 degree facing tolerance, tighter than the 20 degrees used by the other ruck
				// nodes.
				return (!Ruck.GetInstance().RuckDecided || Ruck.GetInstance().WinningTeam != ctxt.Team)
				       && (!ctxt.Player.Position.FlatEquals(ctxt.Team.RuckTeam.RuckScrumHalfPreSecurePosition(), CloseEnough)
				           || !ctxt.Player.FacingDirectionRadians.EqualsFloat(ctxt.Player.TargetFacingDirectionRadians, 10f*Mathf.Deg2Rad))
					? 1.5f : 0f;
			};
			RuckScrumHalfMoveToPreSecurePosition.Action = (ctxt, args) =>
			{
				// The second point is the pre-secure position shifted along z by TargetDirection.
				// The position is recomputed for each argument.
				return ctxt.Player.MovementLogic.MoveToPointHighPriorityFreeNoPathfinding(ctxt.Team.RuckTeam.RuckScrumHalfPreSecurePosition(), 
							ctxt.Team.RuckTeam.RuckScrumHalfPreSecurePosition() + new Vector3(0f, 0f, ctxt.Team.TargetDirection));
			};
			RuckScrumHalfMoveToPreSecurePosition.Name = "RuckScrumHalfMoveToPreSecurePosition";
			
			RuckScrumHalfMoveToPostSecurePosition = new BehaviourNode();
			RuckScrumHalfMoveToPostSecurePosition.Weight = (ctxt) =>
			{
				if (Ruck.GetInstance().RuckDecided && Ruck.GetInstance().WinningTeam == ctxt.Team)
				{
					
					var securePos = ctxt.Team.RuckTeam.RuckScrumHalfPostSecurePosition();
					// IntoGoalDist is used as the weight value itself when the scrum-half still
					// needs to move.
					var dist = IntoGoalDist;
					// Uses a different radius for moving and stopped players. A moving scrum-half
					// counts as arrived within 0.3, but once stopped it only moves again beyond
					// 0.7. Example: stopped 0.5 away with good facing gives 0, while moving 0.5
					// away gives IntoGoalDist. This keeps the player from restarting over small
					// drifts.
					if ((!ctxt.Player.MovementLogic.IsStopped && !ctxt.Player.Position.FlatEquals(securePos, .3f))
					    || (ctxt.Player.MovementLogic.IsStopped && !ctxt.Player.Position.FlatEquals(securePos, .7f))
						|| !ctxt.Player.FacingDirectionRadians.EqualsFloat(ctxt.Player.TargetFacingDirectionRadians, 20f * Mathf.Deg2Rad))
						
					{
						return dist;
					}
				}
				return 0;
			};
			RuckScrumHalfMoveToPostSecurePosition.Action = (ctxt, args) =>
			{ 
				return ctxt.Player.RuckLogic.RuckScrumHalfMoveToPostSecurePosition(); 
			} ;
			RuckScrumHalfMoveToPostSecurePosition.FinalAction = plyr => 
			{
				// Pathfinding is re-enabled when the node ends.
				plyr.MovementLogic.EnablePathfinding(); 
			};
			RuckScrumHalfMoveToPostSecurePosition.Name = "RuckScrumHalfMoveToPostSecurePosition";
			
			RuckPlayerTree = new BehaviourNode();
			RuckPlayerTree.Name = "RuckPlayerTree";
			// RuckPlayerTree and RuckFreePlayer split players by the RuckPlayer state. Free
			// players who are human get 0 from RuckFreePlayer.
			RuckPlayerTree.Weight = (ctxt) => { return ctxt.Player.State == Player.PlayerState.RuckPlayer ? 1f : 0f;};
			RuckPlayerTree.Children = () => RuckPlayerTreeChildren ?? (RuckPlayerTreeChildren = new [] { RuckPlay, WaitAtRuck, RuckLeave});
			
			RuckFreePlayer = new BehaviourNode();
			RuckFreePlayer.Name = "RuckFreePlayer";
			RuckFreePlayer.Weight = (ctxt) => { return ctxt.Player.State != Player.PlayerState.RuckPlayer && !ctxt.Player.IsHuman ? 1f : 0f;};
			RuckFreePlayer.Children = () => RuckFreePlayerChildren ?? (RuckFreePlayerChildren = new [] {RuckTreeOffense, RuckTreeDefense, RuckAddPlayer });
			
			RuckScrumHalf = new BehaviourNode();
			RuckScrumHalf.Name = "RuckScrumHalf";
			// The scrum-half scores 2 here. Players without that role still pass through
			// RuckPlayerTree or RuckFreePlayer.
			RuckScrumHalf.Weight = ctxt => { return ctxt.Player.CurrentRole == PlayerRole.ScrumHalf ? 2f : 0.0f; };
			RuckScrumHalf.Children = () => RuckScrumHalfChildren ?? (RuckScrumHalfChildren = new[] {RuckScrumHalfMoveToPreSecurePosition, RuckScrumHalfMoveToPostSecurePosition, ScrumHalfPerformRuckAction, ScrumHalfPerformRuckActionHuman});
			
			RuckTree = new BehaviourNode();
			RuckTree.Name = "RuckTree";
			RuckTree.Weight = ctxt =>
			{
				// While the referee is in the Ruck state this scores 10, the same value ScrumTree
				// and PostScrum use.
				return ctxt.Referee.State == Referee.GameState.Ruck
					? 10.0f
					: 0.0f;
			};
			// There is no action, so this node only routes to its children.
			RuckTree.Action = null;
			RuckTree.Children = () => RuckTreeChildren ?? (RuckTreeChildren = new [] {RuckPlayerTree, RuckFreePlayer, RuckScrumHalf, RuckPlayerHuman});

		}
		
		public void InitializeScrumData()
		{
			Scrumming = new BehaviourNode();
			Scrumming.Name = "Scrumming";
			Scrumming.Weight = ctxt =>
			{
				// Role is compared by enum value, so only roles ordered before FirstBackLineRole
				// qualify, and only while in the ScrumPlayer state.
				return ((int)ctxt.Player.CurrentRole < (int)PlayerRole.FirstBackLineRole) && ctxt.Player.State == Player.PlayerState.ScrumPlayer ? 1f : 0f;
			};
			Scrumming.Action = ((ctxt, args) => {return ctxt.Player.ScrumLogic.Scrumming();});
			
			ScrumOffense = new BehaviourNode();
			ScrumOffense.Name = "ScrumOffense";
			// Possession is read from Referee.PossessionTeam here, not from Team.HasPossession as
			// in the ruck nodes. Bound scrum players are excluded from both sides.
			ScrumOffense.Weight = ctxt => { return ctxt.Player.State != Player.PlayerState.ScrumPlayer && ctxt.Referee.PossessionTeam == ctxt.Team ?  1f : 0f;};
			ScrumOffense.Children = () => ScrumOffenseChildren ??
				(ScrumOffenseChildren = new [] { JoinOffensiveLine, MoveWithPassline, MoveWithSupportLine, FullbackTree, ScrumHalfHangBackAction, IntendedCatcher, NonCatcherFollowCatcherRunningOntoBall});
			
			ScrumDefense = new BehaviourNode();
			ScrumDefense.Name = "ScrumDefense";
			ScrumDefense.Weight = ctxt => { return ctxt.Player.State != Player.PlayerState.ScrumPlayer && ctxt.Referee.PossessionTeam != ctxt.Team ? 1f : 0f;};
			ScrumDefense.Children = () => ScrumDefenseChildren ??
				(ScrumDefenseChildren = new [] { JoinDefensiveWall, DefensiveWall, MarkUp, Guard, FullbackTree, ScrumHalfHangBackAction});
			
			ScrumWait = new BehaviourNode();
			ScrumWait.Name = "ScrumWait";
			ScrumWait.Weight = ctxt => { return 1f; };
			ScrumWait.Action =  (ctxt, args) => {return ctxt.Player.Wait(); };
			
			PrepareToFeed = new BehaviourNode();
			PrepareToFeed.Name = "PrepareToFeed";
			PrepareToFeed.Uninterruptible = true;
			// Scores 1 while the scrum is not yet ready for the feed and the ball carrier stands
			// within CloseEnough of the scrum-half starting position. It is uninterruptible once
			// chosen.
			PrepareToFeed.Weight = ctxt => { return !Scrum.GetInstance().ReadyToFeedBall && ctxt.Player.HasBall && ctxt.Player.Position.FlatEquals(ctxt.Player.ScrumLogic.GetStartingPositionForScrumHalf(), CloseEnough) ? 1f : 0f; };
			PrepareToFeed.Action = (ctxt, args) => {return ctxt.Player.ScrumLogic.ScrumHalfPrepareToFeedBall();};
			
			ScrumFeedBall = new BehaviourNode();
			ScrumFeedBall.Name = "ScrumFeedBall";
			// Scores 5 from the moment the scrum is ready until the ball is fed, but only for a
			// team not controlled by a human.
			ScrumFeedBall.Weight = ctxt => { return Scrum.GetInstance().ReadyToFeedBall && !Scrum.GetInstance().ScrumBallFed && ctxt.Player.HasBall && !ctxt.Player.Team.IsHumanControlled ? 5f : 0f; };
			ScrumFeedBall.Action = ScrumFeedBall.Action = (ctxt, args) => {return ctxt.Player.ScrumLogic.ScrumFeedBallAction();};
			
			ScrumMoveToPosition = new BehaviourNode();
			ScrumMoveToPosition.Name = "ScrumMoveToPosition";
			// Scores 1.5 after the feed until the player is within CloseEnough of ScrumSHPosition.
			ScrumMoveToPosition.Weight = ctxt => { return Scrum.GetInstance().ScrumBallFed && !ctxt.Player.Position.FlatEquals(ctxt.Player.ScrumLogic.ScrumSHPosition(), CloseEnough) ? 1.5f : 0f; };
			ScrumMoveToPosition.Action = (ctxt, args) => {return ctxt.Player.MovementLogic.MoveToPointHighPriorityFreeNoPathfinding(ctxt.Player.ScrumLogic.ScrumSHPosition(), ctxt.Player.ScrumLogic.ScrumSHPosition()+new Vector3(0f, 0f, ctxt.Team.TargetDirection));};
			
			ScrumMoveToBall = new BehaviourNode();
			ScrumMoveToBall.Name = "ScrumMoveToBall";
			// Scores 2 when the ball can be gathered, which outranks the 1.5 of
			// ScrumMoveToPosition. It moves to the team's scrum-half position while using
			// ScrumSHPosition shifted along z as the second point.
			ScrumMoveToBall.Weight = ctxt => { return ctxt.Player.ScrumLogic.ScrumCanGatherBall ? 2f : 0f; };
			ScrumMoveToBall.Action = (ctxt, args) => {return ctxt.Player.MovementLogic.MoveToPointHighPriorityFreeNoPathfinding(ctxt.Team.ScrumTeam.GetScrumHalfPosition(), ctxt.Player.ScrumLogic.ScrumSHPosition()+new Vector3(0f, 0f, ctxt.Team.TargetDirection));};
			
			ScrumSH = new BehaviourNode();
			ScrumSH.Name = "ScrumSH";
			ScrumSH.Weight = ctxt => { return ctxt.Player.CurrentRole == PlayerRole.ScrumHalf ? 2f : 0f; };
			ScrumSH.Action = null;
			// The cache field for this list is ScrumWaitChildren, despite belonging to ScrumSH.
			ScrumSH.Children = () => ScrumWaitChildren ??
				(ScrumWaitChildren = new [] { PrepareToFeed, ScrumFeedBall, ScrumMoveToPosition, ScrumMoveToBall, ScrumHalfPerformScrumAction, ScrumHalfPerformScrumActionHuman});
			
			ScrumN8 = new BehaviourNode();
			ScrumN8.Name = "ScrumN8";
			ScrumN8.Weight = ctxt => { return ctxt.Player.CurrentRole == PlayerRole.NumberEight ? 2f : 0f; };
			ScrumN8.Action = null;
			// Scrumming appears both here and directly under ScrumTree, so a number eight can
			// reach it by either path.
			ScrumN8.Children = () => ScrumN8Children ??
				(ScrumN8Children = new [] { Scrumming, NumberEightRun, NumberEightRunHuman});
			
			NumberEightRun = new BehaviourNode();
			NumberEightRun.Name = "NumberEightRun";
			NumberEightRun.Uninterruptible = true;
			NumberEightRun.Weight = ctxt => 
			{ 
				// An AI team reads ScrumTeam.ScrumHalfAction. The human branch below reads
				// FormationScrumHalfAction instead.
				if (!ctxt.Team.IsHumanControlled && ctxt.Player.ScrumLogic.ScrumCanGatherBall && ctxt.Team.ScrumTeam.ScrumHalfAction == Team.ScrumHalfAction.Run)
				{
					return 3.0f;
				}
				return 0f; 
			};
			NumberEightRun.Action = (ctxt, args) => {return ctxt.Player.NumberEightRun();};
			// Both number-eight run nodes end the scrum-half action on completion through the
			// player's ScrumHalfLogic.
			NumberEightRun.FinalAction = plyr => { plyr.ScrumHalfLogic.EndScrumHalfAction(); };
			
			NumberEightRunHuman = new BehaviourNode();
			NumberEightRunHuman.Name = "NumberEightRunHuman";
			NumberEightRunHuman.Uninterruptible = true;
			NumberEightRunHuman.Weight = ctxt => 
			{ 
				if (ctxt.Team.IsHumanControlled && ctxt.Player.ScrumLogic.ScrumCanGatherBall && ctxt.Team.FormationScrumHalfAction == Team.ScrumHalfAction.Run)
				{
					return 3.0f;
				}
				return 0f; 
			};
			NumberEightRunHuman.Action = (ctxt, args) => {return ctxt.Player.NumberEightRun();};
			NumberEightRunHuman.FinalAction = plyr => { plyr.ScrumHalfLogic.EndScrumHalfAction(); };
			
			ScrumTree = new BehaviourNode();
			ScrumTree.Name = "ScrumTree";
			ScrumTree.Weight = ctxt =>
			{
				// The two scrum roots are separate. Once the referee leaves the Scrum state this
				// node drops to 0, and PostScrum takes over for players still bound.
				return ctxt.Referee.State == Referee.GameState.Scrum
					? 10.0f  // Guaranteed Activation
					: 0.0f;
			};
			ScrumTree.Action = null;
			ScrumTree.Children = () => ScrumTreeChildren ?? 
				(ScrumTreeChildren = new [] { ScrumSH, ScrumN8, Scrumming, OppNumber8RunLeaveScrumEarly, ScrumOffense, ScrumDefense});
			
			// The Name is "MakeCatch", which differs from the field name. The node scores 3 for a
			// scrum-half when CanCatchBall(false) is true.
			ScrumhalfMakeCatch = new BehaviourNode();
			ScrumhalfMakeCatch.Name = "MakeCatch";
			ScrumhalfMakeCatch.Weight = ctxt =>
			{
				return ctxt.Player.CurrentRole == PlayerRole.ScrumHalf && ctxt.Player.PassCatchLogic.CanCatchBall(false)
					? 3.0f
					: 0.0f;
			};
			ScrumhalfMakeCatch.Action = (ctxt, args) => { return ctxt.Player.PassCatchLogic.MakeCatchAction(); };
			
			OppNumber8RunLeaveScrumEarly = new BehaviourNode();
			OppNumber8RunLeaveScrumEarly.Name = "OppNumber8RunLeaveScrumEarly";
			OppNumber8RunLeaveScrumEarly.Weight = ctxt =>
			{
				// Applies to a bound flanker or number eight whose opponents have possession and
				// have chosen to run, through either their formation or their scrum-team action.
				// Scoring 5 lets them break off, calling LeaveScrum and then FinishLeavingScrum
				// when the node ends.
				if (ctxt.Player.State == Player.PlayerState.ScrumPlayer && ctxt.Team.OtherTeam.HasPossession)
				{
					if (ctxt.Player.CurrentRole == PlayerRole.BlindsideFlanker || 
					    ctxt.Player.CurrentRole == PlayerRole.OpensideFlanker || 
					    ctxt.Player.CurrentRole == PlayerRole.NumberEight)
					{
						if (ctxt.Team.OtherTeam.FormationScrumHalfAction == Team.ScrumHalfAction.Run ||
						    ctxt.Team.OtherTeam.ScrumTeam.ScrumHalfAction == Team.ScrumHalfAction.Run)
						{
							return 5f;
						}
					}
				}
				return 0f;
			};
			
			OppNumber8RunLeaveScrumEarly.Action = (ctxt, args) => { return ctxt.Player.ScrumLogic.LeaveScrum(); };
			OppNumber8RunLeaveScrumEarly.FinalAction = plyr => { plyr.ScrumLogic.FinishLeavingScrum(); };
			
			PostScrum = new BehaviourNode();
			PostScrum.Name = "PostScrum";
			PostScrum.Uninterruptible = true;
			PostScrum.Weight = ctxt =>
			{
				// Catches players still in the ScrumPlayer state after the scrum has ended,
				// scoring 10 and staying uninterruptible until LeaveScrum completes.
				return ctxt.Referee.State != Referee.GameState.Scrum && ctxt.Player.State == Player.PlayerState.ScrumPlayer
					? 10.0f  // Guaranteed Activation
					: 0.0f;
			};
			PostScrum.Action = ((ctxt, args) => { return ctxt.Player.ScrumLogic.LeaveScrum();});
			
			
		}
		
		/// <summary>
		/// Only Ruck, Scrum, Maul and Lineout map to a formation. Every other state returns
		/// FormationType.None.
		/// </summary>
		private static FormationType GetFormationType(Referee.GameState state)
		{
			var result = FormationType.None;
			switch (state)
			{
				case Referee.GameState.Ruck:
					result = FormationType.Ruck;
					break;
				case Referee.GameState.Scrum:
					result = FormationType.Scrum;
					break;
				case Referee.GameState.Maul:
					result = FormationType.Maul;
					break;
				case Referee.GameState.Lineout:
					result = FormationType.Lineout;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// Lineout and None fall through to the generic Long pass type. GetShortPassType below
		/// follows the same rule for Short.
		/// </summary>
		private static PassCatchLogic.PassType GetLongPassType(FormationType formation)
		{
			var result = PassCatchLogic.PassType.Long;
			switch (formation)
			{
				case FormationType.Ruck:
					result = PassCatchLogic.PassType.RuckLong;
					break;
				case FormationType.Scrum:
					result = PassCatchLogic.PassType.ScrumLong;
					break;
				case FormationType.Maul:
					result = PassCatchLogic.PassType.MaulLong;
					break;
			}
			return result;
		}
		
		private static PassCatchLogic.PassType GetShortPassType(FormationType formation)
		{
			var result = PassCatchLogic.PassType.Short;
			switch (formation)
			{
				case FormationType.Ruck:
					result = PassCatchLogic.PassType.RuckShort;
					break;
				case FormationType.Scrum:
					result = PassCatchLogic.PassType.ScrumShort;
					break;
				case FormationType.Maul:
					result = PassCatchLogic.PassType.MaulShort;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// SetupScrumHalfPassBall receives no pass type or direction, so both are written to the
		/// team first. The open and blind variants have identical bodies, so the side comes only
		/// from passDirection.
		/// </summary>
		private IEnumerator ScrumHalfPassLongOpen(Player scrumHalf, FormationType formationType, PassCatchLogic.PassDirection passDirection)
		{
			scrumHalf.Team.FormationScrumHalfPassType = GetLongPassType(formationType);
			scrumHalf.Team.FormationScrumHalfPassDirection = passDirection;
			return scrumHalf.PassCatchLogic.SetupScrumHalfPassBall(formationType, null);
		}
		
		private IEnumerator ScrumHalfPassLongBlind(Player scrumHalf, FormationType formationType, PassCatchLogic.PassDirection passDirection)
		{
			scrumHalf.Team.FormationScrumHalfPassType = GetLongPassType(formationType);
			scrumHalf.Team.FormationScrumHalfPassDirection = passDirection;
			return scrumHalf.PassCatchLogic.SetupScrumHalfPassBall(formationType, null);
		}
		
		private IEnumerator ScrumHalfPassShortOpen(Player scrumHalf, FormationType formationType, PassCatchLogic.PassDirection passDirection)
		{
			scrumHalf.Team.FormationScrumHalfPassType = GetShortPassType(formationType);
			scrumHalf.Team.FormationScrumHalfPassDirection = passDirection;
			return scrumHalf.PassCatchLogic.SetupScrumHalfPassBall(formationType, null);
		}
		
		private IEnumerator ScrumHalfPassShortBlind(Player scrumHalf, FormationType formationType, PassCatchLogic.PassDirection passDirection)
		{
			scrumHalf.Team.FormationScrumHalfPassType = GetShortPassType(formationType);
			scrumHalf.Team.FormationScrumHalfPassDirection = passDirection;
			return scrumHalf.PassCatchLogic.SetupScrumHalfPassBall(formationType, null);
		}
		
		/// <summary>
		/// Both kick helpers call the same box-kick routine and differ only in the KickIntention
		/// they pass.
		/// </summary>
		private IEnumerator ScrumHalfKickForTouch(Player scrumHalf, FormationType formationType)
		{
			return scrumHalf.ScrumHalfLogic.ScrumHalfAIBoxKick(formationType, KickLogic.KickIntention.ForTouchMaxGain);
		}
		
		private IEnumerator ScrumHalfKickDownField(Player scrumHalf, FormationType formationType)
		{
			return scrumHalf.ScrumHalfLogic.ScrumHalfAIBoxKick(formationType, KickLogic.KickIntention.DownField);
		}
		
		/// <summary>
		/// Returns the coroutine from ScrumHalfRunWithBall without setting any team pass fields.
		/// </summary>
		private IEnumerator ScrumHalfRun(Player scrumHalf, FormationType formationType)
		{
			return scrumHalf.ScrumHalfLogic.ScrumHalfRunWithBall(formationType);
		}
	}
}
