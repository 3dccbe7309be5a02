/*
 * Builds the behaviour-tree nodes an inside centre uses while carrying the ball, plus the shared
 * kicking nodes those trees lead to. InsideCenterTree scores 10 for the inside-centre role and
 * lists field-zone nodes, each weighted by where the ball carrier stands, with OpenPlayTree last.
 * Each zone node then hands off to a default selector or straight to kicking nodes. Child arrays
 * are built on first request and cached in fields, so both initialisers must run before any tree
 * is evaluated, or a still-null node would be cached. Kicking nodes pair a KickLogic action with
 * FinalizeKick as the final action, apart from kick-off, conversion and conversion setup.
 */
using System;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.Gameplay.BehaviourTree;
using static PELRILOR.Rugby.Gameplay.Kicking;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay.BehaviourTree
{
	public partial class BehaviourTreeData
	{
		public void InitializeInsideCenterData()
		{
			InsideCenterInOpponentHalfDefault = new BehaviourNode
			{
				Name = "InsideCenterInOpponentHalfDefault",
				Weight = ctxt =>  3.0f,
				Selector = ctxt =>
				{
					ctxt.Player.BehaviourLogic.CheckForDecidedBehaviour();
					//After a tapkick has been taken we waste no time passing the ball
					if (ctxt.Team.WasTapKickTakenThisPhase) {
						return PassTree;
					}

					InsideDecisionTunables tunables = TunablesManager.GetInstance().GetInsideDecisionTunables(ctxt.Team);
					// The carrier picks among three outcomes using the player's dice roll and the
					// team's opponent-half chances for run, cross kick and pass, given in the same
					// order as the three candidate nodes. The first and third candidates are both
					// PassTree, so only the middle chance leads to KickDownField.
					return MakeWeightedChoice(ctxt.Player.BehaviourLogic.DiceRoll, PassTree, KickDownField, PassTree, tunables.OppHalfRunChance, tunables.OppHalfCrossKickChance, tunables.OppHalfPassChance);
				}
			};

			InsideCenterInOwnHalfDefault = new BehaviourNode
			{
				Name = "InsideCenterInOwnHalfDefault",
				Weight = ctxt =>  3.0f,
				Selector = ctxt =>
				{
					ctxt.Player.BehaviourLogic.CheckForDecidedBehaviour();
					//After a tapkick has been taken we waste no time passing the ball
					if (ctxt.Team.WasTapKickTakenThisPhase) {
						return PassTree;
					}

					InsideDecisionTunables tunables = TunablesManager.GetInstance().GetInsideDecisionTunables(ctxt.Team);
					// This is the same three-way choice as in the opponent half, but it reads the
					// own-half chances, so the two zones can be tuned separately.
					return MakeWeightedChoice(ctxt.Player.BehaviourLogic.DiceRoll, PassTree, KickDownField, PassTree, tunables.OwnHalfRunChance, tunables.OwnHalfCrossKickChance, tunables.OwnHalfPassChance);
				}
			};

			InsideCenterInOpponent22Default = new BehaviourNode
			{
				Name = "InsideCenterInOpponent22Default",
				Weight = ctxt =>  3.0f,
				Selector = ctxt =>
				{
					ctxt.Player.BehaviourLogic.CheckForDecidedBehaviour();
					// Inside the opponent 22 there is no kick option, and the carrier goes to
					// PassTree once CheckForDecidedBehaviour has been called.
					return PassTree;
				}

			};

			// Weight is 3 only for a carrier in the band between halfway and the opponent 22,
			// excluding the opponent end zone (checked with a zero margin). Elsewhere it is 0, so
			// the other zone nodes take over.
			InsideCenterInOpponentHalf = new BehaviourNode
			{
				Name = "InsideCenterInOpponentHalf",
				Weight =
				ctxt =>  (ctxt.Player.HasBall && !ctxt.Player.IsInOwnHalf() && !ctxt.Player.IsInOpponent22() &&
				         !ctxt.Player.IsInOpponentEndZone(0f) ? 3.0f : 0),
				Children = delegate
				{
					// The array is built on the first call and cached, so later calls return the
					// same array even if the node fields are reassigned.
					return InsideCenterInOpponentHalfChildren ?? (InsideCenterInOpponentHalfChildren =
						       new[] {InsideCenterInOpponentHalfDefault});
				}
			};

			InsideCenterInOwnHalf = new BehaviourNode
			{
				Name = "InsideCenterInOwnHalf",
				Weight =
				delegate(Context ctxt)
				{
					// Scores 2, one less than the opponent-half zone, for a carrier in his own
					// half but outside his own 22 and end zone.
					return
						(float)
						(ctxt.Player.HasBall && !ctxt.Player.IsInOwn22() && !ctxt.Player.IsInOwnEndZone() &&
						 ctxt.Player.IsInOwnHalf()
							? 2.0f
							: 0);
				},
				Children = delegate
				{
					return InsideCenterInOwnHalfChildren ?? (InsideCenterInOwnHalfChildren = new[] {
						InsideCenterInOwnHalfDefault
					});
				}
			};

			InsideCenterInOpponent22 = new BehaviourNode
			{
				Name = "InsideCenterInOpponent22",
				Weight = ctxt =>  (ctxt.Player.HasBall && ctxt.Player.IsInOpponent22() ? 3.0f : 0),
				Children = delegate
				{
					return InsideCenterInOpponent22Children ?? (InsideCenterInOpponent22Children = new[] {
						InsideCenterInOpponent22Default
					});
				}
			};

			InsideCenterInOwn22 = new BehaviourNode
			{
				Name = "InsideCenterInOwn22",
				Weight =
				delegate(Context ctxt)
				{
					// Despite the node's name, eligibility comes from KickLogic's kick-for-touch
					// zone rather than IsInOwn22. A weight of 10 outweighs the 2 or 3 of the half
					// nodes. It drops to 0 after a tap kick this phase.
					return
						(float) (ctxt.Player.HasBall && ctxt.Player.KickLogic.IsInKickForTouchZone() &&
						         !ctxt.Team.WasTapKickTakenThisPhase
							? 10.0f
							: 0);
				},
				Children = delegate
				{
					return InsideCenterInOwn22Children ?? (InsideCenterInOwn22Children = new[] {
						KickForTouch
					});
				}
			};

			InsideCenterInOwnEndZone = new BehaviourNode
			{
				Name = "InsideCenterInOwnEndZone",
				Weight =
				delegate(Context ctxt)
				{
					// A weight of 100 dwarfs every other zone weight in this tree, so a carrier in
					// his own end zone goes to kicking for touch or touching down.
					return
						(float) (ctxt.Player.HasBall && ctxt.Player.IsInOwnEndZone() ? 100f : 0);
				},
				Children = delegate
				{
					// The cached array keeps whatever KickForTouch and TouchDownOwnEndzone held at
					// the first call, so InitializeKickingData must have run by then.
					return InsideCenterInOwnEndZoneChildren ?? (InsideCenterInOwnEndZoneChildren =
					                                            new[] {KickForTouch, TouchDownOwnEndzone});
				}
			};


			InsideCenterTree = new BehaviourNode
			{
				Name = "InsideCenterTree",
				Weight = delegate(Context ctxt)
				{
					// This role gate scores 10 only for the inside centre, so the zone nodes below
					// are reached only for that role.
					return (float) (ctxt.Player.CurrentRole == PlayerRole.InsideCentre ? 10f : 0);
				},
				Children = delegate
				{
					// InsideCenterInOpponentHalf is among these children. OpenPlayTree is the
					// last entry.
					return InsideCenterTreeChildren ?? (InsideCenterTreeChildren = new[] {
						InsideCenterInOwnEndZone,
						InsideCenterInOwn22,
						InsideCenterInOpponent22,
						InsideCenterInOwnHalf,
						InsideCenterInOpponentHalf,
						OpenPlayTree
					});
				}
			};
		}

		public void InitializeKickingData()
		{
			ChipKickToHumanPlayer = new BehaviourNode
			{
				Name = "ChipKickToHumanPlayer",
				Uninterruptible = true,
				Weight = ctxt =>  5f,
				Action = (ctxt, args) => ctxt.Player.KickLogic.KickBall(KickType.Chip),
				FinalAction = plyr => plyr.KickLogic.FinalizeKick()
			};

			UpAndUnderKickToHumanPlayer = new BehaviourNode
			{
				Name = "UpAndUnderKickToHumanPlayer",
				Uninterruptible = true,
				Weight = ctxt =>  5f,
				Action = (ctxt, args) => ctxt.Player.KickLogic.KickBall(KickType.UpUnder),
				FinalAction = plyr => plyr.KickLogic.FinalizeKick()
			};

			// A drop goal weighs 5 until the player is past the gain line (zero margin) and 0 from
			// then on.
			DropGoalKick = new BehaviourNode
			{
				Name = "DropGoalKick",
				Uninterruptible = true,
				Weight =
				ctxt =>  (ctxt.Player.IsPastGainLine(0f) ? 0f : 5f),
				Action = (ctxt, args) => ctxt.Player.KickLogic.KickBall(KickType.DropGoal),
				FinalAction = plyr => plyr.KickLogic.FinalizeKick()
			};

			GrubberKick = new BehaviourNode
			{
				Name = "GrubberKick",
				Uninterruptible = true,
				Weight = ctxt =>  5f,
				Action = (ctxt, args) => ctxt.Player.KickLogic.KickBall(KickType.Grubber),
				FinalAction = plyr => plyr.KickLogic.FinalizeKick()
			};

			KickDownFieldCorner = new BehaviourNode
			{
				Name = "KickDownFieldCorner",
				Uninterruptible = true,
				Weight = ctxt =>  5f,
				Action = (ctxt, args) => ctxt.Player.KickLogic.KickIntent(KickLogic.KickIntention.DownFieldCorner),
				FinalAction = plyr => plyr.KickLogic.FinalizeKick()
			};

			KickDownField = new BehaviourNode
			{
				Name = "KickDownField",
				Uninterruptible = true,
				Weight = ctxt =>  5f,
				Action = (ctxt, args) => ctxt.Player.KickLogic.KickIntent(KickLogic.KickIntention.DownField),
				FinalAction = plyr => plyr.KickLogic.FinalizeKick()
			};

			// Weight is normally 2. When the LotsOfLineouts debug flag is set, BaseDistance is
			// used as the weight instead.
			KickForTouch = new BehaviourNode
			{
				Name = "KickForTouch",
				Uninterruptible = true,
				Weight =
				ctxt =>  (DebugFlags.GetInstance().LotsOfLineouts ? BaseDistance : 2f),
				Action = (ctxt, args) => ctxt.Player.KickLogic.KickIntent(KickLogic.KickIntention.ForTouchMaxGain),
				FinalAction = plyr => plyr.KickLogic.FinalizeKick()
			};

			DropOutKick = new BehaviourNode
			{
				Name = "DropOutKick",
				Uninterruptible = true,
				Weight =
				delegate(Context ctxt)
				{
					// Scores 6 only for the ball carrier while the referee is in the DropOut
					// state, and the kick is made with the ResumePlay intention.
					return
						(float)
						(ctxt.Player.HasBall && (ctxt.Referee.State == Referee.GameState.DropOut) ? 6.0f : 0);
				},
				Action = (ctxt, args) => ctxt.Player.KickLogic.KickIntent(KickLogic.KickIntention.ResumePlay),
				FinalAction = plyr => plyr.KickLogic.FinalizeKick()
			};

			KickOff = new BehaviourNode
			{
				Name = "KickOff",
				Uninterruptible = true,
				Weight =
				delegate(Context ctxt)
				{
					return
						(float)
						(ctxt.Player.HasBall && (ctxt.Referee.State == Referee.GameState.Kickoff) ? 6.0f : 0);
				},
				Action = (ctxt, args) => ctxt.Player.KickLogic.KickOff(),
			};

			ConversionKick = new BehaviourNode
			{
				Name = "ConversionKick",
				Uninterruptible = true,
				Weight =
				delegate(Context ctxt)
				{
					// Only teams that are not human-controlled kick automatically, and only
					// through their designated place-kick taker once the referee reports
					// ReadyToKickBall. ConversionKickSetup below has no human-control check, so it
					// still places the ball for either kind of team.
					return
						(float)
						(!ctxt.Team.IsHumanControlled && ctxt.Referee.PossessionTeam == ctxt.Team &&
						 ctxt.Referee.ConversionKickState == Referee.ConversionState.ReadyToKickBall &&
						 ctxt.Player == ctxt.Team.PlaceKickTaker
							? 6.0f
							: 0);
				},
				Action = (ctxt, args) => ctxt.Player.KickLogic.ConversionKick(),
			};

			ConversionKickSetup = new BehaviourNode
			{
				Name = "ConversionKickSetup",
				Uninterruptible = true,
				Weight =
				delegate(Context ctxt)
				{
					// Scores 6 during the PlaceBall state for the place-kick taker of the team in
					// possession, and only while the ball's y position is below 0.2.
					return
						(float)
						(ctxt.Referee.PossessionTeam == ctxt.Team &&
						 ctxt.Referee.ConversionKickState == Referee.ConversionState.PlaceBall &&
						 ctxt.Player == ctxt.Team.PlaceKickTaker && ctxt.Ball.Position.y < 0.2f
							? 6.0f
							: 0);
				},
				Action = (ctxt, args) => ctxt.Player.KickLogic.PlaceBallForConversion(),
			};
		}
	}
}
