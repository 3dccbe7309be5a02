/*
 * Drives one rugby player in the scene. Initialize builds the player's logic objects (movement,
 * tackling, kicking, ruck, maul and others) and caches bone transforms, Start starts several of
 * them, and AddPlayerUpdate registers PlayerUpdate and PlayerLateUpdate with the frame update
 * manager. Each gameplay frame the player searches for a behaviour, advances a stack of coroutine
 * actions, moves, measures its real speed from recent positions and fires footstep events.
 * OnAnimatorMove hands root motion to whichever logic object owns the current PlayerState.
 * Position, rotation and facing are cached in fields and written through to the transform. Methods
 * named …Event only set flags that the running coroutines poll.
 */
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.Menu;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// Initialize reads this Animator with GetComponent and wraps it in a PlayerAnimator, so the
	/// component must be on the same object.
	/// </summary>
	[RequireComponent(typeof(Animator))]
	public class Player : MonoBehaviour, IRecordable
	{
		/// <summary>
		/// Mode held by playerStateMachine. OnAnimatorMove and UpdateMovement switch on it to pick
		/// the logic object that moves the body. Leaving PickupBall, PickupBallStanding or
		/// RuckPlayer runs clean-up in OnPlayerStateChanged.
		/// </summary>
		public enum PlayerState
		{
			Free,
			RuckPlayer,
			MaulPlayer,
			ScrumPlayer,
			LineoutPlayer,
			PickupBall,
			PickupBallStanding,
			Injured,
			Tackle,
			SpecialMove,
			PostLineoutScrumHalf,
			DivingOnBall
		}

		/// <summary>
		/// Total equals the number of entries before it (2), which is also the length Initialize
		/// gives PlayerParticles.
		/// </summary>
		public enum PlayerParticleTypes
		{
			Breath,
			Steam,
			Total
		}

		public enum PlayerInjuryTypes
		{
			None,
			Temporary,
			Permanent
		}

		/// <summary>
		/// One slot of the ten-entry ring buffer that PlayerUpdate walks to compute
		/// ActualAverageSpeed and ActualAverageVelocityVector.
		/// </summary>
		protected struct PositionHistory
		{
			public Vector3 Position;

			public float DeltaTime;
		}

		public const float DefaultYPos = 0f;

		/// <summary>
		/// LOD index ranges for each quality setting, read by GetFirstLOD and GetLastLOD. Medium
		/// and low both give the range 4 to 4, a single level. For a single level, ComputeLodLayout
		/// only hides ShadowModel and builds no LODGroup.
		/// </summary>
		private const int FirstLODHigh = 0;

		private const int LastLODHigh = 4;

		private const int FirstLODMedium = 4;

		private const int LastLODMedium = 4;

		private const int FirstLODLow = 4;

		private const int LastLODLow = 4;

		/// <summary>
		/// Screen-relative transition height of the first LOD entry, picked by GetFirstLODBias. In
		/// the optimized-mesh layout each later middle entry halves it.
		/// </summary>
		private const float FirstLODBiasHighest = 0.29f;

		private const float FirstLODBiasHigh = 0.99f;

		/// <summary>
		/// Initial capacity of the action stack only. The Stack grows if more nested actions are
		/// pushed.
		/// </summary>
		private const int DefaultActionStackSize = 10;

		public const float BallInAirHeight = 2.5f;

		/// <summary>
		/// A carry must be longer than this, counted from the moment the ball was gained, to count
		/// as a run and fire LineBreak in OnPlayerMoved.
		/// </summary>
		private const int DISTANCE_CONSIDERED_RUN = 5;

		/// <summary>
		/// Height handed to the catch database when LineoutCatchPassEvent picks the scrum-half's
		/// catch.
		/// </summary>
		private const float ScrumHalfLineoutCatchHeight = 1.5f;

		/// <summary>
		/// Copied from position, forward speed and move vector every update by
		/// UpdateObstructionDetails, and exposed through ObstructionDetails.
		/// </summary>
		private Obstruction obstructionDetails;

		[SerializeField]
		private Team team;

		public PlayerGameStats GameStats;

		private Ball ball;

		private float targetFacingDirectionRadians;

		private bool updatePaused;

		/// <summary>
		/// Cycles 0 to 3 at the end of each PlayerUpdate. ShouldDoBehaviourSearch uses it to give
		/// each team/role group its own frame for routine behaviour searches.
		/// </summary>
		private int updateCount;

		/// <summary>
		/// Set at the top of PlayerUpdate, before the pause check, so DeltaTime always holds the
		/// latest frame delta even while updates are skipped.
		/// </summary>
		private float deltaTime;

		private CharacterController characterController;

		private PlayerAnimator playerAnimator;

		/// <summary>
		/// Stack of coroutine actions. Only the top one is stepped, and its parent resumes once it
		/// finishes (see UpdateActions).
		/// </summary>
		private Stack<PlayerAction> actions;

		private const int NumPositionHistory = 10;

		private float shortTermTargetFacingDirectionRadians;

		private float indicatorToggleTimer;

		/// <summary>
		/// localPosition, localRotation and localForward cache the transform, so the getters avoid
		/// touching the Transform. Every setter here writes the cache and the transform together.
		/// </summary>
		private Vector3 localPosition;

		private Quaternion localRotation;

		private Vector3 localForward;

		private bool shouldJoinRuck;

		private bool shouldJoinMaul;

		/// <summary>
		/// Index of the next positionHistory slot to write. Right after a write it points at the
		/// oldest entry.
		/// </summary>
		private int positionHistoryIndex;

		public PlayerParticle[] PlayerParticles;

		/// <summary>
		/// Previous-frame foot heights and vertical deltas, used by UpdateVisuals to spot the frame
		/// when a foot stops descending.
		/// </summary>
		private float lastRightPosY;

		private float lastLeftPosY;

		private float lastRightVelocityY;

		private float lastLeftVelocityY;

		/// <summary>
		/// HasBall as it was at the end of the previous OnPlayerMoved. Comparing it with HasBall
		/// detects gaining or losing the ball.
		/// </summary>
		private bool lastBallState;

		/// <summary>
		/// Distance covered and forward ground gained in the current carry. Both are reset to zero
		/// when the ball is gained.
		/// </summary>
		private float lastDistanceWithBall;

		private float lastDistanceWithBallGained;

		/// <summary>
		/// Smallest z in the attacking direction reached during the current carry. It starts at the
		/// z where the ball was gained.
		/// </summary>
		private float farthestBackZWithBall;

		/// <summary>
		/// Set to the chest bone in Initialize. ShadowPosition reads it lazily.
		/// </summary>
		public Transform ShadowTransform;

		public Transform RightHand;

		public Transform LeftHand;

		public Transform RightFoot;

		public Transform LeftFoot;

		public Transform Head;

		private StateMachine<PlayerState> playerStateMachine;

		/// <summary>
		/// Set by every cached-transform setter. It tells ShadowPosition to re-read the chest bone
		/// on its next call.
		/// </summary>
		private bool shadowDirty = true;

		private Vector3 shadowPosition = Vector3.zero;

		private Player.PositionHistory[] positionHistory = new Player.PositionHistory[NumPositionHistory];

		/// <summary>
		/// Starts true. OnShouldReleaseBall clears it after forcing one release, and
		/// PassRequestedByPlayer sets it again.
		/// </summary>
		private bool listenForShouldReleaseBall = true;

		/// <summary>
		/// One event object reused for every footstep, so UpdateVisuals allocates nothing per step.
		/// </summary>
		private PlayerFootstep footEventData = new PlayerFootstep();

		/// <summary>
		/// Scales per-frame health loss by match length. Reinitialize sets it.
		/// </summary>
		private float healthTimeMultiplier = 1f;

		public Obstruction ObstructionDetails
		{
			get
			{
				return obstructionDetails;
			}
		}

		public float DeltaTime
		{
			get
			{
				return deltaTime;
			}
		}

		public CharacterController CharacterController
		{
			get
			{
				return characterController;
			}
			set
			{
				characterController = value;
			}
		}

		public PlayerAnimator Animator
		{
			get
			{
				return playerAnimator;
			}
			set
			{
				playerAnimator = value;
			}
		}

		public bool KickLooseBall { get; set; }

		/// <summary>
		/// False while the movement manager forbids movement or during either pickup state.
		/// </summary>
		public bool CanMove
		{
			get
			{
				return MovementLogic.MovementManager.CanMove && State != PlayerState.PickupBall && State != PlayerState.PickupBallStanding;
			}
		}

		/// <summary>
		/// Stricter than CanMove: the player must also be in Free state, uninjured, on the field
		/// and not in a tackle. IsClosestAvailableOnTeamToTarget filters teammates on this.
		/// </summary>
		public bool IsAvailable
		{
			get
			{
				return CanMove && !IsInjured && !IsRemovedFromField && State == PlayerState.Free && !TackleLogic.IsBeingTackled && !TackleLogic.IsTackling;
			}
		}

		public bool IsInValidChaseTargetState
		{
			get
			{
				return State == PlayerState.SpecialMove || State == PlayerState.Free;
			}
		}

		/// <summary>
		/// Diving for a try, being late in a run or doing a special move keeps a player chaseable
		/// even when CanMove is false.
		/// </summary>
		public bool IsInValidChaseTargetMovementState
		{
			get
			{
				return CanMove || IsLateInRun || State == PlayerState.SpecialMove || Animator.IsInDivingTryState();
			}
		}

		public bool IsValidChaseTarget
		{
			get
			{
				return IsInValidChaseTargetMovementState && !IsInjured && !IsSuspended && IsInValidChaseTargetState && !TackleLogic.IsBeingTackled && !TackleLogic.IsTackling;
			}
		}

		/// <summary>
		/// Reference comparison with the team's current scissor player, which CallForScissor sets.
		/// </summary>
		public bool IsPerformingScissor
		{
			get
			{
				return object.ReferenceEquals(Team.ScissorPlayer, this);
			}
		}

		public bool UnrestrictedFreeMovement { get; set; }

		public PassCatchLogic PassCatchLogic { get; set; }

		public MovementLogic MovementLogic { get; set; }

		public BehaviourLogic BehaviourLogic { get; set; }

		public TackleLogic TackleLogic { get; set; }

		public KickLogic KickLogic { get; set; }

		public DefensiveLogic DefensiveLogic { get; set; }

		public FullbackLogic FullbackLogic { get; set; }

		public LineoutLogic LineoutLogic { get; set; }

		public RuckLogic RuckLogic { get; set; }

		public MaulLogic MaulLogic { get; set; }

		public ScrumLogic ScrumLogic { get; set; }

		public FlyHalfLogic FlyHalfLogic { get; set; }

		public PasslineLogic PasslineLogic { get; set; }

		public RunLogic RunLogic { get; set; }

		public ScrumHalfLogic ScrumHalfLogic { get; set; }

		public PickupLogic PickupLogic { get; set; }

		public IdleLogic IdleLogic { get; set; }

		public CelebrationLogic CelebrationLogic { get; set; }

		public EndOfHalfLogic EndOfHalfLogic { get; set; }

		public SpecialMoveLogic SpecialMoveLogic { get; set; }

		public HumanLogic HumanLogic { get; set; }

		public int PlayerId { get; set; }

		/// <summary>
		/// Compared by AreSame to decide identity. PlayerId is only used for events and stats.
		/// </summary>
		public int UniqueId { get; private set; }

		public int SpawnTime { get; private set; }

		public int JerseyNumber { get; set; }

		public Team Team
		{
			get
			{
				return team;
			}
			set
			{
				team = value;
			}
		}

		public Referee Referee
		{
			get
			{
				return RugbyGame.GetInstance().Referee;
			}
		}

		public Ball Ball
		{
			get
			{
				return ball;
			}
		}

		public Stack<PlayerAction> Actions
		{
			get
			{
				return actions;
			}
		}

		/// <summary>
		/// Queued action that UpdateActions pushes once the stack empties. SetNextAction sets it
		/// and ClearActions drops it.
		/// </summary>
		public PlayerAction NextAction { get; private set; }

		public float FacingDirectionRadians
		{
			get
			{
				// Converts the cached rotation's yaw from degrees to radians. For example, 90°
				// gives about 1.5708.
				return 0.0174532924f * Rotation.eulerAngles.y;
			}
			set
			{
				// The angle is normalized first and turned into a unit vector. The Forward setter
				// then rebuilds the rotation, so facing is stored only as a direction.
				Forward = Util.GetUnitVectorAtAngle(Util.NormalizeAngleRadians(value));
			}
		}

		public float FacingDirectionDegrees
		{
			get
			{
				return Rotation.eulerAngles.y;
			}
			set
			{
				Forward = Util.GetUnitVectorAtAngle(Util.NormalizeAngleRadians(0.0174532924f * value));
			}
		}

		public float TargetFacingDirectionRadians
		{
			get
			{
				return targetFacingDirectionRadians;
			}
			set
			{
				// Stored normalized, unlike ShortTermTargetFacingDirectionRadians. UpdateMovement
				// normalizes the difference between the short-term target and the current facing
				// instead.
				targetFacingDirectionRadians = Util.NormalizeAngleRadians(value);
			}
		}

		public float ShortTermTargetFacingDirectionRadians
		{
			get
			{
				return shortTermTargetFacingDirectionRadians;
			}
			set
			{
				shortTermTargetFacingDirectionRadians = value;
			}
		}

		public Vector3 MoveVector
		{
			get
			{
				return MovementLogic.MoveVector;
			}
			set
			{
				MovementLogic.MoveVector = value;
			}
		}

		public Vector3 RightHandTarget { get; set; }

		public float RightHandWeight { get; set; }

		public Vector3 LeftFootPosition { get; set; }

		public Vector3 RightFootPosition { get; set; }

		public int TargetGoalDirection { get; set; }

		public string Name { get; set; }

		public Vector3 AnimatorVelocity
		{
			get
			{
				// Projects the animator's total speed onto world x and z along the facing. With
				// speed 4 and Forward (0.6, 0, 0.8), the result is (2.4, 0, 3.2).
				float totalSpeed = MovementLogic.AnimatorTotalSpeed;
				return new Vector3(totalSpeed * Vector3.Dot(Forward, Vector3.right), 0f, totalSpeed * Vector3.Dot(Forward, Vector3.forward));
			}
		}

		public bool HasBall
		{
			get
			{
				// Every player shares the Referee's ball. Possession is a reference check against
				// its HoldingPlayer.
				if (object.ReferenceEquals(ball, null))
				{
					return false;
				}
				return object.ReferenceEquals(ball.HoldingPlayer, this);
			}
			private set
			{
			}
		}

		public float TunableXOffset { get; set; }

		public float TunableZOffset { get; set; }

		public bool TunableOffsetValid { get; set; }

		public bool IsLyingDown
		{
			get
			{
				// Lying down is read from the animator being in its get-up state, not from
				// PlayerState.
				return Animator.IsInGetUpState();
			}
		}

		public bool IsJumping
		{
			get
			{
				return IsInAnimState(PlayerAnimator.LineoutJump);
			}
		}

		public bool IsDivingForTry { get; private set; }

		public bool InterruptingForTry { get; private set; }

		public bool IsOffside { get; set; }

		public bool IsOffside10mRule
		{
			get
			{
				// True only for an offside player when the ten-metre law is on and the player is
				// beyond its line in the attacking direction. Multiplying both sides by
				// TargetGoalDirection lets one comparison serve both ends.
				if (IsOffside && Referee.RulesManager.OffsideHelper.UseTenMeterLaw && Position.z * TargetGoalDirection > Referee.RulesManager.OffsideHelper.TenMeterLawLine * TargetGoalDirection)
				{
					return true;
				}
				return false;
			}
		}

		public bool IsSidelined { get; set; }

		public bool IsSuspended { get; set; }

		public bool IsSubstitutedOut { get; set; }

		public bool IsRemovedFromField
		{
			get
			{
				return IsSidelined || IsSuspended || IsSubstitutedOut;
			}
		}

		public CardManager.CardType CardType { get; set; }

		public double CardTime { get; set; }

		public bool IsInjured { get; set; }

		public PlayerInjuryTypes InjuryType { get; set; }

		public bool IsLeavingOffTheBall { get; set; }

		public Vector3 ShadowPosition
		{
			get
			{
				// Reads the chest bone only when a setter has marked the cache dirty. Repeated
				// calls in a frame then reuse the stored value.
				if (shadowDirty && !object.ReferenceEquals(ShadowTransform, null))
				{
					shadowPosition = ShadowTransform.position;
					shadowDirty = false;
				}
				return shadowPosition;
			}
		}

		public Vector3 Position
		{
			get
			{
				return localPosition;
			}
			set
			{
				// Writing the cache and the transform together keeps the Position getter equal to
				// transform.localPosition.
				shadowDirty = true;
				localPosition = value;
				base.transform.localPosition = localPosition;
			}
		}

		public Quaternion Rotation
		{
			get
			{
				return localRotation;
			}
			set
			{
				shadowDirty = true;
				localRotation = value;
				localForward = localRotation * Vector3.forward;
				base.transform.localRotation = localRotation;
			}
		}

		public Vector3 Forward
		{
			get
			{
				return localForward;
			}
			set
			{
				shadowDirty = true;
				// Only the direction is stored: the input is normalized and the rotation is
				// rebuilt from it with LookRotation.
				localForward = value.normalized;
				localRotation = Quaternion.LookRotation(localForward);
				base.transform.localRotation = localRotation;
			}
		}

		/// <summary>
		/// Call this after anything moves the transform directly, such as root motion or physics.
		/// Otherwise Position, Rotation and Forward keep returning the old cached values.
		/// </summary>
		public void UpdateCacheForTransformChanges()
		{
			shadowDirty = true;
			localPosition = base.transform.localPosition;
			localRotation = base.transform.localRotation;
			localForward = localRotation * Vector3.forward;
		}

		public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
		{
			shadowDirty = true;
			localPosition = position;
			localRotation = rotation;
			localForward = localRotation * Vector3.forward;
			// Refreshes the whole cache and writes both values to the transform in one call.
			base.transform.SetLocalPositionRotation(localPosition, localRotation);
		}

		public void Translate(Vector3 displacement)
		{
			// transform.Translate works in the object's own space by default. Only the position
			// cache is refreshed afterwards.
			base.transform.Translate(displacement);
			localPosition = base.transform.localPosition;
		}

		public void SetPositionFacingImmediate(Vector3 newPosition, float newFacing)
		{
			SetPositionImmediate(newPosition);
			SetFacingImmediate(newFacing);
		}

		public void SetPositionImmediate(Vector3 newPosition)
		{
			Position = newPosition;
			// Also moves both movement targets to the new spot, so movement logic has no stale
			// target pulling the player back.
			if (MovementLogic != null)
			{
				MovementLogic.Target = newPosition;
				MovementLogic.ShortTermTarget = newPosition;
			}
		}

		public void SetFacingImmediate(float newFacing)
		{
			FacingDirectionRadians = newFacing;
			// Facing and both target facings are set together, so the turn logic sees no angle
			// left to turn.
			SetFacingAllTargets(newFacing);
		}

		public void SetFacingAllTargets(float newFacing)
		{
			TargetFacingDirectionRadians = newFacing;
			ShortTermTargetFacingDirectionRadians = newFacing;
		}

		public void SetFacingImmediateWithForward(Vector3 forwardDir)
		{
			Forward = forwardDir;
			// Reads the facing back from the rotation the Forward setter built, so all three
			// facings agree.
			float facing = FacingDirectionRadians;
			SetFacingAllTargets(facing);
		}

		public bool IsHuman
		{
			get
			{
				// Without a team or controller manager, the player counts as CPU-controlled.
				if (!object.ReferenceEquals(Team, null) && Team.TeamControllerManager != null)
				{
					return Team.TeamControllerManager.IsPlayerHumanControlled(this);
				}
				return false;
			}
		}

		public int Index { get; set; }

		public PlayerRole Role
		{
			get
			{
				// Index 0 maps to the PlayerRole with value 1, and so on. CurrentRole starts as
				// this value in Start and ResetPlayer.
				return (PlayerRole)(Index + 1);
			}
		}

		public PlayerRole CurrentRole { get; set; }

		public bool BallTouchedDown { get; set; }

		public bool PreventPickUps { get; set; }

		public bool BallReleased { get; set; }

		public bool ShouldReleaseBall { get; set; }

		public bool ShouldHoldBall { get; set; }

		public bool IsLateInRun { get; set; }

		public bool ShouldLeavePassLine { get; set; }

		public bool ShouldJoinRuck
		{
			get
			{
				return shouldJoinRuck;
			}
			set
			{
				shouldJoinRuck = value;
			}
		}

		public bool ShouldJoinMaul
		{
			get
			{
				return shouldJoinMaul;
			}
			set
			{
				shouldJoinMaul = value;
			}
		}

		public Vector3 LockedPositionForKickoff { get; set; }

		public bool ListenForShouldReleaseBall
		{
			get
			{
				return listenForShouldReleaseBall;
			}
			set
			{
				listenForShouldReleaseBall = value;
			}
		}

		public float ActualAverageSpeed { get; private set; }

		public Vector3 ActualAverageVelocityVector { get; private set; }

		public bool JoinCoreMauler { get; set; }

		public PlayerAttributes Attributes { get; private set; }

		public static bool AreSame(Player one, Player two)
		{
			// Identity is by UniqueId. A null argument always gives false.
			if (object.ReferenceEquals(one, null) || object.ReferenceEquals(two, null))
			{
				return false;
			}
			if (one.UniqueId == two.UniqueId)
			{
				return true;
			}
			return false;
		}

		public static bool AreTeammates(Player one, Player two)
		{
			// Same team but not the same player.
			if (one.Team == two.Team && !Player.AreSame(one, two))
			{
				return true;
			}
			return false;
		}

		public static float GetFirstLODBias()
		{
			// A higher transition height makes the first LOD switch away sooner as the player gets
			// smaller on screen.
			if (GraphicsSettings.UseMaximumLODBias())
			{
				return FirstLODBiasHighest;
			}
			return FirstLODBiasHigh;
		}

		public static int GetFirstLOD()
		{
			// Low quality is checked before medium. If both settings report true, the low range
			// wins.
			if (GraphicsSettings.UseLowQualityPlayerModel())
			{
				return FirstLODLow;
			}
			if (GraphicsSettings.UseMediumQualityPlayerModel())
			{
				return FirstLODMedium;
			}
			return FirstLODHigh;
		}

		public static int GetLastLOD()
		{
			if (GraphicsSettings.UseLowQualityPlayerModel())
			{
				return LastLODLow;
			}
			if (GraphicsSettings.UseMediumQualityPlayerModel())
			{
				return LastLODMedium;
			}
			return LastLODHigh;
		}

		public float LastDistanceWithBallGained
		{
			get
			{
				return lastDistanceWithBallGained;
			}
		}

		public float FarthestBackZWithBall
		{
			get
			{
				return farthestBackZWithBall;
			}
		}

		public PlayerState State
		{
			get
			{
				return playerStateMachine.State;
			}
			set
			{
				playerStateMachine.State = value;
			}
		}

		/// <summary>
		/// Runs on every state change, subscribed in Start. It reacts only to the state being left.
		/// Leaving a pickup without the ball cross-fades back to movement and releases this
		/// player's pickup reservation on the ball, and in a quick lineout it also fires the close
		/// trigger. Leaving RuckPlayer clears the ruck freeze flag.
		/// </summary>
		private void OnPlayerStateChanged(PlayerState currentState, PlayerState newState)
		{
			switch (currentState)
			{
			case PlayerState.PickupBall:
			case PlayerState.PickupBallStanding:
				if (!HasBall)
				{
					Animator.CrossFadeAbsoluteTransition(PlayerAnimator.MovementState, PickupTunables.GetInstance().PickupTransitionOutTimeSeconds);
				}
				if (object.ReferenceEquals(Ball.WillBePickedUpByPlayer, this))
				{
					Ball.WillBePickedUpByPlayer = null;
				}
				if (Referee.State == Referee.GameState.QuickLineout)
				{
					Animator.SetTrigger(PlayerAnimator.CloseQuickLineout);
				}
				break;
			case PlayerState.RuckPlayer:
				RuckLogic.IsFrozenForRuck = false;
				break;
			}
		}

		/// <summary>
		/// Builds the LODGroup for the configured LOD range. With createGroup true it adds a new
		/// LODGroup, otherwise it reuses the existing one. With a single-level range it only hides
		/// ShadowModel and returns. Optimized meshes are found as children named with a
		/// _Lod&lt;n&gt; suffix. Other meshes are found through Util's deform and LOD roots.
		/// </summary>
		public void ComputeLodLayout(bool createGroup)
		{
			int lodCount = 0;
			int firstLOD = GetFirstLOD();
			int lastLOD = GetLastLOD();
			if (firstLOD == lastLOD)
			{
				Transform shadowModel = base.transform.FindChild("ShadowModel");
				if (shadowModel != null)
				{
					shadowModel.gameObject.SetActive(false);
				}
				return;
			}
			LOD[] lods = null;
			LODGroup lodGroup = null;
			if (createGroup)
			{
				lodGroup = base.gameObject.AddComponent<LODGroup>();
			}
			else
			{
				lodGroup = base.gameObject.GetComponent<LODGroup>();
			}
			if (GraphicsSettings.IsMeshOptimized())
			{
				// First pass counts LOD levels that have at least one matching child. Levels with
				// no child are skipped, so the array has no gaps.
				for (int i = firstLOD; i <= lastLOD; i++)
				{
					string suffix = "_Lod" + i;
					for (int j = 0; j < base.transform.childCount; j++)
					{
						Transform child = base.transform.GetChild(j);
						if (child.name.EndsWith(suffix))
						{
							lodCount++;
							break;
						}
					}
				}
				lods = new LOD[lodCount];
				int lodIndex = 0;
				for (int k = firstLOD; k <= lastLOD; k++)
				{
					int rendererCount = 0;
					string lodSuffix = "_Lod" + k;
					for (int l = 0; l < base.transform.childCount; l++)
					{
						Transform lodChild = base.transform.GetChild(l);
						if (lodChild.name.EndsWith(lodSuffix))
						{
							rendererCount++;
						}
					}
					if (rendererCount <= 0)
					{
						continue;
					}
					int rendererIndex = 0;
					Renderer[] renderers = new Renderer[rendererCount];
					for (int m = 0; m < base.transform.childCount; m++)
					{
						Transform rendererChild = base.transform.GetChild(m);
						if (rendererChild.name.EndsWith(lodSuffix))
						{
							renderers[rendererIndex] = rendererChild.GetComponent<Renderer>();
							rendererIndex++;
						}
					}
					// Entry 0 uses the bias, the last entry uses 0, and middle entries halve the
					// bias once per index. With four levels and bias 0.99 the heights are 0.99,
					// 0.495, 0.2475 and 0.
					float transitionHeight = 0f;
					float firstLODBias = Player.GetFirstLODBias();
					if (lodIndex == 0)
					{
						transitionHeight = firstLODBias;
					}
					else if (lodIndex >= lodCount - 1)
					{
						transitionHeight = 0f;
					}
					else
					{
						transitionHeight = firstLODBias;
						for (int n = 0; n < lodIndex; n++)
						{
							transitionHeight /= 2f;
						}
					}
					lods[lodIndex] = new LOD(transitionHeight, renderers);
					lodIndex++;
				}
				Transform optimizedShadowModel = base.transform.FindChild("ShadowModel");
				if (optimizedShadowModel != null)
				{
					optimizedShadowModel.gameObject.SetActive(false);
				}
			}
			else
			{
				Transform deformRoot = Util.GetDeformRoot(base.gameObject);
				if (deformRoot != null)
				{
					for (int lod = firstLOD; lod <= lastLOD; lod++)
					{
						Transform lodRoot = Util.GetLODRoot(deformRoot, lod);
						if (lodRoot != null)
						{
							lodCount++;
						}
					}
					lods = new LOD[lodCount];
					int index = 0;
					for (int lod2 = firstLOD; lod2 <= lastLOD; lod2++)
					{
						Transform lodRoot2 = Util.GetLODRoot(deformRoot, lod2);
						if (lodRoot2 != null)
						{
							Renderer[] lodRenderers = lodRoot2.GetComponentsInChildren<Renderer>();
							// Heights here are spread evenly from 1 downwards. With four LOD roots
							// the values are 0.75, 0.5, 0.25 and 0.
							lods[index] = new LOD(1f - (float)(index + 1) * (1f / (float)lodCount), lodRenderers);
							index++;
						}
					}
					Transform deformShadowModel = deformRoot.FindChild("ShadowModel");
					if (deformShadowModel != null)
					{
						deformShadowModel.gameObject.SetActive(false);
					}
				}
			}
			lodGroup.SetLODS(lods);
			lodGroup.RecalculateBounds();
		}

		/// <summary>
		/// Shadow model lookup goes through the deform root. When activating, it gives the skinned
		/// mesh fixed 6×6×6 local bounds around the origin and moves it to the shadow layer before
		/// enabling it.
		/// </summary>
		public void SetShadowModelActive(bool active)
		{
			Transform deformRoot = Util.GetDeformRoot(base.gameObject);
			if (deformRoot != null)
			{
				Transform transform = deformRoot.FindChild("ShadowModel");
				if (transform != null)
				{
					if (active)
					{
						SkinnedMeshRenderer component = transform.GetComponent<SkinnedMeshRenderer>();
						Vector3 center = new Vector3(0f, 0f, 0f);
						Vector3 size = new Vector3(6f, 6f, 6f);
						component.localBounds = new Bounds(center, size);
						Util.AddToShadowLayer(transform.gameObject);
					}
					transform.gameObject.SetActive(active);
				}
			}
		}

		/// <summary>
		/// Formats as "behaviour | state | role". It falls back to "None" and "UNKNOWN" before a
		/// behaviour or the state machine exists.
		/// </summary>
		public string GetLogData()
		{
			return ((BehaviourLogic.CurrentBehaviourNode != null) ? BehaviourLogic.CurrentBehaviourNode.Name : "None") + " | " + ((playerStateMachine != null) ? State.ToString() : "UNKNOWN") + " | " + CurrentRole;
		}

		/// <summary>
		/// One-time setup, which must run before Start because Start uses the objects created here.
		/// UniqueId and SpawnTime can only be set here. It also subscribes the pause, stoppage and
		/// release-ball handlers that OnDestroy removes.
		/// </summary>
		public void Initialize(Team playerTeam, int index, int uniqueId, int spawnTime)
		{
			Index = index;
			UniqueId = uniqueId;
			SpawnTime = spawnTime;
			Attributes = new PlayerAttributes(this);
			GameStats = new PlayerGameStats();
			playerStateMachine = new StateMachine<PlayerState>();
			localPosition = base.transform.localPosition;
			localRotation = base.transform.localRotation;
			localForward = base.transform.forward;
			team = playerTeam;
			ball = Referee.Ball;
			for (int i = 0; i < NumPositionHistory; i++)
			{
				positionHistory[i] = default(Player.PositionHistory);
			}
			ComputeLodLayout(true);
			// PassCatchLogic and ScrumHalfLogic must exist before the Reinitialize call below,
			// which writes to both.
			PassCatchLogic = new PassCatchLogic(this, RugbyGame.GetInstance().CatchAnimationDatabase);
			Animator animator = GetComponent<Animator>();
			// AlwaysAnimate keeps the animator updating when the player is off screen.
			// OnAnimatorMove and the bone positions read each frame depend on it.
			animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			ShadowTransform = animator.GetBoneTransform(HumanBodyBones.Chest);
			RightHand = animator.GetBoneTransform(HumanBodyBones.RightHand);
			LeftHand = animator.GetBoneTransform(HumanBodyBones.LeftHand);
			RightFoot = animator.GetBoneTransform(HumanBodyBones.RightFoot);
			LeftFoot = animator.GetBoneTransform(HumanBodyBones.LeftFoot);
			Head = animator.GetBoneTransform(HumanBodyBones.Head);
			playerAnimator = new PlayerAnimator(animator);
			MovementLogic = new MovementLogic(this, playerAnimator);
			BehaviourLogic = new BehaviourLogic(this);
			TackleLogic = new TackleLogic(this);
			KickLogic = new KickLogic(this);
			DefensiveLogic = new DefensiveLogic(this);
			FullbackLogic = new FullbackLogic(this);
			LineoutLogic = new LineoutLogic(this);
			RuckLogic = new RuckLogic(this);
			MaulLogic = new MaulLogic(this);
			ScrumLogic = new ScrumLogic(this);
			PasslineLogic = new PasslineLogic(this);
			RunLogic = new RunLogic(this);
			ScrumHalfLogic = new ScrumHalfLogic(this);
			FlyHalfLogic = new FlyHalfLogic(this);
			PickupLogic = new PickupLogic(this);
			IdleLogic = new IdleLogic(this);
			CelebrationLogic = new CelebrationLogic(this);
			EndOfHalfLogic = new EndOfHalfLogic(this);
			SpecialMoveLogic = new SpecialMoveLogic(this);
			HumanLogic = new HumanLogic(this);
			actions = new Stack<PlayerAction>(DefaultActionStackSize);
			NextAction = null;
			characterController = GetComponent<CharacterController>();
			obstructionDetails = new Obstruction();
			IsSuspended = false;
			CardType = CardManager.CardType.None;
			Reinitialize();
			PlayerParticles = new PlayerParticle[2];
			for (int j = 0; j < PlayerParticles.Length; j++)
			{
				PlayerParticles[j] = null;
			}
			GameEventManager.Instance.AddEventListener<GamePauseChange>(OnPauseChange);
			GameEventManager.Instance.AddEventListener<RefereeStoppage>(OnRefereeStoppage);
			GameEventManager.Instance.AddEventListener<ShouldReleaseBall>(OnShouldReleaseBall);
		}

		/// <summary>
		/// Clears injury, catching and pickup flags for a new match or half. healthTimeMultiplier
		/// becomes 5 divided by the half length in minutes. For example, a 10-minute half gives 0.5
		/// and a 5-minute half gives 1. Without game settings it is 1.
		/// </summary>
		public void Reinitialize()
		{
			IsInjured = false;
			InjuryType = PlayerInjuryTypes.None;
			ScrumHalfLogic.IsPerformingScrumHalfAction = false;
			PassCatchLogic.IsCatching = false;
			PassCatchLogic.IsIntercepting = false;
			ShouldLeavePassLine = false;
			PreventPickUps = false;
			if (GameManager.Exists() && GameManager.GetInstance().GetGameSettings() != null)
			{
				healthTimeMultiplier = 5f / Util.GetHalfTimeMinutes(GameManager.GetInstance().GetGameSettings().CurrentHalfLength);
			}
			else
			{
				healthTimeMultiplier = 1f;
			}
		}

		/// <summary>
		/// Marks the player as substituted out, which makes PlayerUpdate, the pause handler and the
		/// event handlers ignore it. It also detaches the human or CPU indicator from the player's
		/// transform.
		/// </summary>
		public void PrepareForSubstitution()
		{
			IsSubstitutedOut = true;
			if (IsHuman)
			{
				UserController controllerFromPlayer = Team.TeamControllerManager.GetControllerFromPlayer(this);
				if (controllerFromPlayer != null)
				{
					controllerFromPlayer.PlayerIndicator.SetParentTransform(null);
				}
			}
			else if (Team != null && Team.CpuIndicator != null)
			{
				Team.CpuIndicator.SetParentTransform(null);
			}
		}

		/// <summary>
		/// Unsubscribes events and frame updates, tears down each logic object and drops
		/// references. Event listeners are removed only if the GameEventManager still exists.
		/// </summary>
		private void OnDestroy()
		{
			if (GameEventManager.Exists())
			{
				GameEventManager.Instance.RemoveEventListener<GamePauseChange>(OnPauseChange);
				GameEventManager.Instance.RemoveEventListener<RefereeStoppage>(OnRefereeStoppage);
				GameEventManager.Instance.RemoveEventListener<ShouldReleaseBall>(OnShouldReleaseBall);
			}
			FrameUpdateManager.RemoveUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, PlayerUpdate);
			FrameUpdateManager.RemoveLateUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, PlayerLateUpdate);
			if (playerStateMachine != null)
			{
				playerStateMachine.ReleaseResources();
			}
			playerStateMachine = null;
			if (PassCatchLogic != null)
			{
				PassCatchLogic.OnDestroy();
			}
			PassCatchLogic = null;
			if (MovementLogic != null)
			{
				MovementLogic.OnDestroy();
			}
			MovementLogic = null;
			if (BehaviourLogic != null)
			{
				BehaviourLogic.OnDestroy();
			}
			BehaviourLogic = null;
			if (TackleLogic != null)
			{
				TackleLogic.OnDestroy();
			}
			TackleLogic = null;
			if (KickLogic != null)
			{
				KickLogic.OnDestroy();
			}
			KickLogic = null;
			if (DefensiveLogic != null)
			{
				DefensiveLogic.OnDestroy();
			}
			DefensiveLogic = null;
			if (FullbackLogic != null)
			{
				FullbackLogic.OnDestroy();
			}
			FullbackLogic = null;
			if (LineoutLogic != null)
			{
				LineoutLogic.OnDestroy();
			}
			LineoutLogic = null;
			if (RuckLogic != null)
			{
				RuckLogic.OnDestroy();
			}
			RuckLogic = null;
			if (MaulLogic != null)
			{
				MaulLogic.OnDestroy();
			}
			MaulLogic = null;
			if (ScrumLogic != null)
			{
				ScrumLogic.OnDestroy();
			}
			ScrumLogic = null;
			if (PasslineLogic != null)
			{
				PasslineLogic.OnDestroy();
			}
			PasslineLogic = null;
			if (RunLogic != null)
			{
				RunLogic.OnDestroy();
			}
			RunLogic = null;
			if (ScrumHalfLogic != null)
			{
				ScrumHalfLogic.OnDestroy();
			}
			ScrumHalfLogic = null;
			if (FlyHalfLogic != null)
			{
				FlyHalfLogic.OnDestroy();
			}
			FlyHalfLogic = null;
			if (PickupLogic != null)
			{
				PickupLogic.OnDestroy();
			}
			PickupLogic = null;
			if (IdleLogic != null)
			{
				IdleLogic.OnDestroy();
			}
			if (CelebrationLogic != null)
			{
				CelebrationLogic.OnDestroy();
			}
			if (EndOfHalfLogic != null)
			{
				EndOfHalfLogic.OnDestroy();
			}
			if (SpecialMoveLogic != null)
			{
				SpecialMoveLogic.OnDestroy();
				SpecialMoveLogic = null;
			}
			if (HumanLogic != null)
			{
				HumanLogic.OnDestroy();
				HumanLogic = null;
			}
			if (ReplayManager.Exists())
			{
				ReplayManager.Instance.DeregisterObjectForReplay(this);
			}
			if (PathFindingFactory.Exists())
			{
				PathFindingFactory.GetInstance().RemovePlayerObstacle(this);
			}
			actions = null;
			playerAnimator = null;
			obstructionDetails = null;
			footEventData = null;
			team = null;
			ball = null;
			GameStats = null;
			if (Attributes != null)
			{
				Attributes.ReleaseReferences();
			}
			Attributes = null;
			ShadowTransform = null;
			RightHand = null;
			LeftHand = null;
			RightFoot = null;
			LeftFoot = null;
			Head = null;
		}

		/// <summary>
		/// Setting Free before adding the state-change handler means this first assignment does not
		/// run OnPlayerStateChanged.
		/// </summary>
		private void Start()
		{
			PickupLogic.Start();
			State = PlayerState.Free;
			playerStateMachine.onStateChange += OnPlayerStateChanged;
			BehaviourLogic.Start();
			MovementLogic.Start();
			DefensiveLogic.Start();
			PasslineLogic.Start();
			CurrentRole = Role;
			if (ReplayManager.Exists())
			{
				ReplayManager.Instance.RegisterObjectForReplay(this);
			}
		}

		/// <summary>
		/// Player has no Unity Update. Nothing runs per frame until this is called, and OnDestroy
		/// removes the same two callbacks.
		/// </summary>
		public void AddPlayerUpdate()
		{
			FrameUpdateManager.AddUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, PlayerUpdate);
			FrameUpdateManager.AddLateUpdate(FrameUpdateManager.FrameUpdateGroup.GAMEPLAY_UPDATE, this, PlayerLateUpdate);
		}

		/// <summary>
		/// Pausing freezes the animator. Unpausing keeps it frozen if the player is frozen in an
		/// active ruck or is injured.
		/// </summary>
		public void OnPauseChange(GamePauseChange eventData)
		{
			if (IsSubstitutedOut)
			{
				return;
			}
			updatePaused = eventData.Paused;
			if (eventData.Paused)
			{
				Animator.Freeze();
			}
			else if (Referee.State != Referee.GameState.Ruck || !RuckLogic.IsFrozenForRuck)
			{
				if (!IsInjured)
				{
					Animator.Unfreeze();
				}
			}
		}

		/// <summary>
		/// With Conditional, calls to this method are compiled only when DEBUGBUILD is defined. It
		/// lists each reason IsAvailable is false.
		/// </summary>
		[Conditional("DEBUGBUILD")]
		public void LogWhyNotAvailable()
		{
			if (!IsAvailable)
			{
				StringBuilder stringBuilder = new StringBuilder(40);
				stringBuilder.Append("Not available because: ");
				if (!CanMove)
				{
					stringBuilder.Append("!CanMove, ");
				}
				if (IsInjured)
				{
					stringBuilder.Append("IsInjured, ");
				}
				if (IsSuspended)
				{
					stringBuilder.Append("IsSuspended, ");
				}
				if (IsRemovedFromField)
				{
					stringBuilder.Append("RemovedFromField, ");
				}
				if (State != PlayerState.Free)
				{
					stringBuilder.Append("State = " + State + ", ");
				}
				if (TackleLogic.IsTackling)
				{
					stringBuilder.Append("IsTackling, ");
				}
				if (TackleLogic.IsBeingTackled)
				{
					stringBuilder.Append("IsBeingTackled, ");
				}
			}
		}

		/// <summary>
		/// Updates stop during a game pause and while a replay is shown.
		/// </summary>
		private bool IsUpdatePaused()
		{
			if (IsAnimatorPaused() || ReplayManager.IsShowingReplaySafe())
			{
				return true;
			}
			return false;
		}

		private bool IsAnimatorPaused()
		{
			if (updatePaused)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// A search is forced when requested or when no behaviour is active. Otherwise each of four
		/// groups searches on its own value of updateCount: home roles before ScrumHalf on 0, home
		/// ScrumHalf and later on 1, away before on 2, away later on 3. Each player therefore
		/// searches every fourth frame.
		/// </summary>
		private bool ShouldDoBehaviourSearch()
		{
			if (BehaviourLogic.ForceBehaviourSearch)
			{
				return true;
			}
			if (BehaviourLogic.CurrentBehaviourNode == null)
			{
				return true;
			}
			if (team == Referee.HomeTeam && Role < PlayerRole.ScrumHalf && updateCount == 0)
			{
				return true;
			}
			if (team == Referee.HomeTeam && Role >= PlayerRole.ScrumHalf && updateCount == 1)
			{
				return true;
			}
			if (team == Referee.AwayTeam && Role < PlayerRole.ScrumHalf && updateCount == 2)
			{
				return true;
			}
			if (team == Referee.AwayTeam && Role >= PlayerRole.ScrumHalf && updateCount == 3)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Per-frame gameplay update. Paused, substituted-out and sidelined players skip
		/// everything, including the updateCount step. The order matters: behaviour search, human
		/// or AI movement, airball pickup, actions, movement, then speed history before tackling
		/// and visuals.
		/// </summary>
		private void PlayerUpdate(float delta)
		{
			deltaTime = delta;
			if (IsUpdatePaused())
			{
				return;
			}
			if (IsSubstitutedOut)
			{
				return;
			}
			if (IsSidelined)
			{
				return;
			}
			if (Ball.IsHeld)
			{
				PassCatchLogic.HasMadeInterceptionDecision = false;
			}
			// A player flagged to join a ruck drops out of it once no ruck or tackle is under way,
			// unless diving on the ball.
			if (ShouldJoinRuck && Referee.State != Referee.GameState.Ruck && !Referee.IsTackleOccuring() && State != PlayerState.DivingOnBall)
			{
				team.RuckTeam.RemovePlayerFromRuck(this);
			}
			if (Referee.State == Referee.GameState.Lineout)
			{
				LineoutLogic.Update(delta);
			}
			if (Referee.State == Referee.GameState.OpenPlay || Referee.State == Referee.GameState.Maul || Referee.State == Referee.GameState.Ruck || Referee.State == Referee.GameState.Scrum || Referee.State == Referee.GameState.QuickLineout || Referee.State == Referee.GameState.QuickPenalty)
			{
				UpdatePlayerHealth(PlayerAttributes.HealthModifyingEvent.Playing);
			}
			// The post-lineout scrum-half state ends once the player strays farther than the
			// tunable threshold from the catch position.
			if (State == PlayerState.PostLineoutScrumHalf && Extensions.DistXZ(Position, ScrumHalfLogic.ScrumHalfLineoutCatchPosition) > LineoutTunables.GetInstance().ScrumHalfCatchDistanceThreshold)
			{
				State = PlayerState.Free;
			}
			if (!IsRemovedFromField)
			{
				if (ShouldDoBehaviourSearch())
				{
					BehaviourLogic.FindBehaviour();
					BehaviourLogic.ForceBehaviourSearch = false;
				}
				// Humans without an active behaviour are steered by input, and
				// MovementLogic.Update is skipped for them.
				if (IsHuman && team.IsHumanControlled && BehaviourLogic.CurrentBehaviourNode == null)
				{
					UnrestrictedFreeMovement = false;
					switch (Referee.State)
					{
					case Referee.GameState.OpenPlay:
						OpenPlayHumanUpdate(delta);
						break;
					case Referee.GameState.Scrum:
					case Referee.GameState.Ruck:
						// A human scrum-half in a scrum or ruck asks the controller manager to
						// switch to each teammate not currently human-controlled, in roster order.
						if (CurrentRole == PlayerRole.ScrumHalf)
						{
							for (int i = 0; i < Team.NumPlayers; i++)
							{
								if (!Team.Players[i].IsHuman)
								{
									Team.TeamControllerManager.SwitchToPlayer(Team.Players[i]);
								}
							}
						}
						break;
					}
				}
				else
				{
					UnrestrictedFreeMovement = true;
					MovementLogic.Update(delta);
				}
				float pickupBallLevel = PickupTunables.GetInstance().PickupBallLevel;
				// Automatic airball pickup needs the ball within 1 unit horizontally, in open
				// play, at a height from PickupBallLevel to 3.25. The ball must also be free of
				// any pass, kick, holder or pickup reservation. A ball still rising from a kick is
				// skipped, and a low bounced ball is left alone when KickLooseBall is set.
				if (!IsInjured && Referee.State == Referee.GameState.OpenPlay && Extensions.DistXZ(Ball.Position, Position) < 1f && !PreventPickUps)
				{
					bool canPickup = CanMove || Animator.IsInPickupState() || Animator.IsTransitioningToPickupState();
					bool ballRisingFromKick = Ball.KickedBy != null && !Ball.HasBounced && Ball.Velocity.y > 0f;
					bool canSoccerKick = KickLooseBall && Ball.Position.y <= BallTunables.GetInstance().MaxHeightForSoccerKick;
					if (canPickup && !ballRisingFromKick && Ball.Position.y >= pickupBallLevel && Ball.Position.y <= 3.25f && Ball.PassInfo == null && !Ball.IsBeingKicked && !Ball.IsBeingPassed && !Ball.IsHeld && Ball.TimeSinceHeld > BallTunables.GetInstance().MinTimeFreeBeforeHolding && Ball.WillBePickedUpByPlayer == null && !TackleLogic.IsTackling && !TackleLogic.IsBeingTackled && (!canSoccerKick || !Ball.HasBounced))
					{
						PickupLogic.PickupAirball();
					}
				}
				UpdateActions();
				UpdateMovement();
				UpdateObstructionDetails();
				// Writes the newest sample and then advances the index, which leaves it on the
				// oldest sample.
				positionHistory[positionHistoryIndex].Position = Position;
				positionHistory[positionHistoryIndex].DeltaTime = DeltaTime;
				positionHistoryIndex++;
				positionHistoryIndex %= NumPositionHistory;
				Vector3 totalDisplacement = new Vector3(0f, 0f, 0f);
				float totalDistance = 0f;
				float totalTime = 0f;
				// The three loops sum segments between consecutive samples from oldest to newest
				// around the ring. For index 3 that is 3→4 … 8→9, then 9→0, then 0→1 and 1→2, nine
				// segments in all. For index 0, the first loop alone covers 0→1 … 8→9.
				for (int j = positionHistoryIndex; j < 9; j++)
				{
					Vector3 from = positionHistory[j].Position;
					Vector3 to = positionHistory[j + 1].Position;
					totalDisplacement += to - from;
					totalDistance += Extensions.DistXZ(to, from);
					totalTime += positionHistory[j].DeltaTime;
				}
				if (positionHistoryIndex > 0)
				{
					totalDisplacement += positionHistory[0].Position - positionHistory[9].Position;
					totalDistance += Extensions.DistXZ(positionHistory[9].Position, positionHistory[0].Position);
					totalTime += positionHistory[9].DeltaTime;
				}
				for (int k = 0; k < positionHistoryIndex - 1; k++)
				{
					Vector3 from2 = positionHistory[k].Position;
					Vector3 to2 = positionHistory[k + 1].Position;
					totalDisplacement += to2 - from2;
					totalDistance += Extensions.DistXZ(to2, from2);
					totalTime += positionHistory[k].DeltaTime;
				}
				// Average speed is horizontal path length over summed time. The velocity vector is
				// net 3D displacement over the same time.
				ActualAverageSpeed = totalDistance / totalTime;
				ActualAverageVelocityVector = totalDisplacement / totalTime;
				SpecialMoveLogic.UpdateSpecialMoves(delta);
				DefensiveLogic.Update(delta);
				TackleLogic.Update(delta);
				// Feet are sampled here, after movement, so UpdateVisuals compares this frame's
				// heights with the last.
				LeftFootPosition = LeftFoot.position;
				RightFootPosition = RightFoot.position;
				UpdateVisuals();
				// Hand positions are stored only for the intended catcher of an in-flight pass.
				if (PassCatchLogic.IsCatching && Ball.PassInfo != null && Ball.PassInfo.IntendedCatcher == this)
				{
					PassCatchLogic.StorePreviousFrameHandPositions();
				}
			}
			updateCount++;
			updateCount %= 4;
		}

		/// <summary>
		/// Runs after animation. It updates path finding, overrides the scrum-half's root rotation
		/// during a scrum-half action, starts the catch action when the ball is catchable, and
		/// clears the special-move cache.
		/// </summary>
		private void PlayerLateUpdate(float delta)
		{
			if (IsUpdatePaused())
			{
				return;
			}
			if (IsSubstitutedOut)
			{
				return;
			}
			if (MovementLogic.PathFindingEnabled)
			{
				MovementLogic.PathFinding.PlayerLateUpdate(delta);
			}
			if (ScrumHalfLogic.IsPerformingScrumHalfAction && ScrumHalfLogic.ApplyScrumHalfRotation)
			{
				float facing = FacingDirectionDegrees;
				// Sets the root rotation to the current yaw plus the scrum-half deflection about
				// the up axis, both in degrees.
				Animator.Animator.rootRotation = Quaternion.AngleAxis(facing + ScrumHalfLogic.ScrumHalfDeflection, Vector3.up);
			}
			// The catch action is set here, after the animation update. SetAction clears whatever
			// the player was doing.
			if (PassCatchLogic.IsCatching && Ball.PassInfo != null && Ball.PassInfo.IntendedCatcher == this && PassCatchLogic.CanCatchBall(true))
			{
				SetAction(PassCatchLogic.MakeCatchAction());
			}
			SpecialMoveLogic.InvalidateCache();
		}

		/// <summary>
		/// Steps the top action's enumerator once. A yielded PlayerAction or IEnumerator is pushed
		/// as a child and stepped in the same frame. A yielded TailCall pops the parent, running
		/// its finalizer, and pushes the replacement. A finished enumerator is popped and its
		/// parent resumed in the same frame. Yielding anything else, such as null, waits for the
		/// next frame. An empty stack ends the behaviour and promotes NextAction.
		/// </summary>
		public void UpdateActions()
		{
			if (Actions != null && Actions.Count > 0)
			{
				PlayerAction playerAction = Actions.Peek();
				if (playerAction.Action.MoveNext())
				{
					bool pushed = false;
					PlayerAction childAction = playerAction.Action.Current as PlayerAction;
					if (childAction != null)
					{
						Actions.Push(childAction);
						pushed = true;
					}
					else
					{
						IEnumerator enumerator = playerAction.Action.Current as IEnumerator;
						if (enumerator != null)
						{
							Actions.Push(new PlayerAction(enumerator, null));
							pushed = true;
						}
						else
						{
							// The TailCall replaces the current action rather than nesting, so the
							// finished parent is not resumed afterwards.
							TailCall tailCall = playerAction.Action.Current as TailCall;
							if (tailCall != null)
							{
								PopAction();
								Actions.Push(tailCall.PlayerAction);
								pushed = true;
							}
						}
					}
					if (pushed)
					{
						UpdateActions();
					}
				}
				else
				{
					// When the last action finishes, the behaviour ends before any queued
					// NextAction starts.
					PopAction();
					if (Actions.Count == 0)
					{
						BehaviourLogic.EndBehaviour();
						BehaviourLogic.WaitForActionsToFinish = false;
						if (NextAction != null)
						{
							Actions.Push(NextAction);
							NextAction = null;
							UpdateActions();
						}
					}
					else
					{
						UpdateActions();
					}
				}
			}
			else
			{
				// With nothing running, the wait flag is cleared every frame and a queued
				// NextAction starts immediately.
				BehaviourLogic.WaitForActionsToFinish = false;
				if (NextAction != null)
				{
					Actions.Push(NextAction);
					NextAction = null;
					UpdateActions();
				}
			}
		}

		/// <summary>
		/// Signed horizontal angle in radians. The sign comes from whether the cross product points
		/// up. From forward (0,0,1) to right (1,0,0) the cross product is (0,1,0), giving about
		/// +1.5708. A zero target vector gives 0.
		/// </summary>
		private float FindAngle(Vector3 from, Vector3 to)
		{
			if (to == Vector3.zero)
			{
				return 0f;
			}
			float angle = Vector3.Angle(from, to);
			Vector3 cross = Vector3.Cross(from, to);
			angle *= Mathf.Sign(Vector3.Dot(cross, Vector3.up));
			angle *= 0.0174532924f;
			return angle;
		}

		/// <summary>
		/// Defining OnAnimatorMove makes Unity leave root motion to this script. Each state's logic
		/// object applies it, and pickup and diving states share PickupLogic.
		/// </summary>
		private void OnAnimatorMove()
		{
			if (object.ReferenceEquals(playerAnimator, null) || IsAnimatorPaused())
			{
				return;
			}
			playerAnimator.CacheAnimatorStateInfo();
			switch (State)
			{
			case PlayerState.PickupBall:
			case PlayerState.DivingOnBall:
				PickupLogic.OnAnimatorMove();
				break;
			case PlayerState.Tackle:
				TackleLogic.OnAnimatorMove();
				break;
			case PlayerState.SpecialMove:
				SpecialMoveLogic.OnAnimatorMove();
				break;
			default:
				MovementLogic.OnAnimatorMove();
				break;
			}
		}

		/// <summary>
		/// Pickup and diving states are moved by PickupLogic. Other states move only when CanMove
		/// is true: they set the turn override, drive the movement manager, fall back to idle at
		/// zero animator speed and update energy. The final clamp then applies in every state
		/// outside the half-time, full-time and extra-time states.
		/// </summary>
		private void UpdateMovement()
		{
			switch (State)
			{
			case PlayerState.PickupBall:
			case PlayerState.DivingOnBall:
				PickupLogic.UpdatePickup();
				break;
			default:
				if (!CanMove)
				{
					break;
				}
				if (IsHuman && Referee.State != Referee.GameState.Kickoff && Referee.State != Referee.GameState.DropOut)
				{
					MovementLogic.MovementManager.TurnManager.OverrideDisableTurns = false;
					// A human in the pass line leaves it after stepping outside a box centred on
					// its slot. With a zone width of 4, leaving means moving more than 2 units
					// sideways from the slot's x.
					if (Team.OffTheBallPlayer != null && Team != null && Team.Passline != null && Team.Passline.IsInPassline(this))
					{
						int passlinePlayerIndex = Team.Passline.GetPasslinePlayerIndex(this);
						Vector3 playerPosition = Team.Passline.GetPlayerPosition(passlinePlayerIndex);
						float offTheBallPasslineZoneWidth = OffTheBallTunables.GetInstance().OffTheBallPasslineZoneWidth;
						float offTheBallPasslineZoneLength = OffTheBallTunables.GetInstance().OffTheBallPasslineZoneLength;
						if (Position.x > playerPosition.x + offTheBallPasslineZoneWidth / 2f || Position.x < playerPosition.x - offTheBallPasslineZoneWidth / 2f || Position.z > playerPosition.z + offTheBallPasslineZoneLength / 2f || Position.z < playerPosition.z - offTheBallPasslineZoneLength / 2f)
						{
							PasslineLogic.LeavePassline();
						}
					}
				}
				else if (Extensions.DistXZ(MovementLogic.Target, Position) < 7f && MovementLogic.StopAtTarget)
				{
					// AI players within 7 units of a target they must stop at get turns disabled,
					// avoiding turn animations on arrival.
					MovementLogic.MovementManager.TurnManager.OverrideDisableTurns = true;
				}
				else if (Referee.State != Referee.GameState.Kickoff && Referee.State != Referee.GameState.DropOut)
				{
					MovementLogic.MovementManager.TurnManager.OverrideDisableTurns = false;
				}
				if (!PassCatchLogic.IsCatching)
				{
					// Passes the facing error, the difference between the short-term target facing
					// and the current facing. This is skipped while catching, which also skips the
					// idle fallback.
					float angleToTarget = Util.NormalizeAngleRadiansPiMinusPi(ShortTermTargetFacingDirectionRadians - FacingDirectionRadians);
					MovementLogic.MovementManager.Move(MovementLogic.ForwardSpeed, MovementLogic.SideSpeed, Attributes.GetMaxSpeed(), ActualAverageSpeed, FacingDirectionRadians, angleToTarget, DeltaTime);
					if (Extensions.EqualsFloat(Animator.GetFloat(PlayerAnimator.Speed), 0f))
					{
						IdleLogic.UpdateIdle();
					}
				}
				OnPlayerMoved();
				// Planar speed from the forward and side components decides whether this frame
				// drains standing or moving energy.
				float speed = Mathf.Sqrt(MovementLogic.ForwardSpeed * MovementLogic.ForwardSpeed + MovementLogic.SideSpeed * MovementLogic.SideSpeed);
				if (speed < float.Epsilon)
				{
					UpdatePlayerEnergy(PlayerAttributes.EnergyModifyingEvent.Standing);
				}
				else
				{
					UpdatePlayerEnergy(PlayerAttributes.EnergyModifyingEvent.Moving);
				}
				break;
			}
			if (Referee.State != Referee.GameState.Halftime && Referee.State != Referee.GameState.Fulltime && Referee.State != Referee.GameState.ExtraTime1 && Referee.State != Referee.GameState.ExtraTime2 && Referee.State != Referee.GameState.SuddenDeath)
			{
				// Keeps the player within ±65.950005 on z and ±36.82 on x.
				if (Position.z > 65.950005f)
				{
					Position = new Vector3(Position.x, Position.y, 65.950005f);
				}
				else if (Position.z < -65.950005f)
				{
					Position = new Vector3(Position.x, Position.y, -65.950005f);
				}
				if (Position.x > 36.82f)
				{
					Position = new Vector3(36.82f, Position.y, Position.z);
				}
				else if (Position.x < -36.82f)
				{
					Position = new Vector3(-36.82f, Position.y, Position.z);
				}
			}
		}

		private void UpdateObstructionDetails()
		{
			obstructionDetails.Position = Position;
			obstructionDetails.ForwardSpeed = MovementLogic.ForwardSpeed;
			obstructionDetails.MoveVector = MovementLogic.MoveVector;
		}

		/// <summary>
		/// Fires a footstep event when a foot reaches the bottom of its arc, meaning its vertical
		/// delta turns from non-positive to positive, below the footprint height. This runs only
		/// with degradation enabled, in Free state and above the footprint speed. The right foot is
		/// checked first, so at most one step fires per frame.
		/// </summary>
		private void UpdateVisuals()
		{
			if (GraphicsSettings.IsDegradationEnabled() && MovementLogic.ForwardSpeed > Tunables.GetInstance().FootprintSpeedLowerThreshold && State == PlayerState.Free)
			{
				if (object.ReferenceEquals(RightFoot, null))
				{
					RightFoot = Animator.Animator.GetBoneTransform(HumanBodyBones.RightFoot);
				}
				if (object.ReferenceEquals(LeftFoot, null))
				{
					LeftFoot = Animator.Animator.GetBoneTransform(HumanBodyBones.LeftFoot);
				}
				if (object.ReferenceEquals(RightFoot, null) || object.ReferenceEquals(LeftFoot, null))
				{
					return;
				}
				float rightVelocityY = RightFootPosition.y - lastRightPosY;
				float leftVelocityY = LeftFootPosition.y - lastLeftPosY;
				bool footPlanted = false;
				Vector3 footPosition = Vector3.zero;
				if (rightVelocityY > 0f && lastRightVelocityY <= 0f && RightFootPosition.y < Tunables.GetInstance().FootprintHeightThreshold)
				{
					footPlanted = true;
					footPosition = RightFootPosition;
				}
				else if (leftVelocityY > 0f && lastLeftVelocityY <= 0f && LeftFootPosition.y < Tunables.GetInstance().FootprintHeightThreshold)
				{
					footPlanted = true;
					footPosition = LeftFootPosition;
				}
				lastRightVelocityY = rightVelocityY;
				lastLeftVelocityY = leftVelocityY;
				lastRightPosY = RightFootPosition.y;
				lastLeftPosY = LeftFootPosition.y;
				if (footPlanted)
				{
					footEventData.FootPosition = footPosition;
					footEventData.FootAngle = FacingDirectionDegrees;
					footEventData.PlayerSpeed = MovementLogic.ForwardSpeed;
					GameEventManager.Instance.FireEvent(footEventData);
				}
			}
		}

		public bool IsInAnimState(int stateHash)
		{
			return Animator.IsInAnimState(stateHash);
		}

		/// <summary>
		/// Puts the animator back in its movement state with cleared parameters and triggers,
		/// starting at a random normalized time. It then steps the animator by hand, up to 100
		/// times, until the movement state is reached. An in-progress target match is interrupted
		/// even for removed or inactive players.
		/// </summary>
		public void ResetAnimator()
		{
			if (Animator.Animator.isMatchingTarget)
			{
				Animator.Animator.InterruptMatchTarget(false);
			}
			if (IsRemovedFromField || !base.gameObject.activeInHierarchy)
			{
				return;
			}
			Animator.SetFloat(PlayerAnimator.IdleChoice, IdleLogic.ChooseIdle(false));
			Animator.SetFloat(PlayerAnimator.Speed, 0f);
			Animator.SetFloat(PlayerAnimator.SideSpeed, 0f);
			Animator.SetFloat(PlayerAnimator.Angle, 0f);
			Animator.Play(PlayerAnimator.MovementState, UnityEngine.Random.Range(0f, 1f));
			Animator.SetBool(PlayerAnimator.CanGetUp, false);
			Animator.SetBool(PlayerAnimator.LineoutToMaul, false);
			Animator.SetBool(PlayerAnimator.MaskArms, false);
			Animator.SetBool(PlayerAnimator.CasualMotion, false);
			Animator.SetBool(PlayerAnimator.ScrumHalfForMaul, false);
			Animator.ResetTrigger(PlayerAnimator.KickBall);
			Animator.ResetTrigger(PlayerAnimator.LineoutJump);
			Animator.ResetTrigger(PlayerAnimator.DiveForTry);
			Animator.ResetTrigger(PlayerAnimator.PickupBall);
			Animator.ResetTrigger(PlayerAnimator.MaskPass);
			Animator.ResetTrigger(PlayerAnimator.TouchDownBall);
			Animator.ResetTrigger(PlayerAnimator.ScrumHalfPass);
			Animator.ResetTrigger(PlayerAnimator.ScrumHalfRun);
			Animator.ResetTrigger(PlayerAnimator.ScrumHalfBoxKick);
			Animator.ResetTrigger(PlayerAnimator.NumberEightRun);
			Animator.ResetTrigger(PlayerAnimator.Disengage);
			Animator.ResetTrigger(PlayerAnimator.CloseQuickLineout);
			Animator.Unfreeze();
			Animator.Animator.applyRootMotion = true;
			// Uses 1/30 s per step when no frame delta has been recorded yet.
			float updateStep = (DeltaTime > 0f) ? DeltaTime : 0.033333335f;
			int iterations = 0;
			while (!Animator.IsInAnimState(PlayerAnimator.MovementState) && iterations < 100)
			{
				iterations++;
				Animator.Animator.Update(updateStep);
				Animator.CacheAnimatorStateInfo();
			}
		}

		public bool IsInMaskedPassingState()
		{
			return Animator.IsInMaskedPassingState() || Animator.IsTransitioningToMaskedPassingState();
		}

		public bool IsInAnimScrumHalfActionState()
		{
			return Animator.IsInScrumHalfActionState();
		}

		public bool IsInScrumHalfPassingState()
		{
			return Animator.IsInScrumHalfPassingState();
		}

		public bool IsInTryState()
		{
			return Animator.IsInTryState();
		}

		public bool IsInRuck()
		{
			return RuckLogic.IsInRuck;
		}

		public bool IsInScrum()
		{
			return ScrumLogic.IsInScrum;
		}

		public bool IsInMaul()
		{
			return MaulLogic.IsInMaul;
		}

		public bool IsPastGainLine(float byHowMuch)
		{
			Vector3 gainLinePosition = Referee.GainLinePosition;
			return IsPastLine(gainLinePosition.z, byHowMuch);
		}

		/// <summary>
		/// Compares z positions in the team's attacking direction, with the line scaled by
		/// byHowMuch. With direction +1, zPos 10 and byHowMuch 1, the player must be beyond z = 10.
		/// </summary>
		public bool IsPastLine(float zPos, float byHowMuch)
		{
			return Position.z * team.TargetDirection > zPos * team.TargetDirection * byHowMuch;
		}

		/// <summary>
		/// Switching control is refused for players already human-controlled, hurt, off the field,
		/// down, being tackled, bound in a set piece, heading to a ruck, or about to catch a pass.
		/// </summary>
		public bool CanBeUserControlled()
		{
			bool result = false;
			if (!IsHuman && !IsInjured && !IsRemovedFromField && !ShouldJoinRuck && !IsLyingDown && !TackleLogic.IsBeingTackled && State != PlayerState.ScrumPlayer && State != PlayerState.RuckPlayer && State != PlayerState.MaulPlayer && State != PlayerState.LineoutPlayer)
			{
				bool isIntendedCatcher = Ball.PassInfo != null && Ball.PassInfo.IntendedCatcher == this;
				if (!isIntendedCatcher)
				{
					result = true;
				}
			}
			return result;
		}

		public void ReleaseBall()
		{
			Ball.ReleaseBall(this, false);
		}

		/// <summary>
		/// This overload also resets the directional pass target, which the parameterless one does
		/// not.
		/// </summary>
		public void ReleaseBall(bool carryOverPassInfo)
		{
			Ball.ReleaseBall(this, carryOverPassInfo);
			PassCatchLogic.ResetDirectionalPassTarget();
		}

		public void HoldBall(bool carryOverPassInfo)
		{
			// Read before Ball.HoldBall so the offside check uses the value as it was before this
			// catch. An offside player catching a ball that came from no teammate gives the
			// offside infringement.
			Player passedBy = Ball.PassedBy;
			PassCatchLogic.ResetDirectionalPassTarget();
			Ball.HoldBall(this, carryOverPassInfo);
			if (IsOffside && RulesTunables.GetInstance().EnableRules && RulesTunables.GetInstance().CheckForOffsides && (passedBy == null || passedBy.Team != Team))
			{
				Referee.RulesManager.SetInfringement(RulesManager.InfringementState.Offside, Team, true, false);
			}
			// A mark declared by this team turns the catch into a free kick from this position and
			// stops the behaviour decision. Any other catch clears a pending mark.
			if (Referee.RulesManager.MarkHelper.MarkDeclared && object.ReferenceEquals(Referee.RulesManager.MarkHelper.MarkingTeam, Team))
			{
				BehaviourLogic.DecidedOnBehaviour = false;
				Referee.RulesManager.FreeKickFromMark(Position);
				GameEventManager.Instance.FireEvent(new MarkCaught
				{
					CatchingTeam = Team
				});
			}
			else
			{
				Referee.RulesManager.MarkHelper.ClearMark();
			}
		}

		/// <summary>
		/// Same rules as HoldBall, but the ball is attached to the left hand.
		/// </summary>
		public void HoldBallInLeftHand(bool carryOverPassInfo)
		{
			Player passedBy = Ball.PassedBy;
			PassCatchLogic.ResetDirectionalPassTarget();
			Ball.HoldBallInLeftHand(this, carryOverPassInfo);
			if (IsOffside && RulesTunables.GetInstance().EnableRules && RulesTunables.GetInstance().CheckForOffsides && (passedBy == null || passedBy.Team != Team))
			{
				Referee.RulesManager.SetInfringement(RulesManager.InfringementState.Offside, Team, true, false);
			}
			if (Referee.RulesManager.MarkHelper.MarkDeclared && object.ReferenceEquals(Referee.RulesManager.MarkHelper.MarkingTeam, Team))
			{
				BehaviourLogic.DecidedOnBehaviour = false;
				Referee.RulesManager.FreeKickFromMark(Position);
				GameEventManager.Instance.FireEvent(new MarkCaught
				{
					CatchingTeam = Team
				});
			}
			else
			{
				Referee.RulesManager.MarkHelper.ClearMark();
			}
		}

		/// <summary>
		/// Parents the ball to the right hand with fixed offset and rotation, and turns off physics
		/// interpolation and collision so the hand carries it.
		/// </summary>
		public void MoveBallToRightHand()
		{
			Ball.CachedTransform.parent = RightHand;
			Ball.CachedTransform.localRotation = Quaternion.Euler(Ball.BallToHandRotation);
			Ball.CachedTransform.localPosition = Ball.BallToHandOffset;
			Ball.IsKinematic = true;
			Ball.rigidbody.interpolation = RigidbodyInterpolation.None;
			Ball.collider.enabled = false;
		}

		/// <summary>
		/// Per-frame automatic play for a human with no behaviour in open play. It blinks the
		/// indicator while offside, gets the player up when down, soccer-kicks or picks up a loose
		/// ball, starts high catches, and tackles an opposing holder or recent carrier when an
		/// intercept time exists.
		/// </summary>
		private void OpenPlayHumanUpdate(float delta)
		{
			if (IsInjured || IsSuspended)
			{
				return;
			}
			if (IsOffside)
			{
				indicatorToggleTimer += delta;
				if (indicatorToggleTimer > Tunables.GetInstance().IndicatorToggleAlphaTimer)
				{
					Team.TeamControllerManager.ToggleIndicatorAlpha(this);
					indicatorToggleTimer = 0f;
				}
			}
			// A downed player with no action leaves the ruck or maul if in one, otherwise stands
			// up, and does nothing else this frame.
			if (IsLyingDown && Actions.Count == 0)
			{
				if (State == PlayerState.RuckPlayer)
				{
					if (!RuckLogic.IsLeavingRuck)
					{
						SetAction(RuckLogic.LeaveRuck());
					}
				}
				else if (State == PlayerState.MaulPlayer)
				{
					if (!MaulLogic.IsLeavingMaul)
					{
						SetAction(MaulLogic.LeaveMaul());
					}
				}
				else
				{
					SetAction(GetStandUpAction());
				}
				return;
			}
			if (!Ball.IsHeld)
			{
				bool ballLowEnough = Ball.Position.y <= BallTunables.GetInstance().MaxHeightForSoccerKick;
				// Because && binds tighter than ||, a ball counts as in range when it is low and
				// flat-near, or when it is within the kick distance in 3D at any height.
				bool ballInKickRange = ballLowEnough && Extensions.FlatEquals(Ball.Position, Position, BallTunables.GetInstance().DistanceFromBallForSoccerKick) || (Position - Ball.Position).magnitude < BallTunables.GetInstance().DistanceFromBallForSoccerKick;
				if ((!Ball.IsBeingPassed || !(Ball.PassedBy == this)) && !(Ball.KickedBy == this))
				{
					if (KickLooseBall)
					{
						if (ballInKickRange && CanMove)
						{
							Referee.BallKickedPosition = new Vector3(Position.x, 0f, Position.z);
							Referee.BallKickedFromStoppage = false;
							// The kick velocity's x and z are scaled by the facing components
							// while y is kept. Facing (0,0,1) and kick velocity (5,3,8) give
							// (0,3,8).
							Ball.Velocity = new Vector3(BallTunables.GetInstance().SoccerKickVelocity.x * Forward.x, BallTunables.GetInstance().SoccerKickVelocity.y, BallTunables.GetInstance().SoccerKickVelocity.z * Forward.z);
							GameEventManager.Instance.FireEvent(new SoccerKick());
						}
					}
					else if (CanMove && Actions.Count == 0 && PickupLogic.CanStartPickup())
					{
						SetAction(PickupLogic.PickupBallIfAble());
					}
				}
				if (CanMove && Actions.Count == 0 && PassCatchLogic.ShouldPerformHighCatch() && Ball.PassInfo != null && Extensions.FlatEquals(Ball.PassInfo.IntendedCatchPos, Position, Tunables.GetInstance().HighCatchStartThreshold))
				{
					SetAction(new PlayerAction(PassCatchLogic.CatchHighBall(), delegate(Player plyr)
					{
						plyr.PassCatchLogic.FinishCatchHighBall();
					}));
				}
			}
			// When both this check and the recent-carrier check below pass, the second SetAction
			// replaces the first.
			if (Ball.IsHeld && Ball.HoldingPlayer.Team != Team && !Ball.HoldingPlayer.TackleLogic.IsBeingTackled && !Ball.HoldingPlayer.IsLyingDown && CanMove && !Ball.HoldingPlayer.Animator.IsInLineoutState())
			{
				float timeToIntercept = TackleLogic.TimeUntilTackleIntercept(this, Ball.HoldingPlayer);
				if (timeToIntercept < float.PositiveInfinity && !TackleLogic.IsTackling)
				{
					SetAction(new PlayerAction(TackleLogic.MakeTackle(Ball.HoldingPlayer), delegate(Player plyr)
					{
						plyr.TackleLogic.MakeTackleFinalize();
					}));
				}
			}
			if (Ball.RecentCarrier != null && Ball.RecentCarrier.Team != Team && !Ball.RecentCarrier.TackleLogic.IsBeingTackled && !Ball.RecentCarrier.IsLyingDown && CanMove && !Ball.RecentCarrier.Animator.IsInLineoutState() && !TackleLogic.IsTackling)
			{
				float timeToInterceptRecent = TackleLogic.TimeUntilTackleIntercept(this, Ball.RecentCarrier);
				if (timeToInterceptRecent < float.PositiveInfinity)
				{
					SetAction(new PlayerAction(TackleLogic.MakeTackle(Ball.RecentCarrier), delegate(Player plyr)
					{
						plyr.TackleLogic.MakeTackleFinalize();
					}));
				}
			}
		}

		/// <summary>
		/// SetAction clears the stack, running each finalizer, before pushing. The NoClear variants
		/// push on top so the current action resumes afterwards.
		/// </summary>
		public void SetAction(IEnumerator action)
		{
			ClearActions();
			Actions.Push(new PlayerAction(action));
		}

		public void SetAction(PlayerAction action)
		{
			ClearActions();
			Actions.Push(action);
		}

		public void SetActionNoClear(IEnumerator action)
		{
			Actions.Push(new PlayerAction(action));
		}

		public void SetActionNoClear(PlayerAction action)
		{
			Actions.Push(action);
		}

		/// <summary>
		/// Does not interrupt anything. UpdateActions starts it once the stack is empty.
		/// </summary>
		public void SetNextAction(IEnumerator action)
		{
			NextAction = new PlayerAction(action);
		}

		public void SetNextAction(PlayerAction action)
		{
			NextAction = action;
		}

		/// <summary>
		/// Runs only for the possession team's fly-half when the ball is loose. It chases the
		/// ball's next bounce until the ball is under 0.2 high and within 1 unit horizontally, or
		/// within 1 unit in 3D, then takes it.
		/// </summary>
		public IEnumerator FlyHalfPickupBall()
		{
			if (team != Referee.PossessionTeam)
			{
				yield break;
			}
			if (Role != PlayerRole.FlyHalf)
			{
				yield break;
			}
			if (Ball.IsHeld)
			{
				yield break;
			}
			while ((Ball.Position.y >= 0.2f || !Extensions.FlatEquals(Ball.Position, Position, 1f)) && (Ball.Position - Position).magnitude >= 1f)
			{
				MovementLogic.Target = Ball.GetNextBounce();
				yield return null;
			}
			State = PlayerState.Free;
			HoldBall(false);
		}

		/// <summary>
		/// Offloads only while carrying, when the tackle allows an offload, and when not passing,
		/// in the opponent end zone, the off-the-ball player, or escaping a tackle. The chosen pass
		/// option must meet the minimum value and the combined weight must reach the threshold.
		/// </summary>
		public bool ShouldOffloadBall(ref Player passTarget)
		{
			if (!HasBall)
			{
				return false;
			}
			if (!TackleLogic.CanOffloadPass())
			{
				return false;
			}
			if (Animator.IsInMaskedPassingState())
			{
				return false;
			}
			if (IsInOpponentEndZone())
			{
				return false;
			}
			if (object.ReferenceEquals(Team.OffTheBallPlayer, this))
			{
				return false;
			}
			if (TackleLogic.CurrentTacklePlaybackInfo != null && TackleLogic.CurrentTacklePlaybackInfo.escaped)
			{
				return false;
			}
			float desireToPassWeight = PassCatchLogic.GetDesireToPassWeight();
			float closestDistance = 0f;
			int closestOption = -1;
			Player bestOption = PassCatchLogic.FindMostSuitablePassOption(ref closestDistance, ref closestOption);
			// Weight is desire times one multiplier plus the option's closestDistance times
			// another. Desire 0.6 and closestDistance 0.5 with both multipliers 1 give 1.1.
			float offloadWeight = desireToPassWeight * PassTunables.GetInstance().GetDifficultyTunables().WeightingOffloadDesireToPassMultiplier + closestDistance * PassTunables.GetInstance().GetDifficultyTunables().WeightingOffloadSuitabilityMultiplier;
			if (bestOption != null && closestDistance >= PassTunables.GetInstance().GetDifficultyTunables().OffloadMinSuitabilityThreshold && closestOption >= 0 && offloadWeight >= PassTunables.GetInstance().GetDifficultyTunables().OffloadPassWeightingThreshold)
			{
				passTarget = bestOption;
				return true;
			}
			return false;
		}

		public void ClearTargetDelay()
		{
			MovementLogic.TargetDelay = 0f;
			MovementLogic.TargetInterpolationDelay = 0f;
		}

		/// <summary>
		/// Handles the event for this player only, and only once. The flag stays off until the next
		/// PassRequestedByPlayer.
		/// </summary>
		public void OnShouldReleaseBall(ShouldReleaseBall eventData)
		{
			if (!IsSubstitutedOut && eventData.Player == this && HasBall && listenForShouldReleaseBall)
			{
				ForcePassRelease();
				ListenForShouldReleaseBall = false;
			}
		}

		/// <summary>
		/// Does nothing during a ruck. With no pass target and an offload to nobody pending, it
		/// drops the ball and sends it to a point beside the player. Otherwise PassCatchLogic
		/// releases the pass.
		/// </summary>
		public void ForcePassRelease()
		{
			if (Referee.State != Referee.GameState.Ruck)
			{
				if (PassCatchLogic.PassTarget == null && PassCatchLogic.OffloadingToNobody)
				{
					ReleaseBall();
					Vector3 position = default(Vector3);
					// The offset's x goes sideways and its y goes along z, both scaled by
					// TargetGoalDirection. The height is 1. A direction other than Right or Left
					// leaves the target at the origin.
					if (PassCatchLogic.CurrentDirection == PassCatchLogic.PassDirection.Right)
					{
						position = new Vector3(Position.x + PassTunables.GetInstance().OffloadToNobodyOffset.x * TargetGoalDirection, 1f, Position.z + PassTunables.GetInstance().OffloadToNobodyOffset.y * TargetGoalDirection);
					}
					else if (PassCatchLogic.CurrentDirection == PassCatchLogic.PassDirection.Left)
					{
						position = new Vector3(Position.x - PassTunables.GetInstance().OffloadToNobodyOffset.x * TargetGoalDirection, 1f, Position.z + PassTunables.GetInstance().OffloadToNobodyOffset.y * TargetGoalDirection);
					}
					Ball.SendToTarget(position, PassTunables.GetInstance().OffloadToNobodySpeed, ((Component)Ball).rigidbody.angularVelocity, Vector3.zero, true);
					Ball.IsBeingPassed = true;
					Ball.PassedBy = this;
					PassCatchLogic.HasPassBeenTriggered = false;
					PassCatchLogic.HasPassActionBeenSet = false;
					PassCatchLogic.OffloadingToNobody = false;
				}
				else
				{
					PassCatchLogic.ReleasePass();
				}
			}
		}

		public void EnterMaulStandUp()
		{
			UpdatePlayerEnergy(PlayerAttributes.EnergyModifyingEvent.Mauling);
			JoinCoreMauler = true;
		}

		/// <summary>
		/// Any card is stamped with the match clock's total minutes.
		/// </summary>
		public void CheckForCard(CardManager.PenaltyType penalty)
		{
			if (Team.CanCardPlayer(this))
			{
				CardManager.CardType cardType = CardManager.GetInstance.CheckForCard(this, penalty);
				if (cardType != CardManager.CardType.None)
				{
					ApplyCard(cardType, RugbyGame.GetInstance().Referee.MatchClock.TotalMinutes);
				}
			}
		}

		/// <summary>
		/// Drops the ball and kicks it forward and upward with random force, elevation and spin
		/// from the tackle tunables. It then informs the ruck team.
		/// </summary>
		public void FumbleBall()
		{
			if (HasBall)
			{
				ReleaseBall();
				TackleTunables instance = TackleTunables.GetInstance();
				float force = UnityEngine.Random.Range(instance.FumbleMinForce, instance.FumbleMaxForce);
				Vector3 direction = Forward;
				float angle = UnityEngine.Random.Range(instance.FumbleMinAngle, instance.FumbleMaxAngle);
				// Horizontal facing is scaled by cos(angle) and the height set to sin(angle).
				// Facing (0,0,1) at 30° gives (0, 0.5, 0.866) before normalizing.
				direction.x *= Mathf.Cos(0.0174532924f * angle);
				direction.y = Mathf.Sin(0.0174532924f * angle);
				direction.z *= Mathf.Cos(0.0174532924f * angle);
				direction = direction.normalized;
				((Component)Ball).rigidbody.AddForce(direction * force, ForceMode.Impulse);
				float angularSpeed = UnityEngine.Random.Range(instance.FumbleMinAngularVelocity, instance.FumbleMaxAngularVelocity);
				// Side axis is the facing rotated a quarter turn about up. For facing (0,0,1) it
				// is (-1,0,0).
				Vector3 sideAxis = new Vector3(-Forward.z, 0f, Forward.x);
				Vector3 angularVelocity = angularSpeed * sideAxis;
				Ball.AngularVelocity = angularVelocity;
				((Component)Ball).rigidbody.AddRelativeTorque(angularVelocity, ForceMode.VelocityChange);
				Team.RuckTeam.OnFumble();
			}
		}

		public bool OpponentInRange(float range)
		{
			// Iterates the opponents' roster using this team's player count.
			for (int i = 0; i < Team.NumPlayers; i++)
			{
				float distance = Vector3.Distance(Position, Team.OtherTeam.Players[i].Position);
				if (distance < range)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Keeps the tackle flags while the player still holds the ball. The dive flags are always
		/// cleared.
		/// </summary>
		public void FinalizeLieDown()
		{
			if (!HasBall)
			{
				TackleLogic.IsBeingTackled = false;
				TackleLogic.IsTackling = false;
			}
			IsDivingForTry = false;
			TackleLogic.IsPerformingDesperationDive = false;
		}

		/// <summary>
		/// Lets the get-up animation play, waits for the movement state, then clears the tackle
		/// flags.
		/// </summary>
		public IEnumerator StandUp()
		{
			Animator.SetBool(PlayerAnimator.CanGetUp, true);
			Animator.Unfreeze();
			while (!IsInAnimState(PlayerAnimator.MovementState))
			{
				yield return null;
			}
			Animator.SetBool(PlayerAnimator.CanGetUp, false);
			FinalizeStandUp();
		}

		/// <summary>
		/// Skips the get-up animation by jumping straight to the movement state.
		/// </summary>
		public void InstantStandUp()
		{
			Animator.Play(PlayerAnimator.MovementState);
			Animator.Unfreeze();
			FinalizeStandUp();
		}

		public void FinalizeStandUp()
		{
			TackleLogic.IsBeingTackled = false;
			TackleLogic.IsTackling = false;
		}

		public PlayerAction GetStandUpAction()
		{
			// The finalizer clears tackle flags even if the stand-up is cut short by ClearActions.
			return new PlayerAction(StandUp(), delegate(Player plyr)
			{
				plyr.FinalizeStandUp();
			});
		}

		/// <summary>
		/// Triggers one of two random dive animations and waits for BallTouchedDownEvent. It then
		/// stays until the try animation ends or the player holds the ball in bounds in an end
		/// zone, fires BallTouchedDown, and hands over to standing up. A player already lying down
		/// skips straight to the finish.
		/// </summary>
		public IEnumerator DiveForTry()
		{
		
				BallTouchedDown = false;
				if (!IsLyingDown)
				{
					Animator.SetTrigger(PlayerAnimator.DiveForTry);
					IsDivingForTry = true;
				int diveTryChoice = (UnityEngine.Random.Range(0f, 1f) > 0.5f) ? 0 : 1;
					Animator.SetInteger(PlayerAnimator.DiveTryChoice, diveTryChoice);
					yield return WaitForBool(() => BallTouchedDown);
					while (IsInTryState())
					{
						if (HasBall && (IsInOpponentEndZone() || IsInOwnEndZone()) && Ball.IsInBounds() && Ball.IsInEndZone())
						{
							break;
						}
						yield return null;
					}
				}
				FinalizeLieDown();
				GameEventManager.Instance.FireEvent(new BallTouchedDown
				{
					Player = this,
					Position = Ball.Position
				});
				yield return new TailCall(GetStandUpAction());
			
		}

		/// <summary>
		/// Pickups stay blocked after the touch-down until FinalizeStandingTry clears
		/// PreventPickUps.
		/// </summary>
		public IEnumerator TouchDownForTry()
		{
			BallTouchedDown = false;
			PreventPickUps = true;
			Animator.SetTrigger(PlayerAnimator.TouchDownBall);
			yield return WaitForBool(() => BallTouchedDown);
			GameEventManager.Instance.FireEvent(new BallTouchedDown
			{
				Player = this,
				Position = Ball.Position
			});
			ReleaseBall();
			yield return new TailCall(FinishStandingTryAttempt());
		}

		/// <summary>
		/// Cuts into a running touch-down: a spin trigger from a spin state, otherwise a run or jog
		/// cross-fade chosen by animator speed above 0.4.
		/// </summary>
		public IEnumerator InterruptActionToTouchDownForTry()
		{
			BallTouchedDown = false;
			InterruptingForTry = true;
			PreventPickUps = true;
			bool hasForcedTryAnim = false;
			if (Animator.IsInSpinState())
			{
				Animator.SetTrigger(PlayerAnimator.TouchDownFromSpin);
			}
			else if (Animator.GetFloat(PlayerAnimator.Speed) > 0.4f)
			{
				Animator.CrossFadeNormalizedTransition(PlayerAnimator.InterruptForTryRun);
			}
			else
			{
				Animator.CrossFadeNormalizedTransition(PlayerAnimator.InterruptForTryJog);
			}
			while (!BallTouchedDown)
			{
				// If the animator returns to or heads for movement before the touch-down event,
				// the try animation is forced again. The parentheses let a transition re-force it
				// more than once.
				if ((!hasForcedTryAnim && Animator.IsInAnimState(PlayerAnimator.MovementState)) || Animator.IsTransitioningToState(PlayerAnimator.MovementState))
				{
					int interruptAnim = (Animator.GetFloat(PlayerAnimator.Speed) > 0.4f) ? PlayerAnimator.InterruptForTryRun : PlayerAnimator.InterruptForTryJog;
					Animator.CrossFadeNormalizedTransition(interruptAnim);
					hasForcedTryAnim = true;
				}
				yield return null;
			}
			GameEventManager.Instance.FireEvent(new BallTouchedDown
			{
				Player = this,
				Position = Ball.Position
			});
			ReleaseBall();
			InterruptingForTry = false;
			yield return new TailCall(FinishStandingTryAttempt());
		}

		/// <summary>
		/// Finishes once the animator leaves its standing-try states.
		/// </summary>
		private IEnumerator FinishStandingTryAttempt()
		{
			while (Animator.IsInStandingTryState())
			{
				yield return null;
			}
		}

		public void FinalizeStandingTry()
		{
			PreventPickUps = false;
		}

		/// <summary>
		/// Number-eight pick-up from the scrum. It faces the attacking direction, picks the
		/// animation side, waits for HoldBallEvent, takes the ball and ends the scrum. It then
		/// waits out a delay and starts running at speed 4.99.
		/// </summary>
		public IEnumerator NumberEightRun()
		{
			ScrumHalfLogic.IsPerformingScrumHalfAction = true;
			FormationPlayer positionInFormation = Team.ScrumTeam.GetPlayerInFormation(this);
			positionInFormation.Reset();
			Forward = new Vector3(0f, 0f, TargetGoalDirection);
			TargetFacingDirectionRadians = FacingDirectionRadians;
			if (!Team.IsHumanControlled)
			{
				// CPU teams pass Left when the player is on the non-negative x side in the
				// attacking direction, and Right otherwise.
				if (Position.x * Team.TargetDirection >= 0f)
				{
					Team.FormationScrumHalfPassDirection = PassCatchLogic.PassDirection.Left;
				}
				else
				{
					Team.FormationScrumHalfPassDirection = PassCatchLogic.PassDirection.Right;
				}
			}
			// The animator gets -1 for a Left pass direction and 1 otherwise.
			Animator.SetInteger(PlayerAnimator.ScrumHalfRunDirection, (Team.FormationScrumHalfPassDirection != PassCatchLogic.PassDirection.Left) ? 1 : (-1));
			ShouldHoldBall = false;
			IsLateInRun = false;
			Animator.SetTrigger(PlayerAnimator.NumberEightRun);
			yield return WaitForBool(() => ShouldHoldBall);
			HoldBall(true);
			Scrum.GetInstance().ScrumBallTaken = true;
			Scrum.GetInstance().ShowPrompts = false;
			FormationMeterManager.GetInstance().HideButtonPrompts();
			State = PlayerState.Free;
			yield return WaitSecondsAction(ScrumTunables.GetInstance().Number8RunEndDelay);
			GameEventManager.Instance.FireEvent(new ScrumEnded());
			while (!CanMove)
			{
				yield return null;
			}
			IsLateInRun = false;
			MovementLogic.ForwardSpeed = 4.99f;
			// Animator speed is normalized by the maximum. With PlayerMaxSpeed 10 it becomes
			// 0.499.
			Animator.SetFloat(PlayerAnimator.Speed, 4.99f / MovementTunables.GetInstance().PlayerMaxSpeed);
		}

		/// <summary>
		/// Popping always runs the action's finalizer with this player, whether or not its
		/// enumerator finished.
		/// </summary>
		public void PopAction()
		{
			if (Actions.Count > 0)
			{
				PlayerAction playerAction = Actions.Pop();
				playerAction.Finalize(this);
			}
		}

		/// <summary>
		/// Finalizers run from the top of the stack down. The behaviour's wait flag and any queued
		/// NextAction are also dropped.
		/// </summary>
		public void ClearActions()
		{
			while (Actions.Count > 0)
			{
				PopAction();
			}
			BehaviourLogic.WaitForActionsToFinish = false;
			NextAction = null;
		}

		public void ShouldClearActions(bool clear)
		{
			if (clear)
			{
				ClearActions();
			}
		}

		/// <summary>
		/// Returns the player to a neutral Free state for a restart. Actions are cleared, with
		/// finalizers, before the behaviour ends, and the animator is reset before State becomes
		/// Free. Movement, tackle, pass, lineout, ruck and celebration flags are cleared.
		/// </summary>
		public void ResetPlayer()
		{
			DropPlayerReferences();
			ClearActions();
			BehaviourLogic.EndBehaviour();
			MovementLogic.MovementManager.TurnManager.HardCancelTurn();
			ResetAnimator();
			State = PlayerState.Free;
			TackleLogic.ResetPlayer();
			SpecialMoveLogic.ResetPlayer();
			TunableOffsetValid = false;
			MovementLogic.ResetPlayer();
			if (MovementLogic.PathFinding != null)
			{
				MovementLogic.PathFinding.OnGameplayReset();
			}
			SpecialMoveLogic.DecidedOnSpecialMove = false;
			SpecialMoveLogic.SpecialMoveResetTimer = 0f;
			DefensiveLogic.IsFooledByDummyPass = false;
			DefensiveLogic.DummyFooledTime = 0f;
			PassCatchLogic.Reset();
			LineoutLogic.Reset();
			PreventPickUps = false;
			BehaviourLogic.DecidedOnBehaviour = false;
			CurrentRole = Role;
			LineoutLogic.CanCatchLineout = false;
			ListenForShouldReleaseBall = false;
			IsLeavingOffTheBall = false;
			CelebrationLogic.HasCelebrated = false;
			RuckLogic.IsFrozenForRuck = false;
			RuckLogic.HasEnteredRuck = false;
			ShouldJoinRuck = false;
			ShouldJoinMaul = false;
		}

		public void DropPlayerReferences()
		{
			MovementLogic.DropPlayerReferences();
			DefensiveLogic.DropPlayerReferences();
			PassCatchLogic.DropPlayerReferences();
		}

		/// <summary>
		/// Zeroes all speeds and pins the movement target to the current spot with stop-at-target
		/// on.
		/// </summary>
		public void StopDead()
		{
			MovementLogic.ForwardSpeed = 0f;
			MovementLogic.SideSpeed = 0f;
			MovementLogic.DesiredSpeed = 0f;
			MovementLogic.Target = Position;
			MovementLogic.StopAtTarget = true;
		}

		/// <summary>
		/// All special moves require a standing player in Free state and replace the current
		/// actions.
		/// </summary>
		public void ShoulderCharge()
		{
			if (!IsLyingDown && State == PlayerState.Free)
			{
				SetAction(SpecialMoveLogic.GetPlaySpecialMoveAction(TackleAnimationData.SpecialCase.Charge, Vector3.forward));
			}
		}

		public void SpinLeft()
		{
			if (!IsLyingDown && State == PlayerState.Free)
			{
				SetAction(SpecialMoveLogic.GetPlaySpecialMoveAction(TackleAnimationData.SpecialCase.Spin, Vector3.left));
			}
		}

		public void SpinRight()
		{
			if (!IsLyingDown && State == PlayerState.Free)
			{
				SetAction(SpecialMoveLogic.GetPlaySpecialMoveAction(TackleAnimationData.SpecialCase.Spin, Vector3.right));
			}
		}

		public void JukeLeft()
		{
			if (!IsLyingDown && State == PlayerState.Free)
			{
				SetAction(SpecialMoveLogic.GetPlaySpecialMoveAction(TackleAnimationData.SpecialCase.SideStep, Vector3.left));
			}
		}

		public void JukeRight()
		{
			if (!IsLyingDown && State == PlayerState.Free)
			{
				SetAction(SpecialMoveLogic.GetPlaySpecialMoveAction(TackleAnimationData.SpecialCase.SideStep, Vector3.right));
			}
		}

		public void ArmBar()
		{
			if (!IsLyingDown && State == PlayerState.Free)
			{
				SetAction(SpecialMoveLogic.GetPlaySpecialMoveAction(TackleAnimationData.SpecialCase.Bar, Vector3.forward));
			}
		}

		public void AdvancedJukeLeft()
		{
			if (!IsLyingDown && State == PlayerState.Free)
			{
				SetAction(SpecialMoveLogic.GetPlayAdvancedJukeAction(Vector3.left));
			}
		}

		public void AdvancedJukeRight()
		{
			if (!IsLyingDown && State == PlayerState.Free)
			{
				SetAction(SpecialMoveLogic.GetPlayAdvancedJukeAction(Vector3.right));
			}
		}

		public void ContinueAdvancedJuke(float timeInFootPlant)
		{
			SpecialMoveLogic.ContinueAdvancedJuke(timeInFootPlant);
		}

		public void FailAdvancedJuke()
		{
			SpecialMoveLogic.FailAdvancedJuke();
		}

		public void ApplyCard(CardManager.CardType cardType, double time)
		{
			// A first yellow records the time. A yellow on an already yellow-carded player becomes
			// red. Either way the player is suspended, disabled and counted.
			if (cardType == CardManager.CardType.Yellow && CardType == CardManager.CardType.None)
			{
				CardTime = time;
			}
			else if (cardType == CardManager.CardType.Yellow && CardType == CardManager.CardType.Yellow)
			{
				cardType = CardManager.CardType.Red;
			}
			Team.HasSuspendedPlayer = true;
			IsSuspended = true;
			CardType = cardType;
			Team.DisablePlayer(this);
			if (cardType == CardManager.CardType.Red)
			{
				Team.Data.Roster[Index].player.RedCarded = true;
				Team.NumberOfRedCards++;
				GameStats.NumberOfRedCards++;
			}
			if (cardType == CardManager.CardType.Yellow)
			{
				Team.Data.Roster[Index].player.YellowCarded = true;
				Team.NumberOfYellowCards++;
				GameStats.NumberOfYellowCards++;
			}
			// Home or away is decided by comparing with the referee's home team.
			GameSettings.ControllerSettings teamType;
			if (team == Referee.HomeTeam)
			{
				teamType = GameSettings.ControllerSettings.HOME;
			}
			else
			{
				teamType = GameSettings.ControllerSettings.AWAY;
			}
			Team.UpdateRolePlayers();
			GameEventManager.Instance.FireEvent(new CardGiven
			{
				CardType = cardType,
				Active = true,
				TeamType = teamType,
				PlayerId = PlayerId
			});
			GameHudViewController.Side side = GameHudViewController.Side.NONE;
			if (team == Referee.HomeTeam)
			{
				side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.HOME);
			}
			else if (team == Referee.AwayTeam)
			{
				side = GameHudViewController.GetInstance().GetTeamGUISide(GameSettings.ControllerSettings.AWAY);
			}
			// CardType already holds the upgraded value here, so a second yellow shows the
			// red-card message.
			if (CardType == CardManager.CardType.Red)
			{
				GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_RED_CARD"), Name, Tunables.GetInstance().PenaltyRefereeMessageDisplaytime, Menu.RefereeMessage.MessageColor.RED_CARD, false);
			}
			else
			{
				GameHudViewController.GetInstance().SendRefereeMessage(side, LocalizedTextObject.GetLocalizedText("STR_REF_TITLE_YELLOW_CARD"), Name, Tunables.GetInstance().PenaltyRefereeMessageDisplaytime, Menu.RefereeMessage.MessageColor.YELLOW_CARD, false);
			}
		}

		/// <summary>
		/// Records the injury, bumps the team's permanent or temporary count, passes the matching
		/// health event and fires PlayerInjured.
		/// </summary>
		public void ApplyInjury(PlayerInjuryTypes injuryType)
		{
			IsInjured = true;
			InjuryType = injuryType;
			Team.HasInjuredPlayer = true;
			if (InjuryType == PlayerInjuryTypes.Permanent)
			{
				Team.NumberOfPermanentInjuries++;
				UpdatePlayerHealth(PlayerAttributes.HealthModifyingEvent.PermanentInjury);
			}
			else
			{
				Team.NumberOfTemporaryInjuries++;
				UpdatePlayerHealth(PlayerAttributes.HealthModifyingEvent.TemporaryInjury);
			}
			GameEventManager.Instance.FireEvent(new PlayerInjured
			{
				InjuredPlayer = this,
				InjuryType = InjuryType
			});
		}

		public void ClearInjury()
		{
			// The previous type decides which team count is decremented. Any type other than
			// Permanent decrements the temporary count.
			PlayerInjuryTypes previousInjuryType = InjuryType;
			IsInjured = false;
			InjuryType = PlayerInjuryTypes.None;
			if (previousInjuryType == PlayerInjuryTypes.Permanent)
			{
				Team.NumberOfPermanentInjuries--;
			}
			else
			{
				Team.NumberOfTemporaryInjuries--;
			}
		}

		public void KickOff()
		{
			// During a drop-out, the kick runs as a resume-play kick intent.
			if (Referee.State == Referee.GameState.DropOut)
			{
				SetAction(KickLogic.KickIntent(KickLogic.KickIntention.ResumePlay));
			}
			else
			{
				SetAction(KickLogic.KickOff());
			}
		}

		public void ConversionKick(Vector3 velocity, Vector3 direction)
		{
			SetAction(KickLogic.ConversionKickBall(velocity, direction));
		}

		public void PlaceBallForConversionKick()
		{
			SetAction(KickLogic.PlaceBallForConversion());
		}

		/// <summary>
		/// The following …Event methods only set flags or values that the kick, lineout, tackle,
		/// turn and scrum-half logic read elsewhere.
		/// </summary>
		public void KickDropBallEvent()
		{
			KickLogic.KickDropBall = true;
		}

		public void KickBallBounceEvent()
		{
			KickLogic.KickBallBounce = true;
		}

		public void KickBallContactEvent()
		{
			KickLogic.KickContactBall = true;
		}

		public void TapKickCatchBallEvent()
		{
			KickLogic.TapKickCatchBall = true;
		}

		public void BallTouchedDownEvent()
		{
			// Ends the waits in DiveForTry, TouchDownForTry and InterruptActionToTouchDownForTry.
			BallTouchedDown = true;
		}

		public void BallReleasedEvent()
		{
			BallReleased = true;
		}

		public void EnterLineoutCatchWindowEvent()
		{
			LineoutLogic.CanCatchLineout = true;
		}

		public void ExitLineoutCatchWindowEvent()
		{
			LineoutLogic.CanCatchLineout = false;
		}

		public void LineOutToMaulSlide(float slideDuration)
		{
			Team.LineoutTeam.StartSlidingFrontPodForMaul(slideDuration);
		}

		public void EnterTackledCheckForTryEvent()
		{
			TackleLogic.TackledCheckForTry = true;
		}

		public void ExitTackledCheckForTryEvent()
		{
			TackleLogic.TackledCheckForTry = false;
		}

		/// <summary>
		/// A human ball carrier being tackled gets the arm mask set and animator layers 1 and 2 at
		/// full weight.
		/// </summary>
		public void TackledWaitToReleaseEvent()
		{
			if (IsHuman && HasBall)
			{
				Animator.SetBool(PlayerAnimator.MaskArms, true);
				Animator.SetLayerWeight(1, 1f);
				Animator.SetLayerWeight(2, 1f);
			}
		}

		/// <summary>
		/// Lineout tap-down: it drops the ball and sends it to where the current scrum-half's
		/// chosen catch will put its hands, then records the scrum-half as intended catcher.
		/// </summary>
		public void LineoutCatchPassEvent()
		{
			if (HasBall)
			{
				ReleaseBall();
				Team.LineoutTeam.TappedBall = true;
				Player playerByCurrentRole = Team.GetPlayerByCurrentRole(PlayerRole.ScrumHalf);
				CatchInfo catchInfo = PassCatchLogic.CatchAnimationDatabase.ChooseCatch(ScrumHalfLineoutCatchHeight, playerByCurrentRole.ActualAverageSpeed);
				Vector3 flatOffset = catchInfo.OffsetFromRoot.Flattened();
				// The catch offset is flattened and rotated from world forward into the
				// scrum-half's facing. The height is then taken back from the unflattened offset.
				Vector3 rotatedOffset = Util.RotateVectorAroundYWithOtherVector(Vector3.forward, playerByCurrentRole.Forward, flatOffset);
				Vector3 catchPosition = playerByCurrentRole.Position + rotatedOffset;
				catchPosition.y = catchInfo.OffsetFromRoot.y;
				float distance = Extensions.DistXZ(Ball.Position, catchPosition);
				Ball.SendToTarget(catchPosition, LineoutTunables.GetInstance().LineoutPassTapSpeed, Vector3.zero, PassTunables.GetInstance().PassRotation, true);
				Ball.IsBeingPassed = true;
				Ball.PassedBy = this;
				if (Ball.PassInfo != null)
				{
					Ball.PassInfo.IntendedCatcher = playerByCurrentRole;
					// Catch time is horizontal distance over tap speed. A distance of 6 at speed
					// 12 gives 0.5 s.
					Ball.PassInfo.IntendedCatchTime = distance / LineoutTunables.GetInstance().LineoutPassTapSpeed;
				}
				else
				{
					Ball.SetPassInfo(new PassInfo
					{
						IntendedCatcher = playerByCurrentRole,
						IntendedCatchTime = distance / LineoutTunables.GetInstance().LineoutPassTapSpeed
					});
					Ball.LastPassDirection = PassCatchLogic.PassDirection.None;
				}
			}
		}

		public void OnAudioAnimationEvent(int tag)
		{
			GameEventManager.Instance.FireEvent(new AudioAnimationEvent
			{
				AnimationTag = tag,
				AnimationPlayer = this
			});
		}

		public bool DoesBallAppearToBeGoingOutOfBounds()
		{
			Vector3 nextBounce = Ball.GetNextBounce();
			bool outOfBounds = !Ball.IsInBounds();
			bool bounceNearTouchline = Mathf.Abs(nextBounce.x) >= 31.82f - Tunables.GetInstance().BallOutOfBoundsThreshold;
			bool fastEnough = Ball.Velocity.magnitude >= Tunables.GetInstance().BallVelocityToConsiderBouncingOutOfBounds;
			// True if the ball is already out, or if its next bounce lands within the tunable
			// margin of |x| = 31.82 while the ball moves at least the threshold speed.
			return outOfBounds || (bounceNearTouchline && fastEnough);
		}

		public void ReleaseBallEvent()
		{
			// The event reaches every player, but only the named player releases the ball, in
			// OnShouldReleaseBall.
			GameEventManager.Instance.FireEvent(new ShouldReleaseBall
			{
				Player = this
			});
			ShouldReleaseBall = true;
		}

		public void HoldBallEvent()
		{
			ShouldHoldBall = true;
		}

		public void LateInRunEvent()
		{
			IsLateInRun = true;
		}

		public void TurnCancelWindowEnded()
		{
			MovementLogic.MovementManager.TurnManager.CanCancelTurn = false;
		}

		public void PivotIsComplete()
		{
			MovementLogic.MovementManager.TurnManager.IsPivotComplete = true;
		}

		/// <summary>
		/// If the get-up flag is not set, the player is frozen in place and marked to join the
		/// ruck. Otherwise the animator is unfrozen.
		/// </summary>
		public void FreezeForRuck()
		{
			if (!Animator.GetBool(PlayerAnimator.CanGetUp))
			{
				ShouldJoinRuck = true;
				RuckLogic.IsFrozenForRuck = true;
				Animator.Freeze();
			}
			else
			{
				Animator.Unfreeze();
			}
		}

		public void BeginScrumHalfRotationEvent(float actualAngleDeflection)
		{
			ScrumHalfLogic.ApplyScrumHalfRotation = true;
			ScrumHalfLogic.ActualScrumHalfPassAngle = actualAngleDeflection;
		}

		public void ScrumHalfRotationTimeEvent(float timeToRotate)
		{
			ScrumHalfLogic.ScrumHalfTimeToRotate = timeToRotate;
		}

		/// <summary>
		/// Yields null until the test passes, so the caller resumes one UpdateActions step after it
		/// does.
		/// </summary>
		public IEnumerator WaitForBool(BoolFunc testFunc)
		{
			while (!testFunc())
			{
				yield return null;
			}
		}

		/// <summary>
		/// Holds position for as long as the player is CPU-controlled. It ends only when the player
		/// becomes human-controlled.
		/// </summary>
		public IEnumerator Wait()
		{
			MovementLogic.StopAtTarget = true;
			while (true)
			{
				if (IsHuman)
				{
					break;
				}
				MovementLogic.Target = Position;
				yield return null;
			}
		}

		/// <summary>
		/// Holds position until the masked pass animation ends or a human takes control.
		/// </summary>
		public IEnumerator WaitForPassAnimationToComplete()
		{
			MovementLogic.StopAtTarget = true;
			while (IsInMaskedPassingState())
			{
				if (IsHuman)
				{
					break;
				}
				MovementLogic.Target = Position;
				yield return null;
			}
		}

		public IEnumerator ContinueMovementUntilPassAnimationCompletes()
		{
			MovementLogic.StopAtTarget = false;
			while (IsInMaskedPassingState())
			{
				if (IsHuman)
				{
					break;
				}
				// Keeps steering 10 units ahead along the facing so the player runs on through the
				// pass.
				MovementLogic.Target = Position + Forward * 10f;
				yield return null;
			}
		}

		/// <summary>
		/// Counts the player's recorded frame deltas. With 1/30 s frames, 0.5 s takes about 15
		/// steps.
		/// </summary>
		public IEnumerator WaitSecondsAction(float timeInSeconds)
		{
			float timer = 0f;
			while (timer < timeInSeconds)
			{
				timer += DeltaTime;
				yield return null;
			}
		}

		/// <summary>
		/// Walks casually to (x, 0, 0) at the current x, then never ends on its own, so it must be
		/// cleared or replaced.
		/// </summary>
		public IEnumerator MoveToPostGoalKickPosition()
		{
			Animator.SetBool(PlayerAnimator.CasualMotion, true);
			MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;
			yield return MovementLogic.MoveToPointHighPriorityFreeNoPathfinding(new Vector3(Position.x, 0f, 0f), new Vector3(Position.x, 0f, 0f));
			while (true)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Compares squared horizontal distances. A tie still counts as closest because only a
		/// strictly nearer teammate returns false.
		/// </summary>
		public bool IsClosestOnTeamToTarget(Vector3 target, bool skipHuman = false)
		{
			float ownDistanceSqr = Extensions.MagXZSqr(target - Position);
			for (int i = 0; i < Team.Players.Length; i++)
			{
				Player player = Team.Players[i];
				if (object.ReferenceEquals(player, this))
				{
					continue;
				}
				if (player.IsHuman && skipHuman)
				{
					continue;
				}
				float distanceSqr = Extensions.MagXZSqr(target - player.Position);
				if (distanceSqr < ownDistanceSqr)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Same as IsClosestOnTeamToTarget but ignores teammates that are not IsAvailable.
		/// </summary>
		public bool IsClosestAvailableOnTeamToTarget(Vector3 target, bool skipHuman = false)
		{
			float ownDistanceSqr = Extensions.MagXZSqr(target - Position);
			for (int i = 0; i < Team.Players.Length; i++)
			{
				Player player = Team.Players[i];
				if (object.ReferenceEquals(player, this))
				{
					continue;
				}
				if (player.IsHuman && skipHuman)
				{
					continue;
				}
				if (!player.IsAvailable)
				{
					continue;
				}
				float distanceSqr = Extensions.MagXZSqr(target - player.Position);
				if (distanceSqr < ownDistanceSqr)
				{
					return false;
				}
			}
			return true;
		}

		public bool IsInOpponentEndZone(float zOffset = 0f)
		{
			bool result;
			// The end zone runs from just beyond GoalLineZ plus zOffset up to 64.15 minus zOffset
			// in the attacking direction, with |x| at most 31.82.
			if (Position.z * TargetGoalDirection > FieldConstants.GoalLineZ + zOffset && Position.z * TargetGoalDirection <= 64.15f - zOffset)
			{
				result = (Mathf.Abs(Position.x) <= 31.82f);
			}
			else
			{
				result = false;
			}
			return result;
		}

		public bool IsInOwnEndZone()
		{
			return Position.z * TargetGoalDirection < -FieldConstants.GoalLineZ;
		}

		/// <summary>
		/// Zones along z in the attacking direction: own 22 is from -GoalLineZ up to but not
		/// including -28, the middle is -28 to 28, and opponent 22 is above 28 up to GoalLineZ.
		/// </summary>
		public bool IsInOwn22()
		{
			return Position.z * TargetGoalDirection >= -FieldConstants.GoalLineZ && Position.z * TargetGoalDirection < -28f;
		}

		public bool IsInOpponent22()
		{
			return Position.z * TargetGoalDirection > 28f && Position.z * TargetGoalDirection <= FieldConstants.GoalLineZ;
		}

		public bool IsInMiddleOfPitch()
		{
			return Position.z * TargetGoalDirection >= -28f && Position.z * TargetGoalDirection <= 28f;
		}

		public bool IsInOwnHalf()
		{
			// Mathf.Sign returns 1 for 0, so at z = 0 a team attacking towards +z is not in its
			// own half.
			return !(Mathf.Sign(Position.z) == TargetGoalDirection);
		}

		public bool IsInBounds()
		{
			// True when the player is in any of the z zones. Only the opponent end zone also
			// checks x.
			return IsInMiddleOfPitch() || IsInOpponent22() || IsInOwn22() || IsInOwnEndZone() || IsInOpponentEndZone();
		}

		/// <summary>
		/// Answers a teammate's call for the ball. A short pass beyond the short radius becomes a
		/// long one. The side is Right when the caller is at or to the right in the attacking
		/// direction. The pass is triggered and release listening re-armed.
		/// </summary>
		public void PassRequestedByPlayer(Player requestingPlayer, PassCatchLogic.PassType passType)
		{
			if (passType == PassCatchLogic.PassType.Short)
			{
				float distanceSqr = Extensions.DistXZSqr(requestingPlayer.Position, Position);
				if (distanceSqr > PassTunables.GetInstance().PassShortRadiusMax * PassTunables.GetInstance().PassShortRadiusMax)
				{
					passType = PassCatchLogic.PassType.Long;
				}
			}
			FormationType formationType = PassCatchLogic.GetFormationTypeFromPassType(passType);
			PassCatchLogic.PassDirection direction = ((requestingPlayer.Position.x - Position.x) * TargetGoalDirection >= 0f) ? PassCatchLogic.PassDirection.Right : PassCatchLogic.PassDirection.Left;
			PassCatchLogic.SetupPass(requestingPlayer, formationType, direction, false, false, requestingPlayer.Position, passType, null);
			PassCatchLogic.TriggerPass();
			ListenForShouldReleaseBall = true;
		}

		public void KickRequestedByPlayer(Kicking.KickType kickType, Player requestingPlayer)
		{
			// Punts and drop goals kick from the carrier. Chip, grubber and up-and-under kick
			// ahead of the requester. Both make the behaviour wait for the actions. Other kick
			// types do nothing.
			switch (kickType)
			{
			case Kicking.KickType.Punt:
			case Kicking.KickType.DropGoal:
				SetAction(KickLogic.KickBall(kickType));
				BehaviourLogic.WaitForActionsToFinish = true;
				break;
			case Kicking.KickType.Chip:
			case Kicking.KickType.Grubber:
			case Kicking.KickType.UpUnder:
				SetAction(KickLogic.KickBallAheadOfPlayer(kickType, requestingPlayer));
				BehaviourLogic.WaitForActionsToFinish = true;
				break;
			}
		}

		/// <summary>
		/// Returns any current scissor runner to the pass line, then takes the short option on the
		/// side given by facing. (FacingDirectionDegrees - 180) × direction below 0 means Right, so
		/// facing 90° attacking +z picks Right. The new runner leaves the pass line.
		/// </summary>
		public void CallForScissor()
		{
			if (!object.ReferenceEquals(Team.ScissorPlayer, null))
			{
				Team.Passline.AddPlayerToBestSlot(Team.ScissorPlayer);
			}
			if ((FacingDirectionDegrees - 180f) * Team.TargetDirection < 0f)
			{
				Team.ScissorPlayer = Team.Passline.GetPassOption(PassCatchLogic.PassType.Short, PassCatchLogic.PassDirection.Right);
			}
			else
			{
				Team.ScissorPlayer = Team.Passline.GetPassOption(PassCatchLogic.PassType.Short, PassCatchLogic.PassDirection.Left);
			}
			if (!object.ReferenceEquals(Team.ScissorPlayer, null))
			{
				Team.ScissorPlayer.PasslineLogic.LeavePassline();
			}
		}

		[Conditional("DEBUGBUILD")]
		public void Log(string logMessage)
		{
		}

		/// <summary>
		/// Animator recording and playback are used only when mecanim replays are enabled.
		/// Otherwise replays store transforms in GetFrameData.
		/// </summary>
		public void StartRecording(int maxNumFrames, bool clear)
		{
			if (DebugFlags.GetInstance().EnableMecanimReplays)
			{
				playerAnimator.StartRecording(maxNumFrames, clear);
			}
		}

		public void StopRecording()
		{
			if (DebugFlags.GetInstance().EnableMecanimReplays)
			{
				playerAnimator.StopRecording();
			}
		}

		public void StartPlayBack()
		{
			playerAnimator.StartPlayback();
			// The live animator is disabled during playback so it does not fight the recorded
			// poses.
			playerAnimator.Animator.enabled = false;
		}

		public void StopPlayBack()
		{
			playerAnimator.StopPlayback();
			playerAnimator.Animator.enabled = true;
		}

		public RecordableFrame GetFrameData(float deltaTime)
		{
			RecordableFrame result = new RecordableFrame();
			result.Position = Position;
			result.Rotation = Rotation;
			if (DebugFlags.GetInstance().EnableMecanimReplays)
			{
				// With mecanim replays, the frame also stores the recorder time, and its delta is
				// scaled by the playback speed.
				result.DeltaTime = deltaTime * playerAnimator.PlaybackSpeed;
				result.AnimatorTime = playerAnimator.Animator.recorderStopTime;
			}
			else
			{
				result.DeltaTime = deltaTime;
			}
			return result;
		}

		private void ApplyDebugReplayData(RecordableFrame replayFrame)
		{
		}

		public void ApplyReplayFrame(RecordableFrame replayFrame)
		{
			if (DebugFlags.GetInstance().EnableMecanimReplays)
			{
				playerAnimator.PlaybackTime = replayFrame.AnimatorTime;
			}
			else
			{
				Position = replayFrame.Position;
				Rotation = replayFrame.Rotation;
			}
			ApplyDebugReplayData(replayFrame);
		}

		/// <summary>
		/// Blends either the recorder times or the position (lerp) and rotation (slerp) between two
		/// frames by t.
		/// </summary>
		public void InterpolateAndApply(float t, RecordableFrame frame1, RecordableFrame frame2)
		{
			if (DebugFlags.GetInstance().EnableMecanimReplays)
			{
				playerAnimator.InterpolateFrames(t, frame1.AnimatorTime, frame2.AnimatorTime);
			}
			else
			{
				Position = Vector3.Lerp(frame1.Position, frame2.Position, t);
				Rotation = Quaternion.Slerp(frame1.Rotation, frame2.Rotation, t);
			}
			ApplyDebugReplayData(frame1);
		}

		public void PlaybackUpdate(RecordableFrame replayFrame)
		{
		}

		/// <summary>
		/// Updates distance stats once per moving frame, using Time.deltaTime and total speed.
		/// Gaining the ball starts a new carry. Losing it adds the carry's gain to the stats and,
		/// if the carry exceeded DISTANCE_CONSIDERED_RUN, counts a run, fires LineBreak and updates
		/// the longest gain. While carrying, it adds forward progress.
		/// </summary>
		private void OnPlayerMoved()
		{
			float distanceMoved = Time.deltaTime * MovementLogic.TotalSpeed;
			GameStats.DistanceRun += distanceMoved;
			bool ballStateChanged = HasBall != lastBallState;
			if (HasBall && ballStateChanged)
			{
				lastDistanceWithBallGained = 0f;
				lastDistanceWithBall = 0f;
				farthestBackZWithBall = Position.z;
			}
			else if (!HasBall && ballStateChanged)
			{
				GameStats.DistanceRunWithBall += distanceMoved;
				GameStats.MetresGainedWithBall += lastDistanceWithBallGained;
				lastDistanceWithBall += distanceMoved;
				if (lastDistanceWithBall > DISTANCE_CONSIDERED_RUN)
				{
					GameStats.NumberOfRuns++;
					GameEventManager.Instance.FireEvent(new LineBreak
					{
						PlayerID = PlayerId,
						Distance = LastDistanceWithBallGained
					});
					if (lastDistanceWithBallGained > GameStats.LongestGain)
					{
						GameStats.LongestGain = lastDistanceWithBallGained;
					}
				}
			}
			else if (HasBall && !ballStateChanged)
			{
				if (Position.z * TargetGoalDirection < farthestBackZWithBall * TargetGoalDirection)
				{
					farthestBackZWithBall = Position.z;
				}
				float forwardComponent = MovementLogic.MoveVector.z * TargetGoalDirection;
				// Gain is the move vector's attacking-direction component times forward speed
				// times the frame time, floored at 0. With 0.8 × 5 × 0.02 the gain is 0.08.
				lastDistanceWithBallGained += forwardComponent * MovementLogic.ForwardSpeed * Time.deltaTime;
				if (lastDistanceWithBallGained < 0f)
				{
					lastDistanceWithBallGained = 0f;
				}
				GameStats.DistanceRunWithBall += distanceMoved;
				lastDistanceWithBall += distanceMoved;
			}
			lastBallState = HasBall;
		}

		/// <summary>
		/// Half-time, full-time and extra-time apply fixed amounts. Playing applies a rate chosen
		/// by the current energy band, times the frame delta and healthTimeMultiplier. A rate of
		/// 0.2 at 0.02 s with multiplier 0.5 gives 0.002.
		/// </summary>
		public void UpdatePlayerHealth(PlayerAttributes.HealthModifyingEvent healthEvent)
		{
			switch (healthEvent)
			{
			case PlayerAttributes.HealthModifyingEvent.Halftime:
				Attributes.UpdateHealth(HealthTunables.GetInstance().HalftimeHealthModifier);
				break;
			case PlayerAttributes.HealthModifyingEvent.Fulltime:
				Attributes.UpdateHealth(HealthTunables.GetInstance().FulltimeHealthModifier);
				break;
			case PlayerAttributes.HealthModifyingEvent.ExtraTime:
				Attributes.UpdateHealth(HealthTunables.GetInstance().OvertimeHealthModifier);
				break;
			case PlayerAttributes.HealthModifyingEvent.Playing:
			{
				PlayerAttributes.HealthLossModifier currentEnergyLevel = Attributes.GetCurrentEnergyLevel();
				float rate = 1f;
				switch (currentEnergyLevel)
				{
				case PlayerAttributes.HealthLossModifier.LowEnergy:
					rate = HealthTunables.GetInstance().LowEnergyRate;
					break;
				case PlayerAttributes.HealthLossModifier.MediumEnergy:
					rate = HealthTunables.GetInstance().MediumEnergyRate;
					break;
				case PlayerAttributes.HealthLossModifier.HighEnergy:
					rate = HealthTunables.GetInstance().HighEnergyRate;
					break;
				case PlayerAttributes.HealthLossModifier.VeryHighEnergy:
					rate = HealthTunables.GetInstance().VeryHighEnergyRate;
					break;
				}
				Attributes.UpdateHealth(rate * deltaTime * healthTimeMultiplier);
				break;
			}
			}
		}

		public void UpdatePlayerEnergy(PlayerAttributes.EnergyModifyingEvent energyEvent)
		{
			// With fatigue off in the game options, no energy event has any effect.
			if (!GameManager.GetInstance().GetGameOptions().FatigueEnabled)
			{
				return;
			}
			switch (energyEvent)
			{
			case PlayerAttributes.EnergyModifyingEvent.GetTackled:
				Attributes.UpdateEnergy(HealthTunables.GetInstance().GetTackledHealthModifier);
				break;
			case PlayerAttributes.EnergyModifyingEvent.LineoutJump:
				Attributes.UpdateEnergy(HealthTunables.GetInstance().LineoutJumpHealthModifier);
				break;
			case PlayerAttributes.EnergyModifyingEvent.LineOutLift:
				Attributes.UpdateEnergy(HealthTunables.GetInstance().LineoutLiftHealthModifier);
				break;
			case PlayerAttributes.EnergyModifyingEvent.MakeTackle:
				Attributes.UpdateEnergy(HealthTunables.GetInstance().MakeTackleHealthModifier);
				break;
			case PlayerAttributes.EnergyModifyingEvent.Mauling:
				Attributes.UpdateEnergy(HealthTunables.GetInstance().MaulingHealthModifier);
				break;
			case PlayerAttributes.EnergyModifyingEvent.Moving:
			{
				// Speed ratio to the maximum is mapped around RunningSpeed. Below it the
				// modifier's sign flips and it scales by the shortfall fraction. Above it, it
				// scales by the excess fraction. With RunningSpeed 0.5, ratios 0.25 and 0.75 both
				// scale by 0.5, with opposite signs.
				float maxSpeed = Attributes.GetMaxSpeed();
				float speed = Mathf.Sqrt(MovementLogic.ForwardSpeed * MovementLogic.ForwardSpeed + MovementLogic.SideSpeed * MovementLogic.SideSpeed);
				float speedRatio = 1f;
				if (maxSpeed != 0f)
				{
					speedRatio = speed / maxSpeed;
				}
				float movingModifier = HealthTunables.GetInstance().MovingHealthModifier;
				if (speedRatio < HealthTunables.GetInstance().RunningSpeed)
				{
					movingModifier *= -1f;
					speedRatio = (HealthTunables.GetInstance().RunningSpeed - speedRatio) / HealthTunables.GetInstance().RunningSpeed;
				}
				else
				{
					speedRatio = (speedRatio - HealthTunables.GetInstance().RunningSpeed) / (1f - HealthTunables.GetInstance().RunningSpeed);
				}
				movingModifier *= deltaTime * speedRatio;
				Attributes.UpdateEnergy(movingModifier);
				break;
			}
			case PlayerAttributes.EnergyModifyingEvent.ReplenishEnergyToFull:
				Attributes.UpdateEnergy(float.MaxValue);
				break;
			case PlayerAttributes.EnergyModifyingEvent.Rucking:
				Attributes.UpdateEnergy(HealthTunables.GetInstance().RuckingHealthModifier);
				break;
			case PlayerAttributes.EnergyModifyingEvent.Scrummaging:
				Attributes.UpdateEnergy(HealthTunables.GetInstance().ScrummagingHealthModifier);
				break;
			case PlayerAttributes.EnergyModifyingEvent.Standing:
			{
				float energyModifier = HealthTunables.GetInstance().StandingHealthModifier * deltaTime;
				Attributes.UpdateEnergy(energyModifier);
				break;
			}
			}
		}

		/// <summary>
		/// Every stoppage refills energy for players still in the match.
		/// </summary>
		public void OnRefereeStoppage(RefereeStoppage eventData)
		{
			if (!IsSubstitutedOut)
			{
				UpdatePlayerEnergy(PlayerAttributes.EnergyModifyingEvent.ReplenishEnergyToFull);
			}
		}
	}
}
