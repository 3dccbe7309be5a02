/*
 * Builds the players' AI decision tree by assigning a BehaviourNode to each node field of this
 * partial class, ending with Root. Each node pairs a Weight function with behaviour, and the
 * Weight scores the node for a context holding the player, team, ball and referee. The behaviour
 * is a leaf action (Action, StartAction and optionally FinalAction), a Children list, or a
 * Selector that returns one node to use. Child arrays are built on the first call of each Children
 * delegate and cached in a matching field. Weights are floats or WeightResult values that also
 * carry a target position. The SpecialMove selector turns per-move scores into probabilities held
 * in reused arrays and draws one with a random number.
 */
using UnityEngine;
using System;

namespace PELRILOR.Rugby.Gameplay.BehaviourTree
{
	public partial class BehaviourTreeData
	{
		/// <summary>
		/// Assigns every node but evaluates none of them. The Children and Weight lambdas read the
		/// node fields only when they are called, so a node may list siblings that are assigned
		/// further down, as OffTheBallTree does with OffTheBallRunToEndZone. Every field a Children
		/// array names must hold its node by the first call, because the array is built once from
		/// the fields' values at that moment and then reused.
		/// </summary>
		public void InitializeBehaviourTreeData()
		{
			// Chases a loose ball for the one team member nearest its next bounce. The weight is 2
			// while nobody has been set to take a kick, and 0 otherwise.
			ClosestMoveToBall = new BehaviourNode()
			{
				Name = "ClosestMoveToBall",
				Weight = (ctxt) => {
					// This branch applies while either the kicker or the team's kick receiver is
					// unset. Once both are set the node drops to 0, and the catching behaviours
					// take over.
					if(ctxt.Ball.KickedBy == null || ctxt.Team.KickReceiver == null)
					{
						//If no boot receiver yet, everyone who can run to the ball.
						if(!ctxt.Ball.IsHeld && ctxt.Player.IsClosestOnTeamToTarget(ctxt.Ball.GetNextBounce()
							) && !ctxt.Ball.IsBeingKicked)
							return 2;
					}
					// Covers a held ball, a ball being kicked, a player who is not closest, and
					// the case where both kicker and receiver are known.
					return 0;
				},
				Action = (ctxt, args) => ctxt.Player.MovementLogic.MoveToLooseBall()
			};

			// Runs a designated ruck player to the gate while a tackle is under way but the ruck
			// cannot start yet. The CanRuckStart check is the reverse of the one in
			// MoveToRuckGateEarly, so the two never score together for the same holder.
			StayGoalSideOfPendingRuck = new BehaviourNode()
			{
				Name = "StayGoalSideOfPendingRuck",
				Weight = ctxt => {
					// Every clause must hold to score 4.1. GetRuckPlayer must return non-null,
					// which means the team's ruck structure has a slot for this player. A ball
					// that looks to be going out of bounds cancels the move.
					var shouldDo = ctxt.Ball.IsHeld &&
						ctxt.Referee.IsTackleOccuring() &&
						!ctxt.Ball.HoldingPlayer.TackleLogic.CanRuckStart() &&
						ctxt.Team.RuckTeam.GetRuckPlayer(ctxt.Player) != null &&
						ctxt.Player.ShouldJoinRuck &&
						!ctxt.Player.DoesBallAppearToBeGoingOutOfBounds();
					return shouldDo ? 4.1f : 0f;
				},
				Action = (ctxt, args) => ctxt.Player.RuckLogic.MoveToGate(),
				FinalAction = (plyr) => plyr.MovementLogic.IgnoreAnimationForMovement = false
			};


			// Commits a player who is already at the gate to the ruck. Uninterruptible, so once it
			// starts it keeps running even if other weights change.
			EnterRuckEarly = new BehaviourNode()
			{
				Name = "EnterRuckEarly",
				Uninterruptible = true,
				Weight = (ctxt) =>{
					// Requires |ball z| <= GoalLineZ, so a ball over either goal line never starts
					// an early ruck. The player must also stand within CloseEnough of their gate
					// position and face within the given tolerance of their target direction.
					var shouldDo = ctxt.Ball.IsHeld &&
						Mathf.Abs(ctxt.Ball.Position.z) <= FieldConstants.GoalLineZ &&
						ctxt.Referee.IsTackleOccuring() &&
						ctxt.Ball.HoldingPlayer.TackleLogic.CanRuckStart() &&
						ctxt.Team.RuckTeam.GetRuckPlayer(ctxt.Player) != null &&
						ctxt.Player.ShouldJoinRuck &&
						!ctxt.Player.DoesBallAppearToBeGoingOutOfBounds() &&
						!ctxt.Player.RuckLogic.HasEnteredRuck &&
						ctxt.Player.Position.FlatEquals(ctxt.Team.RuckTeam.RuckGatePosition(ctxt.Player), CloseEnough) &&
						ctxt.Player.FacingDirectionRadians.EqualsFloat(ctxt.Player.TargetFacingDirectionRadians, 0.34906587f);
					return shouldDo ? 4.1f : 0;
				},
				Action = (ctxt, args) => ctxt.Player.RuckLogic.EnterRuckAction()
			};

			// Moves a ruck player toward the gate until EnterRuckEarly can take over. It scores
			// 4.1, the same as EnterRuckEarly.
			MoveToRuckGateEarly = new BehaviourNode()
			{
				Name = "MoveToRuckGateEarly",
				Weight = ctxt => {
					// The bracketed group holds when the player is off the gate position or facing
					// the wrong way. It also holds when the holder could not have offloaded and
					// had no ruck tag. In that last case both this node and EnterRuckEarly can
					// score 4.1 at the same time.
					var shouldDo = ctxt.Ball.IsHeld &&
						ctxt.Referee.IsTackleOccuring() &&
						ctxt.Ball.HoldingPlayer.TackleLogic.CanRuckStart() &&
						ctxt.Team.RuckTeam.GetRuckPlayer(ctxt.Player) != null &&
						ctxt.Player.ShouldJoinRuck &&
						!ctxt.Player.DoesBallAppearToBeGoingOutOfBounds() &&
						!ctxt.Player.RuckLogic.HasEnteredRuck &&
						(
							ctxt.Player.Position.FlatEquals(ctxt.Team.RuckTeam.RuckGatePosition(ctxt.Player), CloseEnough) == false||
							ctxt.Player.FacingDirectionRadians.EqualsFloat(ctxt.Player.TargetFacingDirectionRadians, 0.34906587f) == false ||
							(!ctxt.Ball.HoldingPlayer.TackleLogic.CouldHaveOffloadPassed() && !ctxt.Ball.HoldingPlayer.TackleLogic.HadRuckTag())
						); //This last situation - when rucking a player still holding the ball and no one was there to receive an offload - we want to make sure the player can still handle the ball.
					return shouldDo ? 4.1f : 0f ;
				},
				Action = (ctxt, args) => ctxt.Player.RuckLogic.MoveToGate(),
				FinalAction = (plyr) => plyr.MovementLogic.IgnoreAnimationForMovement = false
			};

			// Only for teams that are not human-controlled, and only while no mark has been
			// declared. For a qualifying player the weight is 10 * 0.5 = 5. DeclareMark is
			// triggered through StartAction rather than a per-update Action.
			DeclareMark = new BehaviourNode()
			{
				Name = "DeclareMark",

				Weight = ctxt => ctxt.Team.CanCallForMark &&
					ctxt.Player.BehaviourLogic.ShouldDeclareMark() &&
					ctxt.Referee.RulesManager.MarkHelper.MarkDeclared == false &&
					ctxt.Team.IsHumanControlled == false ? 10 * 0.5f : 0,

				StartAction = (plyr, args) => plyr.BehaviourLogic.DeclareMark()
			};


			// Scores 10 when the run logic reports a clear view of goal and the player is not yet
			// in the opponent end zone. That beats MoveToInGoal's 1 within BasicRunTree.
			MoveToGoalIfClear = new BehaviourNode()
			{
				Name = "MoveToGoalIfClear",

				Weight = (ctxt) => ctxt.Player.RunLogic.HasClearViewAtGoal()
					&& !ctxt.Player.IsInOpponentEndZone() ? 10 * 1.0f : 0,

				Action = (ctxt, args) => {
					// Keeps the player's x and sets a fixed depth. TargetGoalDirection chooses the
					// sign, so the run heads straight up the field toward the goal being attacked.
					var goalPos = new Vector3(ctxt.Player.Position.x, 0, 54.32f * ctxt.Player.TargetGoalDirection);
					return ctxt.Player.MovementLogic.MoveToGoalOnBreak(goalPos); }
			};

			// Scores 1 for any ball carrier, so BasicRunTree and AboutToGetTackled always have a
			// nonzero option while the player has the ball.
			MoveToInGoal = new BehaviourNode()
			{
				Name = "MoveToInGoal",

				Weight = ctxt => ctxt.Player.HasBall ? 1 : 0,

				Action = (ctxt, args) => {
					var goalPos = new Vector3(ctxt.Player.Position.x, 0, 54.32f * ctxt.Player.TargetGoalDirection);
					return ctxt.Player.MovementLogic.MoveToPointAction(goalPos);
				}
			};


			// The weight function also finds the gap, and the position it packs into the
			// WeightResult is the one the Action reads back with GetVector.
			MoveToGapInDefense = new BehaviourNode()
			{
				Name = "MoveToGapInDefense",

				Weight = (ctxt) => {
					// Filled by IsGapAvailable through ref. A fresh zero vector and a zero
					// strength go in first, so the zero-weight result still carries a defined
					// position.
					var gapPos = new Vector3();
					float gapStrength = 0.0f;
					bool isGap = ctxt.Player.RunLogic.IsGapAvailable(ref gapPos, ref gapStrength);
					// True only when the gap lies ahead in the attacking direction. Example: with
					// TargetGoalDirection 1, player z 10 and gap z 15, (15 - 10) * 1 = 5 > 0. With
					// direction -1 the same gap gives -5 and is rejected.
					bool isFurtherUp = (gapPos.z - ctxt.Player.Position.z) * ctxt.Player.TargetGoalDirection > 0;
					// Weight is gapStrength / 3, so a gap strength of 6 gives 2. When no gap
					// qualifies the weight is 0, but the position is still returned.
					return isGap && !ctxt.Player.IsInOpponentEndZone() && isFurtherUp ? WeightResult.GetNewVector(gapStrength / 3.0f, gapPos) : WeightResult.GetNewVector(0, gapPos);
				},

				Action = (ctxt, parameters) => { var gapPos = parameters.GetVector(); return ctxt.Player.MovementLogic.MoveThroughGap(gapPos); }
			};

			// Scores 2 for a ball carrier inside the opponent end zone, above MoveToInGoal's 1 in
			// InOpponentEndZone. Uninterruptible once the dive starts, and FinalAction is left
			// unset.
			ScoreTry = new BehaviourNode()
			{
				Name = "ScoreTry",
				Uninterruptible = true,

				Weight = (ctxt) => ctxt.Player.HasBall && ctxt.Player.IsInOpponentEndZone() ? 2 : 0,

				Action = (ctxt, args) => ctxt.Player.DiveForTry()
			};

			// Weight 25 whenever the team has never left its own end zone, whatever the player's
			// position. FinalizeStandingTry runs as its FinalAction.
			TouchDownOwnEndzone = new BehaviourNode()
			{
				Name = "TouchDownOwnEndzone",
				Uninterruptible = true,
				Weight = (ctxt) => ctxt.Team.NeverLeftOwnEndzone ? 25 : 0,

				Action = (ctxt, parameters) => ctxt.Player.TouchDownForTry(),
				FinalAction = (plyr) => plyr.FinalizeStandingTry()
			};


			// Constant weight 1, the low fallback in KickoffTree when no positioning or kicking
			// child scores higher.
			WaitForKickOff = new BehaviourNode()
			{
				Name = "WaitForKickOff",

				Weight = (ctxt) => 1,

				Action = (ctxt, parameters) => ctxt.Player.Wait()
			};

			// Constant 0.5, below every positive weight in its lists. It acts as the idle fallback
			// in ConversionKickTree and PostTryTree.
			WaitForAction = new BehaviourNode()
			{
				Name = "WaitForAction",

				Weight = (ctxt) => 0.5f,

				Action = (ctxt, parameters) => ctxt.Player.Wait()
			};

			// Only a ball carrier moves here. The target is recomputed from the referee state on
			// every weighting and passed to the Action inside the WeightResult.
			MoveToActionPosition = new BehaviourNode()
			{
				Name = "MoveToActionPosition",

				Weight = (ctxt) => {
					var actionPos = ctxt.Team.GetActionPosition(ctxt.Referee.State, ctxt.Player);
					// Example: a carrier more than CloseEnough from the action position gets 7.
					// Once within that flat distance the weight drops to 0 so they stop.
					if (ctxt.Player.HasBall && !ctxt.Player.Position.FlatEquals(actionPos, CloseEnough))
						return WeightResult.GetNewVector(10 * 0.7f, actionPos);
					return WeightResult.GetNewVector(0, actionPos);
				},

				Action = (ctxt, args) => ctxt.Player.MovementLogic.MoveToPointAction(args.GetVector())
			};

			// Walks the carrier to the referee's next action position, then turns them toward the
			// goal line being attacked. Uninterruptible, so the walk is not cut short by changing
			// weights.
			MoveToGoalKickPosition = new BehaviourNode()
			{
				Name = "MoveToGoalKickPosition",
				Uninterruptible = true,

				Weight = (ctxt) => {
					var actionPos = ctxt.Referee.NextActionPosition;
					if (ctxt.Player.HasBall && !ctxt.Player.Position.FlatEquals(actionPos, CloseEnough))
						return 10 * 0.7f;
					return 0;
				},

				Action = (ctxt, args) => {
					var actionPos = ctxt.Referee.NextActionPosition;
					// The action position is read again here rather than taken from the weight.
					// The facing point is (0, 0, GoalLineZ) scaled by the team direction, so it
					// flips to the other goal line when TargetDirection is negative.
					return ctxt.Player.MovementLogic.MoveToPointThenFaceTarget(actionPos, new Vector3(0f, 0f, FieldConstants.GoalLineZ) * ctxt.Team.TargetDirection);
				}
			};
			

			// Scores 2 for players without the ball who IsAtLineUpPosition reports as away from
			// their kickoff line-up spot. That call also fills lineUpPos, which MoveToPointWrapper
			// receives.
			MoveToKickOffPosition = new BehaviourNode()
			{
				Name = "MoveToKickOffPosition",

				Weight = (ctxt) => {
					// Starts as the zero vector so it is defined even if the line-up query leaves
					// it unchanged.
					var lineUpPos = new Vector3();
					if (ctxt.Player.HasBall == false 
						&& ctxt.Player.MovementLogic.IsAtLineUpPosition(Referee.GameState.Kickoff, ref lineUpPos) == false)
					{
						return WeightResult.GetNewVector(10 * 0.2f, lineUpPos);
					}

					return WeightResult.GetNewVector(0, lineUpPos);
				},

				Action = BehaviourTreeActions.MoveToPointWrapper
			};

			// Same pattern as the kickoff version but for the conversion layout. The possessing
			// team's fly-half is excluded, so they are not pulled to a line-up spot.
			MoveToConversionKickPosition = new BehaviourNode()
			{
				Name = "MoveToConversionKickPosition",

				Weight = (ctxt) => {
					var lineUpPos = new Vector3();
					if (ctxt.Player.HasBall == false 
						//We want flyhalf to wait until later to getup to set up for the conversion kick.
						&& (ctxt.Player.Role != PlayerRole.FlyHalf || ctxt.Player.Team != ctxt.Referee.PossessionTeam)
						&& ctxt.Player.MovementLogic.IsAtLineUpPosition(Referee.GameState.Conversion, ref lineUpPos) == false)
					{
						return WeightResult.GetNewVector(10 * 0.2f, lineUpPos);
					}

					return WeightResult.GetNewVector(0, lineUpPos);
				},
					
				Action = BehaviourTreeActions.MoveToPointWrapper
			};

			// Scores 3 for the possessing team's fly-half while they do not hold the ball, sending
			// them to pick it up.
			MoveFlyHalfToPickupBall = new BehaviourNode()
			{
				Name = "MoveFlyHalfToPickupBall",

				Weight = (ctxt) => !ctxt.Player.HasBall && ctxt.Player.Team == ctxt.Referee.PossessionTeam && ctxt.Player.Role == PlayerRole.FlyHalf ? 10 * 0.3f : 0,
					
				Action = (ctxt, parameters) => ctxt.Player.FlyHalfPickupBall()
			};

			// Only the fly-half holding the ball lines up on the conversion ball position here.
			// Uninterruptible so the approach completes.
			MoveToConversionKickBallPosition = new BehaviourNode()
			{
				Name = "MoveToConversionKickBallPosition",
				Uninterruptible = true,

				Weight = (ctxt) => {
					var lineUpPos = new Vector3();
					//We only want the flyhalf to lineup for the ball. The kicker can just dive forward onto the ball to take the kick.
					if(ctxt.Player.HasBall && ctxt.Player.Role == PlayerRole.FlyHalf && ctxt.Player.KickLogic.IsAtConversionKickBallPosition(ref lineUpPos) == false)
					{
						return WeightResult.GetNewVector(10 * 0.2f, lineUpPos);
					}

					return WeightResult.GetNewVector(0, lineUpPos);
				},

				Action = BehaviourTreeActions.MoveToPointWrapper,
			};

			// During kickoff and drop-out play it sends the possessing team's non-carrier nearest
			// the ball's next bounce after it, with weight 5.
			ClosestToBallPossession = new BehaviourNode()
			{
				Name = "ClosestToBallPossession",

				Weight = (ctxt) => 
					!ctxt.Player.HasBall 
						&& ctxt.Team == ctxt.Referee.PossessionTeam 
						&& ctxt.Player.IsClosestOnTeamToTarget(ctxt.Ball.GetNextBounce()) ? 10 * 0.5f : 0,
					
				Action = (ctxt, args) => ctxt.Player.MovementLogic.MoveToLooseBall()
			};

			// The clause `y < UrgencyScaleFactor && FlatEquals(..., 1) || distance < 1` groups as
			// (low and within 1 flat unit) OR (within 1 unit in 3D), because && binds tighter than
			// ||. A qualifying player scores 6.
			PickupBallPossession = new BehaviourNode()
			{
				Name = "PickupBallPossession",
				Uninterruptible = true,

				Weight = (ctxt) => ctxt.Team == ctxt.Referee.PossessionTeam && 
					!ctxt.Player.HasBall &&
					!ctxt.Ball.IsHeld &&
					!ctxt.Player.KickLooseBall &&
					(
						ctxt.Ball.Position.y < UrgencyScaleFactor && ctxt.Ball.Position.FlatEquals(ctxt.Player.Position, 1) ||
						(ctxt.Player.Position - ctxt.Ball.Position).magnitude < 1.0f
					) ? 10 * 0.6f : 0,

				Action = (ctxt, args) => ctxt.Player.PickupLogic.PickupBallIfAble(),
				FinalAction = (plyr) => plyr.PickupLogic.FinalizePickupBall()
			};

			// Scores 3 only when the ball is free, the player may start a pickup, it is not
			// heading out, and a pickup animation is available.
			PickupBall = new BehaviourNode()
			{
				Name = "PickupBall",
				Uninterruptible = true,

				Weight = (ctxt) => {
					// Any of these makes a pickup pointless or impossible, so the node returns 0
					// before the animation query runs.
					if (ctxt.Player.HasBall || ctxt.Ball.IsHeld || !ctxt.Player.PickupLogic.CanStartPickup() || ctxt.Player.DoesBallAppearToBeGoingOutOfBounds())
						return 0;

					// The animation query is checked last. It decides between 3 and 0 once the
					// cheaper state checks have passed.
					if (ctxt.Player.PickupLogic.QueryPickupAnimation())
						return 10*0.3f;
					
					return 0;
				},

				Action = (ctxt, args) => ctxt.Player.PickupLogic.PickupBall(),
				FinalAction = (plyr) => plyr.PickupLogic.FinalizePickupBall()
			};

			// AI-only dive to secure a loose ball for a ruck when an opponent is threatening.
			// Closeness is measured to the next bounce, while the end-zone variants below use the
			// ball's current position.
			DiveOnLooseBall = new BehaviourNode()
			{
				Name = "DiveOnLooseBall",
				Uninterruptible = true,

				Weight = (ctxt) => {
					if(!ctxt.Team.IsHumanControlled && 
						ctxt.Player.IsClosestAvailableOnTeamToTarget(ctxt.Ball.GetNextBounce()) &&
						ctxt.Player.PickupLogic.CanDiveOnBall() &&
						!ctxt.Ball.IsInEndZone() &&
						!ctxt.Player.DoesBallAppearToBeGoingOutOfBounds() &&
						ctxt.Player.PickupLogic.IsOpponentThreatening())
					{
						return 10 * 0.4f;
					}
					return 0;
				},

				Action = (ctxt, args) => ctxt.Player.PickupLogic.DiveOnBallForRuck(),
				FinalAction = (plyr) => plyr.PickupLogic.FinalizeDiveOnBall()
			};

			// Scores 5 for an AI player closest to the ball while it lies in the offensive end
			// zone, whether or not an opponent is near. FinalizeDiveOnBall runs as its
			// FinalAction.
			DiveOnLooseBallForTry = new BehaviourNode()
			{
				Name = "DiveOnLooseBallForTry",
				Uninterruptible = true,

				Weight = (ctxt) => {
					if(!ctxt.Team.IsHumanControlled && 
						ctxt.Player.IsClosestAvailableOnTeamToTarget(ctxt.Ball.Position) &&
						ctxt.Player.PickupLogic.CanDiveOnBall() &&
						ctxt.Player.PickupLogic.IsBallInOffensiveEndzone() &&
						!ctxt.Player.DoesBallAppearToBeGoingOutOfBounds())
					{
						return 10 * 0.5f;
					}
					return 0;
				},

				Action = (ctxt, args) => ctxt.Player.PickupLogic.DiveOnBallForTry(),
				FinalAction = (plyr) => plyr.PickupLogic.FinalizeDiveOnBall()
			};
			// The defensive-end-zone dive, also 5, additionally requires a threatening opponent,
			// unlike the try-scoring dive.
			DiveOnLooseBallForDefensiveTouchDown = new BehaviourNode()
			{
				Name = "DiveOnLooseBallForDefensiveTouchDown",
				Uninterruptible = true,

				Weight = (ctxt) => {
					if(!ctxt.Team.IsHumanControlled && 
						ctxt.Player.IsClosestAvailableOnTeamToTarget(ctxt.Ball.Position) &&
						ctxt.Player.PickupLogic.CanDiveOnBall() &&
						ctxt.Player.PickupLogic.IsBallInDefensiveEndzone() &&
						!ctxt.Player.DoesBallAppearToBeGoingOutOfBounds() &&
						ctxt.Player.PickupLogic.IsOpponentThreatening())
					{
						return 10 * 0.5f;
					}
					return 0;
				},

				Action = (ctxt, args) => ctxt.Player.PickupLogic.DiveOnBallForDefensiveTouchDown(),
				FinalAction = (plyr) => plyr.PickupLogic.FinalizeDiveOnBall()
			};

			// Weight 15 for the team in the lead. It only runs under LateGameAddedTime, which sets
			// its context to second-half extra time.
			LateGameAddedTimeWinning = new BehaviourNode()
			{
				Name = "LateAddedTimeWinning",
				Uninterruptible = true,
				Weight = ctxt => ctxt.Team.IsInTheLead() ? 10 * 1.5f : 0,
				Action = (ctxt, parameters) => ctxt.Player.KickLogic.KickIntent(KickLogic.KickIntention.ForTouch)
			};


			// Each offside helper scores 5 for its own group: the full back, a player with a
			// defensive mark, or a member of the wall. Each one calls the matching onside
			// movement.
			OffsideFullback = new BehaviourNode
			{
				Name = "OffsideFullback",

				Weight = (ctxt) => ctxt.Player.CurrentRole == PlayerRole.FullBack ? 10 * 0.5f : 0,

				Action = (ctxt, parameters) => ctxt.Player.MovementLogic.GetOnsideFullback()
			};

			OffsideGuards = new BehaviourNode()
			{
				Name = "OffsideGuards",

				Weight = (ctxt) => ctxt.Team.Defense.HasMark(ctxt.Player) ? 10 * 0.5f : 0,

				Action = (ctxt, parameters) => ctxt.Player.MovementLogic.GetOnsideGuards()
			};

			OffsideForwards = new BehaviourNode()
			{
				Name = "OffsideForwards",

				Weight = (ctxt) => ctxt.Team.Defense.IsPlayerInWall(ctxt.Player) ? 10 * 0.5f : 0,

				Action = (ctxt, parameters) => ctxt.Player.MovementLogic.GetOnsideForwards()
			};

			// Uses BaseDistance as its weight when the player is offside under the 10 m rule. It
			// is listed in OpenPlayTreeNoBall, not in OpenPlayOffside.
			Offside10mRule = new BehaviourNode()
			{
				Name = "Offside10mRule",

				Weight = (ctxt) => ctxt.Player.IsOffside10mRule ? BaseDistance : 0,

				Action = (ctxt, parameters) => ctxt.Player.MovementLogic.GetOnside()
			};

			// Scores 10 while the player is offside. Its children pick the onside movement by role
			// or group, and ScrumHalfOpenPlayAction is the last entry.
			OpenPlayOffside = new BehaviourNode()
			{
				Name = "OpenPlayOffside",

				Weight = (ctxt) => ctxt.Player.IsOffside ? 10 : 0,

				Children = () => OpenPlayOffsideChildren ?? (OpenPlayOffsideChildren = new BehaviourNode[]
					{
						OffsideForwards,
						OffsideGuards,
						OffsideFullback,
						JoinDefensiveWall,
						MarkUp,
						ScrumHalfOpenPlayAction
					})
			};

			// Active with weight 1 while the team has possession and, through
			// OpenPlayTreeBallInPass, while the ball is being passed. The list covers reaching the
			// ball, the pass and support lines, catching, and the scrum-half.
			OpenPlayTreeInPassOffense = new BehaviourNode()
			{
				Name = "OpenPlayTreeInPassOffense",
				Weight = (ctxt) => ctxt.Team.HasPossession ? 1 : 0,

				Children = () => OpenPlayTreeInPassOffenseChildren ?? (OpenPlayTreeInPassOffenseChildren = new BehaviourNode[]
					{
						
						//Behaviours to get to the ball or pick it up.
						ClosestMoveToBall,
						IntendedCatcher,
						NonCatcherFollowCatcherRunningOntoBall,

						//lineup positions
						JoinOffensiveLine,
						
						//Behaviour in the passline.
						MoveWithPassline,
						MoveForScissor,
						MoveWithPasslinePostLineout,
						LeavePassline,
						
						//Behaviour in the supportline.
						MoveWithSupportLine,

						PickupBall,
						MakeCatch,

						ScrumHalfOpenPlayAction,
						ScrumHalfPostLineoutPass,

						PostPassWaitForAnim
					})
			};

			// The held-ball offence list. It drops catching and the post-pass wait, and adds the
			// three early-ruck nodes so supporters react while a tackle is still forming.
			OpenPlayTreeOffense = new BehaviourNode()
			{
				Name = "OpenPlayTreeOffense",
				Weight = ctxt => ctxt.Team.HasPossession ? 1 : 0,

				Children = () => OpenPlayTreeOffenseChildren ?? (OpenPlayTreeOffenseChildren = new BehaviourNode[]
					{
						
						//Behaviours to get to the ball or pick it up.
						ClosestMoveToBall,
						IntendedCatcher,
						NonCatcherFollowCatcherRunningOntoBall,

						//lineup positions
						JoinOffensiveLine,
						
						LeavePassline,
						
						MoveWithPassline,
						MoveForScissor,
						MoveWithPasslinePostLineout,
						MoveWithSupportLine,
						
						StayGoalSideOfPendingRuck,
						MoveToRuckGateEarly,
						EnterRuckEarly,

						ScrumHalfOpenPlayAction
					})
			};

			// Weight 1 only while nobody holds the ball. Loose-ball chasing, kick reception,
			// defensive shape and the three dive options all sit in this one list.
			OpenPlayTreeBallLoose = new BehaviourNode()
			{
				Name = "OpenPlayTreeBallLoose",

				Weight = (ctxt) => ctxt.Ball.IsHeld ? 0 : 1,

				Children = () => OpenPlayTreeBallLooseChildren ?? (OpenPlayTreeBallLooseChildren = new BehaviourNode[]
					{
						ClosestMoveToBall,

						IntendedCatcher,

						PickupBall,
						MakeCatch,

						MakeTackleOnDelayedTarget,

						DeclareMark,

						MoveToReceiveKick,
						JoinDefensiveWall,
						DefensiveWall,
						MarkUp,
						ChaseBallCarrier,
						Guard,
						OpenPlayOffside,
						ScrumHalfOpenPlayAction,
						DiveOnLooseBall,
						DiveOnLooseBallForDefensiveTouchDown,
						DiveOnLooseBallForTry
					})
			};

			// Weight 2 while the ball is held. It splits into offence and defence, and each side's
			// weight decides which applies to this player's team.
			OpenPlayTreeBallHeld = new BehaviourNode()
			{
				Name = "OpenPlayTreeBallHeld",

				Weight = (ctxt) => ctxt.Ball.IsHeld ? 2 : 0,

				Children = () =>OpenPlayTreeBallHeldChildren ?? (OpenPlayTreeBallHeldChildren = new BehaviourNode[]
					{
						OpenPlayTreeOffense,
						OpenPlayTreeDefense
					})
			};

			// Weight 2 while a pass is in flight. It splits into the offence and defence trees
			// written for passes.
			OpenPlayTreeBallInPass = new BehaviourNode()
			{
				Name = "OpenPlayTreeBallInPass",

				Weight = ctxt => ctxt.Ball.IsBeingPassed ? 2 : 0,

				Children = () => OpenPlayTreeBallInPassChildren ?? (OpenPlayTreeBallInPassChildren = new BehaviourNode[]
					{
					OpenPlayTreeInPassOffense,
					OpenPlayTreeInPassDefense
					})
			};

			// Weight 100 when the tackle logic predicts a tackle. Its only child heads for the
			// goal line.
			AboutToGetTackled = new BehaviourNode()
			{
				Name = "AboutToGetTackled",

				Weight = ctxt => ctxt.Player.TackleLogic.IsGoingToBeTackled() ? 100 : 0,

				Children = () => AboutToGetTackledChildren ?? (AboutToGetTackledChildren = new BehaviourNode[]
					{
						MoveToInGoal
					})
			};

			// Weight 100 whenever any special move is possible. The Selector then commits to one
			// choice per decision window instead of re-rolling on every evaluation.
			SpecialMove = new BehaviourNode()
			{
				Name = "SpecialMove",

				Weight = ctxt => ctxt.Player.SpecialMoveLogic.CanPerformAnySpecialMove() ? 100f : 0f,
				Selector = (ctxt) => {
					// After the first decision, every later call returns BasicRunTree until other
					// code clears DecidedOnSpecialMove.
					if(ctxt.Player.SpecialMoveLogic.DecidedOnSpecialMove)
						return BasicRunTree;

					// Set before the scores are checked, so a zero-total roll also uses up the
					// decision. The reset timer is loaded from the tunables at the same moment.
					ctxt.Player.SpecialMoveLogic.DecidedOnSpecialMove = true;
					ctxt.Player.SpecialMoveLogic.SpecialMoveResetTimer = SpecialMoveTunables.GetInstance().SpecialMoveTimer;
					var sideStepScore = ctxt.Player.SpecialMoveLogic.SideStepEvaluator.GetScoreIfCanPerformSpecialMove();
					var handOffScore = ctxt.Player.SpecialMoveLogic.HandoffEvaluator.GetScoreIfCanPerformSpecialMove();
					var spinScore = ctxt.Player.SpecialMoveLogic.SpinEvaluator.GetScoreIfCanPerformSpecialMove();
					var shoulderChargeScore = ctxt.Player.SpecialMoveLogic.ShoulderChargeEvaluator.GetScoreIfCanPerformSpecialMove();
					var dummyPassScore = ctxt.Player.SpecialMoveLogic.DummyPassEvaluator.GetScoreIfCanPerformSpecialMove();
					var noMoveScore = SpecialMoveTunables.GetInstance().GetDifficultyNoMoveScore();
					// noMoveScore comes from the difficulty tunables and competes with the real
					// moves, so a larger value makes doing nothing more likely.
					var specialMoveTotal = sideStepScore + handOffScore + spinScore + shoulderChargeScore + dummyPassScore + noMoveScore;

					// Guards the divisions below against a zero total. With nothing scoring, the
					// player just runs.
					if(specialMoveTotal <= 0)
					{
						return BasicRunTree;
					}

					// Normalises all six scores to fractions of the total. Example: sidestep 2,
					// handoff 0, spin 1, charge 0, dummy 0, no-move 1 gives a total of 4. The
					// weights become 0.5, 0, 0.25, 0, 0, 0.25.
					sideStepScore /= specialMoveTotal;
					handOffScore /= specialMoveTotal;
					spinScore /= specialMoveTotal;
					shoulderChargeScore /= specialMoveTotal;
					dummyPassScore /= specialMoveTotal;
					noMoveScore /= specialMoveTotal;

					// The evaluators report which side their move suits. That picks the left or
					// right node for the sidestep and spin slots.
					var sideStepLeft = ctxt.Player.SpecialMoveLogic.SideStepEvaluator.ToTheLeft;
					var spinLeft = ctxt.Player.SpecialMoveLogic.SpinEvaluator.ToTheLeft;
					// UnityEngine.Random.value is a float from 0 to 1 inclusive. It is drawn fresh
					// for each decision.
					var rnd = UnityEngine.Random.value;

					//These should be super fast, just init once to avoid all the allocations.
					if(SpecialMoveChoices == null)
					{
						// Slot order must match the weight array: sidestep, handoff, spin, charge,
						// dummy pass, then BasicRunTree as the no-move choice.
						SpecialMoveChoices = new BehaviourNode[]
						{
							sideStepLeft ? SideStepLeftMove : SideStepRightMove,
							HandOffMove,
							spinLeft ? SpinLeftMove : SpinRightMove,
							ShoulderChargeMove,
							DummyPass,
							BasicRunTree
						};
					}
					else
					{
						// Only the two direction-dependent slots change between calls. The other
						// four nodes stay fixed after the first build.
						SpecialMoveChoices[0] = sideStepLeft ? SideStepLeftMove : SideStepRightMove;
						SpecialMoveChoices[2] = spinLeft ? SpinLeftMove : SpinRightMove;
					}

					if(SpecialMoveWeights == null)
					{
						// Created once and overwritten in place on later calls, so it always holds
						// the scores of the most recent decision.
						SpecialMoveWeights = new float[]
						{
							sideStepScore,
							handOffScore,
							spinScore,
							shoulderChargeScore,
							dummyPassScore,
							noMoveScore
						};
					}
					else 
					{
						// Indices must stay aligned with SpecialMoveChoices. Reordering either
						// array alone would pair moves with the wrong probabilities.
						SpecialMoveWeights[0] = sideStepScore;
						SpecialMoveWeights[1] = handOffScore;
						SpecialMoveWeights[2] = spinScore;
						SpecialMoveWeights[3] = shoulderChargeScore;
						SpecialMoveWeights[4] = dummyPassScore;
						SpecialMoveWeights[5] = noMoveScore;
					}

					BehaviourNode selectedSpecialMove = null;

					// MakeWeightedChoice receives the random value with the aligned choice and
					// weight arrays. The node it returns is the selector's result.
					selectedSpecialMove = MakeWeightedChoice(rnd, SpecialMoveChoices, SpecialMoveWeights);
					return selectedSpecialMove;
				}
			};

			// Each move node has a constant weight of 5 and is uninterruptible. It plays one
			// animation case with a direction vector, and EndSpecialMove runs as its FinalAction.
			SideStepLeftMove = new BehaviourNode()
			{
				Name = "SideStepLeftMove",
				Uninterruptible = true,

				Weight = ctxt => 5f,

				Action = (ctxt, parameters) => ctxt.Player.SpecialMoveLogic.PlaySpecialMove(TackleAnimationData.SpecialCase.SideStep, Vector3.left),
				FinalAction = (plyr) => plyr.SpecialMoveLogic.EndSpecialMove()
			};

			SideStepRightMove = new BehaviourNode()
			{
				Name = "SideStepRightMove",
				Uninterruptible = true,

				Weight = ctxt => 5f,

				Action = (ctxt, parameters) => ctxt.Player.SpecialMoveLogic.PlaySpecialMove(TackleAnimationData.SpecialCase.SideStep, Vector3.right),
				FinalAction = (plyr) => plyr.SpecialMoveLogic.EndSpecialMove()
			};

			HandOffMove = new BehaviourNode()
			{
				Name = "HandOffMove",
				Uninterruptible = true,

				Weight = ctxt => 5f,

				Action = (ctxt, parameters) => ctxt.Player.SpecialMoveLogic.PlaySpecialMove(TackleAnimationData.SpecialCase.Bar, Vector3.forward),
				FinalAction = (plyr) => plyr.SpecialMoveLogic.EndSpecialMove()
			};

			SpinLeftMove = new BehaviourNode()
			{
				Name = "SpinLeftMove",
				Uninterruptible = true,

				Weight = ctxt => 5f,

				Action = (ctxt, parameters) => ctxt.Player.SpecialMoveLogic.PlaySpecialMove(TackleAnimationData.SpecialCase.Spin, Vector3.left),
				FinalAction = (plyr) => plyr.SpecialMoveLogic.EndSpecialMove()
			};

			SpinRightMove = new BehaviourNode()
			{
				Name = "SpinRightMove",
				Uninterruptible = true,

				Weight = ctxt => 5f,

				Action = (ctxt, parameters) => ctxt.Player.SpecialMoveLogic.PlaySpecialMove(TackleAnimationData.SpecialCase.Spin, Vector3.right),
				FinalAction = (plyr) => plyr.SpecialMoveLogic.EndSpecialMove()
			};

			ShoulderChargeMove = new BehaviourNode()
			{
				Name = "ShoulderChargeMove",
				Uninterruptible = true,

				Weight = ctxt => 5f,

				Action = (ctxt, parameters) => ctxt.Player.SpecialMoveLogic.PlaySpecialMove(TackleAnimationData.SpecialCase.Charge, Vector3.forward),
				FinalAction = (plyr) => plyr.SpecialMoveLogic.EndSpecialMove()
			};

			// Fakes a pass to the receiver chosen by the dummy-pass evaluator. FinishDummyPassing
			// runs as its FinalAction.
			DummyPass = new BehaviourNode()
			{
				Name = "DummyPass",
				Uninterruptible = true,

				Weight = ctxt => 5f,

				Action = (ctxt, parameters) => ctxt.Player.PassCatchLogic.DummyPass(ctxt.Player.SpecialMoveLogic.DummyPassEvaluator.FakeReceiver),
				FinalAction = plyr => plyr.PassCatchLogic.FinishDummyPassing()
			};

			// Weight 100 only when the clock is past the first half and in extra time.
			LateGameAddedTime = new BehaviourNode()
			{
				Name = "LateGameAddedTime",

				Weight = ctxt => !ctxt.Referee.MatchClock.IsFirstHalf && ctxt.Referee.MatchClock.InExtraTime ? 100 : 0,

				Children = () => LateGameAddedTimeChildren ?? (LateGameAddedTimeChildren = new BehaviourNode[]
					{
						LateGameAddedTimeWinning
					})
			};

			// Uses BaseDistance as its weight when the kick logic says the carrier is in the
			// kick-for-touch zone. It is blocked after a tap kick this phase.
			InKickForTouchZone = new BehaviourNode()
			{
				Name = "InKickForTouchZone",

				Weight = (ctxt) => ctxt.Player.KickLogic.IsInKickForTouchZone()
					&& !ctxt.Team.WasTapKickTakenThisPhase ? BaseDistance : 0,

				Children = () => InKickForTouchZoneChildren ?? (InKickForTouchZoneChildren = new BehaviourNode[]
					{
						KickForTouch
					})
			};
			// The four zone trees and the mid-pitch tree each score 100 when the carrier is in
			// their zone. They all sit in OpenPlayTreeBall, together with LateGameAddedTime, which
			// also scores 100.
			InOwnEndZone = new BehaviourNode()
			{
				Name = "InOwnEndZone",

				Weight = (ctxt) => ctxt.Player.IsInOwnEndZone() ? 10 * 10.0f : 0,

				Children = () => InOwnEndZoneChildren ?? (InOwnEndZoneChildren = new BehaviourNode[]
					{
						KickForTouch,
						TouchDownOwnEndzone
					})
			};
			InOpponentEndZone = new BehaviourNode()
			{
				Name = "InOpponentEndZone",

				Weight = (ctxt) => ctxt.Player.IsInOpponentEndZone() ? 10 * 10.0f : 0,

				Children = () => InOpponentEndZoneChildren ?? (InOpponentEndZoneChildren = new BehaviourNode[]
					{
						MoveToInGoal,
						ScoreTry
					})
			};
			// Inside their own 22 the carrier chooses between running and, when in range, kicking
			// for touch.
			InOwn22 = new BehaviourNode()
			{
				Name = "InOwn22",

				Weight = (ctxt) => ctxt.Player.IsInOwn22() ? 10 * 10.0f : 0,

				Children = () => InOwn22Children ?? (InOwn22Children = new BehaviourNode[]
					{
						RunTree,
						InKickForTouchZone
					})
			};

			// Inside the opponent 22 the carrier runs, unless a tackle is predicted, which gives
			// AboutToGetTackled 100.
			InOpponent22 = new BehaviourNode()
			{
				Name = "InOpponent22",

				Weight = (ctxt) => ctxt.Player.IsInOpponent22() ? 10 * 10.0f : 0,

				Children = () => InOpponent22Children ?? (InOpponent22Children = new BehaviourNode[]
					{
						RunTree,
						AboutToGetTackled
					})
			};

			// In mid-pitch PassTree replaces RunTree, with the same tackle override.
			InMiddleOfPitch = new BehaviourNode()
			{
				Name = "InMiddleOfPitch",

				Weight = (ctxt) => ctxt.Player.IsInMiddleOfPitch() ? 10 * 10.0f : 0,

				Children = () => InMiddleOfPitchChildren ?? (InMiddleOfPitchChildren = new BehaviourNode[]
					{
						PassTree,
						AboutToGetTackled
					})
			};

			// Weight 1 for a standing player without the ball. A lying player scores 0 here and in
			// OpenPlayTreeBall, which leaves StandUp to score in OpenPlayTree.
			OpenPlayTreeNoBall = new BehaviourNode()
			{
				Name = "OpenPlayTreeNoBall",

				Weight = (ctxt) => ctxt.Player.HasBall || ctxt.Player.IsLyingDown ? 0 : 1,

				Children = () => OpenPlayTreeNoBallChildren ?? (OpenPlayTreeNoBallChildren = new BehaviourNode[]
					{
						OpenPlayTreeBallLoose,
						OpenPlayTreeBallHeld,
						OpenPlayTreeBallInPass,
						Offside10mRule
					})
			};

			// Weight 1 for a standing ball carrier. Its children split on pitch zone and late-game
			// time.
			OpenPlayTreeBall = new BehaviourNode()
			{
				Name = "OpenPlayTreeBall",

				Weight = ctxt => ctxt.Player.HasBall && !ctxt.Player.IsLyingDown ? 1 : 0,

				Children = () => OpenPlayTreeBallChildren ?? (OpenPlayTreeBallChildren = new BehaviourNode[]
					{
						InOwnEndZone,
						InOpponentEndZone,
						InOwn22,
						InOpponent22,
						InMiddleOfPitch,
						LateGameAddedTime,
					})
			};

			// Active only in the OpenPlay state. It also holds the post-ruck, post-scrum and
			// post-maul exits and StandUp, so those can take over from ordinary play.
			OpenPlayTree = new BehaviourNode()
			{
				Name = "OpenPlayTree",

				Weight = ctxt => ctxt.Referee.State == Referee.GameState.OpenPlay ? 1 : 0,

				Children = () => OpenPlayTreeChildren ?? (OpenPlayTreeChildren = new BehaviourNode[]
					{
						OpenPlayTreeBall,
						OpenPlayTreeNoBall,
						PostRuck,
						PostScrum,
						PostMaul,
						StandUp
					})
			};

			// The condition groups as (has ball AND is the team's off-the-ball player) OR leaving
			// off-the-ball, scoring 8. It stays active while the leaving flag is set, even after
			// the ball is gone.
			OffTheBallTree = new BehaviourNode()
			{
				Name = "OffTheBallTree",

				Weight = ctxt => ctxt.Player.HasBall && ctxt.Team.OffTheBallPlayer == ctxt.Player || ctxt.Player.IsLeavingOffTheBall ? 10 * 0.8f : 0,

				Children = () => OffTheBallTreeChildren ?? (OffTheBallTreeChildren = new BehaviourNode[]
					{
						InOpponentEndZone,
						OffTheBallRunToEndZone,
						LeaveOffTheBall
					})
			};

			// Carries the chosen off-the-ball player straight ahead at a fixed depth without
			// stopping. It uses the urgency from OffTheBallTunables.
			OffTheBallRunToEndZone = new BehaviourNode()
			{
				Name = "OffTheBallRunToEndZone",

				Weight = ctxt => ctxt.Player.HasBall && ctxt.Team.OffTheBallPlayer == ctxt.Player ? 10*0.8f : 0,
				Urgency = ctxt => OffTheBallTunables.GetInstance().MaxUrgencyForOffTheBall,
				Action = (ctxt, parameters) => ctxt.Player.MovementLogic.MoveToPointDontStop(new Vector3(ctxt.Player.Position.x, 0, ctxt.Team.TargetDirection * 50.82f))
			};

			// FinalAction clears IsLeavingOffTheBall. Without that, this node and OffTheBallTree
			// would keep scoring 8 indefinitely.
			LeaveOffTheBall = new BehaviourNode()
			{
				Name = "LeaveOffTheBall",

				Weight = ctxt => ctxt.Player.IsLeavingOffTheBall ? 10*0.8f : 0,
				Urgency = ctxt => OffTheBallTunables.GetInstance().MaxUrgencyForOffTheBall,
				Action = (ctxt, parameters) => ctxt.Player.MovementLogic.MoveWhileLeavingOffTheBall(new Vector3(ctxt.Player.Position.x, 0, ctxt.Team.TargetDirection * 50.82f)),
				FinalAction = plyr => plyr.IsLeavingOffTheBall = false
			};

			// Covers a carrier's first 0.5 s with the ball in open play, outside any tackle, and
			// sends them to RunTree. It is skipped while the player is in their own end zone and
			// the team has never left it.
			ArtificialDelayTree = new BehaviourNode()
			{
				Name = "ArtificialDelayTree",
				Weight = ctxt => ctxt.Player.HasBall && ctxt.Ball.TimeHeld < 0.5f
				&& ctxt.Referee.State == Referee.GameState.OpenPlay
				&& !ctxt.Player.TackleLogic.IsTackling && !ctxt.Player.TackleLogic.IsBeingTackled
				&& (!ctxt.Player.IsInOwnEndZone() || !ctxt.Team.NeverLeftOwnEndzone) ? 1 : 0,

				Children = () => ArtificialDelayTreeChildren ?? (ArtificialDelayTreeChildren = new BehaviourNode[]
					{
						RunTree
					})	
			};

			// The complement of ArtificialDelayTree on hold time. It applies to non-carriers, or
			// to carriers after 0.5 s, under the same open-play and no-tackle conditions.
			PositionalOpenPlayTree = new BehaviourNode()
			{
				Name = "PositionalOpenPlayTree",

				Weight = ctxt => ((!ctxt.Player.HasBall || ctxt.Ball.TimeHeld >= 0.5f) && (ctxt.Referee.State == Referee.GameState.OpenPlay && !ctxt.Player.TackleLogic.IsTackling && !ctxt.Player.TackleLogic.IsBeingTackled)) ? 1 : 0,

				Children = () => PositionalOpenPlayTreeChildren ?? (PositionalOpenPlayTreeChildren = new BehaviourNode[]
					{
						BallOutOfBounds,
						FlyHalfTree,
						FullbackTree,
						InsideCenterTree,
						OutsideCenterTree,
						WingTree,
						OpenPlayTree,
					})
			};

			// Weight 11 while tackling or being tackled. It pulls players out of tackles during
			// conversions.
			ForceTackleToEnd = new BehaviourNode()
			{
				Name = "ForceTackleToEnd",

				Weight = ctxt => ctxt.Player.TackleLogic.IsTackling || ctxt.Player.TackleLogic.IsBeingTackled ? 10 * 1.1f : 0,
				Action = (ctxt, parameters) => ctxt.Player.TackleLogic.LeaveTackle()
			};

			// After a kicked conversion or a penalty goal reset, AI players of the non-possessing
			// team walk to z = 0 along their own x line. The node is skipped in extra time.
			MoveToPostGoalKickPosition = new BehaviourNode()
			{
				Name = "MoveToPostGoalKickPosition",
				Uninterruptible = true,

				Weight = ctxt => {
					//Move kicking team to kickoff positions after the kick for AI (note, human player can
					//run another play if they are fast enough).
					if (ctxt.Team != ctxt.Referee.PossessionTeam && !ctxt.Referee.MatchClock.InExtraTime)
					{
						// Groups as (Conversion AND ball kicked) OR (PenaltyKickForGoal AND reset
						// to kickoff), because && binds tighter than ||.
						if(
							ctxt.Referee.State == Referee.GameState.Conversion &&
							ctxt.Referee.ConversionKickState == Referee.ConversionState.BallIsKicked
							|| ctxt.Referee.State == Referee.GameState.PenaltyKickForGoal &&
							ctxt.Referee.ConversionKickState == Referee.ConversionState.ResetToKickOff
						)
						{
							var pos = new Vector3(ctxt.Player.Position.x, 0, 0);
							// A moving player must get within 0.3 of the target, while a stopped
							// one only needs 0.7. Once inside the band, the node keeps scoring 5
							// until the player faces their target direction.
							if (
								(ctxt.Player.MovementLogic.IsStopped == false && ctxt.Player.Position.FlatEquals(pos, 0.3f) == false) 
								|| (ctxt.Player.MovementLogic.IsStopped && ctxt.Player.Position.FlatEquals(pos, 0.7f) == false))
								return 10*0.5f;
							else
							{
								if(ctxt.Player.FacingDirectionRadians.EqualsFloat(ctxt.Player.TargetFacingDirectionRadians, 0.34906587f) == false)
									return 10*0.5f;
							}
						}
					}
					return 0;
				},

				Action = (ctxt, parameters) => ctxt.Player.MoveToPostGoalKickPosition(),
				FinalAction = (plyr) => plyr.MovementLogic.EnablePathfinding()
			};

			// Weight 10 when a player still marked as a ruck player is outside the Ruck and
			// Penalty states. The ball must also be loose, or its holder must not be in a tackle.
			PostRuck = new BehaviourNode()
			{
				Name = "PostRuck",
				Uninterruptible = true,

				Weight = ctxt => ctxt.Referee.State != Referee.GameState.Ruck && ctxt.Referee.State != Referee.GameState.Penalty &&
				ctxt.Player.State == Player.PlayerState.RuckPlayer && (ctxt.Player.Ball.HoldingPlayer == null || !ctxt.Player.Ball.HoldingPlayer.TackleLogic.IsBeingTackled)? 10 : 0,

				Action = (ctxt, parameters) => ctxt.Player.RuckLogic.LeaveRuck()
			};

			// Weight 9 for a lying player who is not part of a ruck. FinalizeStandUp runs as its
			// FinalAction.
			StandUp = new BehaviourNode()
			{
				Name = "StandUp",
				Uninterruptible = true,

				Weight = ctxt => ctxt.Player.IsLyingDown && ctxt.Player.State != Player.PlayerState.RuckPlayer ? 10 * 0.9f : 0,

				Action = (ctxt, parameters) => ctxt.Player.StandUp(),
				FinalAction = plyr => plyr.FinalizeStandUp()
			};

			// Its weight is whatever HighestWeightedChild returns for its own children, so it
			// rises and falls with SpecialMove and BasicRunTree instead of using a fixed score.
			RunTree = new BehaviourNode()
			{
				Name = "RunTree",

				Weight = ctxt => HighestWeightedChild(RunTree, ctxt),

				Children = () => RunTreeChildren ?? (RunTreeChildren = new BehaviourNode[]
					{
						SpecialMove,
						BasicRunTree
					})
			};

			// Also weighted from its own children. MoveToInGoal scores 1 for every carrier, and
			// clear-view or gap runs can raise it.
			BasicRunTree = new BehaviourNode()
			{
				Name = "BasicRunTree",

				Weight = ctxt => HighestWeightedChild(BasicRunTree, ctxt),

				Children = () => BasicRunTreeChildren ?? (BasicRunTreeChildren = new BehaviourNode[]
					{
						MoveToInGoal,
						MoveToGoalIfClear,
						MoveToGapInDefense,
					})
			};

			// Applies to the player holding the ball at a kickoff or drop-out. The positioning,
			// waiting and pickup children are listed below the kicks.
			KickoffTree = new BehaviourNode()
			{
				Name = "KickoffTree",

				Weight = (ctxt) => (ctxt.Referee.State == Referee.GameState.Kickoff || ctxt.Referee.State == Referee.GameState.DropOut) && ctxt.Ball.HoldingPlayer == ctxt.Player ? 1 : 0,

				Children = () => KickoffTreeChildren ?? (KickoffTreeChildren = new BehaviourNode[]
					{
						KickOff,
						DropOutKick,
						WaitForKickOff,
						MoveToKickOffPosition,
						MoveToActionPosition,
						PickupBallPossession,
						ClosestToBallPossession
					})
			};

			// All of the conversion phase, including tackle and set-piece exits, the kick and its
			// setup, the post-kick reset, end of half, and a 0.5 idle fallback.
			ConversionKickTree = new BehaviourNode()
			{
				Name = "ConversionKickTree",

				Weight = ctxt => ctxt.Referee.State == Referee.GameState.Conversion ? 10 * 1.1f : 0, //We want this to beat both EndOfHalfTree and the MatchClock.InExtraTime check in OpenPlay, but we also want someone to be kicking it.

				Children = () => ConversionKickTreeChildren ?? (ConversionKickTreeChildren = new BehaviourNode[]
					{
						PostRuck,
						PostScrum,
						PostMaul,
						StandUp,
						ForceTackleToEnd,
						ConversionKick,
						ConversionKickSetup,
						MoveToPostGoalKickPosition,
						EndOfHalfTree,
						WaitForAction
					})
			};

			// Turns a carrier who is lying down, or being tackled without an offload, into the
			// ruck's first player. It scores 1.5 and is disabled by the MaulsInsteadOfRucks debug
			// flag and inside the player's own end zone.
			FormRuck = new BehaviourNode()
			{
				Name = "FormRuck",
				Weight = ctxt => ctxt.Player.HasBall &&
				!DebugFlags.GetInstance().MaulsInsteadOfRucks &&
				(ctxt.Player.IsLyingDown || (ctxt.Player.TackleLogic.IsBeingTackled && !ctxt.Player.TackleLogic.CanOffloadPass())) &&
				(ctxt.Player.State != Player.PlayerState.RuckPlayer && !ctxt.Player.IsInOwnEndZone()) ? 1.5f : 0,

				StartAction = (plyr, args) => plyr.RuckLogic.TackleeFormRuck()
			};

			// The tackler's matching step. A grounded player without the ball joins once the
			// referee is in the Ruck state, and not inside the opponent end zone.
			JoinRuck = new BehaviourNode()
			{
				Name = "JoinRuck",

				Weight = ctxt => !ctxt.Player.HasBall && ctxt.Player.IsLyingDown && ctxt.Player.State != Player.PlayerState.RuckPlayer && !ctxt.Player.IsInOpponentEndZone() && ctxt.Referee.State == Referee.GameState.Ruck ? 1.5f : 0,

				StartAction = (plyr, args) => plyr.RuckLogic.TacklerJoinRuck()
			};

			// Weight 10 while tackling and 0 otherwise. Its only child can join the ruck.
			TacklingTree = new BehaviourNode()
			{
				Name = "TacklingTree",

				Weight = ctxt => ctxt.Player.TackleLogic.IsTackling ? 10 : 0,

				Children = () =>TacklingTreeChildren ?? (TacklingTreeChildren = new BehaviourNode[]
					{
						JoinRuck
					})
			};

			// Weight 10 while being tackled. Its only child can form the ruck.
			BeingTackledTree = new BehaviourNode()
			{
				Name = "BeingTackledTree",

				Weight = ctxt => ctxt.Player.TackleLogic.IsBeingTackled ? 10 : 0,

				Children = () => BeingTackledTreeChildren ?? (BeingTackledTreeChildren = new BehaviourNode[]
					{
						FormRuck
					})
			};

			PostTryTree = new BehaviourNode()
			{
				Name = "PostTryTree",

				Weight = ctxt => ctxt.Referee.State == Referee.GameState.PostTry ? 5 : 0, //This must be less than the kicking behaviours, but higher than DenyCatch in the PassTree, defending the kick off team.

				Children = () => PostTryTreeChildren ?? (PostTryTreeChildren = new BehaviourNode[]
					{
						WaitForAction,
						CelebrationTree,
					})
			};

			// Weight 15 once the ball is out of bounds. Each evaluation draws a fresh random
			// urgency between the tunable minimum and maximum, so players slow down at varied
			// rates.
			BallOutOfBounds = new BehaviourNode()
			{
				Name = "BallOutOfBounds",

				Weight = ctxt => ctxt.Ball.IsInBounds() ? 0 : 10 * 1.5f,
				Urgency = ctxt => UnityEngine.Random.Range(MovementTunables.GetInstance().SlowToStopMinUrgency, MovementTunables.GetInstance().SlowToStopMaxUrgency),
				Action = (ctxt, parameters) => ctxt.Player.MovementLogic.SlowToStopAndWait()
			};

			// The injured exits are ranked 2, 1.8, 1.6, 1.4 and 1.2 for passline, support line,
			// chasers, wall and guards. InjuredDoNothing holds a constant 1 below them.
			InjuredLeavePassline = new BehaviourNode()
			{
				Name = "InjuredLeavePassline",

				Weight = ctxt => ctxt.Team.Passline.IsInPassline(ctxt.Player) ? 10 * 0.2f : 0,

				StartAction = (plyr, args) => plyr.PasslineLogic.LeavePassline()
			};

			InjuredLeaveSupportLine = new BehaviourNode()
			{
				Name = "InjuredLeaveSupportLine",

				Weight = ctxt => ctxt.Team.Passline.IsInSupportLine(ctxt.Player) ? 10 * 0.18f : 0,

				StartAction = (plyr, args) => plyr.PasslineLogic.LeaveSupportLine()
			};

			InjuredLeaveChasers = new BehaviourNode()
			{
				Name = "InjuredLeaveChasers",

				Weight = ctxt => ctxt.Team.Defense.IsAChaser(ctxt.Player) ? 10 * 0.16f : 0,

				StartAction = (plyr, args) => plyr.DefensiveLogic.LeaveChasers()
			};

			InjuredLeaveDefensiveWall = new BehaviourNode()
			{
				Name = "InjuredLeaveDefensiveWall",

				Weight = ctxt => ctxt.Team.Defense.IsPlayerInWall(ctxt.Player) ? 10 * 0.14f : 0,

				StartAction = (plyr, args) => plyr.DefensiveLogic.LeaveWall()
			};

			InjuredLeaveGuards = new BehaviourNode()
			{
				Name = "InjuredLeaveGuards",

				Weight = ctxt => ctxt.Team.Defense.HasMark(ctxt.Player) ? 10 * 0.12f : 0,

				StartAction = (plyr, args) => plyr.DefensiveLogic.LeaveGuards()
			};

			InjuredDoNothing = new BehaviourNode()
			{
				Name = "InjuredDoNothing",

				Weight = ctxt => 1,

				Action = (ctxt, parameters) => ctxt.Player.Wait()
			};

			// Weight 25 for an injured player who is neither in a ruck nor holding the ball.
			// Injured carriers and rucking players keep their normal behaviour.
			InjuredTree = new BehaviourNode()
			{
				Name = "InjuredTree",

				Weight = ctxt => ctxt.Player.IsInjured && !ctxt.Player.IsInRuck() && !ctxt.Player.HasBall ? 10 * 2.5f : 0,

				Children = () => InjuredTreeChildren ?? (InjuredTreeChildren = new BehaviourNode[]
					{
						InjuredLeavePassline,
						InjuredLeaveSupportLine,
						InjuredLeaveChasers,
						InjuredLeaveDefensiveWall,
						InjuredLeaveGuards,
						InjuredDoNothing
					})
			};

			// The entry point, with a constant weight of 1. It lists every top-level situation
			// tree, and each one gates itself on referee state, ball state or player condition.
			Root = new BehaviourNode()
			{
				Name = "Root",

				Weight = ctxt => 1,

				Children = () => RootChildren ?? (RootChildren = new BehaviourNode[]
					{
						InjuredTree,
						HumanTree,
						KickoffTree,
						TacklingTree,
						BeingTackledTree,
						ArtificialDelayTree,

						PositionalOpenPlayTree,

						RuckTree,
						MaulTree,
						QuickLineOutTree,
						LineOutTree,
						ConversionKickTree,
						ScrumTree,
						InfringementTree,
						InfringementNonPossessionTree,
						PostTryTree,
						ScrumHalfPostLineoutSelector,
						OffTheBallTree,
						EndOfHalfTree
					})
			};
		}
	}
}
