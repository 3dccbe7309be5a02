/*
 * Holds the fixed tuning numbers and the node references that make up a behaviour tree. This
 * declaration has no methods of its own. The float and int constants are private compile-time
 * values, so only this class can use them, and each use gets the literal value built in. One
 * static field gives a single slot shared by every BehaviourTreeData object. The other fields are
 * BehaviourNode references and BehaviourNode arrays, often declared in pairs that share a name
 * stem, one ending in Children; none has an initializer, so each stays null until assigned, and
 * code that walks them must run only after they are filled.
 */
using UnityEngine;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.Gameplay.BehaviourTree
{
	public partial class BehaviourTreeData
	{
		/// <summary>
		/// Distance value of 4.5 as a float. Being a private const, the compiler substitutes 4.5f
		/// at every use, so a change takes effect only after a rebuild and the value cannot be
		/// altered at run time.
		/// </summary>
		private const float IntoGoalDist = 4.5f;

		/// <summary>
		/// Whole-number count of 2. As an int, a comparison with an int tally is exact, with no
		/// float rounding.
		/// </summary>
		private const int NumMaulersQuickDisengage = 2;

		/// <summary>
		/// Distance of 20 as a float. The multiplier of 2 below is also a float, so arithmetic
		/// mixing the two stays in single precision.
		/// </summary>
		private const float BaseDistance = 20f;

		private const float DistanceWeightMulitiplier = 2f;

		/// <summary>
		/// Three floor values follow in rising order: 0.5 for the ideal weight, 0.75 for the
		/// closest weight and 1 for the support weight. All three are positive.
		/// </summary>
		private const float MinIdealWeight = 0.5f;

		private const float MinClosestWeight = 0.75f;

		private const float MinSupportWeight = 1f;

		private const float UrgencyScaleFactor = 0.2f;

		/// <summary>
		/// 0.16666667f is 1/6 to single precision, which is five sixths of the 0.2 in
		/// UrgencyScaleFactor. For an input of 30, the plain factor gives 6 and this one gives 5.
		/// </summary>
		private const float UrgencyDeferredScaleFactor = 0.16666667f;

		/// <summary>
		/// Integer count of 7. Combined with an int, the result stays integral. Once it meets one
		/// of the float modifiers below, C# promotes it to float.
		/// </summary>
		private const int IdealPasslineCount = 7;

		/// <summary>
		/// Per-player amounts for forwards: 8 per passline player, 3 per missing support player and
		/// 1 per extra support player. With these numbers, 3 passline players come to 24, and so do
		/// 8 missing support players.
		/// </summary>
		private const float ForwardsModifierPerPasslinePlayer = 8f;

		private const float ForwardsModifierPerMissingSupportPlayer = 3f;

		private const float ForwardsModifierPerExtraSupportPlayer = 1f;

		/// <summary>
		/// A flat 14, equal to 14 extra support players at 1 each, or just under two passline
		/// players at 8 each. The empty-slot amount of 2 below is stored as a positive number like
		/// the rest, so its sign comes from the expression that uses it.
		/// </summary>
		private const float NoSupportSlotsBonus = 14f;

		private const float EmptySupportSlotsPenalty = 2f;

		/// <summary>
		/// Static, so there is one slot for the whole program rather than one per object, shared by
		/// every BehaviourTreeData instance. It is null until something assigns it.
		/// </summary>
		private static BehaviourTreeData instance;

		/// <summary>
		/// First of the single-node fields. As reference fields without initializers they default
		/// to null, so reading one before assignment yields null rather than a node.
		/// </summary>
		private BehaviourNode ClosestMoveToBall;

		private BehaviourNode StayGoalSideOfPendingRuck;

		private BehaviourNode MoveToRuckGateEarly;

		private BehaviourNode EnterRuckEarly;

		private BehaviourNode DeclareMark;

		private BehaviourNode MoveToGoalIfClear;

		private BehaviourNode MoveToInGoal;

		private BehaviourNode MoveToGapInDefense;

		private BehaviourNode ScoreTry;

		private BehaviourNode TouchDownOwnEndzone;

		private BehaviourNode WaitForKickOff;

		private BehaviourNode WaitForAction;

		private BehaviourNode MoveToActionPosition;

		private BehaviourNode MoveToGoalKickPosition;

		private BehaviourNode MoveToKickOffPosition;

		private BehaviourNode MoveToConversionKickPosition;

		private BehaviourNode MoveFlyHalfToPickupBall;

		private BehaviourNode MoveToConversionKickBallPosition;

		private BehaviourNode ClosestToBallPossession;

		private BehaviourNode PickupBallPossession;

		private BehaviourNode PickupBall;

		private BehaviourNode DiveOnLooseBall;

		private BehaviourNode DiveOnLooseBallForTry;

		private BehaviourNode DiveOnLooseBallForDefensiveTouchDown;

		private BehaviourNode LateGameAddedTimeWinning;

		private BehaviourNode OffsideFullback;

		private BehaviourNode OffsideGuards;

		private BehaviourNode OffsideForwards;

		private BehaviourNode Offside10mRule;

		/// <summary>
		/// First of the child arrays. Declaring an array field creates no array: it is null until
		/// an array is assigned, and that assignment fixes its length.
		/// </summary>
		private BehaviourNode[] OpenPlayOffsideChildren;

		/// <summary>
		/// This node and the array above share the stem OpenPlayOffside. The same array-then-node
		/// pairing repeats through much of the list, though some pairs, such as OffTheBallTree,
		/// InjuredTree and FullBackRetrieveBall, put the node before its array. To the compiler
		/// each is an independent field, so renaming one of a pair leaves the other untouched.
		/// </summary>
		private BehaviourNode OpenPlayOffside;

		private BehaviourNode[] OpenPlayTreeInPassOffenseChildren;

		private BehaviourNode OpenPlayTreeInPassOffense;

		private BehaviourNode[] OpenPlayTreeOffenseChildren;

		private BehaviourNode OpenPlayTreeOffense;

		private BehaviourNode[] OpenPlayTreeBallLooseChildren;

		private BehaviourNode OpenPlayTreeBallLoose;

		private BehaviourNode[] OpenPlayTreeBallHeldChildren;

		private BehaviourNode OpenPlayTreeBallHeld;

		private BehaviourNode[] OpenPlayTreeBallInPassChildren;

		private BehaviourNode OpenPlayTreeBallInPass;

		private BehaviourNode[] AboutToGetTackledChildren;

		private BehaviourNode AboutToGetTackled;

		private BehaviourNode SpecialMove;

		private BehaviourNode SideStepLeftMove;

		private BehaviourNode SideStepRightMove;

		private BehaviourNode HandOffMove;

		private BehaviourNode SpinLeftMove;

		private BehaviourNode SpinRightMove;

		private BehaviourNode ShoulderChargeMove;

		private BehaviourNode DummyPass;

		private BehaviourNode[] LateGameAddedTimeChildren;

		private BehaviourNode LateGameAddedTime;

		private BehaviourNode[] InKickForTouchZoneChildren;

		private BehaviourNode InKickForTouchZone;

		private BehaviourNode[] InOwnEndZoneChildren;

		private BehaviourNode InOwnEndZone;

		private BehaviourNode[] InOpponentEndZoneChildren;

		private BehaviourNode InOpponentEndZone;

		private BehaviourNode[] InOwn22Children;

		private BehaviourNode InOwn22;

		private BehaviourNode[] InOpponent22Children;

		private BehaviourNode InOpponent22;

		private BehaviourNode[] InMiddleOfPitchChildren;

		private BehaviourNode InMiddleOfPitch;

		private BehaviourNode[] OpenPlayTreeNoBallChildren;

		private BehaviourNode OpenPlayTreeNoBall;

		private BehaviourNode[] OpenPlayTreeBallChildren;

		private BehaviourNode OpenPlayTreeBall;

		private BehaviourNode[] OpenPlayTreeChildren;

		private BehaviourNode OpenPlayTree;

		private BehaviourNode[] ArtificialDelayTreeChildren;

		private BehaviourNode ArtificialDelayTree;

		private BehaviourNode[] PositionalOpenPlayTreeChildren;

		private BehaviourNode PositionalOpenPlayTree;

		/// <summary>
		/// Node declared ahead of its Children array. Declaration order of fields has no effect on
		/// how they are read or written by name.
		/// </summary>
		private BehaviourNode OffTheBallTree;

		private BehaviourNode[] OffTheBallTreeChildren;

		private BehaviourNode OffTheBallRunToEndZone;

		private BehaviourNode LeaveOffTheBall;

		private BehaviourNode ForceTackleToEnd;

		private BehaviourNode PostRuck;

		private BehaviourNode StandUp;

		private BehaviourNode[] RunTreeChildren;

		private BehaviourNode RunTree;

		private BehaviourNode[] BasicRunTreeChildren;

		private BehaviourNode BasicRunTree;

		private BehaviourNode[] KickoffTreeChildren;

		private BehaviourNode KickoffTree;

		private BehaviourNode[] ConversionKickTreeChildren;

		private BehaviourNode ConversionKickTree;

		private BehaviourNode FormRuck;

		private BehaviourNode JoinRuck;

		private BehaviourNode[] TacklingTreeChildren;

		private BehaviourNode TacklingTree;

		private BehaviourNode[] BeingTackledTreeChildren;

		private BehaviourNode BeingTackledTree;

		private BehaviourNode[] PostTryTreeChildren;

		private BehaviourNode PostTryTree;

		private BehaviourNode MoveToPostGoalKickPosition;

		private BehaviourNode BallOutOfBounds;

		private BehaviourNode InjuredLeavePassline;

		private BehaviourNode InjuredLeaveSupportLine;

		private BehaviourNode InjuredLeaveChasers;

		private BehaviourNode InjuredLeaveDefensiveWall;

		private BehaviourNode InjuredLeaveGuards;

		private BehaviourNode InjuredDoNothing;

		/// <summary>
		/// Node declared before InjuredTreeChildren, like OffTheBallTree above. The pair is linked
		/// by name alone.
		/// </summary>
		private BehaviourNode InjuredTree;

		private BehaviourNode[] InjuredTreeChildren;

		/// <summary>
		/// RootChildren and Root follow the same array-and-node naming as the other pairs, and like
		/// them start as null.
		/// </summary>
		private BehaviourNode[] RootChildren;

		private BehaviourNode Root;

		/// <summary>
		/// Choices and weights are two independent arrays, one of BehaviourNode and one of float.
		/// Nothing here fixes their lengths. Code that reads them side by side by index needs both
		/// assigned with equal lengths, or an index past the shorter one throws
		/// IndexOutOfRangeException.
		/// </summary>
		private BehaviourNode[] SpecialMoveChoices;

		/// <summary>
		/// float[] rather than a single float, so each entry is its own value. Like every array
		/// field here, it is null until an array is assigned.
		/// </summary>
		private float[] SpecialMoveWeights;

		private BehaviourNode MoveToCelebrationPosition;

		private BehaviourNode Celebrate;

		private BehaviourNode[] CelebrationTreeChildren;

		private BehaviourNode CelebrationTree;

		private BehaviourNode JoinDefensiveWall;

		private BehaviourNode DefensiveWall;

		private BehaviourNode MarkUp;

		private BehaviourNode Guard;

		private BehaviourNode MakeTackle;

		private BehaviourNode MakeTackleOnDelayedTarget;

		private BehaviourNode DiveTackle;

		private BehaviourNode DesperationDiveTackle;

		private BehaviourNode JoinChasers;

		private BehaviourNode LeaveChasers;

		private BehaviourNode[] ChaseBallCarrierChildren;

		private BehaviourNode ChaseBallCarrier;

		private BehaviourNode ChaseBallCarrierImmediate;

		private BehaviourNode ChaseBallCarrierDelayed;

		private BehaviourNode GetOnside;

		private BehaviourNode InterceptPass;

		private BehaviourNode[] OpenPlayTreeInPassDefenseChildren;

		private BehaviourNode OpenPlayTreeInPassDefense;

		private BehaviourNode[] OpenPlayTreeDefenseChildren;

		private BehaviourNode OpenPlayTreeDefense;

		private BehaviourNode MoveToEndofGamePosition;

		private BehaviourNode[] EndOfGameTreeChildren;

		private BehaviourNode EndOfGameTree;

		private BehaviourNode MoveToEndofHalfPosition;

		private BehaviourNode[] EndOfHalfTreeChildren;

		private BehaviourNode EndOfHalfTree;

		private BehaviourNode FlyHalfInOpponentHalfDefault;

		private BehaviourNode FlyHalfInOwnHalfDefault;

		/// <summary>
		/// Long names like this one put every condition into the identifier. The array and the node
		/// differ only by the Children suffix, as with the shorter pairs.
		/// </summary>
		private BehaviourNode[] FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedMatchScoreCloseMediumHighChildren;

		private BehaviourNode FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedMatchScoreCloseMediumHigh;

		private BehaviourNode[] FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedMatchScoreTightChildren;

		private BehaviourNode FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedMatchScoreTight;

		private BehaviourNode[] FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedChildren;

		private BehaviourNode FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAdded;

		private BehaviourNode[] FlyHalfInOppHalfHighCreatePitchPosCentTimeEarlyMediumChildren;

		private BehaviourNode FlyHalfInOppHalfHighCreatePitchPosCentTimeEarlyMedium;

		private BehaviourNode[] FlyHalfInOppHalfHighCreatePitchPositionWideChildren;

		private BehaviourNode FlyHalfInOppHalfHighCreatePitchPositionWide;

		private BehaviourNode[] FlyHalfInOppHalfHighCreatePitchPositionCentralChildren;

		private BehaviourNode FlyHalfInOppHalfHighCreatePitchPositionCentral;

		private BehaviourNode[] FlyHalfInOppHalfLowCreatePitchPositionWideChildren;

		private BehaviourNode FlyHalfInOppHalfLowCreatePitchPositionWide;

		private BehaviourNode[] FlyHalfInOppHalfLowCreatePitchPosCentMatchScoreMedHighChildren;

		private BehaviourNode FlyHalfInOppHalfLowCreatePitchPosCentMatchScoreMedHigh;

		private BehaviourNode[] FlyHalfInOppHalfLowCreatePitchPosCentMatchScoreTightCloseChildren;

		private BehaviourNode FlyHalfInOppHalfLowCreatePitchPosCentMatchScoreTightClose;

		private BehaviourNode[] FlyHalfInOpp22LowCreatePitchPositionCentralChildren;

		private BehaviourNode FlyHalfInOpp22LowCreatePitchPositionCentral;

		private BehaviourNode[] FlyHalfInOppHalfLowCreatePitchPositionCentralChildren;

		private BehaviourNode FlyHalfInOppHalfLowCreatePitchPositionCentral;

		private BehaviourNode[] FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightTimeEarlyMediumChildren;

		private BehaviourNode FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightTimeEarlyMedium;

		private BehaviourNode[] FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightTimeLateAddedChildren;

		private BehaviourNode FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightTimeLateAdded;

		private BehaviourNode[] FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseTimeLateChildren;

		private BehaviourNode FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseTimeLate;

		private BehaviourNode[] FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseTimeEarlyMediumAddedChildren;

		private BehaviourNode FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseTimeEarlyMediumAdded;

		private BehaviourNode[] FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightChildren;

		private BehaviourNode FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTight;

		private BehaviourNode[] FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseChildren;

		private BehaviourNode FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreClose;

		private BehaviourNode[] FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreMedHighChildren;

		private BehaviourNode FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreMedHigh;

		private BehaviourNode[] FlyHalfInOppHalfMedCreatePitchPositionWideChildren;

		private BehaviourNode FlyHalfInOppHalfMedCreatePitchPositionWide;

		private BehaviourNode[] FlyHalfInOppHalfMedCreatePitchPositionCentralChildren;

		private BehaviourNode FlyHalfInOppHalfMedCreatePitchPositionCentral;

		/// <summary>
		/// The Default and Alternate nodes from here down are single references with no Children
		/// array of their own.
		/// </summary>
		private BehaviourNode FlyHalfInOppHalfHighCreativityDefault;

		private BehaviourNode FlyHalfInOpp22HighCreativityDefault;

		private BehaviourNode FlyHalfInOppHalfMediumCreativityAlternate;

		private BehaviourNode FlyHalfInOppHalfMediumCreativityDefault;

		private BehaviourNode FlyHalfInOpp22MediumCreativityAlternate;

		private BehaviourNode FlyHalfInOpp22MediumCreativityDefault;

		private BehaviourNode[] FlyHalfInOppHalfHighCreativityChildren;

		private BehaviourNode FlyHalfInOppHalfHighCreativity;

		private BehaviourNode[] FlyHalfInOppHalfLowCreativityChildren;

		private BehaviourNode FlyHalfInOppHalfLowCreativity;

		private BehaviourNode[] FlyHalfInOppHalfMediumCreativityChildren;

		private BehaviourNode FlyHalfInOppHalfMediumCreativity;

		private BehaviourNode[] FlyHalfInOwnHalfChildren;

		private BehaviourNode FlyHalfInOwnHalf;

		private BehaviourNode[] FlyHalfInOpponentHalfChildren;

		private BehaviourNode FlyHalfInOpponentHalf;

		private BehaviourNode[] FlyHalfInOwn22Children;

		private BehaviourNode FlyHalfInOwn22;

		private BehaviourNode[] FlyHalfInOwnEndZoneChildren;

		private BehaviourNode FlyHalfInOwnEndZone;

		private BehaviourNode[] FlyHalfTreeChildren;

		private BehaviourNode FlyHalfTree;

		private BehaviourNode FullbackInOwnHalfDefault;

		private BehaviourNode FullbackInOwn22Default;

		private BehaviourNode[] FullbackInOwnHalfChildren;

		private BehaviourNode FullbackInOwnHalf;

		private BehaviourNode[] FullbackInOwn22Children;

		private BehaviourNode FullbackInOwn22;

		private BehaviourNode[] FullbackInOwnEndZoneChildren;

		private BehaviourNode FullbackInOwnEndZone;

		private BehaviourNode[] FullbackOffenseChildren;

		private BehaviourNode FullbackOffense;

		private BehaviourNode FullbackOffenseOpp22;

		private BehaviourNode FullbackOffenseOpp22InPasline;

		private BehaviourNode FullbackOffenseOppHalf;

		private BehaviourNode FullbackOffenseOwn22;

		private BehaviourNode FullbackOffenseOwnHalf;

		private BehaviourNode[] FullbackDefenseChildren;

		private BehaviourNode FullbackDefense;

		private BehaviourNode[] FullbackLooseBallChildren;

		private BehaviourNode FullbackLooseBall;

		private BehaviourNode[] FullbackFormationDefenseChildren;

		private BehaviourNode FullbackFormationDefense;

		private BehaviourNode FullbackOffensiveGoalLineStand;

		private BehaviourNode[] FullbackDefensiveGoalLineStandChildren;

		private BehaviourNode FullbackDefensiveGoalLineStand;

		private BehaviourNode FullbackDefault;

		private BehaviourNode FullbackMaulDefense;

		private BehaviourNode FullbackAggressiveDefense;

		/// <summary>
		/// Spelled FullBackRetrieveBall with a capital B, unlike the Fullback fields around it.
		/// Identifiers are case-sensitive, so this is a separate name from any Fullback spelling.
		/// </summary>
		private BehaviourNode FullBackRetrieveBall;

		private BehaviourNode[] FullBackRetrieveBallChildren;

		private BehaviourNode[] FullbackTreeChildren;

		private BehaviourNode FullbackTree;

		private BehaviourNode Unfreeze;

		private BehaviourNode[] HumanQuickLineoutTreeChildren;

		private BehaviourNode HumanQuickLineoutTree;

		private BehaviourNode[] HumanTreeChildren;

		private BehaviourNode HumanTree;

		private BehaviourNode InsideCenterInOpponentHalfDefault;

		private BehaviourNode InsideCenterInOwnHalfDefault;

		private BehaviourNode InsideCenterInOpponent22Default;

		private BehaviourNode[] InsideCenterInOpponentHalfChildren;

		private BehaviourNode InsideCenterInOpponentHalf;

		private BehaviourNode[] InsideCenterInOwnHalfChildren;

		private BehaviourNode InsideCenterInOwnHalf;

		private BehaviourNode[] InsideCenterInOpponent22Children;

		private BehaviourNode InsideCenterInOpponent22;

		private BehaviourNode[] InsideCenterInOwn22Children;

		private BehaviourNode InsideCenterInOwn22;

		private BehaviourNode[] InsideCenterInOwnEndZoneChildren;

		private BehaviourNode InsideCenterInOwnEndZone;

		private BehaviourNode[] InsideCenterTreeChildren;

		private BehaviourNode InsideCenterTree;

		private BehaviourNode DropGoalKick;

		private BehaviourNode GrubberKick;

		private BehaviourNode KickDownFieldCorner;

		private BehaviourNode KickDownField;

		private BehaviourNode KickForTouch;

		private BehaviourNode DropOutKick;

		private BehaviourNode KickOff;

		private BehaviourNode ConversionKick;

		private BehaviourNode ConversionKickSetup;

		private BehaviourNode ChipKickToHumanPlayer;

		private BehaviourNode UpAndUnderKickToHumanPlayer;

		private BehaviourNode LineoutThrowBack;

		private BehaviourNode LineoutThrowMiddle;

		private BehaviourNode LineoutThrowFront;

		private BehaviourNode LineoutThrowMiddleOfPitchForwards;

		private BehaviourNode LineoutThrowInOpposition22Forwards;

		private BehaviourNode LineoutThrowMiddleOfPitchBacks;

		private BehaviourNode LineoutThrowInOpposition22Backs;

		private BehaviourNode LineoutThrowMiddleOfPitchBalanced;

		private BehaviourNode LineoutThrowInOpposition22Balanced;

		private BehaviourNode LineoutThrowInOwn22;

		/// <summary>
		/// Lineout throw array and node. The ten throw fields above are separate single references,
		/// not elements of this array.
		/// </summary>
		private BehaviourNode[] LineoutThrowTreeChildren;

		private BehaviourNode LineoutThrowTree;

		private BehaviourNode LineoutScrumHalfCatch;

		private BehaviourNode LineoutCatch;

		private BehaviourNode LineOutHumanThrow;

		private BehaviourNode MoveWithPasslineLineout;

		private BehaviourNode MoveWithSupportLineLineout;

		private BehaviourNode FullbackLineoutDefense;

		private BehaviourNode LineoutPassToScrumHalf;

		private BehaviourNode SetScrumHalfAsPasslineCentre;

		private BehaviourNode MoveToLineOutPosition;

		private BehaviourNode DropBall;

		private BehaviourNode WaitForMaul;

		private BehaviourNode MoveToBallPossession;

		private BehaviourNode TakeQuickLineoutToSelf;

		private BehaviourNode TakeQuickLineout;

		private BehaviourNode MoveToQuickLineoutPosition;

		private BehaviourNode[] QuickLineoutDefenseTreeChildren;

		private BehaviourNode QuickLineoutDefenseTree;

		private BehaviourNode[] QuickLineoutNonTakerTreeChildren;

		private BehaviourNode QuickLineoutNonTakerTree;

		private BehaviourNode[] QuickLineoutTakerTreeChildren;

		private BehaviourNode QuickLineoutTakerTree;

		private BehaviourNode[] LineoutHookerTreeChildren;

		private BehaviourNode LineoutHookerTree;

		private BehaviourNode[] LineoutNonHookerTreeChildren;

		private BehaviourNode LineoutNonHookerTree;

		private BehaviourNode[] QuickLineOutTreeChildren;

		private BehaviourNode QuickLineOutTree;

		private BehaviourNode[] LineOutTreeChildren;

		private BehaviourNode LineOutTree;

		private BehaviourNode WaitAtMaul;

		private BehaviourNode[] MaulTreeOffenseChildren;

		private BehaviourNode MaulTreeOffense;

		private BehaviourNode[] MaulTreeDefenseChildren;

		private BehaviourNode MaulTreeDefense;

		private BehaviourNode[] MaulAddPlayerChildren;

		private BehaviourNode MaulAddPlayer;

		private BehaviourNode MaulMoveToGate;

		private BehaviourNode EnterMaul;

		private BehaviourNode Mauling;

		private BehaviourNode[] MaulPlayChildren;

		private BehaviourNode MaulPlay;

		private BehaviourNode GroundBallFromMaul;

		private BehaviourNode MaulScrumHalfMoveToPosition;

		private BehaviourNode MaulScrumHalfMoveToBall;

		private BehaviourNode[] MaulPlayerTreeChildren;

		private BehaviourNode MaulPlayerTree;

		private BehaviourNode[] MaulFreePlayerChildren;

		private BehaviourNode MaulFreePlayer;

		private BehaviourNode MaulDefensiveScrumHalf;

		private BehaviourNode[] MaulScrumHalfChildren;

		private BehaviourNode MaulScrumHalf;

		private BehaviourNode MaulDefaultMaulerJoin;

		private BehaviourNode JoinMaul;

		private BehaviourNode PostMaul;

		private BehaviourNode OppScrumHalfRunLeaveMaulEarly;

		private BehaviourNode[] MaulTreeChildren;

		private BehaviourNode MaulTree;

		private BehaviourNode OutsideCenterInOwnHalfDefault;

		private BehaviourNode[] OutsideCenterInOpponentHalfChildren;

		private BehaviourNode OutsideCenterInOpponentHalf;

		private BehaviourNode[] OutsideCenterInOwnHalfChildren;

		private BehaviourNode OutsideCenterInOwnHalf;

		private BehaviourNode[] OutsideCenterInOpponent22Children;

		private BehaviourNode OutsideCenterInOpponent22;

		private BehaviourNode[] OutsideCenterInOwn22Children;

		private BehaviourNode OutsideCenterInOwn22;

		private BehaviourNode[] OutsideCenterInOwnEndZoneChildren;

		private BehaviourNode OutsideCenterInOwnEndZone;

		private BehaviourNode[] OutsideCenterTreeChildren;

		private BehaviourNode OutsideCenterTree;

		private BehaviourNode IntendedCatcher;

		private BehaviourNode[] IntendedCatcherChildren;

		private BehaviourNode CatcherPreCatch;

		private BehaviourNode[] CatcherPreCatchChildren;

		private BehaviourNode CatcherPreCatchDefault;

		private BehaviourNode CatcherStabilize;

		private BehaviourNode[] CatcherStabilizeChildren;

		private BehaviourNode CatcherStabilizeMovement;

		private BehaviourNode CatcherStabilizeMovementFollowBallCarrier;

		private BehaviourNode CatcherRunOntoBall;

		private BehaviourNode ScrumHalfActionCatcherRunOntoBall;

		private BehaviourNode NonCatcherFollowCatcherRunningOntoBall;

		private BehaviourNode OffloadCatcherRunOntoBall;

		private BehaviourNode CatcherWaitForBall;

		private BehaviourNode CatcherMoveToCatch;

		private BehaviourNode[] MoveToReceiveKickChildren;

		private BehaviourNode MoveToReceiveKick;

		private BehaviourNode MoveForScissor;

		private BehaviourNode MoveToCatchPosition;

		private BehaviourNode CatchHighBall;

		private BehaviourNode BreakOffMoveToCatch;

		private BehaviourNode MakeCatch;

		/// <summary>
		/// PassTree has no Children array beside it, unlike many tree fields around it. The six
		/// pass fields that follow are separate single nodes.
		/// </summary>
		private BehaviourNode PassTree;

		private BehaviourNode PostPassWaitForAnim;

		private BehaviourNode PassLeftShort;

		private BehaviourNode PassLeftMiss;

		private BehaviourNode PassLeftDoubleMiss;

		private BehaviourNode PassRightShort;

		private BehaviourNode PassRightMiss;

		private BehaviourNode PassRightDoubleMiss;

		private BehaviourNode JoinPasslineIdealDeferred;

		private BehaviourNode JoinPasslineClosestDeferred;

		private BehaviourNode JoinPasslineIdeal;

		private BehaviourNode JoinPasslineClosest;

		private BehaviourNode JoinPasslineClosestFullback;

		private BehaviourNode JoinSupportLine;

		private BehaviourNode[] JoinOffensiveLineChildren;

		private BehaviourNode JoinOffensiveLine;

		private BehaviourNode LeavePassline;

		private BehaviourNode MoveWithPassline;

		private BehaviourNode MoveWithPasslinePostLineout;

		private BehaviourNode MoveWithSupportLine;

		private BehaviourNode PenaltyKickForGoalDefenseFullbackCatch;

		private BehaviourNode PenaltyKickForGoalDefenseFullbackMoveToCatch;

		private BehaviourNode PenaltyKickForGoalSetup;

		private BehaviourNode PenaltyKickForGoal;

		private BehaviourNode PenaltyPunt;

		private BehaviourNode PenaltyTapKick;

		private BehaviourNode QuickPenaltyPickUp;

		private BehaviourNode QuickPenaltyMoveToBall;

		private BehaviourNode QuickPenaltyMoveToPosition;

		private BehaviourNode ExecuteQuickPenalty;

		private BehaviourNode[] QuickPenaltyTreeChildren;

		private BehaviourNode QuickPenaltyTree;

		private BehaviourNode[] InfringementTreeChildren;

		private BehaviourNode InfringementTree;

		private BehaviourNode[] InfringementNonPossessionTreeChildren;

		private BehaviourNode InfringementNonPossessionTree;

		private BehaviourNode WaitAtRuck;

		private BehaviourNode RuckLeave;

		private BehaviourNode[] RuckTreeOffenseChildren;

		private BehaviourNode RuckTreeOffense;

		private BehaviourNode[] RuckTreeDefenseChildren;

		private BehaviourNode RuckTreeDefense;

		private BehaviourNode RuckMoveToGate;

		private BehaviourNode EnterTheRuck;

		private BehaviourNode[] RuckAddPlayerChildren;

		private BehaviourNode RuckAddPlayer;

		private BehaviourNode RuckPreventSteal;

		private BehaviourNode RuckReleaseBall;

		private BehaviourNode RuckPlayerHuman;

		private BehaviourNode[] RuckPlayChildren;

		private BehaviourNode RuckPlay;

		private BehaviourNode RuckScrumHalfMoveToPreSecurePosition;

		private BehaviourNode RuckScrumHalfMoveToPostSecurePosition;

		private BehaviourNode[] RuckPlayerTreeChildren;

		private BehaviourNode RuckPlayerTree;

		private BehaviourNode[] RuckFreePlayerChildren;

		private BehaviourNode RuckFreePlayer;

		private BehaviourNode[] RuckScrumHalfChildren;

		private BehaviourNode RuckScrumHalf;

		private BehaviourNode[] RuckTreeChildren;

		/// <summary>
		/// Ruck tree node, paired by name with the RuckTreeChildren array above it.
		/// </summary>
		private BehaviourNode RuckTree;

		private BehaviourNode Scrumming;

		private BehaviourNode[] ScrumOffenseChildren;

		private BehaviourNode ScrumOffense;

		private BehaviourNode[] ScrumDefenseChildren;

		private BehaviourNode ScrumDefense;

		private BehaviourNode[] ScrumWaitChildren;

		private BehaviourNode ScrumWait;

		private BehaviourNode PrepareToFeed;

		private BehaviourNode ScrumFeedBall;

		private BehaviourNode ScrumMoveToPosition;

		private BehaviourNode ScrumMoveToBall;

		private BehaviourNode ScrumSH;

		private BehaviourNode[] ScrumN8Children;

		private BehaviourNode ScrumN8;

		private BehaviourNode NumberEightRun;

		private BehaviourNode NumberEightRunHuman;

		private BehaviourNode[] ScrumTreeChildren;

		/// <summary>
		/// Scrum tree node, paired by name with ScrumTreeChildren above it. Like every node here,
		/// it is null until assigned.
		/// </summary>
		private BehaviourNode ScrumTree;

		private BehaviourNode ScrumhalfMakeCatch;

		private BehaviourNode OppNumber8RunLeaveScrumEarly;

		private BehaviourNode PostScrum;

		private BehaviourNode ScrumHalfPerformRuckAction;

		private BehaviourNode ScrumHalfPerformMaulAction;

		private BehaviourNode ScrumHalfPerformScrumAction;

		private BehaviourNode[] ScrumHalfPerformRuckActionHumanChildren;

		private BehaviourNode ScrumHalfPerformRuckActionHuman;

		private BehaviourNode[] ScrumHalfPerformMaulActionHumanChildren;

		private BehaviourNode ScrumHalfPerformMaulActionHuman;

		private BehaviourNode[] ScrumHalfPerformScrumActionHumanChildren;

		private BehaviourNode ScrumHalfPerformScrumActionHuman;

		private BehaviourNode ScrumHalfPickUpBallHuman;

		private BehaviourNode ScrumHalfPickUpBallAndPassHuman;

		private BehaviourNode ScrumHalfPickUpBallAndRunHuman;

		private BehaviourNode ScrumHalfPickUpBallAndKickHuman;

		private BehaviourNode ScrumHalfHangBackAction;

		private BehaviourNode ScrumHalfOpenPlayAction;

		private BehaviourNode ScrumHalfPassToFlyHalfAction;

		private BehaviourNode ScrumHalfPostLineoutSelector;

		private BehaviourNode ScrumHalfPostLineoutPass;

		private BehaviourNode WingInRestOfFieldDefault;

		private BehaviourNode WingInOpponent22Default;

		private BehaviourNode[] WingRestOfFieldChildren;

		private BehaviourNode WingRestOfField;

		private BehaviourNode[] WingInOpponent22Children;

		private BehaviourNode WingInOpponent22;

		private BehaviourNode[] WingInOwnEndZoneChildren;

		private BehaviourNode WingInOwnEndZone;

		private BehaviourNode[] WingTreeChildren;

		/// <summary>
		/// Last field in this declaration. Adding a field after it does not change how the existing
		/// fields are accessed by name.
		/// </summary>
		private BehaviourNode WingTree;
	}
}
