/*
 * Builds the behaviour nodes that AI players use to join, follow and leave their team's pass line
 * and support line, and to act during penalty and other infringement states. Each node pairs a
 * Weight function, which reads the context's player, team, ball and referee, with StartAction,
 * Action or FinalAction callbacks on the player's logic components. Parent nodes list their
 * children through lambdas that build the child array on first call and cache it, so every
 * referenced node field must be assigned by then. Urgency callbacks use GetBasePasslineUrgency
 * outside open play or when the line head is stopped, and GetOpenPlayUrgency otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay.BehaviourTree
{
	public partial class BehaviourTreeData
	{
		/// <summary>
		/// Assigns the pass-line and support-line nodes; the deferred nodes read JoinPasslineIdeal
		/// and JoinPasslineClosest only when their Weight runs, so assignment order inside this
		/// method does not matter.
		/// </summary>
		public void InitializePasslineData()
		{
			// Scales the weight of JoinPasslineIdeal by team urgency, so the deferred join gains
			// weight as the line becomes more urgent: a base weight of 4, urgency 0.5 and scale
			// factor 2 give 4 × 0.5 × 2 = 4.
			JoinPasslineIdealDeferred = new BehaviourNode
			{
				Name = "JoinPasslineIdealDeferred",
				Adjustable = true,
				Weight = ( ctxt ) =>
				{
					// Only the Weight field is changed, so the slot index packed into the result
					// by JoinPasslineIdeal is kept for the Action's args.GetInt().
					WeightResult weight = JoinPasslineIdeal.Weight( ctxt );
					// Zero and negative weights are left unscaled, so a player excluded by the
					// immediate node stays excluded here.
					if ( weight.Weight > 0 )
					{
						weight.Weight *= ctxt.Team.Passline.Urgency * UrgencyDeferredScaleFactor;
					}
					return weight;
				},
				Action = ( ctxt, args ) =>
				{
					// The deferred join runs each tick through Action and is completed by
					// FinishJoinPasslineDeferred in FinalAction, which receives only the player.
					return ctxt.Player.PasslineLogic.JoinPasslineIndexDeferred( args.GetInt() );
				},

				FinalAction = ( plyr ) =>
				{
					plyr.PasslineLogic.FinishJoinPasslineDeferred();
				},

				Urgency = ( ctxt ) =>
				{
					// A missing head player counts as a moving line; only a present, stopped head
					// switches to slot-based urgency.
					bool slowLineSpeed = ctxt.Team.Passline.HeadPlayer != null && ctxt.Team.Passline.HeadPlayer.MovementLogic.IsStopped;
					// When this player has no pending entry, both branches below fall back to an
					// urgency of 1.
					Passline.PendingPasslinePlayer mcbNext = ctxt.Team.Passline.GetPendingPasslinePlayer( ctxt.Player );

					// Urgency based on the MCB for the slot we are joining
					if ( ctxt.Referee.State != Referee.GameState.OpenPlay || slowLineSpeed )
					{
						if ( mcbNext != null )
						{
							int slot = mcbNext.Slot;
							// Outside open play, urgency depends on the pending slot relative to
							// the line head and on how far the player is from its movement target.
							float baseUrgency = GetBasePasslineUrgency( slot, ctxt.Team.Passline.HeadIndex, ctxt.Player.MovementLogic.Target, ctxt.Player.Position );
							return baseUrgency;
						}
						return 1;
					}
					if ( mcbNext != null )
					{
						int slot = mcbNext.Slot;
						// In open play the ball holder, which may be null, feeds the urgency
						// instead of the movement target.
						float baseUrgency = GetOpenPlayUrgency( slot, ctxt.Team.Passline.HeadIndex, ctxt.Ball.HoldingPlayer, ctxt.Player );
						return baseUrgency;
					}

					return 1;
				}
			};

			// Same scaling and urgency as JoinPasslineIdealDeferred, but built on
			// JoinPasslineClosest, so it also applies to roles that JoinPasslineIdeal excludes.
			JoinPasslineClosestDeferred = new BehaviourNode
			{
				Name = "JoinPasslineClosestDeferred",
				Adjustable = true,
				Weight = ( ctxt ) =>
				{
					WeightResult weight = JoinPasslineClosest.Weight( ctxt );
					if ( weight.Weight > 0 )
					{
						weight.Weight *= ctxt.Team.Passline.Urgency * UrgencyDeferredScaleFactor;
					}
					return weight;

				},
				Action = ( ctxt, args ) =>
				{
					return ctxt.Player.PasslineLogic.JoinPasslineIndexDeferred( args.GetInt() );
				},

				FinalAction = ( plyr ) =>
				{
					plyr.PasslineLogic.FinishJoinPasslineDeferred();
				},

				Urgency = ( ctxt ) =>
				{
					bool slowLineSpeed = ctxt.Team.Passline.HeadPlayer != null && ctxt.Team.Passline.HeadPlayer.MovementLogic.IsStopped;
					Passline.PendingPasslinePlayer mcbNext = ctxt.Team.Passline.GetPendingPasslinePlayer( ctxt.Player );

					// Urgency based on the MCB for the slot we are joining
					if ( ctxt.Referee.State != Referee.GameState.OpenPlay || slowLineSpeed )
					{
						if ( mcbNext != null )
						{
							int slot = mcbNext.Slot;
							float baseUrgency = GetBasePasslineUrgency( slot, ctxt.Team.Passline.HeadIndex, ctxt.Player.MovementLogic.Target, ctxt.Player.Position );
							return baseUrgency;
						}
						return 1;
					}
					if ( mcbNext != null )
					{
						int slot = mcbNext.Slot;
						float baseUrgency = GetOpenPlayUrgency( slot, ctxt.Team.Passline.HeadIndex, ctxt.Ball.HoldingPlayer, ctxt.Player );
						return baseUrgency;
					}

					return 1;
				}
			};

			JoinPasslineIdeal = new BehaviourNode
			{
				Name = "JoinPasslineIdeal",
				Weight = ( ctxt ) =>
				{
					//Exclude forwards and the scrum half
					if ( ctxt.Player.Role <= PlayerRole.ScrumHalf || ctxt.Player.Role == PlayerRole.FullBack )
					{
						return 0;
					}

					if ( !ctxt.Player.IsAvailable )
					{
						return 0;
					}

					// Distance based weight for ideal
					float distance = 0f;
					// Returns the slot index and writes the distance to it through the out
					// parameter.
					int idealSlot = ctxt.Team.Passline.GetIdealPasslineSlot( ctxt.Player, out distance );

					float weight = 1;

					// Urgency based on the line head
					float urgencyFactor = ctxt.Team.Passline.Urgency * UrgencyScaleFactor;
					const float distanceWeight = 2;
					// Closer players and lower urgency score higher: with BaseDistance 10,
					// distance 3 and urgencyFactor 2, this is (10 - 6) × 2 = 8, so weight becomes
					// 9 plus the ideal-position bonus.
					float urgencyBasedWeight = ( BaseDistance - distance * urgencyFactor ) * distanceWeight;

					float idealPosBonus = GetIdealPosPasslineBonus( ctxt.Player );
					weight += urgencyBasedWeight + idealPosBonus;

					// Distant players would go negative; the 0.5 floor keeps every available
					// eligible back a non-zero candidate.
					weight = Mathf.Max( weight, 0.5f );
					// Packs the slot with the weight so StartAction can read it back through
					// args.GetInt().
					return WeightResult.GetNewInt( weight, idealSlot );
				},
				StartAction = ( plyr, args ) =>
				{
					plyr.PasslineLogic.JoinPasslineIndex( args.GetInt() );
				}
			};

			JoinPasslineClosest = new BehaviourNode
			{
				Name = "JoinPasslineClosest",
				Weight = ( ctxt ) =>
				{
					// Unlike JoinPasslineIdeal, forwards and the scrum half may use this node;
					// only the full back is rejected.
					if ( ctxt.Player.Role == PlayerRole.FullBack )
					{
						return 0;
					}

					if ( !ctxt.Player.IsAvailable )
					{
						return 0;
					}

					// Distance based weight for closest point along line
					float distanceClosest = 0;
					int closestSlot = ctxt.Team.Passline.GetClosestPasslineSlot( ctxt.Player, out distanceClosest );
					// A negative slot means no slot can be joined.
					if ( closestSlot < 0 )
					{
						return 0;
					}

					float weight = 1;

					// Urgency based on team urgency
					float urgencyFactor = ctxt.Team.Passline.Urgency * UrgencyScaleFactor;
					const float distanceWeight = 2;
					float urgencyBasedWeight = ( BaseDistance - distanceClosest * urgencyFactor ) * distanceWeight;

					float availBackBonus = 0;

					int numAvailableBacks = ctxt.Team.Passline.GetNumAvailableBacks();

					if ( ctxt.Player.Role <= PlayerRole.ScrumHalf )
					{
						// Forwards get more weight when few backs are available or in the line: 3
						// available backs and 2 in the line give (7 - 3 - 2) × 8 = 16, while 5 and
						// 4 give -16.
						availBackBonus = (7 - numAvailableBacks - ctxt.Team.Passline.PasslineCount) * 8;

						// check if we have open support player slots available
						List<Vector3> supportSlots = ctxt.Team.Passline.GetAvailableSupportSlotPositions();

						// With no support slots and no available backs, forwards get
						// NoSupportSlotsBonus; each open support slot instead costs 2, so 3 slots
						// subtract 6 and favour JoinSupportLine.
						if ( supportSlots.Count <= 0 && numAvailableBacks <= 0 )
						{
							availBackBonus += NoSupportSlotsBonus;
						}
						else if ( supportSlots.Count > 0 )
						{
							// Decrease weight if we have open support slots and we are a forward.
							availBackBonus -= 2 * supportSlots.Count;
						}

					}
					
					weight += urgencyBasedWeight + availBackBonus;

					//Decrease weight if we're a forward but not a scrum half in post lineout
					if ( ctxt.Player.Role < PlayerRole.ScrumHalf && !ctxt.Player.HasBall && ctxt.Ball.HoldingPlayer != null && ctxt.Ball.HoldingPlayer.State == Player.PlayerState.PostLineoutScrumHalf )
					{
						weight -= LineoutTunables.GetInstance().ForwardsPostLineoutPasslinePenalty;
					}

					// Floors the weight at MinClosestWeight so strong penalties never remove the
					// node.
					weight = Mathf.Max( weight, MinClosestWeight );
					return WeightResult.GetNewInt( weight, closestSlot );
				},
				StartAction = ( plyr, args ) =>
				{
					plyr.PasslineLogic.JoinPasslineIndex( args.GetInt() );
				}
			};

			// Has no role or availability filter; weight is 1 when a closest slot exists and 0
			// otherwise, with the slot still packed for StartAction.
			JoinPasslineClosestFullback = new BehaviourNode
			{
				Name = "JoinPasslineClosestFullback",
				Weight = ( ctxt ) =>
				{
					float distanceClosest;
					int closestSlot = ctxt.Team.Passline.GetClosestPasslineSlot( ctxt.Player, out distanceClosest );

					float weight = closestSlot >= 0 ? 1 : 0;

					return WeightResult.GetNewInt( weight, closestSlot );
				},
				StartAction = ( plyr, args ) =>
				{
					plyr.PasslineLogic.JoinPasslineIndex( args.GetInt() );
				}
			};

			JoinSupportLine = new BehaviourNode
			{
				Name = "JoinSupportLine",
				Weight = ( ctxt ) =>
				{
					// Only players at or below ScrumHalf in role order who are not carrying the
					// ball may join the support line.
					if ( ctxt.Player.HasBall || ctxt.Player.Role > PlayerRole.ScrumHalf )
					{
						return 0;
					}

					List<Vector3> availableSupportSlots = ctxt.Team.Passline.GetAvailableSupportSlotPositions();
					// Without open slots the node is skipped; otherwise the floor of 1 below keeps
					// it selectable.
					if ( availableSupportSlots.Count <= 0 )
					{
						return 0;
					}

					// Distance based weight for team closest support line slot
					float distanceClosest = Util.GetMinimumDistance( ctxt.Player.Position, availableSupportSlots );

					float weight = 1;

					// Urgency based on team urgency
					float urgencyFactor = ctxt.Team.Passline.Urgency * UrgencyScaleFactor;
					const float distanceWeight = 2;
					float urgencyBasedWeight = ( BaseDistance - distanceClosest * urgencyFactor ) * distanceWeight;

					// Bonus if there's more available support slots than support players
					float availableSupportWeight = availableSupportSlots.Count - ctxt.Team.Passline.SupportLineCount;
					float supportPlayerDelta;

					if ( availableSupportWeight > 0 )
					{
						supportPlayerDelta = availableSupportWeight * 3;
					}
					else
					{
						// Weight penalty for when there's not enough support slots
						supportPlayerDelta = availableSupportWeight * 1;
					}

					float finalWeight = weight + urgencyBasedWeight + supportPlayerDelta;

					//Add in the post lineout weight for forwards
					if ( ctxt.Ball.HoldingPlayer != null && ctxt.Ball.HoldingPlayer.State == Player.PlayerState.PostLineoutScrumHalf )
					{
						finalWeight += LineoutTunables.GetInstance().ForwardsPostLineoutSupportBonus;
					}

					finalWeight = Mathf.Max( finalWeight, 1 );

					// Returns a plain weight with no slot payload; StartAction calls
					// JoinSupportLine without reading args.
					return finalWeight;
				},
				StartAction = ( plyr, args ) =>
				{
					plyr.PasslineLogic.JoinSupportLine();
				}
			};

			JoinOffensiveLine = new BehaviourNode
			{
				Name = "JoinOffensiveLine",
				Weight = ( ctxt ) =>
				{
					// Groups the join options for players without the ball who are not yet in the
					// pass line; its children compete to pick the way to join.
					if ( ctxt.Player.HasBall )
					{
						return 0;
					}

					if ( ctxt.Team.Passline.IsIncluded( ctxt.Player ) )
					{
						return 0;
					}

					return 1;
				},
				Children = () => JoinOffensiveLineChildren ?? ( JoinOffensiveLineChildren = new[]{
					JoinPasslineIdeal, 
					JoinPasslineClosest, 
					JoinSupportLine,
					JoinPasslineIdealDeferred,
					JoinPasslineClosestDeferred
				} ),
			};

			// Drops a pass-line member who has fallen behind, with weight 5, and clears the target
			// delay when done.
			LeavePassline = new BehaviourNode
			{
				Name = "LeavePassline",
				Weight = ( ctxt ) =>
				{
					if ( ctxt.Player.HasBall )
					{
						return 0;
					}

					if ( !ctxt.Team.Passline.IsIncluded( ctxt.Player ) )
					{
						return 0;
					}

					if ( ctxt.Team.Passline.HasFallenBehind( ctxt.Player ) )
					{
						return 5;
					}

					return 0;
				},
				StartAction = ( plyr, args ) =>
				{
					plyr.PasslineLogic.LeavePassline();
				},

				FinalAction = ( plyr ) =>
				{
					plyr.ClearTargetDelay();
				}
			};

			MoveWithPassline = new BehaviourNode
			{
				Name = "MoveWithPassline",
				Weight = ( ctxt ) =>
				{
					if ( ctxt.Player.HasBall )
					{
						return 0;
					}

					// An index of -1 means the player is not in the pass line.
					int passlineID = ctxt.Team.Passline.GetPasslinePlayerIndex( ctxt.Player );
					if ( passlineID == -1 )
					{
						return 0;
					}

					// Once a ruck has formed, the scrum half stops following the line.
					if ( ctxt.Team.RuckTeam.HasRuckFormed && ctxt.Player.Role == PlayerRole.ScrumHalf )
					{
						return 0;
					}

					return 4;
				},
				Action = ( ctxt, args ) =>
				{
					// The two flags pick which line to follow and whether post-lineout positioning
					// applies: (true, false) here, (true, true) after a lineout and (false, false)
					// for the support line.
					return ctxt.Player.PasslineLogic.MoveWithLine( true, false );
				},

				Urgency = ( ctxt ) =>
				{
					bool slowLineSpeed = ctxt.Team.Passline.HeadPlayer != null && ctxt.Team.Passline.HeadPlayer.MovementLogic.IsStopped;
					Passline.PasslinePlayer myData = ctxt.Team.Passline.GetPlayerInPasslineOrSupport( ctxt.Player );
					if ( ctxt.Referee.State != Referee.GameState.OpenPlay || slowLineSpeed )
					{
						// Urgency based on your slot
						if ( myData != null && myData.Player != null )
						{
							int mySlot = ctxt.Team.Passline.GetPasslinePlayerIndex( myData.Player );
							float baseUrgency = GetBasePasslineUrgency( mySlot, ctxt.Team.Passline.HeadIndex, ctxt.Player.MovementLogic.Target, ctxt.Player.Position );

							// To avoid jerky movement, lerp the urgency over time at a fixed max rate
							float currentUrgency = ctxt.Player.MovementLogic.Urgency;
							if ( baseUrgency > currentUrgency )
							{
								// Limits how fast urgency changes each frame: current 0.2, target
								// 1, increase rate 2 and delta time 0.1 give min(0.2 + 0.2, 1) =
								// 0.4.
								baseUrgency = Mathf.Min( currentUrgency + MovementTunables.GetInstance().MaxUrgencyIncreaseRate * ctxt.Player.DeltaTime, baseUrgency );
							}
							else
							{
								baseUrgency = Mathf.Max( currentUrgency - MovementTunables.GetInstance().MaxUrgencyDecreaseRate * ctxt.Player.DeltaTime, baseUrgency );
							}

							return baseUrgency;
						}
						return 1;
					}

					if ( myData != null )
					{
						// Priority to the urgency defined by the currently held ball
						int mySlot = ctxt.Team.Passline.GetPasslinePlayerIndex( myData.Player );
						// In open play the urgency goes straight from the ball holder, with no
						// rate limit.
						float baseUrgency = GetOpenPlayUrgency( mySlot, ctxt.Team.Passline.HeadIndex, ctxt.Ball.HoldingPlayer, ctxt.Player );
						return baseUrgency;
					}
					return 1;
				},
				FinalAction = ( plyr ) =>
				{
					plyr.ClearTargetDelay();
				}
			};

			// Weight 4.3 sits just above MoveWithPassline's 4, for pass-line players while a scrum
			// half holder is in the post-lineout state.
			MoveWithPasslinePostLineout = new BehaviourNode
			{
				Name = "MoveWithPasslinePostLineout",
				Weight = ( ctxt ) =>
				{
					if ( ctxt.Player.HasBall )
					{
						return 0;
					}

					int passlineID = ctxt.Team.Passline.GetPasslinePlayerIndex( ctxt.Player );
					if ( passlineID == -1 )
					{
						return 0;
					}

					//Follow the passline if we're in a post lineout
					if ( ctxt.Ball.HoldingPlayer != null && ctxt.Ball.HoldingPlayer.CurrentRole == PlayerRole.ScrumHalf && ctxt.Ball.HoldingPlayer.State == Player.PlayerState.PostLineoutScrumHalf)
					{
						return 4.3f;
					}

					return 0;
				},
				Action = ( ctxt, args ) =>
				{
					return ctxt.Player.PasslineLogic.MoveWithLine( true, true );
				}
			};

			MoveWithSupportLine = new BehaviourNode
			{
				Name = "MoveWithSupportLine",
				Weight = ( ctxt ) =>
				{
					if ( ctxt.Player.HasBall )
					{
						return 0;
					}

					// An index of -1 means the player is not in the support line.
					int supportID = ctxt.Team.Passline.GetSupportPlayerIndex( ctxt.Player );
					if ( supportID == -1 )
					{
						return 0;
					}

					return 4;
				},
				Action = ( ctxt, args ) =>
				{
					return ctxt.Player.PasslineLogic.MoveWithLine( false, false );
				},

				Urgency = ( ctxt ) =>
				{
					bool slowLineSpeed = ctxt.Team.Passline.HeadPlayer != null && ctxt.Team.Passline.HeadPlayer.MovementLogic.IsStopped;
					Passline.PasslinePlayer myData = ctxt.Team.Passline.GetPlayerInPasslineOrSupport( ctxt.Player );
					if ( ctxt.Referee.State != Referee.GameState.OpenPlay || slowLineSpeed )
					{
						// Urgency based on your team
						if ( myData != null && myData.SupportedPlayer != null )
						{
							// Uses the slot of the pass-line player being supported, not the
							// support player's own position.
							int mySlot = ctxt.Team.Passline.GetPasslinePlayerIndex( myData.SupportedPlayer.Player );
							float baseUrgency = GetBasePasslineUrgency( mySlot, ctxt.Team.Passline.HeadIndex, ctxt.Player.MovementLogic.Target, ctxt.Player.Position );

							//Clamp to less than 1 then apply the min clamp, no reason to go all the way to one when pray is stopped
							if ( baseUrgency < 1 )
							{
								// Scales urgency below 1 by MinClosestWeight before the rate limit
								// so supporters move more gently when the line is slow.
								baseUrgency *= MinClosestWeight;
							}

							// To avoid jerky movement, lerp the urgency over time at a fixed max rate
							float currentUrgency = ctxt.Player.MovementLogic.Urgency;
							if ( baseUrgency > currentUrgency )
							{
								baseUrgency = Mathf.Min( currentUrgency + MovementTunables.GetInstance().MaxUrgencyIncreaseRate * ctxt.Player.DeltaTime, baseUrgency );
							}
							else
							{
								baseUrgency = Mathf.Max( currentUrgency - MovementTunables.GetInstance().MaxUrgencyDecreaseRate * ctxt.Player.DeltaTime, baseUrgency );
							}

							return baseUrgency;
						}
						return 1;
					}
					if ( myData != null )
					{
						// Priority to the urgency defined by the currently held ball
						int mySlot = ctxt.Team.Passline.GetPasslinePlayerIndex( myData.Player );
						float baseUrgency = GetOpenPlayUrgency( mySlot, ctxt.Team.Passline.HeadIndex, ctxt.Ball.HoldingPlayer, ctxt.Player );
						return baseUrgency;
					}
					return 1;
				},
				FinalAction = ( plyr ) =>
				{
					plyr.ClearTargetDelay();
				}
			};
		}

		/// <summary>
		/// Assigns the nodes for infringement states, split between the team in possession and the
		/// other team.
		/// </summary>
		public void InitializePenaltyData()
		{
			PenaltyKickForGoal = new BehaviourNode
			{
				Name = "PenaltyKickForGoal",
				Uninterruptible = true,
				Weight = ( ctxt ) =>
				{
					// The conditional operator binds looser than &&, so weight is 2 only when all
					// four conditions hold: an AI team, the ball ready and this player the
					// place-kick taker.
					return ctxt.Referee.State == Referee.GameState.PenaltyKickForGoal &&
						!ctxt.Team.IsHumanControlled &&
						ctxt.Referee.ConversionKickState == Referee.ConversionState.ReadyToKickBall &&
						ctxt.Player == ctxt.Team.PlaceKickTaker ? 2 : 0;
				},

				Action = ( ctxt, args ) =>
				{
					return ctxt.Player.KickLogic.ConversionKick();
				}
			};

			PenaltyKickForGoalSetup = new BehaviourNode
			{
				Name = "PenaltyKickForGoalSetup",
				Uninterruptible = true,
				Weight = ( ctxt ) =>
				{
					float weight = 0;
					// Weight 6 outranks the kick node while the ball is still being placed; once
					// its height reaches 0.2 the setup stops.
					if ( ctxt.Referee.State == Referee.GameState.PenaltyKickForGoal &&
						!ctxt.Team.IsHumanControlled &&
						ctxt.Referee.ConversionKickState == Referee.ConversionState.PlaceBall &&
						ctxt.Player == ctxt.Team.PlaceKickTaker &&
						//If the ball has been placed, we don't care any longer
						ctxt.Ball.Position.y < 0.2f )
					{
						weight = 6;
					}
					return weight;
				},

				Action = ( ctxt, args ) =>
				{
					return ctxt.Player.KickLogic.PlaceBallForConversion();
				}
			};

			PenaltyKickForGoalDefenseFullbackMoveToCatch = new BehaviourNode
			{
				Name = "PenaltyKickForGoalDefenseFullbackMoveToCatch",
				Uninterruptible = true,
				Weight = ( ctxt ) =>
				{
					// The defending full back runs for the catch after the kick is struck or
					// fails, unless the ball looks to be going out.
					return ctxt.Referee.State == Referee.GameState.PenaltyKickForGoal &&
										ctxt.Player.CurrentRole == PlayerRole.FullBack &&
										( ctxt.Referee.ConversionKickState == Referee.ConversionState.BallIsKicked ||
										ctxt.Referee.ConversionKickState == Referee.ConversionState.KickFailed ) &&
										!ctxt.Player.DoesBallAppearToBeGoingOutOfBounds() ? 2 : 0;
				},

				Action = ( ctxt, args ) =>
				{
					return ctxt.Player.PassCatchLogic.RunForHighCatch();
				}
			};

			PenaltyKickForGoalDefenseFullbackCatch = new BehaviourNode
			{
				Name = "PenaltyKickForGoalDefenseFullbackCatch",
				Weight = ( ctxt ) =>
				{
					// Weight 6.5 takes over from the run when a high catch should be performed;
					// FinalAction finishes the catch.
					return ctxt.Referee.State == Referee.GameState.PenaltyKickForGoal &&
										ctxt.Player.CurrentRole == PlayerRole.FullBack &&
										ctxt.Player.PassCatchLogic.ShouldPerformHighCatch() &&
										!ctxt.Player.DoesBallAppearToBeGoingOutOfBounds() ? 6.5f : 0;
				},

				Action = ( ctxt, args ) =>
				{
					return ctxt.Player.PassCatchLogic.CatchHighBall();
				},

				FinalAction = ( plyr ) =>
				{
					plyr.PassCatchLogic.FinishCatchHighBall();
				}
			};

			PenaltyPunt = new BehaviourNode
			{
				Name = "PenaltyPunt",
				Uninterruptible = true,
				Weight = ( ctxt ) =>
				{
					// During a penalty punt, the AI ball carrier kicks for touch aiming for the
					// most ground.
					return ctxt.Referee.State == Referee.GameState.PenaltyPunt &&
						ctxt.Player.HasBall &&
						!ctxt.Team.IsHumanControlled ? 2 : 0;
				},

				Action = ( ctxt, args ) =>
				{
					return ctxt.Player.KickLogic.KickIntent( KickLogic.KickIntention.ForTouchMaxGain );
				}
			};

			PenaltyTapKick = new BehaviourNode
			{
				Name = "PenaltyTapKick",
				Uninterruptible = true,
				Weight = ( ctxt ) =>
				{
					// During a penalty run, the AI ball carrier takes a tap kick.
					return ctxt.Referee.State == Referee.GameState.PenaltyRun &&
						ctxt.Player.HasBall &&
						!ctxt.Team.IsHumanControlled ? 2 : 0;
				},
				Action = ( ctxt, args ) =>
				{
					return ctxt.Player.KickLogic.TapKick();
				}
			};

			QuickPenaltyPickUp = new BehaviourNode
			{
				Name = "QuickPenaltyPickUp",
				Weight = ( ctxt ) =>
				{
					// Picking up a loose ball (4) outranks just moving to it (3) once a pickup can
					// start.
					return !ctxt.Ball.IsHeld &&
						ctxt.Player.PickupLogic.CanStartPickup() ? 4 : 0;
				},
				Action = ( ctxt, args ) =>
				{
					return ctxt.Player.PickupLogic.PickupBallIfAble();
				}
			};

			QuickPenaltyMoveToBall = new BehaviourNode
			{
				Name = "QuickPenaltyMoveToBall",
				Weight = ( ctxt ) =>
				{
					return !ctxt.Ball.IsHeld ? 3 : 0;
				},
				Action = ( ctxt, args ) =>
				{
					return ctxt.Player.MovementLogic.MoveToLooseBall();
				}
			};

			QuickPenaltyMoveToPosition = new BehaviourNode
			{
				Name = "QuickPenaltyMoveToPosition",
				Weight = ( ctxt ) =>
				{
					// Carries the ball to the infringement point, then faces a point on the goal
					// line in the team's attacking direction.
					return ctxt.Player.HasBall && !ctxt.Player.Position.FlatEquals( ctxt.Referee.RulesManager.InfringementPosition, CloseEnough ) ? 3 : 0;
				},
				Action = ( ctxt, args ) =>
				{
					return ctxt.Player.MovementLogic.MoveToPointThenFaceTarget( ctxt.Referee.RulesManager.InfringementPosition, new Vector3( 0, 0, FieldConstants.GoalLineZ * ctxt.Team.TargetDirection ) );
				}
			};

			ExecuteQuickPenalty = new BehaviourNode
			{
				Name = "ExecuteQuickPenalty",
				Uninterruptible = true,
				Weight = ( ctxt ) =>
				{
					// Fires at the infringement point, or anywhere when the referee flags the
					// quick penalty to be taken at once.
					return ctxt.Player.HasBall && ( ctxt.Player.Position.FlatEquals( ctxt.Referee.RulesManager.InfringementPosition, CloseEnough ) || ctxt.Referee.TakeQuickPenaltyImmidiately ) ? 3 : 0;
				},
				Action = ( ctxt, args ) =>
				{
					return ctxt.Player.KickLogic.QuickPenaltyAction();
				}
			};

			QuickPenaltyTree = new BehaviourNode
			{
				Name = "QuickPenaltyTree",
				Weight = ( ctxt ) =>
				{
					// Only the designated quick-penalty taker enters, and only while the ball is
					// not being kicked.
					return ctxt.Referee.State == Referee.GameState.QuickPenalty &&
					!ctxt.Ball.IsBeingKicked &&
					ctxt.Player == ctxt.Team.QuickPenaltyTaker ? 3 : 0;
				},
				Children = () => QuickPenaltyTreeChildren ?? ( QuickPenaltyTreeChildren = new[]{
					ExecuteQuickPenalty,
					QuickPenaltyMoveToBall,
					QuickPenaltyMoveToPosition,
					QuickPenaltyPickUp
				} ),
			};

			// The node's Name is "PenaltyTree" while the field is InfringementTree, so traces show
			// the former.
			InfringementTree = new BehaviourNode
			{
				Name = "PenaltyTree",
				Weight = ( ctxt ) =>
				{
					// Weight 10 for the team in possession in any infringement state;
					// InfringementNonPossessionTree covers the other team.
					return ctxt.Team == ctxt.Referee.PossessionTeam &&
						ctxt.Referee.IsInInfringementState() ? 10 : 0;
				},
				Children = () => InfringementTreeChildren ?? ( InfringementTreeChildren = new[]{
					QuickPenaltyTree,
					PenaltyTapKick,
					PenaltyPunt,
					PenaltyKickForGoalSetup,
					PenaltyKickForGoal,
					WaitForAction
				} ),
			};

			InfringementNonPossessionTree = new BehaviourNode
			{
				Name = "InfringementNonPossessionTree",
				Weight = ( ctxt ) =>
				{
					return ctxt.Team != ctxt.Referee.PossessionTeam &&
						ctxt.Referee.IsInInfringementState() ? 10 : 0;
				},
				Children = () => InfringementNonPossessionTreeChildren ?? ( InfringementNonPossessionTreeChildren = new[]{
					PenaltyKickForGoalDefenseFullbackMoveToCatch,
					PenaltyKickForGoalDefenseFullbackCatch,
					MoveToPostGoalKickPosition,
					WaitForAction
				} ),
			};
		}
	}
}
