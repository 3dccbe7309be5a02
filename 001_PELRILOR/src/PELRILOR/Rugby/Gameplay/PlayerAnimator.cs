/*
 * Wraps one Unity Animator so the gameplay code can drive it by precomputed hashes and ask what
 * the player is doing. Each state hash is mapped to a StateKind in one static table, filled by the
 * static constructor and extended through RegisterStates. The public Is... checks look up the kind
 * of the state held in a per-layer cache of current state, next state and transition flag, and
 * never query the animator directly. Freeze and Unfreeze share the saved speed, and the recording
 * calls pass straight through to the animator for replays.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// A player's Animator with the names of its controller: the parameter, state and tag
	/// category hashes (Animator.StringToHash of their names), the state checks the logic asks,
	/// the cross-fades and the freeze used for pauses and rucks. The state checks read the state
	/// info cached by CacheAnimatorStateInfo, which the player calls each time the animator has
	/// moved on (OnAnimatorMove), so a state entered this frame is seen from the next one.
	/// </summary>
	public class PlayerAnimator
	{
		/// <summary>
		/// The controller's layers: the whole body, the arms (masked passes and catches) and the
		/// torso.
		/// </summary>
		public enum Layers
		{
			/// <summary>
			/// The members double as layer indices, cast to int, so their order must match the
			/// layer order in the controller; COMPLETE is 0, and the three cache arrays hold one
			/// slot per member.
			/// </summary>
			COMPLETE,
			ARMS,
			TORSO
		}

		/// <summary>
		/// The kinds of state the logic asks about. Tackle clips are played by name
		/// ("Tackle." + clip name) and join a kind through RegisterState.
		/// </summary>
		public enum StateKind
		{
			/// <summary>
			/// Other is what GetStateKind returns for any hash never registered. This class
			/// registers no state as SpecialMove or Spin, so their checks are true only for hashes
			/// added through RegisterStates.
			/// </summary>
			Other,
			Turn,
			MovingPickup,
			StandingPickup,
			DiveOnBall,
			DivingTry,
			StandingTry,
			GetUp,
			SpecialMove,
			Spin,
			TackleEscape,
			ScrumHalfPass,
			ScrumHalfAction,
			ScrumHalfPickupFromMaul,
			EnteringMaul,
			Mauling,
			LineoutIdle,
			LineoutCatch,
			LineoutCatchPass,
			LineoutFrontPodCatchMiss,
			LineoutToMaul,
			SelfQuickLineout,
			Lineout,
			MaskedPass,
			ChisteraPass,
			MaskedCatch
		}

		#region parameters

		/// <summary>
		/// Hashed once when the type is initialised. Each name must match a controller parameter
		/// exactly, or the hash names no parameter and the Set and Get calls find nothing.
		/// </summary>
		public static readonly int Speed = Animator.StringToHash("Speed");
		public static readonly int SideSpeed = Animator.StringToHash("SideSpeed");
		public static readonly int TurnAngle = Animator.StringToHash("TurnAngle");
		public static readonly int Angle = Animator.StringToHash("Angle");
		public static readonly int Effort = Animator.StringToHash("Effort");
		public static readonly int IdleChoice = Animator.StringToHash("IdleChoice");
		public static readonly int CasualMotion = Animator.StringToHash("CasualMotion");
		public static readonly int CanGetUp = Animator.StringToHash("CanGetUp");
		public static readonly int CancelTurn = Animator.StringToHash("CancelTurn");
		public static readonly int Disengage = Animator.StringToHash("Disengage");
		public static readonly int Collapse = Animator.StringToHash("Collapse");
		public static readonly int Celebrate = Animator.StringToHash("Celebrate");
		public static readonly int CelebrationChoice = Animator.StringToHash("CelebrationChoice");
		public static readonly int CatchChoice = Animator.StringToHash("CatchChoice");
		public static readonly int CatchDirection = Animator.StringToHash("CatchDirection");
		public static readonly int MaskArms = Animator.StringToHash("MaskArms");
		public static readonly int MaskCatch = Animator.StringToHash("MaskCatch");
		public static readonly int MaskPass = Animator.StringToHash("MaskPass");
		public static readonly int PassAngle = Animator.StringToHash("PassAngle");
		public static readonly int PassDirection = Animator.StringToHash("PassDirection");
		public static readonly int IsChisteraPass = Animator.StringToHash("IsChisteraPass");
		public static readonly int KickBall = Animator.StringToHash("KickBall");
		public static readonly int KickType = Animator.StringToHash("KickType");
		public static readonly int KickFoot = Animator.StringToHash("KickFoot");
		public static readonly int KickAngle = Animator.StringToHash("KickAngle");
		public static readonly int PickupBall = Animator.StringToHash("PickupBall");
		public static readonly int DiveForTry = Animator.StringToHash("DiveForTry");
		public static readonly int DiveTryChoice = Animator.StringToHash("DiveTryChoice");
		public static readonly int TouchDownBall = Animator.StringToHash("TouchDownBall");
		public static readonly int TouchDownFromSpin = Animator.StringToHash("TouchDownFromSpin");
		public static readonly int NumberEightRun = Animator.StringToHash("NumberEightRun");
		public static readonly int ScrumHalfPass = Animator.StringToHash("ScrumHalfPass");
		public static readonly int ScrumHalfPassType = Animator.StringToHash("ScrumHalfPassType");
		public static readonly int ScrumHalfRun = Animator.StringToHash("ScrumHalfRun");
		public static readonly int ScrumHalfRunDirection = Animator.StringToHash("ScrumHalfRunDirection");
		public static readonly int ScrumHalfBoxKick = Animator.StringToHash("ScrumHalfBoxKick");
		public static readonly int ScrumHalfForMaul = Animator.StringToHash("ScrumHalfForMaul");
		public static readonly int LineoutDirection = Animator.StringToHash("LineoutDirection");
		public static readonly int LineoutThrow = Animator.StringToHash("LineoutThrow");
		public static readonly int LineoutJump = Animator.StringToHash("LineoutJump");
		public static readonly int LineoutCaught = Animator.StringToHash("LineoutCaught");
		public static readonly int LineoutFront = Animator.StringToHash("LineoutFront");
		public static readonly int LineoutMiddle = Animator.StringToHash("LineoutMiddle");
		public static readonly int LineoutBack = Animator.StringToHash("LineoutBack");
		public static readonly int LineoutNoJumpFront = Animator.StringToHash("LineoutNoJumpFront");
		public static readonly int LineoutNoJumpMiddle = Animator.StringToHash("LineoutNoJumpMiddle");
		public static readonly int LineoutTap = Animator.StringToHash("LineoutTap");
		public static readonly int LineoutSelf = Animator.StringToHash("LineoutSelf");
		public static readonly int LineoutToMaul = Animator.StringToHash("LineoutToMaul");
		public static readonly int CloseQuickLineout = Animator.StringToHash("CloseQuickLineout");

		#endregion

		#region tag categories

		/// <summary>
		/// Hashes of tag names, comparable with a state's tag hash rather than its name hash.
		/// </summary>
		public static readonly int Lineout = Animator.StringToHash("Lineout");
		public static readonly int Maul = Animator.StringToHash("Maul");
		public static readonly int ScrumHalfActions = Animator.StringToHash("ScrumHalfActions");

		#endregion

		#region states

		/// <summary>
		/// Full names in the form "Prefix.State", compared with the cached nameHash, which is the
		/// hash of the state's full name. The prefix must be the path the state actually sits
		/// under, or no state will ever match.
		/// </summary>
		public static readonly int MovementState = Animator.StringToHash("Movement.Movement");
		public static readonly int TorsoMovement = Animator.StringToHash("Torso.Movement");

		/// <summary>
		/// The four scoop states count as MovingPickup and the standing one as StandingPickup;
		/// IsInPickupState accepts both kinds.
		/// </summary>
		public static readonly int PickupScoopJogState = Animator.StringToHash("Pickup.PickupScoopJog");
		public static readonly int PickupScoopRunState = Animator.StringToHash("Pickup.PickupScoopRun");
		public static readonly int PickupScoopSprintState = Animator.StringToHash("Pickup.PickupScoopSprint");
		public static readonly int PickupScoopSprintQuickState = Animator.StringToHash("Pickup.PickupScoopSprintQuick");
		public static readonly int PickupStandBHState = Animator.StringToHash("Pickup.PickupStandBH");
		public static readonly int DiveOnBallGetUp = Animator.StringToHash("Pickup.DiveOnBallGetUp");
		public static readonly int DiveOnBallForRuck = Animator.StringToHash("Pickup.DiveOnBallForRuck");
		public static readonly int DiveOnBallForTryGetUp = Animator.StringToHash("Pickup.DiveOnBallForTryGetUp");
		public static readonly int DiveOnBallForTryCelebrate = Animator.StringToHash("Pickup.DiveOnBallForTryCelebrate");
		public static readonly int DiveOnBallForTryGetUpAndCelebrate = Animator.StringToHash("Pickup.DiveOnBallForTryGetUpAndCelebrate");

		/// <summary>
		/// The two interrupt states and TouchDown count as StandingTry; DiveForTry alone counts as
		/// DivingTry.
		/// </summary>
		public static readonly int InterruptForTryRun = Animator.StringToHash("Try.InterruptForTryRun");
		public static readonly int InterruptForTryJog = Animator.StringToHash("Try.InterruptForTryJog");
		public static readonly int DiveForTryState = Animator.StringToHash("Try.DiveForTry");
		public static readonly int TouchDownState = Animator.StringToHash("Try.TouchDown");
		public static readonly int TurnState = Animator.StringToHash("Movement.Turn");
		public static readonly int GetUpState = Animator.StringToHash("Movement.GetUp");

		/// <summary>
		/// Only the two stumble escapes are registered, as TackleEscape; the skier states have no
		/// kind and are matched by exact hash.
		/// </summary>
		public static readonly int SkierIdle = Animator.StringToHash("Catch.SkierIdle");
		public static readonly int SkierCatchForward = Animator.StringToHash("Catch.SkierCatchForward");
		public static readonly int StumbleEscapeLeft = Animator.StringToHash("Tackle.StumbleEscapeLeft");
		public static readonly int StumbleEscapeRight = Animator.StringToHash("Tackle.StumbleEscapeRight");

		/// <summary>
		/// Played on the arms layer, so their checks read the ARMS slot of the cache rather than
		/// the base layer.
		/// </summary>
		public static readonly int MaskedPassState = Animator.StringToHash("Arms.Pass");
		public static readonly int ChisteraPassState = Animator.StringToHash("Arms.ChisteraPass");
		public static readonly int MaskedCatchState = Animator.StringToHash("Arms.Catch");

		/// <summary>
		/// No kick state is registered, so every one of them has kind Other and is matched only by
		/// exact hash through IsInAnimState or the transition checks.
		/// </summary>
		public static readonly int OpenPlayStandingPunt = Animator.StringToHash("Kick.OpenPlayStandingPunt");
		public static readonly int OpenPlayRunningPunt = Animator.StringToHash("Kick.OpenPlayRunningPunt");
		public static readonly int OpenPlaySprintingPunt = Animator.StringToHash("Kick.OpenPlaySprintingPunt");
		public static readonly int OpenPlay45DegPunt = Animator.StringToHash("Kick.OpenPlay45DegPunt");
		public static readonly int OpenPlay90DegPunt = Animator.StringToHash("Kick.OpenPlay90DegPunt");
		public static readonly int OpenPlay180DegPunt = Animator.StringToHash("Kick.OpenPlay180DegPunt");
		public static readonly int OpenPlayStandingUpUnder = Animator.StringToHash("Kick.OpenPlayStandingUpUnder");
		public static readonly int OpenPlayRunningUpUnder = Animator.StringToHash("Kick.OpenPlayRunningUpUnder");
		public static readonly int OpenPlay90DegStandingUpUnder = Animator.StringToHash("Kick.OpenPlay90DegStandingUpUnder");
		public static readonly int OpenPlay90DegRunningUpUnder = Animator.StringToHash("Kick.OpenPlay90DegRunningUpUnder");
		public static readonly int OpenPlayStandingDropGoal = Animator.StringToHash("Kick.OpenPlayStandingDropGoal");
		public static readonly int OpenPlayRunningDropGoal = Animator.StringToHash("Kick.OpenPlayRunningDropGoal");
		public static readonly int OpenPlay45DegRunningDropGoal = Animator.StringToHash("Kick.OpenPlay45DegRunningDropGoal");
		public static readonly int OpenPlay90DegRunningDropGoal = Animator.StringToHash("Kick.OpenPlay90DegRunningDropGoal");
		public static readonly int OpenPlayGrubberLight = Animator.StringToHash("Kick.OpenPlayGrubberLight");
		public static readonly int OpenPlayGrubberHard = Animator.StringToHash("Kick.OpenPlayGrubberHard");
		public static readonly int OpenPlay45DegGrubberLight = Animator.StringToHash("Kick.OpenPlay45DegGrubberLight");
		public static readonly int OpenPlay45DegGrubberHard = Animator.StringToHash("Kick.OpenPlay45DegGrubberHard");
		public static readonly int OpenPlayChip = Animator.StringToHash("Kick.OpenPlayChip");
		public static readonly int OpenPlay45DegChip = Animator.StringToHash("Kick.OpenPlay45DegChip");
		public static readonly int StoppageTapKick = Animator.StringToHash("Kick.StoppageTapKick");
		public static readonly int ConversionIdle = Animator.StringToHash("Kick.ConversionIdle");
		public static readonly int ConversionIdleMirror = Animator.StringToHash("Kick.ConversionIdleMirror");
		public static readonly int ConversionKickBall = Animator.StringToHash("Kick.ConversionKickBall");
		public static readonly int ConversionKickBallMirror = Animator.StringToHash("Kick.ConversionKickBallMirror");

		/// <summary>
		/// The twelve pass states count as ScrumHalfPass; BoxKickRight and FeedBall count as
		/// ScrumHalfAction; Idle and PrepareToFeedBall have no kind.
		/// </summary>
		public static readonly int ScrumHalfIdle = Animator.StringToHash("ScrumHalf.Idle");
		public static readonly int ScrumPrepareToFeedBall = Animator.StringToHash("ScrumHalf.PrepareToFeedBall");
		public static readonly int ScrumHalfFeedBall = Animator.StringToHash("ScrumHalf.FeedBall");
		public static readonly int ScrumHalfBoxKickRight = Animator.StringToHash("ScrumHalf.BoxKickRight");
		public static readonly int ScrumHalfPickupFromMaulState = Animator.StringToHash("ScrumHalf.PickupFromMaul");
		public static readonly int ScrumHalfShortPass90Left = Animator.StringToHash("ScrumHalf.ShortPass90Left");
		public static readonly int ScrumHalfShortPass90Right = Animator.StringToHash("ScrumHalf.ShortPass90Right");
		public static readonly int ScrumHalfShortPass135Left = Animator.StringToHash("ScrumHalf.ShortPass135Left");
		public static readonly int ScrumHalfShortPass135Right = Animator.StringToHash("ScrumHalf.ShortPass135Right");
		public static readonly int ScrumHalfLongPass90Left = Animator.StringToHash("ScrumHalf.LongPass90Left");
		public static readonly int ScrumHalfLongPass90Right = Animator.StringToHash("ScrumHalf.LongPass90Right");
		public static readonly int ScrumHalfLongPass135Left = Animator.StringToHash("ScrumHalf.LongPass135Left");
		public static readonly int ScrumHalfLongPass135Right = Animator.StringToHash("ScrumHalf.LongPass135Right");
		public static readonly int ScrumHalfDivePass90Left = Animator.StringToHash("ScrumHalf.DivePass90Left");
		public static readonly int ScrumHalfDivePass90Right = Animator.StringToHash("ScrumHalf.DivePass90Right");
		public static readonly int ScrumHalfDivePass135Left = Animator.StringToHash("ScrumHalf.DivePass135Left");
		public static readonly int ScrumHalfDivePass135Right = Animator.StringToHash("ScrumHalf.DivePass135Right");

		/// <summary>
		/// The hooker idle and the six front pod idles, mirrored or not, all count as LineoutIdle;
		/// each catch, pass, miss, maul and self state has a kind of its own.
		/// </summary>
		public static readonly int LineoutHookerIdleState = Animator.StringToHash("Lineout.HookerIdle");
		public static readonly int LineoutFrontPodFrontIdle = Animator.StringToHash("Lineout.FrontPodFrontIdle");
		public static readonly int LineoutFrontPodFrontIdleMirror = Animator.StringToHash("Lineout.FrontPodFrontIdleMirror");
		public static readonly int LineoutFrontPodMiddleIdle = Animator.StringToHash("Lineout.FrontPodMiddleIdle");
		public static readonly int LineoutFrontPodMiddleIdleMirror = Animator.StringToHash("Lineout.FrontPodMiddleIdleMirror");
		public static readonly int LineoutFrontPodBackIdle = Animator.StringToHash("Lineout.FrontPodBackIdle");
		public static readonly int LineoutFrontPodBackIdleMirror = Animator.StringToHash("Lineout.FrontPodBackIdleMirror");
		public static readonly int LineoutCatchState = Animator.StringToHash("Lineout.Catch");
		public static readonly int LineoutCatchPassState = Animator.StringToHash("Lineout.CatchPass");
		public static readonly int LineoutFrontPodCatchMissState = Animator.StringToHash("Lineout.FrontPodCatchMiss");
		public static readonly int LineoutToMaulState = Animator.StringToHash("Lineout.ToMaul");
		public static readonly int LineoutSelfPassNoPickUp = Animator.StringToHash("Lineout.SelfPassNoPickUp");
		public static readonly int LineoutSelfPickUpState = Animator.StringToHash("Lineout.SelfPickUp");

		/// <summary>
		/// LyingDown counts as GetUp, so a player on the ground in a collapsed maul passes
		/// IsInGetUpState. The Enter states count as EnteringMaul and the Idle states as Mauling.
		/// </summary>
		public static readonly int MaulLyingDown = Animator.StringToHash("Maul.LyingDown");
		public static readonly int Maul00Enter = Animator.StringToHash("Maul.Maul00Enter");
		public static readonly int Maul00Idle = Animator.StringToHash("Maul.Maul00Idle");
		public static readonly int Maul01Enter = Animator.StringToHash("Maul.Maul01Enter");
		public static readonly int Maul01Idle = Animator.StringToHash("Maul.Maul01Idle");
		public static readonly int Maul02Enter = Animator.StringToHash("Maul.Maul02Enter");
		public static readonly int Maul02Idle = Animator.StringToHash("Maul.Maul02Idle");
		public static readonly int Maul03Enter = Animator.StringToHash("Maul.Maul03Enter");
		public static readonly int Maul03Idle = Animator.StringToHash("Maul.Maul03Idle");
		public static readonly int Maul04Enter = Animator.StringToHash("Maul.Maul04Enter");
		public static readonly int Maul04Idle = Animator.StringToHash("Maul.Maul04Idle");
		public static readonly int Maul05Enter = Animator.StringToHash("Maul.Maul05Enter");
		public static readonly int Maul05Idle = Animator.StringToHash("Maul.Maul05Idle");
		public static readonly int Maul06Enter = Animator.StringToHash("Maul.Maul06Enter");
		public static readonly int Maul06Idle = Animator.StringToHash("Maul.Maul06Idle");
		public static readonly int Maul07Enter = Animator.StringToHash("Maul.Maul07Enter");
		public static readonly int Maul07Idle = Animator.StringToHash("Maul.Maul07Idle");

		/// <summary>
		/// Ruck and scrum states have no kind and are matched only by exact hash.
		/// </summary>
		public static readonly int Ruck01Enter = Animator.StringToHash("Ruck.Ruck01Enter");
		public static readonly int Ruck01Idle = Animator.StringToHash("Ruck.Ruck01Idle");
		public static readonly int Ruck02Enter = Animator.StringToHash("Ruck.Ruck02Enter");
		public static readonly int Ruck02Idle = Animator.StringToHash("Ruck.Ruck02Idle");
		public static readonly int Ruck03Enter = Animator.StringToHash("Ruck.Ruck03Enter");
		public static readonly int Ruck03Idle = Animator.StringToHash("Ruck.Ruck03Idle");

		public static readonly int Scrum01Enter = Animator.StringToHash("Scrum.Scrum01Enter");
		public static readonly int Scrum01Idle = Animator.StringToHash("Scrum.Scrum01Idle");
		public static readonly int Scrum02Enter = Animator.StringToHash("Scrum.Scrum02Enter");
		public static readonly int Scrum02Idle = Animator.StringToHash("Scrum.Scrum02Idle");
		public static readonly int Scrum03Enter = Animator.StringToHash("Scrum.Scrum03Enter");
		public static readonly int Scrum03Idle = Animator.StringToHash("Scrum.Scrum03Idle");
		public static readonly int Scrum04Enter = Animator.StringToHash("Scrum.Scrum04Enter");
		public static readonly int Scrum04Idle = Animator.StringToHash("Scrum.Scrum04Idle");
		public static readonly int Scrum05Enter = Animator.StringToHash("Scrum.Scrum05Enter");
		public static readonly int Scrum05Idle = Animator.StringToHash("Scrum.Scrum05Idle");
		public static readonly int Scrum06Enter = Animator.StringToHash("Scrum.Scrum06Enter");
		public static readonly int Scrum06Idle = Animator.StringToHash("Scrum.Scrum06Idle");
		public static readonly int Scrum07Enter = Animator.StringToHash("Scrum.Scrum07Enter");
		public static readonly int Scrum07Idle = Animator.StringToHash("Scrum.Scrum07Idle");
		public static readonly int Scrum08Enter = Animator.StringToHash("Scrum.Scrum08Enter");
		public static readonly int Scrum08Idle = Animator.StringToHash("Scrum.Scrum08Idle");

		#endregion

		/// <summary>
		/// Shared by every instance. A hash that is registered again takes the latest kind.
		/// </summary>
		private static readonly Dictionary<int, StateKind> stateKinds = new Dictionary<int, StateKind>();

		/// <summary>
		/// Static field initialisers run before this body, so every hash passed here is already
		/// computed.
		/// </summary>
		static PlayerAnimator()
		{
			RegisterStates(StateKind.Turn, TurnState);
			RegisterStates(StateKind.MovingPickup, PickupScoopJogState, PickupScoopRunState, PickupScoopSprintState, PickupScoopSprintQuickState);
			RegisterStates(StateKind.StandingPickup, PickupStandBHState);
			RegisterStates(StateKind.DiveOnBall, DiveOnBallGetUp, DiveOnBallForRuck, DiveOnBallForTryGetUp, DiveOnBallForTryCelebrate, DiveOnBallForTryGetUpAndCelebrate);
			RegisterStates(StateKind.DivingTry, DiveForTryState);
			RegisterStates(StateKind.StandingTry, TouchDownState, InterruptForTryRun, InterruptForTryJog);
			// Both the plain get-up and the maul's lying-down state answer IsInGetUpState.
			RegisterStates(StateKind.GetUp, GetUpState, MaulLyingDown);
			RegisterStates(StateKind.TackleEscape, StumbleEscapeLeft, StumbleEscapeRight);
			RegisterStates(StateKind.ScrumHalfPass, ScrumHalfShortPass90Left, ScrumHalfShortPass90Right, ScrumHalfShortPass135Left, ScrumHalfShortPass135Right,
				ScrumHalfLongPass90Left, ScrumHalfLongPass90Right, ScrumHalfLongPass135Left, ScrumHalfLongPass135Right,
				ScrumHalfDivePass90Left, ScrumHalfDivePass90Right, ScrumHalfDivePass135Left, ScrumHalfDivePass135Right);
			// Passes are kept out of this kind; IsInScrumHalfActionState adds them back, while
			// IsInScrumHalfPassingState checks them alone.
			RegisterStates(StateKind.ScrumHalfAction, ScrumHalfBoxKickRight, ScrumHalfFeedBall);
			RegisterStates(StateKind.ScrumHalfPickupFromMaul, ScrumHalfPickupFromMaulState);
			RegisterStates(StateKind.EnteringMaul, Maul00Enter, Maul01Enter, Maul02Enter, Maul03Enter, Maul04Enter, Maul05Enter, Maul06Enter, Maul07Enter);
			RegisterStates(StateKind.Mauling, Maul00Idle, Maul01Idle, Maul02Idle, Maul03Idle, Maul04Idle, Maul05Idle, Maul06Idle, Maul07Idle);
			RegisterStates(StateKind.LineoutIdle, LineoutHookerIdleState, LineoutFrontPodFrontIdle, LineoutFrontPodFrontIdleMirror,
				LineoutFrontPodMiddleIdle, LineoutFrontPodMiddleIdleMirror, LineoutFrontPodBackIdle, LineoutFrontPodBackIdleMirror);
			RegisterStates(StateKind.LineoutCatch, LineoutCatchState);
			RegisterStates(StateKind.LineoutCatchPass, LineoutCatchPassState);
			RegisterStates(StateKind.LineoutFrontPodCatchMiss, LineoutFrontPodCatchMissState);
			RegisterStates(StateKind.LineoutToMaul, LineoutToMaulState);
			RegisterStates(StateKind.SelfQuickLineout, LineoutSelfPassNoPickUp, LineoutSelfPickUpState);
			// This kind is one of several that IsInLineoutState accepts.
			RegisterStates(StateKind.Lineout, LineoutJump);
			RegisterStates(StateKind.MaskedPass, MaskedPassState);
			RegisterStates(StateKind.ChisteraPass, ChisteraPassState);
			RegisterStates(StateKind.MaskedCatch, MaskedCatchState);
		}

		/// <summary>
		/// Makes the states of these hashes count as the kind, for states named outside this
		/// class (the tackle database's clips).
		/// </summary>
		public static void RegisterStates(StateKind kind, params int[] stateHashes)
		{
			// Hashes are applied in order, so a hash given twice in one call ends with the kind of
			// its last appearance, the same kind here.
			for (int i = 0; i < stateHashes.Length; i++)
			{
				// The indexer overwrites an existing entry where Add would throw, so registering
				// the same tackle clip twice is harmless.
				stateKinds[stateHashes[i]] = kind;
			}
		}

		public static StateKind GetStateKind(int stateHash)
		{
			StateKind kind;
			// A hash missing from the table gives Other, so an unregistered state never answers a
			// kind check.
			return stateKinds.TryGetValue(stateHash, out kind) ? kind : StateKind.Other;
		}

		private readonly Animator animator;

		/// <summary>
		/// Indexed by Layers cast to int, and filled only by CacheAnimatorStateInfo, so all three
		/// describe the same moment.
		/// </summary>
		private readonly AnimatorStateInfo[] currentStateInfo = new AnimatorStateInfo[3];
		private readonly AnimatorStateInfo[] nextStateInfo = new AnimatorStateInfo[3];
		private readonly bool[] inTransition = new bool[3];

		/// <summary>
		/// Starts at 1 and is written only by Freeze; Unfreeze puts this value back.
		/// </summary>
		private float speedBeforeFreeze = 1f;

		public PlayerAnimator(Animator animator)
		{
			this.animator = animator;
			// Filled at once so that checks made before the player's first refresh read the
			// animator's real state and not default values.
			CacheAnimatorStateInfo();
		}

		public Animator Animator
		{
			get { return animator; }
		}

		public RuntimeAnimatorController RuntimeAnimatorController
		{
			get { return animator.runtimeAnimatorController; }
			set { animator.runtimeAnimatorController = value; }
		}

		/// <summary>
		/// The animator's speed; 0 while frozen.
		/// </summary>
		public float PlaybackSpeed
		{
			// Setting this while frozen changes the speed at once, but a later Unfreeze still
			// restores the speed saved by Freeze.
			get { return animator.speed; }
			set { animator.speed = value; }
		}

		/// <summary>
		/// Where replay playback stands in the recording, in seconds.
		/// </summary>
		public float PlaybackTime
		{
			get { return animator.playbackTime; }
			// Only meaningful during playback of a recording; InterpolateFrames moves it between
			// two recorded times.
			set { animator.playbackTime = value; }
		}

		public bool IsFrozen { get; private set; }

		/// <summary>
		/// The base layer's state as last cached.
		/// </summary>
		public AnimatorStateInfo CurrentStateInfo
		{
			get { return currentStateInfo[(int)Layers.COMPLETE]; }
		}

		/// <summary>
		/// Reads each layer's current and next state from the animator, for the state checks
		/// until the next call.
		/// </summary>
		public void CacheAnimatorStateInfo()
		{
			// Reads the layers in index order up to the array length, three layers, whatever the
			// controller holds.
			for (int layer = 0; layer < currentStateInfo.Length; layer++)
			{
				currentStateInfo[layer] = animator.GetCurrentAnimatorStateInfo(layer);
				inTransition[layer] = animator.IsInTransition(layer);
				// When a layer is not in transition its next info is left at default, with name
				// hash 0. The transition checks test inTransition first, so that default is never
				// matched.
				nextStateInfo[layer] = inTransition[layer] ? animator.GetNextAnimatorStateInfo(layer) : default(AnimatorStateInfo);
			}
		}

		#region parameters

		public void SetFloat(int id, float value)
		{
			animator.SetFloat(id, value);
		}

		public void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			// Unity eases the parameter towards value over dampTime, using deltaTime as the step;
			// the call must be repeated each frame for the value to arrive.
			animator.SetFloat(id, value, dampTime, deltaTime);
		}

		public float GetFloat(int id)
		{
			return animator.GetFloat(id);
		}

		public void SetBool(int id, bool value)
		{
			animator.SetBool(id, value);
		}

		public bool GetBool(int id)
		{
			return animator.GetBool(id);
		}

		public void SetInteger(int id, int value)
		{
			animator.SetInteger(id, value);
		}

		public void SetTrigger(int id)
		{
			// A trigger stays set until a transition uses it or ResetTrigger clears it, so a
			// trigger that no transition takes can fire a later transition by surprise.
			animator.SetTrigger(id);
		}

		public void ResetTrigger(int id)
		{
			animator.ResetTrigger(id);
		}

		public void SetLayerWeight(int layer, float weight)
		{
			animator.SetLayerWeight(layer, weight);
		}

		#endregion

		#region playing states

		public void Play(int stateHash)
		{
			// Always the base layer, from the start of the state.
			animator.Play(stateHash, (int)Layers.COMPLETE, 0f);
		}

		public void Play(int stateHash, float normalizedTime)
		{
			animator.Play(stateHash, (int)Layers.COMPLETE, normalizedTime);
		}

		public void Play(int stateHash, int layer, float normalizedTime)
		{
			animator.Play(stateHash, layer, normalizedTime);
		}

		/// <summary>
		/// Blends into the state over a share of the current state's length (0: a cut).
		/// </summary>
		public void CrossFadeNormalizedTransition(int stateHash, float normalizedDuration = 0.1f)
		{
			// For example, 0.1 against a current state 2 seconds long blends over 0.2 seconds.
			animator.CrossFade(stateHash, normalizedDuration, (int)Layers.COMPLETE);
		}

		/// <summary>
		/// Blends into the state over seconds, turned into a share of the current clip's length.
		/// </summary>
		public void CrossFadeAbsoluteTransition(int stateHash, float seconds)
		{
			// The length comes from the first clip playing on the base layer; in a blend this is
			// only one of its clips.
			AnimationInfo[] clips = animator.GetCurrentAnimationClipState((int)Layers.COMPLETE);
			float length = clips.Length > 0 && clips[0].clip != null ? clips[0].clip.length : 0f;
			// For example, 0.25 seconds against a 1.25-second clip gives 0.2. With no clip or a
			// zero length the value is 0 and the state cuts in.
			animator.CrossFade(stateHash, length > 0f ? seconds / length : 0f, (int)Layers.COMPLETE);
		}

		public void MatchTarget(Vector3 position, Quaternion rotation, AvatarTarget target, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime)
		{
			// Passed straight through; Unity applies it only while the current state's time lies
			// between the two normalized times.
			animator.MatchTarget(position, rotation, target, weightMask, startNormalizedTime, targetNormalizedTime);
		}

		/// <summary>
		/// Stops the animation where it is, keeping the speed for Unfreeze.
		/// </summary>
		public void Freeze()
		{
			// The guard keeps a second Freeze from saving 0 as the speed. For example, at speed
			// 1.5 two Freezes still leave 1.5 saved, and Unfreeze restores 1.5 instead of leaving
			// the player stuck.
			if (!IsFrozen)
			{
				speedBeforeFreeze = animator.speed;
				animator.speed = 0f;
				IsFrozen = true;
			}
		}

		public void Unfreeze()
		{
			// Does nothing unless frozen, so an Unfreeze with no Freeze before it leaves a speed
			// set through PlaybackSpeed untouched.
			if (IsFrozen)
			{
				animator.speed = speedBeforeFreeze;
				IsFrozen = false;
			}
		}

		#endregion

		#region replays

		public void StartRecording(int maxNumFrames, bool clear)
		{
			// With clear, any recording in progress is stopped before the new one starts.
			if (clear)
			{
				animator.StopRecording();
			}
			// maxNumFrames is handed to the animator as the most frames it keeps.
			animator.StartRecording(maxNumFrames);
		}

		public void StopRecording()
		{
			animator.StopRecording();
		}

		public void StartPlayback()
		{
			animator.StartPlayback();
		}

		public void StopPlayback()
		{
			animator.StopPlayback();
		}

		/// <summary>
		/// Shows the recording at t of the way from time1 to time2.
		/// </summary>
		public void InterpolateFrames(float t, float time1, float time2)
		{
			// Mathf.Lerp clamps t to 0 to 1. For example, t 0.5 between 2 and 3 gives 2.5 seconds;
			// t 1.4 gives 3.
			PlaybackTime = Mathf.Lerp(time1, time2, t);
		}

		#endregion

		#region states

		public bool IsInTransition(int layer)
		{
			// Reads the cache, so a transition begun since the last refresh is not yet seen.
			return inTransition[layer];
		}

		public bool IsInAnimState(int stateHash)
		{
			// Base layer only, exact full-name hash; a state on the arms layer never matches here.
			return CurrentStateInfo.nameHash == stateHash;
		}

		public bool IsTransitioningToState(int stateHash)
		{
			// True only during a base layer blend whose destination is this state; once the blend
			// ends the state is current and IsInAnimState answers instead.
			return inTransition[(int)Layers.COMPLETE] && nextStateInfo[(int)Layers.COMPLETE].nameHash == stateHash;
		}

		public bool IsTransitioningFromState(int stateHash)
		{
			// During a blend the current info still names the source state, so this reports
			// leaving it.
			return inTransition[(int)Layers.COMPLETE] && CurrentStateInfo.nameHash == stateHash;
		}

		private bool IsIn(StateKind kind, Layers layer = Layers.COMPLETE)
		{
			// Base layer unless told otherwise; the arms checks pass Layers.ARMS.
			return GetStateKind(currentStateInfo[(int)layer].nameHash) == kind;
		}

		private bool IsTransitioningTo(StateKind kind, Layers layer = Layers.COMPLETE)
		{
			// Looks at the destination of the blend only, and is false whenever the layer is not
			// blending.
			return inTransition[(int)layer] && GetStateKind(nextStateInfo[(int)layer].nameHash) == kind;
		}

		public bool IsInTurnState() { return IsIn(StateKind.Turn); }
		public bool IsTransitioningToTurnState() { return IsTransitioningTo(StateKind.Turn); }

		public bool IsInMovingPickupState() { return IsIn(StateKind.MovingPickup); }
		/// <summary>
		/// A standing or a moving pickup both count.
		/// </summary>
		public bool IsInPickupState() { return IsIn(StateKind.MovingPickup) || IsIn(StateKind.StandingPickup); }
		public bool IsTransitioningToPickupState() { return IsTransitioningTo(StateKind.MovingPickup) || IsTransitioningTo(StateKind.StandingPickup); }

		public bool IsInDiveOnBallState() { return IsIn(StateKind.DiveOnBall); }
		public bool IsTransitioningToDiveOnBallState() { return IsTransitioningTo(StateKind.DiveOnBall); }

		public bool IsInDivingTryState() { return IsIn(StateKind.DivingTry); }
		public bool IsInStandingTryState() { return IsIn(StateKind.StandingTry); }
		/// <summary>
		/// Either try kind counts, diving or standing.
		/// </summary>
		public bool IsInTryState() { return IsInDivingTryState() || IsInStandingTryState(); }

		/// <summary>
		/// Lying on the ground until allowed up: after a take-down, a dive or in a collapsed maul.
		/// </summary>
		public bool IsInGetUpState() { return IsIn(StateKind.GetUp); }

		public bool IsInSpinState() { return IsIn(StateKind.Spin); }
		/// <summary>
		/// A spin counts as a special move, but a special move is not a spin.
		/// </summary>
		public bool IsInSpecialMoveState() { return IsIn(StateKind.SpecialMove) || IsIn(StateKind.Spin); }
		public bool IsInTackleEscapeState() { return IsIn(StateKind.TackleEscape); }

		public bool IsInScrumHalfPassingState() { return IsIn(StateKind.ScrumHalfPass); }
		/// <summary>
		/// Covers the ScrumHalfAction kind and the ScrumHalfPass kind, so it is true during every
		/// pass that IsInScrumHalfPassingState reports and during the box kick and feed as well.
		/// </summary>
		public bool IsInScrumHalfActionState() { return IsIn(StateKind.ScrumHalfAction) || IsIn(StateKind.ScrumHalfPass); }
		public bool IsInScrumHalfPickupFromMaulState() { return IsIn(StateKind.ScrumHalfPickupFromMaul); }

		public bool IsInEnteringMaulState() { return IsIn(StateKind.EnteringMaul); }
		public bool IsInMaulingState() { return IsIn(StateKind.Mauling); }

		public bool IsInLineoutIdleState() { return IsIn(StateKind.LineoutIdle); }
		public bool IsInLineoutCatchState() { return IsIn(StateKind.LineoutCatch); }
		public bool IsInLineoutCatchPassState() { return IsIn(StateKind.LineoutCatchPass); }
		public bool IsInLineoutFrontPodCatchMissState() { return IsIn(StateKind.LineoutFrontPodCatchMiss); }
		public bool IsInLineoutToMaulState() { return IsIn(StateKind.LineoutToMaul); }
		public bool IsInSelfQuickLineoutState() { return IsIn(StateKind.SelfQuickLineout); }

		/// <summary>
		/// Any lineout state: idling in the line, jumping, catching, passing from the catch or
		/// turning it into a maul.
		/// </summary>
		public bool IsInLineoutState()
		{
			// Accepts the Lineout kind as well as every narrower lineout kind, so callers that
			// need one step use its own check.
			return IsIn(StateKind.Lineout) || IsInLineoutIdleState() || IsInLineoutCatchState() || IsInLineoutCatchPassState()
				|| IsInLineoutFrontPodCatchMissState() || IsInLineoutToMaulState() || IsInSelfQuickLineoutState();
		}

		/// <summary>
		/// Read from the ARMS layer; a chistera pass also counts as a masked pass.
		/// </summary>
		public bool IsInMaskedPassingState() { return IsIn(StateKind.MaskedPass, Layers.ARMS) || IsIn(StateKind.ChisteraPass, Layers.ARMS); }
		public bool IsTransitioningToMaskedPassingState() { return IsTransitioningTo(StateKind.MaskedPass, Layers.ARMS) || IsTransitioningTo(StateKind.ChisteraPass, Layers.ARMS); }
		public bool IsInChisteraPassingState() { return IsIn(StateKind.ChisteraPass, Layers.ARMS); }
		public bool IsInMaskedCatchingState() { return IsIn(StateKind.MaskedCatch, Layers.ARMS); }
		public bool IsTransitioningToMaskedCatchingState() { return IsTransitioningTo(StateKind.MaskedCatch, Layers.ARMS); }

		#endregion
	}
}
