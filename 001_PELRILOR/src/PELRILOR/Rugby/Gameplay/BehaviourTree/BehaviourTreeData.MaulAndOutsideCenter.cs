/*
 * Builds the behaviour-tree nodes that steer players through a maul, and the nodes that decide
 * what an outside centre does with the ball. Each node pairs a Weight lambda that scores the
 * current context with an Action, a Selector or a Children list. Sibling weights compete, so the
 * numbers only matter relative to each other. Child arrays are built lazily on the first Children
 * call and cached in fields, so the Initialize methods must run before evaluation, and
 * NullifyMaulChildren drops those caches. Teardown calls ReleaseMaulData before NullifyMaulData.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay.BehaviourTree
{
	public partial class BehaviourTreeData
	{
		#region Maul Init, Release, Nullify
		/// <summary>
		/// Assignment order here doesn't matter, because each Children lambda reads the node fields
		/// only when first called. Every node it names, including ones set elsewhere such as
		/// GetOnside, FullbackTree or ScrumHalfPerformMaulAction, must be assigned by then, or a
		/// null ends up in the cached array.
		/// </summary>
		public void InitializeMaulData()
		{
			WaitAtMaul = new BehaviourNode
			{
				Name = "WaitAtMaul",

				Weight = (ctxt) =>
				{
					// Scores 0 only for a core mauler whose team lacks the referee's possession
					// and who hasn't yet reached the default mauler spot within CloseEnough.
					// Everyone else scores 1, so for them this stays a fallback under
					// higher-weighted siblings.
					return (ctxt.Team.MaulTeam.CoreMauler != ctxt.Player ||
							ctxt.Team == ctxt.Referee.PossessionTeam ||
							(ctxt.Team.MaulTeam.CoreMauler == ctxt.Player &&
							ctxt.Player.Position.FlatEquals(ctxt.Player.MaulLogic.MaulDefaultMaulerPosition(), CloseEnough)))

							? 1f
							: 0f;
				},

				Action = (ctxt, args) =>
				{
					return ctxt.Player.Wait();
				}
			};

			// Group one - Moves to various positions in or around the Maul
			MaulTreeOffense = new BehaviourNode
			{
				Name = "MaulTreeOffense",

				Weight = (ctxt) =>
				{
					// Scores 1 only while a player on the same team holds the ball.
					// MaulTreeDefense below is its complement for most players.
					return ctxt.Ball.IsHeld &&
							ctxt.Ball.HoldingPlayer.Team == ctxt.Player.Team
							? 1f
							: 0f;
				},

				Children = () =>
				{
					// The ??= style assignment builds the array once; later calls return the same
					// array until NullifyMaulChildren sets the field back to null.
					return MaulTreeOffenseChildren ??
					(MaulTreeOffenseChildren = new BehaviourNode[]
					{
						JoinOffensiveLine,
						MoveWithPassline,
						MoveWithSupportLine,
						FullbackTree,
						ScrumHalfHangBackAction
					});
				}
			};

			MaulTreeDefense = new BehaviourNode
			{
				Name = "MaulTreeDefense",

				Weight = (ctxt) =>
				{
					// && binds tighter than ||, so this reads as (own team holds ball) || lineout
					// player. A lineout player whose team isn't holding the ball therefore scores
					// 0 here and 0 in MaulTreeOffense.
					return ctxt.Ball.IsHeld &&
					ctxt.Ball.HoldingPlayer.Team == ctxt.Player.Team ||
					ctxt.Player.State == Player.PlayerState.LineoutPlayer
					? 0f
					: 1f;
				},

				Children = () =>
				{
					return MaulTreeDefenseChildren ??
					(MaulTreeDefenseChildren = new BehaviourNode[]
					{
						GetOnside,
						JoinDefensiveWall,
						DefensiveWall,
						MarkUp,
						Guard,
						FullbackTree,
						ScrumHalfHangBackAction
					});
				}
			};

			MaulAddPlayer = new BehaviourNode
			{
				Name = "MaulAddPlayer",

				Uninterruptible = true,	// No good reason not to finish this.

				Weight = (ctxt) =>
				{
					// Weight 2 beats the offense and defense branches (1 each) inside
					// MaulFreePlayer whenever ShouldJoinMaul is set.
					return ctxt.Player.ShouldJoinMaul
							? 2f
							: 0f;
				},

				Children = () =>
				{
					return MaulAddPlayerChildren ??
					(MaulAddPlayerChildren = new BehaviourNode[]
					{
						MaulMoveToGate,
						EnterMaul,
					});
				}
			};

			MaulMoveToGate = new BehaviourNode
			{
				Name = "MaulMoveToGate",

				Weight = (ctxt) =>
				{
					// Keeps walking only while the player is outside CloseEnough of the gate.
					// EnterMaul accepts CloseEnough + 1.5f, so during the last stretch both nodes
					// qualify and EnterMaul's 1.5 outranks this node's 1. A player CloseEnough + 1
					// away already switches to entering.
					return (ctxt.Ball.IsHeld &&
							!ctxt.Player.MaulLogic.IsEnteringMaul &&
							!ctxt.Player.MaulLogic.BoundToMaul &&
							ctxt.Team.HasPossession &&
							!ctxt.Player.Position.FlatEquals(ctxt.Player.MaulLogic.MaulGatePosition(), CloseEnough) &&
							ctxt.Player.State != Player.PlayerState.LineoutPlayer)

							? 1f
							: 0f;
				},

				Action = (ctxt, args) =>
				{
					return ctxt.Player.MaulLogic.MoveToGate();
				}
			};

			EnterMaul = new BehaviourNode
			{
				Name = "EnterMaul",

				Uninterruptible = true,

				Weight = (ctxt) =>
				{
					// A team without possession qualifies at any distance. Defenders go straight
					// to EnterMaul, and MaulMoveToGate already rejects them through its
					// HasPossession check.
					return (ctxt.Ball.IsHeld &&
							!ctxt.Player.MaulLogic.BoundToMaul &&
							(ctxt.Player.Position.FlatEquals(ctxt.Player.MaulLogic.MaulGatePosition(), CloseEnough + 1.5f) ||
							!ctxt.Team.HasPossession))

							? 1.5f
							: 0f;
				},

				Action = (ctxt, args) =>
				{
					return ctxt.Player.MaulLogic.EnterMaul();
				},

				FinalAction = (plyr) =>
				{
					// Runs FinalizeEnterMaul when the node finishes. DefaultMaulerJoin below uses
					// the same finalizer.
					plyr.MaulLogic.FinalizeEnterMaul();
				}
			};

			// Group two - Bound Maulers pushing or running the ball
			Mauling = new BehaviourNode
			{
				Name = "Mauling",

				Weight = (ctxt) =>
				{
					// Needs both a bound player and the maul's AllowMaulPush flag. With either
					// false, MaulPlay's children all score 0.
					return ctxt.Player.MaulLogic.BoundToMaul && Maul.GetInstance().AllowMaulPush
							? 1.5f
							: 0f;
				},

				Action = (ctxt, args) =>
				{
					return ctxt.Player.MaulLogic.Mauling();
				}
			};

			GroundBallFromMaul = new BehaviourNode
			{
				Name = "GroundBallFromMaul",

				Weight = (ctxt) =>
				{
					// Mathf.Abs makes the check work at both ends of the pitch. With GoalLineZ at
					// 50, a ball at z = -51 qualifies. Its 1.6 edges out Mauling's 1.5, so a bound
					// ball carrier past the line grounds the ball instead of pushing.
					return ctxt.Player.MaulLogic.BoundToMaul && Maul.GetInstance().AllowMaulPush &&
							ctxt.Player.HasBall && Mathf.Abs(ctxt.Ball.Position.z) > FieldConstants.GoalLineZ
							? 1.6f
							: 0f;
				},

				Action = (ctxt, args) =>
				{
					return ctxt.Player.MaulLogic.GroundBall();
				}
			};

			MaulPlay = new BehaviourNode
			{
				Name = "MaulPlay",

				Weight = (ctxt) =>
				{
					return ctxt.Ball.IsHeld
							? 2f
							: 0f;
				},

				Children = () =>
				{
					return MaulPlayChildren ??
					(MaulPlayChildren = new BehaviourNode[]
					{
						Mauling,
						GroundBallFromMaul,
					});
				}
			};

			// ScrumHalf
			MaulScrumHalfMoveToPosition = new BehaviourNode
			{
				Name = "MaulScrumHalfMoveToPosition",

				Weight = (ctxt) =>
				{
					// Scores 0 once the scrum-half is within CloseEnough of its maul spot.
					// MaulScrumHalfMoveToBall's 2 overrides this whenever the maul asks for the
					// ball to be played out, whatever the distance.
					return ctxt.Ball.IsHeld &&
							!ctxt.Player.Position.FlatEquals(ctxt.Player.MaulLogic.MaulScrumHalfPosition(), CloseEnough)
							? 1.5f
							: 0f;
				},

				Action = (ctxt, args) =>
				{
					return ctxt.Player.MovementLogic.MoveToPointHighPriorityFreeNoPathfinding(ctxt.Player.MaulLogic.MaulScrumHalfPosition(), ctxt.Ball.Position);
				}
			};

			MaulScrumHalfMoveToBall = new BehaviourNode
			{
				Name = "MaulScrumHalfMoveToBall",

				Weight = (ctxt) =>
				{
					return Maul.GetInstance().ShouldPlayBallOut
							? 2f
							: 0f;
				},

				Action = (ctxt, args) =>
				{
					return ctxt.Player.MovementLogic.MoveToPointHighPriorityFreeNoPathfinding(ctxt.Player.MaulLogic.MaulScrumHalfTakeBallPosition(), ctxt.Ball.Position);
				}
			};

			MaulPlayerTree = new BehaviourNode
			{
				Name = "MaulPlayerTree",

				Weight = (ctxt) =>
				{
					// This weight and MaulFreePlayer's are exact complements on
					// PlayerState.MaulPlayer, so exactly one of the two subtrees scores 1 for any
					// player.
					return ctxt.Player.State == Player.PlayerState.MaulPlayer
							? 1f
							: 0f;
				},

				Children = () =>
				{
					return MaulPlayerTreeChildren ??
					(MaulPlayerTreeChildren = new BehaviourNode[]
					{
						MaulPlay,
						OppScrumHalfRunLeaveMaulEarly,
						WaitAtMaul,
					});
				}
			};

			MaulFreePlayer = new BehaviourNode
			{
				Name = "MaulFreePlayer",

				Weight = (ctxt) =>
				{
					return ctxt.Player.State != Player.PlayerState.MaulPlayer
							? 1f
							: 0f;
				},

				Children = () =>
				{
					return MaulFreePlayerChildren ??
					(MaulFreePlayerChildren = new BehaviourNode[]
					{
						MaulTreeOffense,
						MaulTreeDefense,
						MaulAddPlayer,
					});
				}
			};

			// ScrumHalf
			MaulDefensiveScrumHalf = new BehaviourNode
			{
				Name = "MaulDefensiveScrumHalf",

				Weight = (ctxt) =>
				{
					// Splits scrum-halves by referee possession, mirrored in MaulScrumHalf. Weight
					// 2 outranks the free/bound subtrees (1), so a scrum-half never falls into the
					// general maul branches while its role matches.
					return (ctxt.Player.CurrentRole == PlayerRole.ScrumHalf &&
							ctxt.Team != ctxt.Referee.PossessionTeam)

							? 2f
							: 0f;
				},

				Action = (ctxt, args) =>
				{
					return ctxt.Player.ScrumHalfLogic.ScrumHalfHangBackAction();
				}
			};

			MaulScrumHalf = new BehaviourNode
			{
				Name = "MaulScrumHalf",

				Weight = (ctxt) =>
				{
					return (ctxt.Player.CurrentRole == PlayerRole.ScrumHalf &&
							ctxt.Team == ctxt.Referee.PossessionTeam)

							? 2f
							: 0f;
				},

				Children = () =>
				{
					return MaulScrumHalfChildren ??
					(MaulScrumHalfChildren = new BehaviourNode[]
					{
						MaulScrumHalfMoveToPosition,
						MaulScrumHalfMoveToBall,
						ScrumHalfPerformMaulAction,
						ScrumHalfPerformMaulActionHuman,
						WaitAtMaul
					});
				}
			};

			MaulDefaultMaulerJoin = new BehaviourNode
			{
				Name = "MaulDefaultMaulerJoin",

				Uninterruptible = true, // No single frame weights please!

				Weight = (ctxt) =>
				{
					// Targets the team's CoreMauler before it has started entering or is bound.
					// Once IsEnteringMaul or BoundToMaul flips, the weight drops to 0.
					// Uninterruptible keeps FormMaul running across frames rather than letting a
					// weight flicker abort it.
					return (ctxt.Team.MaulTeam.CoreMauler == ctxt.Player &&
							!ctxt.Player.MaulLogic.BoundToMaul &&
							!ctxt.Player.MaulLogic.IsEnteringMaul &&
							ctxt.Player.State != Player.PlayerState.MaulPlayer)

							? 2f
							: 0f;
				},

				Action = (ctxt, args) =>
				{
					return ctxt.Player.MaulLogic.FormMaul();
				},

				FinalAction = (plyr) =>
				{
					plyr.MaulLogic.FinalizeEnterMaul();
				}
			};

			// Try to join the maul
			JoinMaul = new BehaviourNode
			{
				Name = "JoinMaul",

				Uninterruptible = true, // We've made a decision to go to the mauling point.

				Weight = (ctxt) =>
				{
					// Driven by the player's JoinCoreMauler flag. Weight 3 outranks every weight
					// used in the maul subtrees (1 to 2), so wherever JoinMaul is a candidate, a
					// flagged player without the ball goes to the mauling point.
					return (!ctxt.Player.HasBall &&
							ctxt.Player.State != Player.PlayerState.MaulPlayer &&
							ctxt.Player.JoinCoreMauler)

							? 3f
							: 0f;
				},

				Action = (ctxt, args) =>
				{
					return ctxt.Player.MaulLogic.JoinMaulAsCoreMaulerAction();
				}
			};

			PostMaul = new BehaviourNode
			{
				Name = "PostMaul",
				Uninterruptible = true, // No good reason not to finish this.

				Weight = (ctxt) =>
				{
					// Catches players still in MaulPlayer state after the referee has left the
					// Maul game state. Weight 10 lets it win over the other maul nodes it competes
					// with.
					return (ctxt.Referee.State != Referee.GameState.Maul &&
							ctxt.Player.State == Player.PlayerState.MaulPlayer)
							? 10f
							: 0f;
				},

				Action = (ctxt, args) =>
				{
					return ctxt.Player.MaulLogic.LeaveMaul();
				}
			};

			OppScrumHalfRunLeaveMaulEarly = new BehaviourNode
			{
				Name = "OppScrumHalfRunLeaveMaulEarly",

				Weight = (ctxt) =>
				{
					// Only the rear of the formation leaves early. With PlayersInMaul at 6, the
					// Index must exceed 4. It applies to an AI team defending against a scrum-half
					// set to Run. Weight 5 beats MaulPlay (2) and WaitAtMaul (1) in
					// MaulPlayerTree.
					if (!ctxt.Team.IsHumanControlled &&
						ctxt.Team.OtherTeam.HasPossession &&
						(ctxt.Team.MaulTeam.GetPlayerInFormation(ctxt.Player).Index > ctxt.Team.MaulTeam.PlayersInMaul - 2) &&
						ctxt.Team.OtherTeam.FormationScrumHalfAction == Team.ScrumHalfAction.Run)
					{
						return 5f;
					}

					return 0f;
				},

				Action = (ctxt, args) =>
				{
					return ctxt.Player.MaulLogic.LeaveMaul();
				},

				FinalAction = (plyr) =>
				{
					// FinishLeavingMaul runs when the node completes.
					plyr.MaulLogic.FinishLeavingMaul();
				}
			};

			MaulTree = new BehaviourNode
			{
				Name = "MaulTree",

				Weight = (ctxt) => {return ctxt.Referee.State == Referee.GameState.Maul ? 10f : 0f;},

				Action = null,

				Children = () =>
				{
					return MaulTreeChildren ??
					(MaulTreeChildren = new BehaviourNode[]
					{
						MaulFreePlayer,
						MaulPlayerTree,
						MaulScrumHalf,
						MaulDefensiveScrumHalf,
						MaulDefaultMaulerJoin,
					});
				}
			};
		}

		/// <summary>
		/// Without this, the cached arrays would keep pointing at old node instances after the maul
		/// nodes are rebuilt.
		/// </summary>
		public void NullifyMaulChildren()
		{
			MaulTreeOffenseChildren = null;
			MaulTreeDefenseChildren = null;
			MaulAddPlayerChildren = null;
			MaulPlayChildren = null;
			MaulPlayerTreeChildren = null;
			MaulFreePlayerChildren = null;
			MaulScrumHalfChildren = null;
			MaulTreeChildren = null;
		}

		/// <summary>
		/// Must run before NullifyMaulData. Once the fields are null, these Release calls would
		/// throw NullReferenceException.
		/// </summary>
		public void ReleaseMaulData()  // May want to repool them instead
		{
			WaitAtMaul.Release();
			MaulTreeOffense.Release();
			MaulTreeDefense.Release();
			MaulAddPlayer.Release();
			MaulMoveToGate.Release();
			EnterMaul.Release();
			Mauling.Release();
			MaulPlay.Release();
			GroundBallFromMaul.Release();
			MaulScrumHalfMoveToPosition.Release();
			MaulScrumHalfMoveToBall.Release();
			MaulPlayerTree.Release();
			MaulFreePlayer.Release();
			MaulDefensiveScrumHalf.Release();
			MaulScrumHalf.Release();
			MaulDefaultMaulerJoin.Release();
			JoinMaul.Release();
			MaulTree.Release();
		}


		public void NullifyMaulData()	// May want to repool them instead
		{
			WaitAtMaul = null;
			MaulTreeOffense = null;
			MaulTreeDefense = null;
			MaulAddPlayer = null;
			MaulMoveToGate = null;
			EnterMaul = null;
			Mauling = null;
			MaulPlay = null;
			GroundBallFromMaul = null;
			MaulScrumHalfMoveToPosition = null;
			MaulScrumHalfMoveToBall = null;
			MaulPlayerTree = null;
			MaulFreePlayer = null;
			MaulDefensiveScrumHalf = null;
			MaulScrumHalf = null;
			MaulDefaultMaulerJoin = null;
			JoinMaul = null;
			MaulTree = null;
		}
		#endregion

		/// <summary>
		/// Builds outside-centre nodes that hand off to shared trees such as PassTree,
		/// KickDownField, KickForTouch and OpenPlayTree. Those trees must be assigned before the
		/// Children or Selector lambdas first run.
		/// </summary>
		public void InitializeOutsideCenterData()
		{
			// Group one
			// Own half

			OutsideCenterInOwnHalfDefault = new BehaviourNode
			{
				Name = "OutsideCenterInOwnHalfDefault",

				Weight = (ctxt) => {return 3f;},

				Selector = (ctxt) =>
				{
					// Runs CheckForDecidedBehaviour before any choice. After a tap kick in this
					// phase, the dice roll is skipped and the result is always PassTree.
					ctxt.Player.BehaviourLogic.CheckForDecidedBehaviour();

					if (ctxt.Team.WasTapKickTakenThisPhase)
					{
						return PassTree;
					}
					else
					{
						var tunables = TunablesManager.GetInstance().GetOutsideDecisionTunables(ctxt.Team);

						// Tunables are fetched per team on every selection. PassTree fills both
						// the first and third slots, so it sits beside both the run and the pass
						// chance, while KickDownField sits beside the downfield chance.
						return MakeWeightedChoice(
									ctxt.Player.BehaviourLogic.DiceRoll,
									PassTree,
									KickDownField,
									PassTree,
									tunables.OwnHalfRunChance,
									tunables.OwnHalfDownfieldChance,
									tunables.OwnHalfPassChance);
					}
				},
			};

			OutsideCenterInOpponentHalf = new BehaviourNode
			{
				Name = "OutsideCenterInOpponentHalf",

				Weight = (ctxt) =>
				{
					// Covers the opponent half short of the 22 and end zone.
					// OutsideCenterInOpponent22 excludes the same 22, so at most one of the two,
					// each weighted 3, can score.
					return ctxt.Player.HasBall &&
						!ctxt.Player.IsInOwnHalf() &&
						!ctxt.Player.IsInOpponent22() &&
						!ctxt.Player.IsInOpponentEndZone(0f)
					? 3f
					: 0f;
				},

				Children = () =>
				{
					return OutsideCenterInOpponentHalfChildren ??
					(OutsideCenterInOpponentHalfChildren = new BehaviourNode[]
					{
						PassTree,
					});
				}
			};

			OutsideCenterInOwnHalf = new BehaviourNode
			{
				Name = "OutsideCenterInOwnHalf",

				Weight = (ctxt) =>
				{
					// Covers the own half outside the own 22 and end zone. Its weight of 2 loses
					// to every other zone node that also qualifies.
					return ctxt.Player.HasBall &&
						!ctxt.Player.IsInOwn22() &&
						!ctxt.Player.IsInOwnEndZone() &&
						ctxt.Player.IsInOwnHalf()
					? 2f
					: 0f;
				},

				Children = () =>
				{
					return OutsideCenterInOwnHalfChildren ??
					(OutsideCenterInOwnHalfChildren = new BehaviourNode[]
					{
						OutsideCenterInOwnHalfDefault,
					});
				}
			};

			OutsideCenterInOpponent22 = new BehaviourNode
			{
				Name = "OutsideCenterInOpponent22",

				Weight = (ctxt) =>
				{
					return ctxt.Player.HasBall && ctxt.Player.IsInOpponent22()
					? 3f
					: 0f;
				},

				Children = () =>
				{
					return OutsideCenterInOpponent22Children ??
					(OutsideCenterInOpponent22Children = new BehaviourNode[]
					{
						PassTree,
					});
				}
			};

			OutsideCenterInOwn22 = new BehaviourNode
			{
				Name = "OutsideCenterInOwn22",

				Weight = (ctxt) =>
				{
					// Keys off the kick-for-touch zone rather than the 22 check, and is disabled
					// after a tap kick. Weight 10 beats the 3 and 2 of the open-field zones.
					return ctxt.Player.HasBall && ctxt.Player.KickLogic.IsInKickForTouchZone() && !ctxt.Team.WasTapKickTakenThisPhase
					? 10f
					: 0f;
				},

				Children = () =>
				{
					return OutsideCenterInOwn22Children ??
					(OutsideCenterInOwn22Children = new BehaviourNode[]
					{
						KickForTouch,
					});
				}
			};

			OutsideCenterInOwnEndZone = new BehaviourNode
			{
				Name = "OutsideCenterInOwnEndZone",

				Weight = (ctxt) =>
				{
					// Weight 100 outranks every other weight in this tree, so a ball carrier in
					// their own end zone always takes this branch.
					return ctxt.Player.HasBall && ctxt.Player.IsInOwnEndZone()
					? 100f
					: 0f;
				},

				Children = () =>
				{
					return OutsideCenterInOwnEndZoneChildren ??
					(OutsideCenterInOwnEndZoneChildren = new BehaviourNode[]
					{
						KickForTouch,
						TouchDownOwnEndzone,
					});
				}
			};

			// Final choosers
			OutsideCenterTree = new BehaviourNode
			{
				Name = "OutsideCenterTree",

				Weight = (ctxt) =>
				{
					return ctxt.Player.CurrentRole == PlayerRole.OutsideCentre ? 10f : 0f;
				},

				Children = () =>
				{
					// The zone nodes all require HasBall and score 0 otherwise. That leaves
					// OpenPlayTree as the remaining candidate for an outside centre without the
					// ball.
					return OutsideCenterTreeChildren ??
					(OutsideCenterTreeChildren = new BehaviourNode[]
					{
						OutsideCenterInOwnEndZone,
						OutsideCenterInOwn22,
						OutsideCenterInOpponent22,
						OutsideCenterInOpponentHalf,
						OutsideCenterInOwnHalf,
						OpenPlayTree,
					});
				}
			};
		}
	}
}
