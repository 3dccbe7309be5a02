/*
 * Builds and tears down one shared set of behaviour tree nodes that score and drive each rugby
 * player's actions. It also defines the celebration nodes and a defensive urgency helper.
 * CreateInstance makes the static instance and calls CreateNodes, which runs a series of
 * Initialize methods that assign node fields; GetTree then hands out Root. DestroyInstance runs
 * DestroyNodes, which clears cached child arrays, calls Release on the nodes and nulls the node
 * fields, then drops the instance. Each node is a BehaviourNode whose Weight lambda scores a
 * context, whose Action lambda runs behaviour, and whose Children lambda can build its child array
 * lazily on first use.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace PELRILOR.Rugby.Gameplay.BehaviourTree
{
	public partial class BehaviourTreeData
	{
		/// <summary>
		/// Called by CreateInstance right after construction. Each Initialize call fills a group of
		/// node fields on this instance, starting with InitializeBehaviourTreeData.
		/// </summary>
		public void CreateNodes()
		{
			//Initialize Behaviour Trees
			InitializeBehaviourTreeData();
			InitializePassCatchData();
			InitializeWingData();
			InitializeScrumHalfData();
			InitializeScrumData();
			InitializeRuckData();
			InitializePasslineData();
			InitializeOutsideCenterData();
			InitializeMaulData();
			InitializeLineOutData();
			InitializeInsideCenterData();
			InitializeOutsideCenterData();
			InitializeHumanData();
			InitializeFullbackData();
			InitializePenaltyData();
			InitializeFlyHalfData();
			InitializeDefensiveData();
			InitializeKickingData();
			InitializeCelebrationData();
			InitializeEndOfGameData();
		}

		/// <summary>
		/// Works in three passes: cached child arrays are set to null, Release is called on each
		/// node, then the node fields are set to null. It returns early while Root is null, so a
		/// second call after a full teardown leaves every field untouched. A call made before
		/// CreateNodes assigned Root does the same.
		/// </summary>
		public void DestroyNodes()
		{
			if (Root == null)
			{
				return;
			}

			// Nulling the cached child arrays means a lazy Children lambda, such as
			// CelebrationTree's near the end of this file, builds a fresh array on its next call.
			// Without this it would return an array that still holds released nodes.
			NullifyPassCatchChildren();

			OpenPlayTreeInPassOffenseChildren = null;
			OpenPlayTreeOffenseChildren = null;
			OpenPlayOffsideChildren = null;
			OpenPlayTreeBallLooseChildren = null;
			OpenPlayTreeBallHeldChildren = null;
			OpenPlayTreeBallInPassChildren = null;
			AboutToGetTackledChildren = null;
			LateGameAddedTimeChildren = null;
			InKickForTouchZoneChildren = null;
			InOwnEndZoneChildren = null;
			InOpponentEndZoneChildren = null;
			InOwn22Children = null;
			InOpponent22Children = null;
			InMiddleOfPitchChildren = null;
			OpenPlayTreeNoBallChildren = null;
			OpenPlayTreeBallChildren = null;
			OpenPlayTreeChildren = null;
			ArtificialDelayTreeChildren = null;
			PositionalOpenPlayTreeChildren = null;
			OffTheBallTreeChildren = null;
			RunTreeChildren = null;
			BasicRunTreeChildren = null;
			KickoffTreeChildren = null;
			ConversionKickTreeChildren = null;
			TacklingTreeChildren = null;
			BeingTackledTreeChildren = null;
			InjuredTreeChildren = null;
			RootChildren = null;
			SpecialMoveChoices = null;
			SpecialMoveWeights = null;
			ChaseBallCarrierChildren = null;
			OpenPlayTreeInPassDefenseChildren = null;
			OpenPlayTreeDefenseChildren = null;

			NullifyFlyHalfChildren();

			NullifyFullbackChildren();

			HumanQuickLineoutTreeChildren = null;
			HumanTreeChildren = null;

			InsideCenterInOpponentHalfChildren = null;
			InsideCenterInOwnHalfChildren = null;
			InsideCenterInOpponent22Children = null;
			InsideCenterInOwn22Children = null;
			InsideCenterInOwnEndZoneChildren = null;
			InsideCenterTreeChildren = null;
			LineoutThrowTreeChildren = null;
			QuickLineoutDefenseTreeChildren = null;
			QuickLineoutNonTakerTreeChildren = null;
			QuickLineoutTakerTreeChildren = null;
			LineoutHookerTreeChildren = null;
			LineoutNonHookerTreeChildren = null;
			QuickLineOutTreeChildren = null;
			LineOutTreeChildren = null;

			NullifyMaulChildren();

			OutsideCenterInOpponentHalfChildren = null;
			OutsideCenterInOwnHalfChildren = null;
			OutsideCenterInOpponent22Children = null;
			OutsideCenterInOwn22Children = null;
			OutsideCenterInOwnEndZoneChildren = null;
			OutsideCenterTreeChildren = null;

			JoinOffensiveLineChildren = null;

			PostTryTreeChildren = null;
			QuickPenaltyTreeChildren = null;
			InfringementTreeChildren = null;
			InfringementNonPossessionTreeChildren = null;
			RuckTreeOffenseChildren = null;
			RuckTreeDefenseChildren = null;
			RuckAddPlayerChildren = null;
			RuckPlayChildren = null;
			RuckPlayerTreeChildren = null;
			RuckFreePlayerChildren = null;
			RuckScrumHalfChildren = null;
			RuckTreeChildren = null;
			ScrumOffenseChildren = null;
			ScrumDefenseChildren = null;
			ScrumWaitChildren = null;
			ScrumN8Children = null;
			ScrumTreeChildren = null;

			NullifyScrumHalfChildren();

			WingRestOfFieldChildren = null;
			WingInOpponent22Children = null;
			WingInOwnEndZoneChildren = null;
			WingTreeChildren = null;
			CelebrationTreeChildren = null;
			EndOfHalfTreeChildren = null;
			EndOfGameTreeChildren = null;

			// Release is called directly on each field with no null check, so each node listed
			// here must already have been assigned by CreateNodes. A null field throws
			// NullReferenceException and stops the rest of the teardown.
			ClosestMoveToBall.Release();
			StayGoalSideOfPendingRuck.Release();
			EnterRuckEarly.Release();
			MoveToRuckGateEarly.Release();
			ReleasePassCatchData();

			DeclareMark.Release();
			MoveToGoalIfClear.Release();
			MoveToInGoal.Release();
			MoveToGapInDefense.Release();
			ScoreTry.Release();
			TouchDownOwnEndzone.Release();

			WaitForKickOff.Release();
			WaitForAction.Release();
			MoveToActionPosition.Release();
			MoveToGoalKickPosition.Release();
			MoveToKickOffPosition.Release();
			MoveToConversionKickPosition.Release();
			MoveFlyHalfToPickupBall.Release();
			MoveToConversionKickBallPosition.Release();
			ClosestToBallPossession.Release();
			PickupBallPossession.Release();
			PickupBall.Release();
			DiveOnLooseBall.Release();
			DiveOnLooseBallForTry.Release();
			DiveOnLooseBallForDefensiveTouchDown.Release();
			LateGameAddedTimeWinning.Release();
			OffsideFullback.Release();
			OffsideGuards.Release();
			OffsideForwards.Release();
			Offside10mRule.Release();
			OpenPlayOffside.Release();
			OpenPlayTreeInPassOffense.Release();
			OpenPlayTreeOffense.Release();
			OpenPlayTreeBallLoose.Release();
			OpenPlayTreeBallHeld.Release();
			OpenPlayTreeBallInPass.Release();
			AboutToGetTackled.Release();
			SpecialMove.Release();
			SideStepLeftMove.Release();
			SideStepRightMove.Release();
			HandOffMove.Release();
			SpinLeftMove.Release();
			SpinRightMove.Release();
			ShoulderChargeMove.Release();
			DummyPass.Release();
			LateGameAddedTime.Release();
			InKickForTouchZone.Release();
			InOwnEndZone.Release();
			InOpponentEndZone.Release();
			InOwn22.Release();
			InOpponent22.Release();
			InMiddleOfPitch.Release();
			OpenPlayTreeNoBall.Release();
			OpenPlayTreeBall.Release();
			OpenPlayTree.Release();
			ArtificialDelayTree.Release();
			PositionalOpenPlayTree.Release();
			OffTheBallTree.Release();
			OffTheBallRunToEndZone.Release();
			LeaveOffTheBall.Release();
			ForceTackleToEnd.Release();
			PostMaul.Release();
			OppScrumHalfRunLeaveMaulEarly.Release();
			PostRuck.Release();
			StandUp.Release();
			RunTree.Release();
			BasicRunTree.Release();
			KickoffTree.Release();
			ConversionKickTree.Release();
			FormRuck.Release();
			JoinRuck.Release();
			TacklingTree.Release();
			BeingTackledTree.Release();
			PostTryTree.Release();
			MoveToPostGoalKickPosition.Release();
			InjuredLeavePassline.Release();
			InjuredLeaveSupportLine.Release();
			InjuredLeaveChasers.Release();
			InjuredLeaveDefensiveWall.Release();
			InjuredLeaveGuards.Release();
			InjuredDoNothing.Release();
			InjuredTree.Release();
			// Root is released here with the other nodes, but the guard at the top of this method
			// only changes behaviour once the third pass sets Root to null.
			Root.Release();

			JoinDefensiveWall.Release();
			DefensiveWall.Release();
			MarkUp.Release();
			Guard.Release();
			MakeTackle.Release();
			MakeTackleOnDelayedTarget.Release();
			DiveTackle.Release();
			DesperationDiveTackle.Release();
			JoinChasers.Release();
			LeaveChasers.Release();
			ChaseBallCarrier.Release();
			ChaseBallCarrierImmediate.Release();
			ChaseBallCarrierDelayed.Release();
			GetOnside.Release();
			InterceptPass.Release();
			OpenPlayTreeInPassDefense.Release();
			OpenPlayTreeDefense.Release();

			BallOutOfBounds.Release();

			ReleaseFlyHalfData();

			ReleaseFullbackData();

			Unfreeze.Release();
			HumanQuickLineoutTree.Release();
			HumanTree.Release();

			InsideCenterInOpponentHalfDefault.Release();
			InsideCenterInOwnHalfDefault.Release();
			InsideCenterInOpponent22Default.Release();
			InsideCenterInOpponentHalf.Release();
			InsideCenterInOwnHalf.Release();
			InsideCenterInOpponent22.Release();
			InsideCenterInOwn22.Release();
			InsideCenterInOwnEndZone.Release();
			InsideCenterTree.Release();

			DropGoalKick.Release();
			GrubberKick.Release();
			KickDownFieldCorner.Release();
			KickDownField.Release();
			KickForTouch.Release();
			DropOutKick.Release();
			KickOff.Release();

			ConversionKick.Release();
			ConversionKickSetup.Release();

			ChipKickToHumanPlayer.Release();
			UpAndUnderKickToHumanPlayer.Release();

			LineoutThrowBack.Release();
			LineoutThrowMiddle.Release();
			LineoutThrowFront.Release();

			LineoutThrowMiddleOfPitchForwards.Release();
			LineoutThrowInOpposition22Forwards.Release();

			LineoutThrowMiddleOfPitchBacks.Release();
			LineoutThrowInOpposition22Backs.Release();

			LineoutThrowMiddleOfPitchBalanced.Release();
			LineoutThrowInOpposition22Balanced.Release();
			LineoutThrowInOwn22.Release();
			LineoutThrowTree.Release();
			LineoutScrumHalfCatch.Release();
			LineoutCatch.Release();
			LineOutHumanThrow.Release();
			MoveWithPasslineLineout.Release();
			MoveWithSupportLineLineout.Release();
			FullbackLineoutDefense.Release();
			LineoutPassToScrumHalf.Release();
			SetScrumHalfAsPasslineCentre.Release();
			MoveToLineOutPosition.Release();
			DropBall.Release();
			WaitForMaul.Release();
			MoveToBallPossession.Release();
			TakeQuickLineoutToSelf.Release();
			TakeQuickLineout.Release();
			MoveToQuickLineoutPosition.Release();
			QuickLineoutDefenseTree.Release();
			QuickLineoutNonTakerTree.Release();
			QuickLineoutTakerTree.Release();
			LineoutHookerTree.Release();
			LineoutNonHookerTree.Release();
			QuickLineOutTree.Release();
			LineOutTree.Release();

			ReleaseMaulData();

			OutsideCenterInOwnHalfDefault.Release();
			OutsideCenterInOpponentHalf.Release();
			OutsideCenterInOwnHalf.Release();
			OutsideCenterInOpponent22.Release();
			OutsideCenterInOwn22.Release();
			OutsideCenterInOwnEndZone.Release();
			OutsideCenterTree.Release();

			JoinPasslineIdealDeferred.Release();
			JoinPasslineClosestDeferred.Release();
			JoinPasslineIdeal.Release();
			JoinPasslineClosest.Release();
			JoinPasslineClosestFullback.Release();
			JoinSupportLine.Release();
			JoinOffensiveLine.Release();
			LeavePassline.Release();
			MoveWithPassline.Release();
			MoveWithPasslinePostLineout.Release();
			MoveWithSupportLine.Release();

			PenaltyKickForGoal.Release();
			PenaltyKickForGoalSetup.Release();
			PenaltyKickForGoalDefenseFullbackMoveToCatch.Release();
			PenaltyKickForGoalDefenseFullbackCatch.Release();
			PenaltyPunt.Release();
			PenaltyTapKick.Release();
			QuickPenaltyPickUp.Release();
			QuickPenaltyMoveToBall.Release();
			QuickPenaltyMoveToPosition.Release();
			ExecuteQuickPenalty.Release();
			QuickPenaltyTree.Release();
			InfringementTree.Release();
			InfringementNonPossessionTree.Release();
			WaitAtRuck.Release();
			RuckLeave.Release();
			RuckTreeOffense.Release();
			RuckTreeDefense.Release();
			RuckMoveToGate.Release();
			EnterTheRuck.Release();
			RuckAddPlayer.Release();
			RuckPreventSteal.Release();
			RuckReleaseBall.Release();
			RuckPlayerHuman.Release();
			RuckPlay.Release();
			RuckScrumHalfMoveToPreSecurePosition.Release();
			RuckScrumHalfMoveToPostSecurePosition.Release();
			RuckPlayerTree.Release();
			RuckFreePlayer.Release();
			RuckScrumHalf.Release();
			RuckTree.Release();
			Scrumming.Release();
			ScrumOffense.Release();
			ScrumDefense.Release();
			ScrumWait.Release();
			PrepareToFeed.Release();
			ScrumFeedBall.Release();
			ScrumMoveToPosition.Release();
			ScrumMoveToBall.Release();
			ScrumSH.Release();
			ScrumN8.Release();
			NumberEightRun.Release();
			NumberEightRunHuman.Release();
			ScrumTree.Release();

			ScrumhalfMakeCatch.Release();
			OppNumber8RunLeaveScrumEarly.Release();
			PostScrum.Release();
			ReleaseScrumHalfData();

			WingInRestOfFieldDefault.Release();
			WingInOpponent22Default.Release();
			WingRestOfField.Release();
			WingInOpponent22.Release();
			WingInOwnEndZone.Release();
			WingTree.Release();
			CelebrationTree.Release();
			Celebrate.Release();
			MoveToCelebrationPosition.Release();
			EndOfHalfTree.Release();
			EndOfGameTree.Release();
			MoveToEndofGamePosition.Release();
			MoveToEndofHalfPosition.Release();

			// The third pass drops the references so the released nodes are no longer reachable
			// from this instance. Clearing Root in this pass is what makes later calls return at
			// the guard.
			ClosestMoveToBall = null;
			StayGoalSideOfPendingRuck = null;
			EnterRuckEarly = null;
			MoveToRuckGateEarly = null;
			NullifyPassCatchData();

			DeclareMark = null;
			MoveToGoalIfClear = null;
			MoveToInGoal = null;
			MoveToGapInDefense = null;
			ScoreTry = null;
			TouchDownOwnEndzone = null;

			WaitForKickOff = null;
			WaitForAction = null;
			MoveToActionPosition = null;
			MoveToGoalKickPosition = null;
			MoveToKickOffPosition = null;
			MoveToConversionKickPosition = null;
			MoveFlyHalfToPickupBall = null;
			MoveToConversionKickBallPosition = null;
			ClosestToBallPossession = null;
			PickupBallPossession = null;
			PickupBall = null;
			DiveOnLooseBall = null;
			DiveOnLooseBallForTry = null;
			DiveOnLooseBallForDefensiveTouchDown = null;
			LateGameAddedTimeWinning = null;
			OffsideFullback = null;
			OffsideGuards = null;
			OffsideForwards = null;
			Offside10mRule = null;
			OpenPlayOffside = null;
			OpenPlayTreeInPassOffense = null;
			OpenPlayTreeOffense = null;
			OpenPlayTreeBallLoose = null;
			OpenPlayTreeBallHeld = null;
			OpenPlayTreeBallInPass = null;
			AboutToGetTackled = null;
			SpecialMove = null;
			SideStepLeftMove = null;
			SideStepRightMove = null;
			HandOffMove = null;
			SpinLeftMove = null;
			SpinRightMove = null;
			ShoulderChargeMove = null;
			DummyPass = null;
			LateGameAddedTime = null;
			InKickForTouchZone = null;
			InOwnEndZone = null;
			InOpponentEndZone = null;
			InOwn22 = null;
			InOpponent22 = null;
			InMiddleOfPitch = null;
			OpenPlayTreeNoBall = null;
			OpenPlayTreeBall = null;
			OpenPlayTree = null;
			ArtificialDelayTree = null;
			PositionalOpenPlayTree = null;
			OffTheBallTree = null;
			OffTheBallRunToEndZone = null;
			LeaveOffTheBall = null;
			ForceTackleToEnd = null;
			PostMaul = null;
			OppScrumHalfRunLeaveMaulEarly = null;
			PostRuck = null;
			StandUp = null;
			RunTree = null;
			BasicRunTree = null;
			KickoffTree = null;
			ConversionKickTree = null;
			FormRuck = null;
			JoinRuck = null;
			TacklingTree = null;
			BeingTackledTree = null;
			PostTryTree = null;
			MoveToPostGoalKickPosition = null;
			InjuredLeavePassline = null;
			InjuredLeaveSupportLine = null;
			InjuredLeaveChasers = null;
			InjuredLeaveDefensiveWall = null;
			InjuredLeaveGuards = null;
			InjuredDoNothing = null;
			InjuredTree = null;
			Root = null;

			JoinDefensiveWall = null;
			DefensiveWall = null;
			MarkUp = null;
			Guard = null;
			MakeTackleOnDelayedTarget = null;
			MakeTackle = null;
			DiveTackle = null;
			DesperationDiveTackle = null;
			JoinChasers = null;
			LeaveChasers = null;
			ChaseBallCarrier = null;
			ChaseBallCarrierImmediate = null;
			ChaseBallCarrierDelayed = null;
			GetOnside = null;
			InterceptPass = null;
			OpenPlayTreeInPassDefense = null;
			OpenPlayTreeDefense = null;
			BallOutOfBounds = null;

			NullifyFlyHalfData();
			NullifyFullbackData();

			Unfreeze = null;
			HumanQuickLineoutTree = null;
			HumanTree = null;

			InsideCenterInOpponentHalfDefault = null;
			InsideCenterInOwnHalfDefault = null;
			InsideCenterInOpponent22Default = null;
			InsideCenterInOpponentHalf = null;
			InsideCenterInOwnHalf = null;
			InsideCenterInOpponent22 = null;
			InsideCenterInOwn22 = null;
			InsideCenterInOwnEndZone = null;
			InsideCenterTree = null;

			DropGoalKick = null;
			GrubberKick = null;
			KickDownFieldCorner = null;
			KickDownField = null;
			KickForTouch = null;
			DropOutKick = null;
			KickOff = null;

			ConversionKick = null;
			ConversionKickSetup = null;

			ChipKickToHumanPlayer = null;
			UpAndUnderKickToHumanPlayer = null;

			LineoutThrowBack = null;
			LineoutThrowMiddle = null;
			LineoutThrowFront = null;

			LineoutThrowMiddleOfPitchForwards = null;
			LineoutThrowInOpposition22Forwards = null;

			LineoutThrowMiddleOfPitchBacks = null;
			LineoutThrowInOpposition22Backs = null;

			LineoutThrowMiddleOfPitchBalanced = null;
			LineoutThrowInOpposition22Balanced = null;
			LineoutThrowInOwn22 = null;
			LineoutThrowTree = null;
			LineoutScrumHalfCatch = null;
			LineoutCatch = null;
			LineOutHumanThrow = null;
			MoveWithSupportLineLineout = null;
			MoveWithPasslineLineout = null;
			FullbackLineoutDefense = null;
			LineoutPassToScrumHalf = null;
			SetScrumHalfAsPasslineCentre = null;
			MoveToLineOutPosition = null;
			DropBall = null;
			WaitForMaul = null;
			MoveToBallPossession = null;
			TakeQuickLineoutToSelf = null;
			TakeQuickLineout = null;
			MoveToQuickLineoutPosition = null;
			QuickLineoutDefenseTree = null;
			QuickLineoutNonTakerTree = null;
			QuickLineoutTakerTree = null;
			LineoutHookerTree = null;
			LineoutNonHookerTree = null;
			QuickLineOutTree = null;
			LineOutTree = null;

			NullifyMaulData();

			OutsideCenterInOwnHalfDefault = null;
			OutsideCenterInOpponentHalf = null;
			OutsideCenterInOwnHalf = null;
			OutsideCenterInOpponent22 = null;
			OutsideCenterInOwn22 = null;
			OutsideCenterInOwnEndZone = null;
			OutsideCenterTree = null;

			JoinPasslineIdealDeferred = null;
			JoinPasslineClosestDeferred = null;
			JoinPasslineIdeal = null;
			JoinPasslineClosest = null;
			JoinPasslineClosestFullback = null;
			JoinSupportLine = null;
			JoinOffensiveLine = null;
			LeavePassline = null;
			MoveWithPassline = null;
			MoveWithPasslinePostLineout = null;
			MoveWithSupportLine = null;

			PenaltyKickForGoal = null;
			PenaltyKickForGoalSetup = null;
			PenaltyKickForGoalDefenseFullbackMoveToCatch = null;
			PenaltyKickForGoalDefenseFullbackCatch = null;
			PenaltyPunt = null;
			PenaltyTapKick = null;
			QuickPenaltyPickUp = null;
			QuickPenaltyMoveToBall = null;
			QuickPenaltyMoveToPosition = null;
			ExecuteQuickPenalty = null;
			QuickPenaltyTree = null;
			InfringementTree = null;
			InfringementNonPossessionTree = null;
			WaitAtRuck = null;
			RuckLeave = null;
			RuckTreeOffense = null;
			RuckTreeDefense = null;
			RuckMoveToGate = null;
			EnterTheRuck = null;
			RuckAddPlayer = null;
			RuckPreventSteal = null;
			RuckReleaseBall = null;
			RuckPlayerHuman = null;
			RuckPlay = null;
			RuckScrumHalfMoveToPreSecurePosition = null;
			RuckScrumHalfMoveToPostSecurePosition = null;
			RuckPlayerTree = null;
			RuckFreePlayer = null;
			RuckScrumHalf = null;
			RuckTree = null;
			Scrumming = null;
			ScrumOffense = null;
			ScrumDefense = null;
			ScrumWait = null;
			PrepareToFeed = null;
			ScrumFeedBall = null;
			ScrumMoveToPosition = null;
			ScrumMoveToBall = null;
			ScrumSH = null;
			ScrumN8 = null;
			NumberEightRun = null;
			NumberEightRunHuman = null;
			ScrumTree = null;

			ScrumhalfMakeCatch = null;
			OppNumber8RunLeaveScrumEarly = null;
			PostScrum = null;
			NullifyScrumHalfData();

			WingInRestOfFieldDefault = null;
			WingInOpponent22Default = null;
			WingRestOfField = null;
			WingInOpponent22 = null;
			WingInOwnEndZone = null;
			WingTree = null;
			CelebrationTree = null;
			Celebrate = null;
			MoveToCelebrationPosition = null;
			EndOfHalfTree = null;
			EndOfGameTree = null;
			MoveToEndofGamePosition = null;
			MoveToEndofHalfPosition = null;
		}

		/// <summary>
		/// Creates the instance and builds its nodes only when none exists. Repeated calls keep the
		/// existing tree rather than rebuilding it.
		/// </summary>
		public static void CreateInstance()
		{
			if (instance == null)
			{
				instance = new BehaviourTreeData();
				instance.CreateNodes();
			}
		}

		/// <summary>
		/// DestroyNodes runs while the instance is still reachable, and the static reference is
		/// then cleared in every case, including when it was already null.
		/// </summary>
		public static void DestroyInstance()
		{
			if (instance != null)
			{
				instance.DestroyNodes();
			}

			instance = null;
		}

		public static bool Exists()
		{
			return instance != null;
		}

		/// <summary>
		/// Reads Root straight off the static instance, so CreateInstance must have run first.
		/// After DestroyInstance the instance is null and this call throws NullReferenceException.
		/// </summary>
		public static BehaviourNode GetTree()
		{
			return instance.Root;
		}

		/// <summary>
		/// Builds the celebration nodes. CelebrationTree is the parent node, and its lazily built
		/// child array holds Celebrate.
		/// </summary>
		public void InitializeCelebrationData()
		{
			MoveToCelebrationPosition = new BehaviourNode()
			{
				Name = "MoveToCelebrationPosition",
				Weight = (ctxt) =>
				{
					// This node only scores while the player is outside the pitch bounds. A player
					// in bounds gets 0 from it.
					if (!ctxt.Player.IsInBounds())
					{
						var target = ctxt.Player.CelebrationLogic.GetCelebrationPosition();
						// The two tolerances give hysteresis. A moving player keeps going until
						// within 0.3 of the target, while a stopped player restarts only once more
						// than 0.7 away. So a player resting 0.5 from the target stays still
						// instead of stepping back and forth.
						if (!ctxt.Player.MovementLogic.IsStopped
						    && !ctxt.Player.Position.FlatEquals(target, 0.3f)
						    || ctxt.Player.MovementLogic.IsStopped
						    && !ctxt.Player.Position.FlatEquals(target, 0.7f))
						{
							return IntoGoalDist;
						}

						// Once the position is reached, the node still scores while facing differs
						// from the target facing by more than 0.34906587 radians (20 degrees), so
						// the player finishes turning before the weight drops to 0.
						if (!ctxt.Player.FacingDirectionRadians.EqualsFloat(ctxt.Player.TargetFacingDirectionRadians,
							    0.34906587f))
						{
							return IntoGoalDist;
						}
					}

					return 0f;
				},
				Action = (ctxt, args) =>
				{
					return ctxt.Player.CelebrationLogic.MoveToCelebrationPosition();
				},
				FinalAction = (plyr) =>
				{
					// FinalAction receives the player rather than the context and turns
					// pathfinding back on for that player.
					plyr.MovementLogic.EnablePathfinding();
				}
			};

			// Flagged Uninterruptible with a constant weight of 5. As the only entry in
			// CelebrationTree's child array, it has no sibling there to compete with.
			Celebrate = new BehaviourNode()
			{
				Name = "Celebrate",
				Uninterruptible = true,
				Weight = (ctxt) =>
				{
					return 5f;
				},
				Action = (ctxT, args) =>
				{
					return ctxT.Player.CelebrationLogic.Celebrate();
				}
			};

			CelebrationTree = new BehaviourNode()
			{
				Name = "CelebrationTree",
				Weight = (ctxt) =>
				{
					// && binds tighter than ||, so this reads as (post-try, this team holds
					// possession, and CelebrationLogic agrees) or (game over and this team is
					// winning). For example, a losing team at full time scores 0 unless the
					// post-try clause also holds.
					bool celebWeightCheck =
						ctxt.Referee.State == Referee.GameState.PostTry && ctxt.Team == ctxt.Referee.PossessionTeam &&
						ctxt.Player.CelebrationLogic.ShouldCelebrate()
						|| ctxt.Team.Referee.IsGameOver() && ctxt.Team.IsWinning();
					// HasCelebrated stops the tree from scoring again once the player has
					// celebrated, even while the conditions above still hold.
					if (celebWeightCheck && !ctxt.Player.CelebrationLogic.HasCelebrated)
					{
						return 5f;
					}

					return 0f;
				},
				Children = () => { return CelebrationTreeChildren ?? (CelebrationTreeChildren = new[] {Celebrate}); }
			};
		}

		/*
		    - Difficulty Settings -
		    These values are stored and accessed from "DefensiveTunables.cs".
		*/
		private static float GetBaseDefenseUrgency(Vector3 target, Vector3 position, Vector3 ballPosition,
			Player player, Player ballCarrier = null)
		{
			// This value determines the max distance (in meters) between the ideal position you should be in for a tackle and where you currently are to be considered "full urgency" to tackle.
			float DistFromTarget = DefensiveTunables.GetInstance().GetDifficultyTunables().DistanceFromTargetForMaxUrgencyInOpenPlay;
			// The urgency combines two 0..1 factors: how close the tackle target is to the ball,
			// and how far this defender is from that target. It takes the larger of the two, then
			// may scale it down when the ball carrier has broken through. Outside open play the
			// difficulty tunable is ignored and BaseDistance sets the distance that counts as full
			// urgency.
			float DistFromTargetBorder = player.Referee.State == Referee.GameState.OpenPlay ? DistFromTarget : BaseDistance;
			
			// This distance runs from target to ball, not from the defender. A target on the ball
			// gives multFromTarget 1, and one BaseDistance or more away hits the 0.1 floor. For
			// example, if BaseDistance were 20, a target 5 m from the ball gives 1 - 5/20 = 0.75.
			float distanceFromTarget = Extensions.DistXZ(target, ballPosition);
			float multFromTarget = 1f - distanceFromTarget / BaseDistance;
			
			// This part is clamping the values so that they dont return a mulitplier of 0 or less because we want the defenders to be able to give up chase or fail normal tackles sometimes
			multFromTarget = Mathf.Clamp(multFromTarget, 0.1f, 1f);

			// Being far from the target means more urgency. With a border of 10, a defender 4 m
			// off gives 0.4, and anything 10 m or more gives 1.
			float d = Extensions.DistXZ(target, position);
			float distFromTargetMult = d / DistFromTargetBorder;
			distFromTargetMult = Mathf.Clamp(distFromTargetMult, 0, 1);

			// Taking the maximum lets either condition alone drive urgency; continuing the
			// examples, max(0.4, 0.75) = 0.75. Because multFromTarget is floored at 0.1, the
			// result here is never below 0.1.
			float result = Mathf.Max(distFromTargetMult, multFromTarget);
			result = Mathf.Clamp(result, 0, 1);

			// The give-up scaling applies only in open play when the carrier is not already being
			// tackled. Otherwise the clamped value above is returned unchanged.
			if (ballCarrier != null && ballCarrier.Referee.State == Referee.GameState.OpenPlay &&
			    !ballCarrier.TackleLogic.IsBeingTackled)
			{
				// other factors to give less of a fuck about making the tackle
				float ballCarrierDistMult = 1;
				float selfDistMult = 1;

				// Multiplying each z by the carrier's TargetGoalDirection on both sides compares
				// positions along the carrier's attacking direction, so the same test serves
				// either team.
				float gainl = ballCarrier.Referee.GainLinePosition.z;
				if (ballCarrier.Position.z * ballCarrier.TargetGoalDirection > gainl * ballCarrier.TargetGoalDirection)
				{
					float ralDist = ballCarrier.Position.z * ballCarrier.TargetGoalDirection - gainl * ballCarrier.TargetGoalDirection;
					// Once past the gain line, the distance beyond it goes to Util.ScaleToRange
					// with the min and max gain-line tunables and the output pair 1 and
					// DefenseUrgencyGiveUpMinMultiplier. A carrier not past the gain line keeps
					// ballCarrierDistMult at 1.
					ballCarrierDistMult = Util.ScaleToRange(ralDist,
						MovementTunables.GetInstance().DefenseUrgencyGiveUpMinGainLineDistance,
						MovementTunables.GetInstance().DefenseUrgencyGiveUpMaxGainLineDistance, 1,
						MovementTunables.GetInstance().DefenseUrgencyGiveUpMinMultiplier, true);
				}

				// The second factor uses how far the carrier is ahead of this defender in the
				// attacking direction. A defender level with or ahead of the carrier keeps
				// selfDistMult at 1.
				if (ballCarrier.Position.z * ballCarrier.TargetGoalDirection >
				    position.z * ballCarrier.TargetGoalDirection)
				{
					float selfDist = ballCarrier.Position.z * ballCarrier.TargetGoalDirection -
					                 position.z * ballCarrier.TargetGoalDirection;
					selfDistMult = Util.ScaleToRange(selfDist,
						MovementTunables.GetInstance().DefenseUrgencyGiveUpMinSelfDistance,
						MovementTunables.GetInstance().DefenseUrgencyGiveUpMaxSelfDistance, 1,
						MovementTunables.GetInstance().DefenseUrgencyGiveUpMinMultiplier, true);
				}

				// Because the larger factor is used, urgency drops only when both factors are
				// below 1, that is, the carrier is past the gain line and also beyond this
				// defender. For example, factors 0.6 and 1 leave the result unchanged, while 0.6
				// and 0.8 scale it by 0.8.
				float newMult = Mathf.Max(ballCarrierDistMult, selfDistMult);
				result = newMult * result;
			}
			return result;
		}
	}
}
