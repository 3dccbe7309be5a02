/*
 * Drives one rugby player's passing and catching. It chooses a receiver, plans where and when the
 * ball should meet him, launches the ball, and steers receivers or interceptors frame by frame
 * until someone catches it. Receiver choice runs through CanPassRadius,
 * ChooseDirectionalPassTarget and the suitability scores. SetupPass and ReleasePass build a
 * PassInfo through EstimateBestBallTarget and store it on the Ball, and the catching coroutines
 * read that PassInfo back. A pass is split in time: SetupPass clears Player.ShouldReleaseBall and
 * the animation is triggered, then the coroutines wait for that flag before ReleasePass sends the
 * ball. Catch coroutines (DoCatch, IntendedCatcherPreCatch, InterceptPass, CatchHighBall) end in
 * MakeCatchAction, which may start a queued pass at once.
 */
using System;
using System.Collections;

using UnityEngine;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.HBDebug;

namespace PELRILOR.Rugby.Gameplay
{
	/// <summary>
	/// Each Player owns one instance. Some methods are called on another player's instance:
	/// SetupPass calls the receiver's PredictCatcherMoveVector, and FindMostSuitablePassOption
	/// calls the receivers' suitability methods. Per-player state such as the directional-target
	/// hysteresis and the cached scores lives here, and Reset and FinishCatching clear it.
	/// </summary>
	public class PassCatchLogic
	{
		/// <summary>
		/// Pass kinds handed to Passline.GetPassOption and the animator. Ruck, Scrum and Maul
		/// variants map to a FormationType in GetFormationTypeFromPassType, and Chistera selects
		/// its own tunables. SetupScrumHalfPassBall replaces Dummy with the formation's long pass,
		/// and the scrum-half directional path passes None.
		/// </summary>
		public enum PassType
		{
			Dummy,
			Short,
			Long,
			DoubleLong,
			Lineout,
			QuickLineout,
			RuckLong,
			RuckShort,
			ScrumLong,
			ScrumShort,
			MaulLong,
			MaulShort,
            Chistera,
	        DirectionalShort,
			None
		}

		public enum DirectionalPassMethod
		{
			Existing,
			Hardcoded,
			Ranked
		}

		/// <summary>
		/// Cast to int for the ScrumHalfPassType animator parameter and matched against
		/// ScrumHalfAnimationInfo.Type; Short has the value 0.
		/// </summary>
		public enum ScrumHalfPassType
		{
			Short,
			Long,
			Dive
		}

		/// <summary>
		/// Sides are relative to the attacking direction. Code multiplies x offsets by the team's
		/// direction and turns Left into -1 and Right into +1. None means no side, for example
		/// Ball.LastPassDirection after an interception.
		/// </summary>
		public enum PassDirection
		{
			Left,
			Right,
			None
		}

		/// <summary>
		/// Memo cell for a score. Dirty means Value must be recomputed. GetSuitabilityAsPassOption
		/// clears Dirty after filling Value, so whoever invalidates the score must set Dirty back
		/// to true.
		/// </summary>
		public class CachedFloat
		{
			public float Value;
			public bool Dirty;
		}

		public struct PassOption
		{
			public Player Player;
			public float Suitability;
		}

		/// <summary>
		/// Seconds assumed before release for a normal pass animation (ChisteraTime for a
		/// chistera). The same value also serves as a small speed cutoff in
		/// EstimateBestBallTarget's retry test and in IntendedCatcherPreCatch's slow-start test.
		/// </summary>
		public const float RegularPassTime = 0.2f;
		public const float ChisteraTime = 0.5f;
		/// <summary>
		/// Metres by which DoCatch and InterceptPass extend the movement target past the catch
		/// target, along the approach line.
		/// </summary>
		public const float GraceDistance = 3f;
		public const float TowardsTargetAngleThreshold = 30f;
		/// <summary>
		/// Degrees: a move vector more than this from facing, or from the direction to the ball,
		/// counts as moving backwards.
		/// </summary>
		public const float ForwardAngleThreshold = 90f;
        /// <summary>
        /// Speed cutoff above which a runner counts as carrying momentum: his heading is kept or
        /// the carrier's heading is followed.
        /// </summary>
        public const float RetainMomentumSpeed = 3f;
		/// <summary>
		/// Used as a 0.1 radius for debug circles. The same value is reused as a time in seconds
		/// (Ball.TimeHeld waits), a Slerp fraction, a margin on the speed proportion and a
		/// crossfade duration.
		/// </summary>
		private const float SafetyDistance = 0.1f;
		/// <summary>
		/// Step size passed as timeGranularity to GetTimeToEarliestInterception, so each prediction
		/// tests one catcher position per 1/60 s.
		/// </summary>
		public const float SixtyFPS = 1f / 60f;
		/// <summary>
		/// Returned by GetSuitabilityAsPassOption for unavailable players.
		/// FindMostSuitablePassOption starts from float.MinValue, so such a player can still win
		/// when nobody scores higher.
		/// </summary>
		public const float CompletelyUnsuitableWeight = -1000f;

        public Player Player;

		/// <summary>
		/// Set when a pass animation trigger fires. Cleared when the ball leaves
		/// (FinishReleasePass, PassBallToNobody) or when ReleasePass finds no target.
		/// </summary>
		public bool HasPassBeenTriggered;
		/// <summary>
		/// Set by PassBall once a pass action is queued or an offload is started; cleared together
		/// with HasPassBeenTriggered.
		/// </summary>
		public bool HasPassActionBeenSet;
		/// <summary>
		/// Set when a tackled player offloads and no receiver is found.
		/// </summary>
		public bool OffloadingToNobody;
		/// <summary>
		/// True while MakeCatchAction runs a pass that was queued during the incoming pass.
		/// </summary>
		public bool IsPerformingQueuedPass;
        public bool IsDirectionalPassingActive;
        public PassDirection CurrentDirection;

		/// <summary>
		/// Formation of the pass in progress. SetupPass stores it, and ReleasePass,
		/// ScrumHalfPassBall and the run-onto-ball and pre-catch coroutines on this instance read
		/// it when they look up tunables.
		/// </summary>
		private FormationType formationType;

		/// <summary>
		/// Hand positions from the previous frame, written by StorePreviousFrameHandPositions and
		/// used by CanCatchBall's sweep test. They are only as fresh as the last call to that
		/// method.
		/// </summary>
		private Vector3 rightHandPreviousFramePos;
		private Vector3 leftHandPreviousFramePos;

		/// <summary>
		/// Catch choice slots passed to CatchAnimationDatabase.GetCatchWithSpeed. Clean passes pick
		/// Mid or Front at random; poor passes pick Low or High.
		/// </summary>
		private const int LowCatchIndex = 0;
		private const int HighCatchIndex = 3;
        private const int MidCatchIndex = 1;
		private const int FrontCatchIndex = 2;

		/// <summary>
		/// Slot indices of DirectionalPassOptions, filled by PopulateDirectionalPassOptions.
		/// </summary>
		private const int LeftOptionIndex = 0;
		private const int RightOptionIndex = 1;
		private const int LeftSupportOptionIndex = 2;
		private const int RightSupportOptionIndex = 3;
		private const int NumDirectionalPassOptions = 4;
		/// <summary>
		/// Signed side values fed to the PassDirection animator parameter and the scrum-half table.
		/// SetupPass flips them when the passer faces his own goal.
		/// </summary>
		private const int LeftSide = -1;
		private const int RightSide = 1;
        
        /// <summary>
        /// Four-slot array, allocated in the constructor and nulled in OnDestroy. A slot is null
        /// when that side has no option.
        /// </summary>
        public Player[] DirectionalPassOptions;

        /// <summary>
        /// Cached result of GetDesireToPassWeight, valid while isDesireToPassValid is true. In this
        /// class the flag is set false only through the IsDesireToPassValid setter.
        /// </summary>
        private float desireToPassCache;
        private bool isDesireToPassValid;

        /// <summary>
        /// Cached winner of FindMostSuitablePassOption, returned as is while
        /// isMostSuitablePassOptionValid is true.
        /// </summary>
        private Player mostSuitablePassOption;
        private bool isMostSuitablePassOptionValid;

        /// <summary>
        /// Suitability caches for this player as a receiver, created dirty in the constructor. The
        /// Standard and DummyPass caches are filled by their GetSuitabilityAsPassOption wrappers.
        /// </summary>
        public CachedFloat PassOptionSuitabilityStandard;
        public CachedFloat PassOptionSuitabilityDummyPass;
        public CachedFloat PassOptionSuitabilityRankedDirectional;

		/// <summary>
		/// Receiver of the pass in progress. SetupPass sets it and the to-nobody paths null it.
		/// ReleasePass sends no ball when it is null.
		/// </summary>
		private Player passTarget;
		public Player PassTarget
		{
			get { return passTarget; }
			private set { passTarget = value; }
		}

		private bool isCatching;
		public bool IsCatching
		{
			get { return isCatching; }
			set { isCatching = value; }
		}

		private bool isDummyPassing;
		public bool IsDummyPassing
		{
			get { return isDummyPassing; }
			set { isDummyPassing = value; }
		}

		public bool IsIntercepting { get; set; }
		public bool HasMadeInterceptionDecision { get; set; }

	    /// <summary>
	    /// Target that directional passing has settled on. NewDirectionalPassTarget and
	    /// TimeOnNewDirectionalPassTarget track a challenger, which must persist before it replaces
	    /// this target (see ChooseDirectionalPassTarget).
	    /// </summary>
	    private Player currentDirectionalPassTarget;
	    public Player CurrentDirectionalPassTarget
	    {
	        get { return currentDirectionalPassTarget; }
	        set { currentDirectionalPassTarget = value; }
	    }

	    public Player NewDirectionalPassTarget { get; set; }
	    public float TimeOnNewDirectionalPassTarget { get; set; }
        private const float KickReceiverThreshold = 2f; // m/s

		public bool IsDesireToPassValid
		{
			get { return isDesireToPassValid; }
			set { isDesireToPassValid = value; }
		}
		public Player MostSuitablePassOption
		{
			get { return mostSuitablePassOption; }
			set { mostSuitablePassOption = value; }
		}
		public bool IsMostSuitablePassOptionValid
		{
			get { return isMostSuitablePassOptionValid; }
			set { isMostSuitablePassOptionValid = value; }
		}

		/// <summary>
		/// Scrum-half pass clips keyed by type, side and angle. For each side, angles up to 112.5
		/// use the 90 clips and angles from 112.5 to 180 use the 135 clips. Entries that omit Type
		/// are matched as Short only if that member defaults to 0, the value of
		/// ScrumHalfPassType.Short. Entries without MinAngle likewise start at the member's
		/// default.
		/// </summary>
		private static ScrumHalfAnimationInfo[] scrumHalfInfoList = new ScrumHalfAnimationInfo[]
	    {
	        new ScrumHalfAnimationInfo()
	        {
	            NameHash = PlayerAnimator.ScrumHalfShortPass90Left,
	            Direction = LeftSide,
	            MaxAngle = 112.5f
	        },
	        new ScrumHalfAnimationInfo()
	        {
	            NameHash = PlayerAnimator.ScrumHalfLongPass90Left,
	            Type = (int)ScrumHalfPassType.Long,
	            Direction = LeftSide,
	            MaxAngle = 112.5f
	        },
            new ScrumHalfAnimationInfo()
	        {
	            NameHash = PlayerAnimator.ScrumHalfDivePass90Left,
	            Type = (int)ScrumHalfPassType.Dive,
	            Direction = LeftSide,
	            MaxAngle = 112.5f
	        },
            new ScrumHalfAnimationInfo()
	        {
	            NameHash = PlayerAnimator.ScrumHalfShortPass135Left,
	            Direction = LeftSide,
	            MinAngle = 112.5f,
	            MaxAngle = 180f
	        },
	        new ScrumHalfAnimationInfo()
	        {
	            NameHash = PlayerAnimator.ScrumHalfLongPass135Left,
	            Type = (int)ScrumHalfPassType.Long,
	            Direction = LeftSide,
	            MinAngle = 112.5f,
	            MaxAngle = 180f
	        },
            new ScrumHalfAnimationInfo()
	        {
	            NameHash = PlayerAnimator.ScrumHalfDivePass135Left,
	            Type = (int)ScrumHalfPassType.Dive,
	            Direction = LeftSide,
	            MinAngle = 112.5f,
	            MaxAngle = 180f
	        },
	        new ScrumHalfAnimationInfo()
	        {
	            NameHash = PlayerAnimator.ScrumHalfShortPass90Right,
	            Direction = RightSide,
	            MaxAngle = 112.5f
	        },
	        new ScrumHalfAnimationInfo()
	        {
	            NameHash = PlayerAnimator.ScrumHalfLongPass90Right,
	            Type = (int)ScrumHalfPassType.Long,
	            Direction = RightSide,
	            MaxAngle = 112.5f
	        },
            new ScrumHalfAnimationInfo()
	        {
	            NameHash = PlayerAnimator.ScrumHalfDivePass90Right,
	            Type = (int)ScrumHalfPassType.Dive,
	            Direction = RightSide,
	            MaxAngle = 112.5f
	        },
	        new ScrumHalfAnimationInfo()
	        {
	            NameHash = PlayerAnimator.ScrumHalfShortPass135Right,
	            Direction = RightSide,
	            MinAngle = 112.5f,
	            MaxAngle = 180f
	        },
	        new ScrumHalfAnimationInfo()
	        {
	            NameHash = PlayerAnimator.ScrumHalfLongPass135Right,
	            Type = (int)ScrumHalfPassType.Long,
	            Direction = RightSide,
	            MinAngle = 112.5f,
	            MaxAngle = 180f
	        },
            new ScrumHalfAnimationInfo()
	        {
	            NameHash = PlayerAnimator.ScrumHalfDivePass135Right,
	            Type = (int)ScrumHalfPassType.Dive,
	            Direction = RightSide,
	            MinAngle = 112.5f,
	            MaxAngle = 180f
	        }
	    };

		/// <summary>
		/// Shortcuts to the owning Player. Each one dereferences Player, so none of them work after
		/// OnDestroy.
		/// </summary>
		public Vector3 Position
		{
			get { return Player.Position; }
		}

		public Ball Ball
		{
			get { return Player.Ball; }
		}

		public Referee Referee
		{
			get { return Player.Referee; }
		}

		public int TargetGoalDirection
		{
			get { return Player.TargetGoalDirection; }
		}

		public Team Team
		{
			get { return Player.Team; }
		}

        /// <summary>
        /// Source of catch clips: GetCatchWithSpeed picks by speed and choice slot, ChooseCatch by
        /// hand height and speed, and GetSpeedGroup lists the clips used for interception scoring.
        /// </summary>
        public CatchAnimationDatabase CatchAnimationDatabase { get; set; }

		/// <summary>
		/// Furthest distance the catcher is extrapolated when searching for the earliest
		/// interception.
		/// </summary>
		private const float DistToConsiderForEarliestCatchPosition = 20f;
        
		/// <summary>
		/// Creates the score caches dirty so the first query computes them, clears the directional
		/// target state and allocates the four directional option slots.
		/// </summary>
		public PassCatchLogic(Player player, CatchAnimationDatabase catchAnimDatabase)
		{
			this.Player = player;
            this.PassOptionSuitabilityStandard = new CachedFloat() { Dirty = true };
            this.PassOptionSuitabilityDummyPass = new CachedFloat() { Dirty = true };
            this.PassOptionSuitabilityRankedDirectional = new CachedFloat() { Dirty = true };
		    ResetDirectionalPassTarget();
            this.CatchAnimationDatabase = catchAnimDatabase;

            // Choose best from left(0) right(1) support(2) support(3)
            this.DirectionalPassOptions = new Player[NumDirectionalPassOptions];
		}

		/// <summary>
		/// Releases every reference held by this instance. Nearly every member dereferences Player,
		/// so the instance must not be used afterwards.
		/// </summary>
		public void OnDestroy()
		{
			DropPlayerReferences();
			this.Player = null;
            this.PassOptionSuitabilityStandard = null;
            this.PassOptionSuitabilityDummyPass = null;
            this.PassOptionSuitabilityRankedDirectional = null;
            this.TimeOnNewDirectionalPassTarget = 0f;
		    this.CatchAnimationDatabase = null;
            this.DirectionalPassOptions = null;
		}

		/// <summary>
		/// Returns to a neutral state: directional passing off, catch and intercept flags and
		/// forced movement cleared by FinishCatching, then all player references dropped.
		/// FinishCatching touches Player.MovementLogic, so Player must still be set.
		/// </summary>
		public void Reset()
		{
		    ResetDirectionalPassTarget();
            IsDirectionalPassingActive = false;
			FinishCatching();
			DropPlayerReferences();
		}

		public void DropPlayerReferences()
		{
		    // The null check covers DirectionalPassOptions after OnDestroy has nulled it.
		    if (this.DirectionalPassOptions != null)
		    {
		        for (int i = 0; i < NumDirectionalPassOptions; i++)
		        {
		            this.DirectionalPassOptions[i] = null;
		        }
		    }
			mostSuitablePassOption = null;
			PassTarget = null;
		    CurrentDirectionalPassTarget = null;
		    NewDirectionalPassTarget = null;
		}

		/// <summary>
		/// Because of the Conditional attribute, calls to Log, including the evaluation of their
		/// arguments, are removed unless DEBUGBUILD is defined. The body is empty in either case.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUGBUILD")]
		public void Log(string logMessage)
		{
		}

		/// <summary>
		/// Pass speed is a quadratic in the distance. The distance is first clamped to [0,
		/// MaxLength] and the result is clamped to [MinSpeed, MaxSpeed]; callers divide a distance
		/// by it to get a flight time. Example with tunables 0.01, 0.5 and 5: a 10 m pass gives
		/// 0.01·100 + 0.5·10 + 5 = 11. With MaxLength 30, a 40 m pass is scored as 30 m, and a
		/// negative distance counts as 0.
		/// </summary>
		public static float GetPassSpeedNewPassCalculation(PassTunables.TunablePassSpeed tunablePassSpeed, float distance)
		{
			float distanceClamped = Mathf.Clamp(distance, 0, tunablePassSpeed.MaxLength);
			float resultSpeed = tunablePassSpeed.XSquaredTerm * distanceClamped * distanceClamped +
						 tunablePassSpeed.XTerm * distanceClamped +
						 tunablePassSpeed.Constant;
			resultSpeed = Mathf.Clamp(resultSpeed, tunablePassSpeed.MinSpeed, tunablePassSpeed.MaxSpeed);
			return resultSpeed;
		}

		private const int MaximumNumberOfCatchPredictionSteps = 500; // In case there is a logic error!
		/// <summary>
		/// Steps time forward in timeGranularity increments. Returns the ball's flight time to the
		/// first extrapolated catcher position the ball can reach within that step's elapsed time,
		/// and writes that position to positionAtEarliestCatch. Returns -1 on negative inputs, once
		/// the catcher passes maxDistanceCovered, or after 499 steps. Example: a stationary catcher
		/// 10 m away and ball speed 20 give a 0.5 s flight; at 1/60 s steps, step 30 (0.5) is not
		/// strictly greater, step 31 (0.517) is, so 0.5 is returned.
		/// </summary>
		public static float GetTimeToEarliestInterception(PassTunables.TunablePassSpeed tunablePassSpeed, Vector3 ballPos, Vector3 catcherPos, Vector3 catcherMoveVectorNormalized, float catcherSpeed, float timeGranularity, float maxDistanceCovered, float timeUntilRelease, ref Vector3 positionAtEarliestCatch)
		{
			Vector3 catcherPosition = catcherPos;
			// Assume constant speed.
			float distToTravel = 0f;
            float predictedDistCovered = 0f;
			float timeToCoverPredictedDist = 0f;
			int timeStep = 1;

			// Negative speed or times would run the catcher or the clock backwards, so they are
			// rejected up front. Zero values are allowed, and a zero speed keeps the catcher in
			// place for every step.
			if (catcherSpeed < 0f || timeUntilRelease < 0f || timeGranularity < 0f)
			{
				return -1f;
			}

			// The bound is checked against the previous step's distance, so the first step past
			// maxDistanceCovered is still tested before the loop ends.
			while (predictedDistCovered <= maxDistanceCovered && predictedDistCovered >= 0f && timeStep < MaximumNumberOfCatchPredictionSteps)
			{
			    // Distance run by the end of this step, including the time before release.
			    predictedDistCovered = catcherSpeed * (timeUntilRelease + timeGranularity * timeStep);
			    catcherPosition = catcherPos + catcherMoveVectorNormalized * predictedDistCovered;
				distToTravel = Extensions.DistXZ(ballPos, catcherPosition);
				timeToCoverPredictedDist = GetPassSpeedNewPassCalculation(tunablePassSpeed, distToTravel);

			    // The tunable result is a speed. Steps where it is not positive are skipped, which
			    // can only happen if MinSpeed allows zero or less.
			    if (timeToCoverPredictedDist > 0f)
			    {
			        float timeToReachCatcherPosition = distToTravel / timeToCoverPredictedDist;
			        // Both sides measure time after release: the catcher has run for
			        // timeUntilRelease plus this step's time, and the ball must arrive within this
			        // step's time.
			        if (timeToReachCatcherPosition < timeGranularity * timeStep)
			        {
			            positionAtEarliestCatch = catcherPosition;
			            return timeToReachCatcherPosition;
			        }
			    }

				timeStep++;
			}

			return -1f;
		}

		/// <summary>
		/// The flags come from the ball's current PassInfo when it has one. Without one, the pass
		/// counts as open play, not a chistera, and as an offload only if the passer is being
		/// tackled right now. Unlike SetupPass, this fallback does not look at the tackle phase.
		/// </summary>
		public static PassTunables.TunablePassSpeed GetTunablePassSpeed(FormationType formationType, Ball ball, Player passer)
        {
            bool isScrumHalf = false;
            bool isChistera = false;
            bool startAsOffload = passer.TackleLogic.IsBeingTackled;
            if (ball.PassInfo != null)
            {
                isScrumHalf = ball.PassInfo.IsScrumHalfAction;
                isChistera = ball.PassInfo.IsChistera;
                startAsOffload = ball.PassInfo.StartedAsOffload;
            }

			return PassTunables.GetInstance().GetTunablePassSpeed(formationType, isScrumHalf, isChistera, startAsOffload);
		}

		/// <summary>
		/// Only Ruck, Scrum and Maul variants map to a formation. Every other pass type, Lineout
		/// included, gives FormationType.None, which the rest of the class treats as open play.
		/// </summary>
		public FormationType GetFormationTypeFromPassType(PassType passType)
		{
			FormationType formationType = FormationType.None;
			switch(passType)
			{
			case PassType.RuckLong:
			case PassType.RuckShort:
				formationType = FormationType.Ruck;
				break;
			case PassType.ScrumLong:
			case PassType.ScrumShort:
				formationType = FormationType.Scrum;
				break;
			case PassType.MaulLong:
			case PassType.MaulShort:
				formationType = FormationType.Maul;
				break;
			default:
				break;
			}
			return formationType;
		}

		/// <summary>
		/// Returns true when passOption cannot take a pass at all: he is the passer, he is
		/// unavailable, or he is a full back or scrum half not in the passline. Otherwise returns
		/// true only when he stands ahead of the passer along the attacking direction; equal depth
		/// does not count as ahead.
		/// </summary>
		private bool IsTerriblePassOption(Player passOption)
		{
			if (passOption != Player
			    && passOption.IsAvailable
			    && (passOption.CurrentRole != PlayerRole.FullBack || Team.Passline.IsInPassline(passOption))
			    && (passOption.CurrentRole != PlayerRole.ScrumHalf || Team.Passline.IsInPassline(passOption)))
			{
				// Depth is compared after multiplying by Team.TargetDirection, so this works for
				// either attacking end. With TargetDirection -1, an option at z 10 is ahead of a
				// passer at z 12.
				return (passOption.Position.z * Team.TargetDirection) > (Player.Position.z * Team.TargetDirection);
			}
			// full back and scrumhalf should not be in passline - until they have spread
			else
			{
				return true;
			}
		}

		private bool IsOnCorrectSide(Player passOption, int direction)
		{
			// Multiplying the x offset by the attacking direction makes left negative and right
			// positive at either end. Mathf.Sign returns 1 for zero, so an option exactly level in
			// x counts as being on the right.
			return Mathf.Sign((passOption.Position - Player.Position).x * Team.TargetDirection) == Mathf.Sign(direction);
		}

		private bool IsBehind(Player passOption, float angle)
		{
			// True when the option lies more than angle degrees away from straight ahead, measured
			// in 3D from the passer's position. A larger angle therefore demands an option further
			// behind.
			Vector3 targetDirectionVector = new Vector3(0, 0, Team.TargetDirection);
			Vector3 fromSelfToOption = passOption.Position - Player.Position;
			return Vector3.Angle(targetDirectionVector, fromSelfToOption) > angle;
		}

        /// <summary>
        /// Tries the passline's Short option, then its Long option; each is kept only if usable,
        /// not forward and on the requested side. If both fail, it falls back to CanPassRadius with
        /// a Short pass and returns that result without re-running IsTerriblePassOption or
        /// IsOnCorrectSide. Returns null when nothing qualifies.
        /// </summary>
        public Player ChooseBestPasslineOption(PassCatchLogic.PassDirection passDirection, int directionInt)
		{
            // We choose the first available player in the passline direction (left or right would be the passLineDirection)
            Player bestPassOptionFromPassline = Team.Passline.GetPassOption(PassType.Short, passDirection);
			if (bestPassOptionFromPassline != null && !IsTerriblePassOption(bestPassOptionFromPassline) && IsOnCorrectSide(bestPassOptionFromPassline, directionInt))
			{
				return bestPassOptionFromPassline;
			}

			Player longPassOptionFromPassline = Team.Passline.GetPassOption(PassType.Long, passDirection);
			if (longPassOptionFromPassline != null && !IsTerriblePassOption(longPassOptionFromPassline) && IsOnCorrectSide(longPassOptionFromPassline, directionInt))
			{
				return longPassOptionFromPassline;
			}

			Player passOptionFromPassRadius = null;
			if (CanPassRadius(PassType.Short, passDirection, ref passOptionFromPassRadius))
			{
				return passOptionFromPassRadius;
			}

			return null;
		}

        public Player ChooseBestLeftPasslineOption()
        {
            return ChooseBestPasslineOption(PassDirection.Left, LeftSide);
        }

        public Player ChooseBestRightPasslineOption()
        {
            return ChooseBestPasslineOption(PassDirection.Right, RightSide);
        }

        /// <summary>
        /// Uses the passline's DirectionalShort option for that side. It is accepted only if
        /// usable, not forward, and at least DirectionalPassMinimumBackAngle degrees off straight
        /// ahead. There is no fallback, so null means that side has no support option.
        /// </summary>
        public Player ChooseBestSupportOption(PassDirection passDirection)
		{
			Player bestPassOptionFromPassline	= Team.Passline.GetPassOption(PassType.DirectionalShort, passDirection);
			if (bestPassOptionFromPassline != null 
			    && !IsTerriblePassOption(bestPassOptionFromPassline)
			    && IsBehind(bestPassOptionFromPassline, PassTunables.GetInstance().DirectionalPassMinimumBackAngle))
			{
				return bestPassOptionFromPassline;
			}

			return null;
		}

        public Player ChooseBestLeftSupportOption()
        {
            return ChooseBestSupportOption(PassDirection.Left);
        }

        public Player ChooseBestRightSupportOption()
        {
            return ChooseBestSupportOption(PassDirection.Right);
        }

        public void PopulateDirectionalPassOptions()
        {
            // All four slots are rebuilt on each call, so players from an earlier frame never
            // survive. ChooseDirectionalPassTarget calls this first every time.
            for (int i = 0; i < DirectionalPassOptions.Length; i++)
            {
                DirectionalPassOptions[i] = null;
            }

            DirectionalPassOptions[LeftOptionIndex] = ChooseBestLeftPasslineOption();
            DirectionalPassOptions[RightOptionIndex] = ChooseBestRightPasslineOption();
            DirectionalPassOptions[LeftSupportOptionIndex] = ChooseBestLeftSupportOption();
            DirectionalPassOptions[RightSupportOptionIndex] = ChooseBestRightSupportOption();
        }
        
        /// <summary>
        /// Maps a stick direction to a receiver, with hysteresis. The raw choice comes from the
        /// support options when the stick points far enough back, otherwise from the passline
        /// options. A different raw choice replaces the current target only after holding for
        /// DirectionalPassStickyTime. For Long and DoubleLong passes, a current target in the
        /// passline is then swapped for the passline's option of that length on the same side.
        /// Returns null when neither side has an option.
        /// </summary>
        public Player ChooseDirectionalPassTarget(Vector3 direction, PassType passType)
        {
            this.PopulateDirectionalPassOptions();

			Vector3 targetDirectionVector = new Vector3(0, 0, Team.TargetDirection);
			// Angle between the stick and straight ahead, from 0 to 180 degrees. Above
			// DirectionalPassBackQuadrantAngle the stick counts as pointing backwards.
			float angle = Vector3.Angle(targetDirectionVector, direction);

            Player chosenPasslineOption = null;

            // A backward stick uses support options only if at least one side has one; otherwise
            // it falls through to the passline options.
            bool hasSupportOption = !object.ReferenceEquals(DirectionalPassOptions[LeftSupportOptionIndex], null)
                || !object.ReferenceEquals(DirectionalPassOptions[RightSupportOptionIndex], null);

            // Right is taken when the stick leans right and a right option exists, or when the
            // left slot is empty; otherwise left. A missing side therefore falls back to the
            // other, and both missing gives null. Example: a stick leaning right with only a left
            // option picks the left one.
            if (hasSupportOption && angle > PassTunables.GetInstance().DirectionalPassBackQuadrantAngle)
            {
                // Chosen from backwards directions
                chosenPasslineOption = direction.x * Team.TargetDirection > 0 && !object.ReferenceEquals(DirectionalPassOptions[RightSupportOptionIndex], null)
					|| object.ReferenceEquals(DirectionalPassOptions[LeftSupportOptionIndex], null) ? 
                        DirectionalPassOptions[RightSupportOptionIndex] : 
					DirectionalPassOptions[LeftSupportOptionIndex];
            }
            else
            {
                // Chosen from forwards directions
				chosenPasslineOption = direction.x * Team.TargetDirection > 0 && !object.ReferenceEquals(DirectionalPassOptions[RightOptionIndex], null)
					|| object.ReferenceEquals(DirectionalPassOptions[LeftOptionIndex], null) ? 
						DirectionalPassOptions[RightOptionIndex] : 
					DirectionalPassOptions[LeftOptionIndex];
            }
            
            // Establish the new catcher
            if (CurrentDirectionalPassTarget != null && !CurrentDirectionalPassTarget.IsAvailable)
            {
                // A current target who has become unavailable is dropped, so the raw choice below
                // can take over at once.
                CurrentDirectionalPassTarget = null;
            }

            // NO TARGETS CHOSEN - establish the initial target
            if (CurrentDirectionalPassTarget == null)
            {
                // No current target, either at the start or after a drop: the raw choice is
                // adopted immediately and any pending challenger is cleared.
                CurrentDirectionalPassTarget = chosenPasslineOption;
                // Reset our time on the current target
                NewDirectionalPassTarget = null;
                TimeOnNewDirectionalPassTarget = 0f;
            }
            // WE ALREADY HAVE THE NEW CATCHER AS THE TARGET - do nothing
            else if (CurrentDirectionalPassTarget == chosenPasslineOption)
            {
                // The raw choice agrees with the current target, so any pending challenger is
                // discarded.
                NewDirectionalPassTarget = null;
                TimeOnNewDirectionalPassTarget = 0f;
            }

            // NEW TARGET IS STILL THE SAME AS LAST FRAME - count up the time and switch if necessary
            else if (chosenPasslineOption == NewDirectionalPassTarget)
            {
                // Same challenger as last frame: frame time is accumulated. Example: with a 0.2 s
                // sticky time at 60 fps, a challenger first seen at frame 0 (timer set to 0) takes
                // over around frame 12.
                TimeOnNewDirectionalPassTarget += Player.DeltaTime;
                // Once held long enough, this new chosen player is now established as our target
                if (TimeOnNewDirectionalPassTarget >= PassTunables.GetInstance().DirectionalPassStickyTime)
                {
                    CurrentDirectionalPassTarget = NewDirectionalPassTarget;
                    NewDirectionalPassTarget = null;
                    TimeOnNewDirectionalPassTarget = 0f;
                }
            }

            // NEW TARGET HAS CHANGED
            // Start this as our new target, reset the stability counter
            else
            {
                // A new challenger restarts the timer at zero, so flicking between two candidates
                // never switches the target.
                NewDirectionalPassTarget = chosenPasslineOption;
                TimeOnNewDirectionalPassTarget = 0f;
            }

            // Only passline targets are re-picked by pass length; support players keep the stick
            // choice.
            if (CurrentDirectionalPassTarget != null && Team.Passline.IsInPassline(CurrentDirectionalPassTarget))
            {
                // Modify pass lengths
                if (passType == PassType.Long || passType == PassType.DoubleLong)
                {
                    // The side is taken from the target's x offset times the passer's goal
                    // direction, with level counting as Right. If the passline has an option of
                    // the requested length on that side, it replaces the target and stays the
                    // current target on later frames.
                    PassDirection passDirection = (CurrentDirectionalPassTarget.Position.x - Player.Position.x) * Player.TargetGoalDirection >= 0 ? PassDirection.Right : PassDirection.Left;
                    Player chosenChistera = Team.Passline.GetPassOption(passType, passDirection);
                    if (chosenChistera != null)
                    {
                        CurrentDirectionalPassTarget = chosenChistera;
                    }
                }
            }

            return CurrentDirectionalPassTarget;
        }

		/// <summary>
		/// Entry point for a pass request. A player not being tackled gets an action:
		/// PassBallAction when CanPassRadius finds a receiver, PassBallToNobody otherwise; during a
		/// special move SetNextAction is used instead of SetAction. A tackled player offloads
		/// immediately, either through SetupPass and TriggerPass or by animating a pass to an empty
		/// spot.
		/// </summary>
		public void PassBall(PassType passType, PassDirection direction, bool runOntoBall, bool isDirectionalPass, OffTheBallInfo offTheBallInfo)
		{
		    Player target = null;

		    if (!Player.TackleLogic.IsBeingTackled)
			{
				if (CanPassRadius(passType, direction, ref target))
				{
					if (Player.State == Player.PlayerState.SpecialMove)
					{
						Player.SetNextAction(PassBallAction(target, passType, direction, runOntoBall, isDirectionalPass, offTheBallInfo));
					}
					else
					{
		            	Player.SetAction(PassBallAction(target, passType, direction, runOntoBall, isDirectionalPass, offTheBallInfo));
					}
					// Marks that a pass action is pending. PassBallToNobody, ReleasePass's
					// no-target path and FinishReleasePass clear it.
					HasPassActionBeenSet = true;
				}
				// Nobody to pass to
				else
				{
						if (Player.State == Player.PlayerState.SpecialMove)
						{
							Player.SetNextAction(PassBallToNobody(passType, direction));
						}
						else
						{
		            	Player.SetAction(PassBallToNobody(passType, direction));
						}
						HasPassActionBeenSet = true;
				}
			}
            // Offload
			else
			{
                // Offload: the pass is set up and triggered immediately rather than queued.
                // ListenForShouldReleaseBall is set to true here, whereas PassBallAction sets it
                // to false.
                if (CanPassRadius(passType, direction, ref target))
                {
				    FormationType formationType = GetFormationTypeFromPassType(passType);
				    SetupPass(target, formationType, direction, runOntoBall, false, target.Position, passType, offTheBallInfo);
				    TriggerPass();
                    Player.ListenForShouldReleaseBall = true;
				}
                else
                {
                    // Offload with no receiver: only the animation is prepared here. The aim point
                    // serves only to compute the PassAngle parameter, and this method does not
                    // send the ball.
                    OffloadingToNobody = true;
                    int passDirection = 1;
                    CurrentDirection = direction;
                    Vector3 ballTarget = new Vector3();

					// Right and Left aim OffloadToNobodyOffset.x sideways (mirrored for Left) and
					// OffloadToNobodyOffset.y along the attack, at height 1. QuickLineout aims 5 m
					// along facing. With direction None and no QuickLineout, ballTarget keeps its
					// zero value.
					if (direction == PassDirection.Right)
					{
						ballTarget = new Vector3(Position.x + PassTunables.GetInstance().OffloadToNobodyOffset.x * Player.TargetGoalDirection, 1f, Position.z + PassTunables.GetInstance().OffloadToNobodyOffset.y * Team.TargetDirection);
						passDirection = 1;
					}
					else if (direction == PassDirection.Left)
					{
						ballTarget = new Vector3(Position.x - PassTunables.GetInstance().OffloadToNobodyOffset.x * Player.TargetGoalDirection, 1f, Position.z + PassTunables.GetInstance().OffloadToNobodyOffset.y * Team.TargetDirection);
						passDirection = -1;
					}
                    else if (passType == PassType.QuickLineout)
                    {
                        ballTarget = Player.Position + Player.Forward * 5f;
                        passDirection = 1;
                    }

                    // Set the target as null: since this is an offload to nobody situation
                    PassTarget = null;
                    Player.Animator.SetInteger(PlayerAnimator.PassDirection, passDirection);
                    float passAngle = Vector3.Angle(Player.Forward, ballTarget - Position);
                    Player.Animator.SetFloat(PlayerAnimator.PassAngle, passAngle);
                    Player.Animator.SetInteger(PlayerAnimator.IsChisteraPass, passType == PassType.Chistera ? 1 : 0);
                    // Layer 2 is raised to full weight before the MaskPass trigger, the same step
                    // TriggerPass performs.
                    Player.Animator.SetLayerWeight(2, 1.0f);
                    Player.Animator.SetTrigger(PlayerAnimator.MaskPass);
                    HasPassBeenTriggered = true;
                    Player.ListenForShouldReleaseBall = true;
                }
			}
		}

        /// <summary>
        /// Clears the settled target and any pending challenger, so the next
        /// ChooseDirectionalPassTarget adopts its raw choice at once.
        /// </summary>
        public void ResetDirectionalPassTarget()
        {
            CurrentDirectionalPassTarget = null;
            NewDirectionalPassTarget = null;
            TimeOnNewDirectionalPassTarget = 0f;
        }

		/// <summary>
		/// Starts the masked pass animation and sets the triggered flag. It does not release the
		/// ball; PassBallAction calls ReleasePass once Player.ShouldReleaseBall turns true.
		/// </summary>
		public void TriggerPass()
		{
            Player.Animator.SetLayerWeight(2, 1.0f);
			Player.Animator.SetTrigger(PlayerAnimator.MaskPass);

			HasPassBeenTriggered = true;			
		}
		
        /// <summary>
        /// The requested pass type is overwritten with Short, and that search finds whom to fake
        /// towards. If no receiver is found, nothing happens. The action's completion callback
        /// clears IsDummyPassing through FinishDummyPassing.
        /// </summary>
        public void DummyPass(PassType passType, PassDirection direction)
        {
			Player target = null;
			passType = PassType.Short;
            if (CanPassRadius(passType, direction, ref target))
			{
				Player.SetAction(new PlayerAction(DummyPass(target), plyr => { plyr.PassCatchLogic.FinishDummyPassing(); }));
            }
        }

		/// <summary>
		/// Coroutine for a queued pass. It stops unless this player still holds the ball and hands
		/// a null target to PassBallToNobody. Otherwise it sets up and triggers the pass, waits for
		/// Player.ShouldReleaseBall (cleared in SetupPass), then releases through ReleasePass.
		/// </summary>
		public IEnumerator PassBallAction(Player target, PassType passType, PassDirection direction, bool runOntoBall, bool isDirectionalPass, OffTheBallInfo offTheBallInfo)
		{
			if (Ball.HoldingPlayer != Player)
			{
				yield break;
			}

			if (target == null)
			{
				yield return new TailCall(PassBallToNobody(passType, direction));
			}

			// Lineout.StartThrow is called for every pass made through this coroutine, not only
			// for lineout throws.
			Lineout.GetInstance().StartThrow();
			Player.BehaviourLogic.DecidedOnBehaviour = true;
			Player.InstantStandUp();
			// This coroutine waits on ShouldReleaseBall itself, so the listener flag that the
			// offload path raises is set false.
			Player.ListenForShouldReleaseBall = false;

            FormationType formationType = GetFormationTypeFromPassType(passType);
            SetupPass(target, formationType, direction, runOntoBall, isDirectionalPass, target.Position, passType, offTheBallInfo);
            TriggerPass();

			// Resumes on the release frame. passTarget still holds the receiver chosen in
			// SetupPass, which ReleasePass relies on.
			yield return Player.WaitForBool( () => Player.ShouldReleaseBall );
            ReleasePass();        
		}
		
        /// <summary>
        /// Pass into space. It computes an aim point offset from the passer, fires the pass
        /// animation and waits for the release flag. It then sends the ball there at
        /// PassToNobodySpeed (the chistera speed for chisteras), marks it as passed by this player,
        /// clears the pass flags and waits 0.3 s. Any direction other than Left or Right, except a
        /// QuickLineout, ends without passing.
        /// </summary>
        public IEnumerator PassBallToNobody(PassType passType, PassDirection direction)
		{
			if (Ball.HoldingPlayer != Player)
			{
				yield break;
			}

			PassTarget = null;
			Player.InstantStandUp();
			// Cleared before the animation starts, so the wait below ends only on this pass's
			// release frame.
			Player.ShouldReleaseBall = false;

			int passDirection = 1;
			Vector3 ballTarget = new Vector3();
            Vector3 targetOffset = new Vector3();
            // Team attacking direction, the reference frame in which the offsets are written.
            Vector3 targetVector = new Vector3(0f, 0f, Team.TargetDirection); // Normalized by default
            float ballSpeed = PassTunables.GetInstance().PassToNobodySpeed;
			if (direction == PassDirection.Right)
			{
			    if (passType == PassType.Chistera)
			    {
                    targetOffset = new Vector3(PassTunables.GetInstance().ChisteraToNobodyOffset.x * Team.TargetDirection, 1f,
				    PassTunables.GetInstance().ChisteraToNobodyOffset.y * Team.TargetDirection);
                    ballSpeed = PassTunables.GetInstance().ChisteraToNobodySpeed;
			    }
			    else
			    {
                    targetOffset = new Vector3(PassTunables.GetInstance().PassToNobodyOffset.x * Team.TargetDirection, 1f,
                    PassTunables.GetInstance().PassToNobodyOffset.y * Team.TargetDirection);
			    }

                // Rotate the out of bounds pass vector by the angle between the quadrant it's facing in and the team target direction
                float angleDiff = Player.FacingDirectionDegrees - (Util.GetAngleOfVector(targetVector) * Mathf.Rad2Deg);
                targetOffset = Util.RotateVectorAroundY(targetOffset, angleDiff);

                // Apply the offset to the player's position
                ballTarget = new Vector3(Position.x + targetOffset.x, targetOffset.y, Position.z + targetOffset.z);

				passDirection = 1;
			}
			else if (direction == PassDirection.Left)
			{
			    if (passType == PassType.Chistera)
			    {
                    // Left mirrors the sideways component by negating the team direction; the
                    // forward component keeps its sign.
                    targetOffset = new Vector3(PassTunables.GetInstance().ChisteraToNobodyOffset.x * -Team.TargetDirection, 1f,
				    PassTunables.GetInstance().ChisteraToNobodyOffset.y * Team.TargetDirection);
                    ballSpeed = PassTunables.GetInstance().ChisteraToNobodySpeed;
			    }
			    else
			    {
                    targetOffset = new Vector3(PassTunables.GetInstance().PassToNobodyOffset.x * -Team.TargetDirection, 1f,
                    PassTunables.GetInstance().PassToNobodyOffset.y * Team.TargetDirection);
			    }

                // Rotate the out of bounds pass vector by the angle between the quadrant it's facing in and the team target direction
                float angleDiff = Player.FacingDirectionDegrees - (Util.GetAngleOfVector(targetVector) * Mathf.Rad2Deg);
                targetOffset = Util.RotateVectorAroundY(targetOffset, angleDiff);

                // Apply the offset to the player's position
                ballTarget = new Vector3(Position.x + targetOffset.x, targetOffset.y, Position.z + targetOffset.z);

				passDirection = -1;
			}
            else if (passType == PassType.QuickLineout)
            {
                ballTarget = Player.Position + Player.Forward * 5f;
                passDirection = 1;
            }
			else
			{
				// No side and not a quick lineout: the coroutine ends without animating or
				// releasing.
				yield break;
			}

			Player.Animator.SetInteger(PlayerAnimator.PassDirection, passDirection);
			float passAngle = Vector3.Angle(Player.Forward, ballTarget - Position);
			Player.Animator.SetFloat(PlayerAnimator.PassAngle, passAngle);
			Player.Animator.SetInteger(PlayerAnimator.IsChisteraPass, passType == PassType.Chistera ? 1 : 0 );
			Player.Animator.SetLayerWeight(2, 1.0f);
			Player.Animator.SetTrigger(PlayerAnimator.MaskPass);
			HasPassBeenTriggered = true;

			yield return Player.WaitForBool( () => Player.ShouldReleaseBall );
            Player.ReleaseBall();
            Ball.SendToTarget(ballTarget, ballSpeed, Ball.rigidbody.angularVelocity, Vector3.zero, true);
			Ball.IsBeingPassed = true;
            Ball.PassedBy = Player;
			// The flags are cleared here because this path never reaches FinishReleasePass.
			HasPassBeenTriggered = false;
			HasPassActionBeenSet = false;
			// Holds the action for a further 0.3 s after the throw through
			// Player.WaitSecondsAction.
			yield return new TailCall(Player.WaitSecondsAction(0.3f));
		}

		/// <summary>
		/// Called on the receiver's own instance by the passer's SetupPass to guess the direction
		/// the receiver will run during the pass. Offloads, or a tackled carrier, send him straight
		/// along the field to the ball's line. Fast open-play receivers get the follow-the-carrier
		/// heading. Run-onto-ball and slow receivers head straight at the goal. Other fast
		/// receivers keep their move vector, or use facing when it points more than 90 degrees away
		/// from it.
		/// </summary>
		private Vector3 PredictCatcherMoveVector(bool isScrumHalfAction, bool runOntoBall, Player passer, bool isOffload)
		{
			Vector3 catcherMoveVector = this.Player.MoveVector;
			// A move vector pointing back towards the own goal is mirrored in z before
			// WillRunForwardOfBall tests it.
			if (catcherMoveVector.z * Team.TargetDirection < 0)
			{
				catcherMoveVector.z *= -1;
			}

			bool willRunForwardOfBall = WillRunForwardOfBall(catcherMoveVector);

			// He could be in the air, or the ball carrier could be being tackled, etc.
			if (isOffload || (Ball.HoldingPlayer != null && Ball.HoldingPlayer.TackleLogic.IsBeingTackled))
			{
				// Keeps the receiver's x and takes the ball's z, so the vector points straight
				// along the field to the ball's line. A receiver already level with the ball gets
				// a zero vector from normalization.
				Vector3 position = Position;
				position.z = Ball.Position.z;
				catcherMoveVector = (position - Position).normalized;
			}
			else if (	!isScrumHalfAction 
						// There will be 0 speed if nobody is in the way
						&& !passer.MovementLogic.IsStopped 
						// The catcher has to be going at speed already
						&& Player.MovementLogic.DesiredSpeed > RetainMomentumSpeed
						&& !runOntoBall)
			{
				if (Player.ActualAverageSpeed > RetainMomentumSpeed && !willRunForwardOfBall)
				{
					catcherMoveVector = GetStabilizedCatcherMoveVector();
				}
				catcherMoveVector = GetStabilizedCatcherFollowBallCarrierMoveVector();
			}
			// RunOntoBall
			else if (runOntoBall)
			{
				catcherMoveVector = new Vector3(0f, 0f, Player.TargetGoalDirection);
			}
			// Player is running fast, and not backwards, then return his move vector
			else if (Player.ActualAverageSpeed > RetainMomentumSpeed
				 && Vector3.Angle(Player.MoveVector, Player.Forward) < ForwardAngleThreshold)
			{
				catcherMoveVector = Player.MoveVector;
			}
			// Player is running fast, but backwards, then return Forward
			else if (Player.ActualAverageSpeed > RetainMomentumSpeed)
			{
				catcherMoveVector = Player.Forward;
			}
			// The player is slow, in which case he's just gonna run in the right direction
			else
			{
				catcherMoveVector = new Vector3(0f, 0f, Player.TargetGoalDirection);
			}

			return catcherMoveVector;
		}

		/// <summary>
		/// Aim point for a set-piece receiver who is not running onto the ball. A random catch clip
		/// at speed 0 is chosen (Mid or Front, or Low or High for a poor pass). Its hand offset is
		/// mirrored to the side the ball comes from, rotated from the clip's forward frame into the
		/// catcher's facing and added to the catcher's feet, with the clip's hand height as y.
		/// </summary>
		private Vector3 GetBallTargetCatcherStandingStill(Vector3 catcherPos, Vector3 catcherFacing, bool poorPass)
		{
			Vector3 targetPos = catcherPos;
			int catchChoice = Util.GetRandomBool()? PassCatchLogic.MidCatchIndex : PassCatchLogic.FrontCatchIndex;
			
			if (poorPass)
			{
				catchChoice = Util.GetRandomBool()? PassCatchLogic.LowCatchIndex : PassCatchLogic.HighCatchIndex;
			}

			CatchInfo catchingAnim = CatchAnimationDatabase.GetCatchWithSpeed(0f, catchChoice);

			// GetCatchDirection uses this instance's Player, which is the passer when this is
			// called from EstimateBestBallTarget.
			int catchDirection = GetCatchDirection(targetPos);
			Vector3 offset = catchingAnim.OffsetFromRoot;

			if (catchDirection == -1)
			{
				offset.x *= -1f;
			}
			
			// Height is zeroed before rotating so only the ground offset turns; the clip's y is
			// restored afterwards.
			offset.y = 0;

			// How much player rotated from middle of the map
			Vector3 rotatedOffset = Util.RotateVectorAroundYWithOtherVector(Vector3.forward, catcherFacing, offset);
			targetPos += rotatedOffset;
			targetPos.y = catchingAnim.OffsetFromRoot.y;

			return targetPos;
		}

		/// <summary>
		/// Decides where and when the pass should meet passTarget and writes the result into
		/// passInfo; the catch time is counted from now, so expectedBallReleaseTime is added. Set
		/// pieces without run-onto-ball aim at the standing catcher. Otherwise it searches the
		/// earliest interception along catcherMoveVector, weighs it against GetIdealCatchPosition
		/// and keeps the catch behind GetBallZThreshold. The result is clamped to ±30.82 in x, cut
		/// to MaxLength, has its time raised if the speed exceeds MaxSpeed, and is shifted by a
		/// catch clip's hand offset.
		/// </summary>
		private void EstimateBestBallTarget(Player catcher, Vector3 catcherMoveVector, float catcherDesiredSpeed, Vector3 expectedBallReleasePos, float expectedBallReleaseTime, FormationType inFormationType, bool poorPass, ref PassInfo passInfo)
        {
		    bool startedAsOffload = passInfo.StartedAsOffload;
		    bool isChistera = passInfo.IsChistera;
		    bool isScrumHalfAction = passInfo.IsScrumHalfAction;

			// Tackled passers get the offload threshold. For other passes the passer's current
			// speed can widen the allowed forward distance.
			float ballZThreshold = GetBallZThreshold(expectedBallReleasePos.z, Player.TackleLogic.IsBeingTackled, Player.MovementLogic.TotalSpeed);
		
		    PassTunables.TunablePassSpeed tunablePassSpeed = PassTunables.GetInstance().GetTunablePassSpeed(inFormationType, isScrumHalfAction, isChistera, startedAsOffload);

            // Fallback answer if nothing better is found: aim at where the receiver stands now.
            // timeTakenTest holds a speed from the tunables, so timeOfCurrentVector is a flight
            // time; for example 12 m at speed 15 gives 0.8 s.
            Vector3 currentVector = passTarget.Position;
            float distCoveredTest = Extensions.DistXZ(currentVector, expectedBallReleasePos);
            float timeTakenTest = GetPassSpeedNewPassCalculation(tunablePassSpeed, distCoveredTest);
            float timeOfCurrentVector = distCoveredTest / timeTakenTest;

			float catcherSpeed = 0f;

			// Set-piece passes to a receiver not running onto the ball skip all prediction,
			// including the x clamp, the length snap, the speed cap and the clip offset below.
			// catcherSpeed stays 0.
			if (inFormationType != FormationType.None && !passInfo.RunOntoBall)
			{
				currentVector = GetBallTargetCatcherStandingStill(passTarget.Position, passTarget.Forward, poorPass);
			}
			else
			{
				// EarliestInterception returns -1 in certain edge cases - shouldn't proc, but worth securing
				Vector3 positionAtEarliestCatch = Vector3.zero;

				// Searches for the first point on the receiver's predicted run that the ball can
				// reach, stepping 1/60 s out to 20 m of running and counting the time until
				// release.
				float timeToInterceptTargetTest  = GetTimeToEarliestInterception(tunablePassSpeed,
					expectedBallReleasePos,
					passTarget.Position,
					catcherMoveVector,
					passTarget.MovementLogic.TotalSpeed,
					SixtyFPS,
					DistToConsiderForEarliestCatchPosition,
					expectedBallReleaseTime,
					ref positionAtEarliestCatch);

				// If that fails and the receiver is moving, the search is repeated with him
				// running straight at the release point. The distance test keeps the normalized
				// vector from being zero.
				if (timeToInterceptTargetTest < 0 && 
					Extensions.DistXZSqr(expectedBallReleasePos, passTarget.Position) > 0 &&
					passTarget.MovementLogic.TotalSpeed > RegularPassTime)
				{
					catcherMoveVector = (expectedBallReleasePos - passTarget.Position).normalized;
					timeToInterceptTargetTest = GetTimeToEarliestInterception(tunablePassSpeed,
						expectedBallReleasePos,
						passTarget.Position,
						catcherMoveVector,
						passTarget.MovementLogic.TotalSpeed,
						SixtyFPS,
						DistToConsiderForEarliestCatchPosition,
						expectedBallReleaseTime,
						ref positionAtEarliestCatch);
				}

				// Without any interception, the fallback from above stays in place: the receiver's
				// current position and its flight time.
				if (timeToInterceptTargetTest > 0)
				{
					DebugGraphics.DrawCircle(positionAtEarliestCatch, SafetyDistance, Color.yellow, true);

					// Called on the passer's instance, so the ideal point is placed relative to
					// this passer's position.
					Vector3 idealCatchPosition = GetIdealCatchPosition(passTarget.Position, passTarget.MoveVector, expectedBallReleasePos);
					currentVector = idealCatchPosition;
					catcherSpeed = passTarget.MovementLogic.TotalSpeed;

			        distCoveredTest = Extensions.DistXZ(currentVector, expectedBallReleasePos);

					// If the ideal point is nearer the receiver than the earliest reachable point,
					// the earliest point is used, provided it stays behind the forward threshold.
					// Otherwise the catch is moved onto the threshold line.
					if (Extensions.DistXZSqr(idealCatchPosition, passTarget.Position)
						< Extensions.DistXZSqr(positionAtEarliestCatch, passTarget.Position))
					{
						// Compared in attacking terms: behind the threshold means a smaller z
						// times TargetGoalDirection.
						if (positionAtEarliestCatch.z * Player.TargetGoalDirection < ballZThreshold * Player.TargetGoalDirection)
						{
							currentVector = positionAtEarliestCatch;
							timeOfCurrentVector = timeToInterceptTargetTest;
						}
						else
						{
							// Slides along the receiver's move vector until it meets z =
							// ballZThreshold. Example: a receiver at (5,0,-2) moving with x/z
							// ratio 0.5 and threshold 0 travels 2 m in z and 1 m in x, giving
							// (6,0,0). A vector with no z component cannot reach the line, so the
							// receiver's x is kept.
							float verticalDistanceFromPassTargetToBallThreshold = ballZThreshold - passTarget.Position.z;

							if (!Extensions.EqualsFloat(passTarget.MoveVector.z, 0))
							{
								if (!Extensions.EqualsFloat(passTarget.MoveVector.x, 0))
								{
									float horizontalFromPassTargetToBallThreshold =
										(passTarget.MoveVector.x * verticalDistanceFromPassTargetToBallThreshold)
										/ passTarget.MoveVector.z;
									currentVector = new Vector3(passTarget.Position.x + horizontalFromPassTargetToBallThreshold, 0, ballZThreshold);
								}
								else
								{
									currentVector = new Vector3(passTarget.Position.x, 0, ballZThreshold);
								}
							}
							else
							{
								currentVector = new Vector3(passTarget.Position.x, 0, ballZThreshold);
							}

							// Timing for the threshold point. The ball's distance here is measured
							// from the ball's current position, not from the release point.
							float distanceFromTargetToVector = Extensions.DistXZ(currentVector, passTarget.Position);
							float distanceBallHasToTravelToReachVector = Extensions.DistXZ(currentVector, Ball.Position);

							if (catcherSpeed > 0f)
							{
								// If a ball flying just fast enough to meet the receiver there
								// would be slower than the tunable speed, the receiver's arrival
								// time is used; otherwise the ball's own flight time at the
								// tunable speed. Example: receiver 3 m away at speed 6 takes 0.5
								// s. A ball 5 m away would need 10, below a tunable 12, so 0.5 s
								// is used; at 8 m it would need 16 and the time becomes 8/12 ≈
								// 0.67 s.
								float timeForTargetToReachVector = distanceFromTargetToVector / catcherSpeed;

								if (timeForTargetToReachVector > 0f)
								{
									float ballSpeedToArriveAtVector = distanceBallHasToTravelToReachVector / timeForTargetToReachVector;

									if (ballSpeedToArriveAtVector < timeTakenTest)
									{
										timeOfCurrentVector = timeForTargetToReachVector;
									}
									else
									{
										timeOfCurrentVector = distanceBallHasToTravelToReachVector / timeTakenTest;
									}
								}
							}
							else
							{
								// Stationary receiver: the time is simply the ball's flight at the
								// tunable speed.
								timeOfCurrentVector = distanceBallHasToTravelToReachVector / timeTakenTest;
							}
						}
					}
					else
					{
						// The ideal point is at least as far as the earliest point, so this checks
						// whether the receiver can reach it within the ball's flight time.
						// passTargetTimeTakenToTravelToCatchPos is a required speed, compared with
						// his top speed. Example: 6 m to run in a 0.75 s flight needs speed 8;
						// with top speed 9 the ideal point is used and 8 becomes catcherSpeed.
						float distCoveredNoProblem = Extensions.DistXZ(idealCatchPosition, expectedBallReleasePos);
						float distCoveredNoProblemTimeTaken = GetPassSpeedNewPassCalculation(tunablePassSpeed, distCoveredNoProblem);
						float timeTakenForPass = distCoveredNoProblem / distCoveredNoProblemTimeTaken;

						float passTargetDistToTravelTo = Extensions.DistXZ(idealCatchPosition, passTarget.Position);
						float passTargetTimeTakenToTravelToCatchPos = passTargetDistToTravelTo / timeTakenForPass;

						if (passTargetTimeTakenToTravelToCatchPos < passTarget.Attributes.GetMaxSpeed())
						{
							currentVector = idealCatchPosition;
							timeOfCurrentVector = timeTakenForPass;
							catcherSpeed = passTargetTimeTakenToTravelToCatchPos;
						}
						else
						{
							// Too far for him: the interception is redone at top speed along the
							// same move vector, and the ideal point is kept if even that fails.
							Vector3 positionAtEarliestCatch2 = Vector3.zero;

							float timeToInterceptTarget2 = GetTimeToEarliestInterception(
								tunablePassSpeed,
								expectedBallReleasePos,
								passTarget.Position,
								catcherMoveVector,
								passTarget.Attributes.GetMaxSpeed(),
								SixtyFPS,
								DistToConsiderForEarliestCatchPosition,
								expectedBallReleaseTime,
								ref positionAtEarliestCatch2
							);

							if (timeToInterceptTarget2 > 0f)
							{
								currentVector = positionAtEarliestCatch2;
								timeOfCurrentVector = timeToInterceptTarget2;
							}
							else
							{
								currentVector = idealCatchPosition;
								timeOfCurrentVector = timeTakenForPass;
							}
							catcherSpeed = passTarget.Attributes.GetMaxSpeed();
						}
					}
				}

			    // X is clamped to ±30.82 before the length check.
			    currentVector.x = Mathf.Clamp(currentVector.x, -30.82f, 30.82f);
                // Re-calc distCovered etc here
                distCoveredTest = Extensions.DistXZ(currentVector, expectedBallReleasePos);
				// Passes longer than MaxLength are shortened along the line from the release
				// point.
				if (distCoveredTest > tunablePassSpeed.MaxLength)
				{
					Vector3 snapToMaxPassLength = currentVector - expectedBallReleasePos;
					// Snap it to maximum length
					currentVector = expectedBallReleasePos + snapToMaxPassLength.normalized * tunablePassSpeed.MaxLength;
				}

				// If the chosen time implies a speed above MaxSpeed, the time is stretched to
				// distance divided by MaxSpeed. Example: 20 m in 0.8 s is speed 25; with MaxSpeed
				// 20 the time becomes 1.0 s.
				if (timeOfCurrentVector > 0f)
				{
					float speedIfUsingThisTime = distCoveredTest / timeOfCurrentVector;
					if (speedIfUsingThisTime > tunablePassSpeed.MaxSpeed)
					{
						timeOfCurrentVector = distCoveredTest / tunablePassSpeed.MaxSpeed;
					}
				}

				// Roll the chances of whether the pass would be bad or not
				int chosenCatchType = Util.GetRandomBool() ? PassCatchLogic.MidCatchIndex : PassCatchLogic.FrontCatchIndex;
				if (poorPass)
				{
					chosenCatchType = Util.GetRandomBool() ? PassCatchLogic.LowCatchIndex : PassCatchLogic.HighCatchIndex;
				}
				// The clip is chosen for the receiver's expected speed at the catch. Its hand
				// offset, mirrored to the side the ball arrives from and rotated into the
				// receiver's facing, moves the aim from his root to his hands, and y becomes the
				// clip's hand height.
				CatchInfo catchingAnim = CatchAnimationDatabase.GetCatchWithSpeed(catcherSpeed, chosenCatchType);

				int catchDirection = GetCatchDirection(currentVector);
				Vector3 offset = catchingAnim.OffsetFromRoot;
				if (catchDirection == -1)
				{
					offset.x *= -1f;
				}
				
				offset.y = 0;

				// How much player rotated from middle of the map
				Vector3 rotatedOffset = Util.RotateVectorAroundYWithOtherVector(Vector3.forward, passTarget.Forward, offset);
				currentVector += rotatedOffset;
				currentVector.y = catchingAnim.OffsetFromRoot.y;
			}

			passInfo.Passer = Player;
			passInfo.IntendedCatcher = catcher;
			
			passInfo.PassedFromPos = expectedBallReleasePos;
			passInfo.IntendedCatchPos = currentVector;
			// The catch time is stored from now: release delay plus flight time. For example 0.2 s
			// before release and a 0.6 s flight give 0.8.
			passInfo.IntendedCatchTime = timeOfCurrentVector + expectedBallReleaseTime;

		    // Inherited information
		    passInfo.StartedAsOffload = startedAsOffload;
		    passInfo.IsChistera = isChistera;
		}

        /// <summary>
        /// Prepares a pass without releasing it. It records the target, picks the animation side
        /// and angle, builds the PassInfo and, when there is a target, estimates the catch from a
        /// predicted release point; the PassInfo is then stored on the ball. It also stores
        /// formType in the formationType field that ReleasePass and ScrumHalfPassBall read later.
        /// predictedPassTarget only feeds the PassAngle parameter.
        /// </summary>
        public void SetupPass(Player target, FormationType formType, PassDirection direction, bool runOntoBall, bool isDirectionalPass, Vector3 predictedPassTarget, PassType passType, OffTheBallInfo offTheBallInfo)
		{
			Player.ShouldReleaseBall = false;

			PassTarget = target;

			// Handles backwards pass
			if (target != null && object.ReferenceEquals(target, Team.ScissorPlayer))
			{
				// Scissor receiver: the side comes from where he is relative to the passer,
				// combined with which way he faces and crosses. Example: a receiver on the
				// passer's +x side, facing +z and moving towards -x, gives Left.
				if (target.Position.x >= Player.Position.x && target.Forward.z >= 0 && target.MoveVector.x < 0
					|| target.Position.x <= Player.Position.x && target.Forward.z < 0 && target.MoveVector.x > 0)
				{
					direction = PassDirection.Left;
				}
				else 
				{
					direction = PassDirection.Right;
				}
			}

			// Left and Right become -1 and +1, negated when the passer faces his own goal.
			int passDirection = direction == PassDirection.Left ? LeftSide : RightSide;
			formationType = formType;

			if (Player.Forward.z * Player.TargetGoalDirection < 0)
			{
				passDirection *= -1;
			}

            Player.Animator.SetInteger(PlayerAnimator.PassDirection, passDirection);

			// The angle between facing and the predicted target feeds PassAngle. Below, it also
			// decides whether a set-piece pass gets the extra prediction time for angles over
			// 112.5.
			float passAngle = Vector3.Angle(Player.Forward, predictedPassTarget - Position);
			Player.Animator.SetFloat(PlayerAnimator.PassAngle, passAngle);
			Player.Animator.SetInteger(PlayerAnimator.IsChisteraPass, passType == PassType.Chistera ? 1 : 0);

			bool startAsOffload = false;
			// This only counts as an offload once the tackle is past its contact (PreContact)
			// clip. Passing earlier in a tackle uses the normal speed and length tunables.
			startAsOffload = (Player.TackleLogic.IsBeingTackled && Player.TackleLogic.CurrentTacklePlaybackInfo != null && Player.TackleLogic.CurrentTacklePlaybackInfo.phase > TackleAnimationData.ClipType.PreContact);

			// IsScrumHalfAction is true for every formation pass, so scrum, ruck and maul passes
			// all pick the scrum-half speed tunables.
			PassInfo passInfo = new PassInfo()
			{
			     Passer = Player,
			     IntendedCatcher = passTarget,
			     RunOntoBall = runOntoBall,
			     IsScrumHalfAction = !(formType == FormationType.None),
				 StartedAsOffload = startAsOffload,
			     WasDirectionalPass = isDirectionalPass,
                 IsChistera = passType == PassType.Chistera,
                 OffTheBallInfo = offTheBallInfo
			};

			// Estimate the catch position:
			if (passTarget != null)
			{
				// The receiver's own instance predicts his run; this passer is passed in for the
				// momentum checks.
				Vector3 estimateTargetMoveVector = passTarget.PassCatchLogic.PredictCatcherMoveVector(passInfo.IsScrumHalfAction,
					runOntoBall, Player, startAsOffload);

				// Time until release is 0.2 s normally and 0.5 s for a chistera. Set pieces use
				// ScrumHalfRunOntoBallPredictionTime instead, plus ScrumHalf135ExtraPredictionTime
				// for non-Short passes wider than 112.5 degrees.
				float predictionTime = passType == PassType.Chistera ? PassCatchLogic.ChisteraTime : PassCatchLogic.RegularPassTime;

				if (formType != FormationType.None)
				{
					predictionTime = PassTunables.GetInstance().ScrumHalfRunOntoBallPredictionTime;
					if (target != null && passType != PassType.Short && passAngle > 112.5f)
					{
						predictionTime += PassTunables.GetInstance().ScrumHalf135ExtraPredictionTime;
					}
				}

				// The release point is extrapolated from the ball along the passer's move vector
				// at his current total speed.
				Vector3 predictedReleaseLocation = Ball.Position + (Player.MovementLogic.TotalSpeed * Player.MoveVector * predictionTime);

				// During an offload the passer's measured average velocity is used instead, halved
				// when it carries him forward.
				if (startAsOffload)
				{
					Vector3 playerVelocity = Player.ActualAverageVelocityVector;
                    if (Player.ActualAverageVelocityVector.z * Team.TargetDirection > 0)
                    {
                        playerVelocity *= 0.5f;
					}
					predictedReleaseLocation = Ball.Position + (playerVelocity * predictionTime);
				}

				// The estimate always assumes a clean pass here. ReleasePass re-estimates at
				// release, after the poor-pass roll.
				EstimateBestBallTarget(passTarget, estimateTargetMoveVector, passTarget.ActualAverageSpeed, predictedReleaseLocation, predictionTime, formType, false, ref passInfo);
				passInfo.IsCatchPosValid = true;
			}

			// The PassInfo is stored even without a target; in that case IsCatchPosValid is not
			// set.
			Ball.SetPassInfo(passInfo);
			Ball.LastPassDirection = direction;
		}

		/// <summary>
		/// Fake pass coroutine. It plays the pass animation towards target without releasing the
		/// ball. After the release frame the opposing defence judges the dummy, and the coroutine
		/// then waits while the player cannot move and layer 0 is not in a transition.
		/// IsDummyPassing stays true until the action's callback runs FinishDummyPassing.
		/// </summary>
		public IEnumerator DummyPass(Player target)
		{
			// If we aren't holding a ball, abandon ship
			if (Ball.HoldingPlayer != Player)
			{
				yield break;
			}

			IsDummyPassing = true;
			Player.InstantStandUp();
			int passDirection = 1;
			Vector3 ballTarget = target.Position;
			// +1 when the target is further towards +x in attacking terms, otherwise -1. Unlike
			// SetupPass, this ignores which way the passer faces.
			if (ballTarget.x * TargetGoalDirection > Position.x * TargetGoalDirection)
			{
				passDirection = 1;
			}
			else
			{
				passDirection = -1;
			}

			// Set target for dummy pass
			PassTarget = target;
			
			Player.Animator.SetInteger(PlayerAnimator.PassDirection, passDirection);
			// PassTarget is set only long enough to measure the angle and is cleared before the
			// first yield, so no pass logic sees a target during the dummy.
			float passAngle = Vector3.Angle(Player.Forward, passTarget.Position - Position);
			Player.Animator.SetFloat(PlayerAnimator.PassAngle, passAngle);
			Player.Animator.SetInteger(PlayerAnimator.IsChisteraPass, 0 );
			Player.Animator.SetLayerWeight(2, 1.0f);
			Player.Animator.SetTrigger(PlayerAnimator.MaskPass);

			Player dummyReceiver = target;

			PassTarget = null;

			yield return null;

			yield return Player.WaitForBool( () => Player.ShouldReleaseBall );

			// The receiver captured before PassTarget was cleared is the one the defence
			// evaluates.
			Team.OtherTeam.Defense.EvaluateDummyPassEffectiveness( dummyReceiver );

			// The loop ends as soon as the player can move again or layer 0 is in a transition.
			while (!Player.CanMove && !Player.Animator.IsInTransition(0))
			{
				yield return null;
			}
		}

		public void FinishDummyPassing()
		{
			IsDummyPassing = false;
		}

		/// <summary>
		/// Sends the ball on the release frame. It reuses Ball.PassInfo from SetupPass, or builds
		/// one from the current tackle and chistera state, and rolls a poor pass from the passing
		/// attribute. It then re-estimates the catch point from the ball's current position with no
		/// release delay, picks spin from the length tunables, caps speed at MaxSpeed, sends the
		/// ball and stores the final point and time before FinishReleasePass. Without a target,
		/// only the pass flags are cleared and the ball stays in hand.
		/// </summary>
		public void ReleasePass()
        {
            if (passTarget == null)
            {
                HasPassBeenTriggered = false;
                HasPassActionBeenSet = false;
                return;
            }

			bool startedAsOffload = false;
			bool isChistera = false;
			PassInfo passInfo = null;
            if (Ball.PassInfo != null)
            {
                passInfo = Ball.PassInfo;
				startedAsOffload = Ball.PassInfo.StartedAsOffload;
                isChistera = Ball.PassInfo.IsChistera;
            }
            else
            {
                // An offload counts only once the tackle clip is past PreContact, the same rule
                // SetupPass applies.
                startedAsOffload = Player.TackleLogic.IsBeingTackled && Player.TackleLogic.CurrentTacklePlaybackInfo != null && Player.TackleLogic.CurrentTacklePlaybackInfo.phase > TackleAnimationData.ClipType.PreContact;
                isChistera = Player.Animator.IsInChisteraPassingState();
				passInfo = new PassInfo()
				{
				     Passer = Player,
			    	 IntendedCatcher = passTarget,
			     	 IsScrumHalfAction = !(formationType == FormationType.None),
					 StartedAsOffload = startedAsOffload,
                     IsChistera = isChistera
				};
            }

            PassTunables passTunables = PassTunables.GetInstance();
            bool badPass = false;

            // Util.ScaleToRange maps the passing attribute from the ability range onto the
            // poor-pass chance range set by the tunables.
            float chanceOfPoorPass = Util.ScaleToRange(Player.Attributes.GetPassing(),
                passTunables.MinPassingAbility,
                passTunables.MaxPassingAbility,
                passTunables.ChanceOfPoorPassAtMinPassingAbility,
                passTunables.ChanceOfPoorPassAtMaxPassingAbility,
                true);

            float rand = UnityEngine.Random.value;

            // A poor pass only changes the catch clip slot (Low or High instead of Mid or Front)
            // inside EstimateBestBallTarget.
            if (rand < chanceOfPoorPass)
            {
                badPass = true;
            }
            
            // Re-estimated from where the ball is now with zero release delay, so
            // IntendedCatchTime comes back as pure flight time. The receiver's move vector and
            // total speed are used as they stand.
            EstimateBestBallTarget(
    			passTarget, 
    			passTarget.MoveVector,
    			passTarget.MovementLogic.TotalSpeed, 
    			Ball.Position, 
    			0f, 
    			formationType, 
                badPass,
    			ref passInfo);

            // Everything below here happens at the point of release
            Vector3 positionAtEarliestCatch = passInfo.IntendedCatchPos;
            float distCovered = Extensions.DistXZ(positionAtEarliestCatch, Ball.Position);
            float timeTaken = passInfo.IntendedCatchTime;

            TunablePassLength minLength = null;
            TunablePassLength maxLength = null;

            distCovered = Extensions.DistXZ(positionAtEarliestCatch, Ball.Position);
			// Picks the two length tunables bracketing this distance. Their angular-velocity
			// ranges are blended by distance below to give the spin.
			this.PopulatePassLengthTunables(formationType, isChistera, startedAsOffload, distCovered, ref minLength, ref maxLength);

		    float minPassLength = minLength.Length;
		    float maxPassLength = maxLength.Length;
		    Vector3 minRotation = minLength.MinAngularVelocity;
		    Vector3 maxRotation = minLength.MaxAngularVelocity;
		    Vector3 minRotationZ = maxLength.MinAngularVelocity;
		    Vector3 maxRotationZ = maxLength.MaxAngularVelocity;

			distCovered = Extensions.DistXZ(positionAtEarliestCatch, Ball.Position);
			// A zero catch time makes this infinite; the MaxSpeed cap below brings it back to
			// MaxSpeed.
			float speed = distCovered / timeTaken;

			if (Player != null && Player.GameStats != null)
			{
				Player.GameStats.NumberOfPasses++;
			}
			// The ball leaves the passer's hands before SendToTarget launches it.
			Player.ReleaseBall();

			Vector3 randRotationLength = Util.ScaleToRange(distCovered, minPassLength, maxPassLength, minRotation, minRotationZ, true);
			Vector3 randRotationTotal = Util.ScaleToRange(distCovered, minPassLength, maxPassLength, maxRotation, maxRotationZ, true);

			// Random spin between the two blended bounds, negated when the catch point is level
			// with or to the right of the ball in attacking terms, so the spin direction follows
			// the pass side.
			Vector3 randRotation = Util.GetRandomVector3InRange(randRotationLength, randRotationTotal);

            if ((positionAtEarliestCatch.x - Ball.Position.x) * TargetGoalDirection >= 0)
            {
                randRotation *= -1;
            }

            PassTunables.TunablePassSpeed tunablePassSpeed = PassTunables.GetInstance().GetTunablePassSpeed(formationType, passInfo.IsScrumHalfAction, isChistera, startedAsOffload);
            // Same cap as in EstimateBestBallTarget: the time is stretched when distance divided
            // by time exceeds MaxSpeed.
            if (speed > tunablePassSpeed.MaxSpeed)
            {
                speed = tunablePassSpeed.MaxSpeed;
                timeTaken = distCovered / speed;
            }

            Ball.SendToTarget(positionAtEarliestCatch, speed, randRotation, passTunables.PassRotation, true);
            Ball.IsBeingPassed = true;
            Ball.PassedBy = Player;

            // The final aim and time are written back, so catchers read the values the ball was
            // actually sent with.
            passInfo.IntendedCatchPos = positionAtEarliestCatch;
            passInfo.IntendedCatchTime = timeTaken;
            Ball.SetPassInfo(passInfo);
            FinishReleasePass();
        }

		/// <summary>
		/// Chooses the tunable set by priority (ruck, maul, scrum, chistera, offload, open play),
		/// then narrows the outputs to the pair around roughDistance. Example with first and second
		/// thresholds at 5 and 10: distance 3 gives Min and First, 7 gives First and Second, 12
		/// gives Second and Max. Both outputs are overwritten, so callers may pass null.
		/// </summary>
		private void PopulatePassLengthTunables(FormationType inFormationType, bool isChistera, bool isOffload, float roughDistance, ref TunablePassLength minPassLengthTunable, ref TunablePassLength maxPassLengthTunable)
		{
			PassTunables pt = PassTunables.GetInstance();

			TunablePassLength minThreshold = null;
			TunablePassLength maxThreshold = null;
			if (inFormationType == FormationType.Ruck)
			{
				minPassLengthTunable = pt.RuckSHMinPassLength;
				minThreshold = pt.RuckSHFirstThresholdLength;
				maxThreshold = pt.RuckSHSecondThresholdLength;
				maxPassLengthTunable = pt.RuckSHMaxPassLength;
			}
			else if (inFormationType == FormationType.Maul)
			{
				minPassLengthTunable = pt.MaulSHMinPassLength;
				minThreshold = pt.MaulSHFirstThresholdLength;
				maxThreshold = pt.MaulSHSecondThresholdLength;
				maxPassLengthTunable = pt.MaulSHMaxPassLength;
			}
			else if (inFormationType == FormationType.Scrum)
			{
				minPassLengthTunable = pt.ScrumSHMinPassLength;
				minThreshold = pt.ScrumSHFirstThresholdLength;
				maxThreshold = pt.ScrumSHSecondThresholdLength;
				maxPassLengthTunable = pt.ScrumSHMaxPassLength;
			}
		    else if (isChistera)
		    {
				minPassLengthTunable = pt.MinChisteraLength;
				minThreshold = pt.FirstChisteraThresholdLength;
				maxThreshold = pt.SecondChisteraThresholdLength;
				maxPassLengthTunable = pt.MaxChisteraLength;
		    }
		    else if (isOffload)
		    {
				minPassLengthTunable = pt.MinOffloadLength;
				minThreshold = pt.FirstOffloadThresholdLength;
				maxThreshold = pt.SecondOffloadThresholdLength;
				maxPassLengthTunable = pt.MaxOffloadLength;
		    }
			else
			{
				minPassLengthTunable = pt.MinPassLength;
				minThreshold = pt.FirstPassThresholdLength;
				maxThreshold = pt.SecondPassThresholdLength;
				maxPassLengthTunable = pt.MaxPassLength;
			}

			if (roughDistance >= maxThreshold.Length)
			{
				minPassLengthTunable = maxThreshold;
			}
			else if (roughDistance >= minThreshold.Length)
			{
				minPassLengthTunable = minThreshold;
			}

			if (roughDistance < minThreshold.Length)
			{
				maxPassLengthTunable = minThreshold;
			}
			else if (roughDistance < maxThreshold.Length)
			{
				maxPassLengthTunable = maxThreshold;
			}
		}

		/// <summary>
		/// Piecewise multiplier on the pass angle. It is the min multiplier at or below
		/// MinPassAngleForMultiplier, the ideal one inside [IdealPassAngleMin, IdealPassAngleMax]
		/// and the max one above MaxPassAngleForMultiplier, with Util.ScaleToRange ramps in
		/// between. The first ramp runs only for angles above MinPassAngleMultiplier and below
		/// IdealPassAngleMin. An angle that no branch accepts, such as exactly
		/// MaxPassAngleForMultiplier, returns 1.
		/// </summary>
		private float GetSpeedMultiplier(float angleOfPass)
		{
			PassTunables passTunables = PassTunables.GetInstance();

			float multiplierForPassAngle = 1f;
			if (angleOfPass <= passTunables.MinPassAngleForMultiplier)
			{
				multiplierForPassAngle = passTunables.MinPassAngleMultiplier;
			}
			else if (angleOfPass > passTunables.MinPassAngleMultiplier && angleOfPass < passTunables.IdealPassAngleMin)
			{
				multiplierForPassAngle = Util.ScaleToRange(
					angleOfPass,
					passTunables.MinPassAngleForMultiplier,
					passTunables.IdealPassAngleMin,
					passTunables.MinPassAngleMultiplier,
					passTunables.IdealPassAngleMultiplier,
					true);
			}
			else if (angleOfPass >= passTunables.IdealPassAngleMin && angleOfPass <= passTunables.IdealPassAngleMax)
			{
				multiplierForPassAngle = passTunables.IdealPassAngleMultiplier;
			}
			else if (angleOfPass > passTunables.IdealPassAngleMax && angleOfPass < passTunables.MaxPassAngleForMultiplier)
			{
				multiplierForPassAngle = Util.ScaleToRange(
					angleOfPass,
					passTunables.IdealPassAngleMax,
					passTunables.MaxPassAngleForMultiplier,
					passTunables.IdealPassAngleMultiplier,
					passTunables.MaxPassAngleMultiplier,
					true);
			}
			else if (angleOfPass > passTunables.MaxPassAngleForMultiplier)
			{
				multiplierForPassAngle = passTunables.MaxPassAngleMultiplier;
			}

			return multiplierForPassAngle;
		}

		/// <summary>
		/// Speed cap by pass kind: offload first, then chistera, then ruck, scrum or maul; anything
		/// else uses the open-play cap.
		/// </summary>
		private float GetSpeedCap(bool isOffloadPass, bool isChistera, FormationType inFormationType)
		{
			PassTunables passTunables = PassTunables.GetInstance();

			float speedCap = 0;
			if (isOffloadPass)
			{
				speedCap = passTunables.OffloadPassSpeedCap;
			}
			else if (isChistera)
			{
				speedCap = passTunables.ChisteraPassSpeedCap;
			}
			else if (formationType == FormationType.Ruck)
			{
				speedCap = passTunables.RuckSHPassSpeedCap;
			}
			else if (formationType == FormationType.Scrum)
			{
				speedCap = passTunables.ScrumSHPassSpeedCap;
			}
			else if (formationType == FormationType.Maul)
			{
				speedCap = passTunables.MaulSHPassSpeedCap;
			}
			else
			{
				speedCap = passTunables.OpenPlayPassSpeedCap;
			}

			return speedCap;
		}

		/// <summary>
		/// Length cap chosen with the same priority as GetSpeedCap.
		/// </summary>
		private float GetLengthCap(bool isOffloadPass, bool isChistera, FormationType inFormationType)
		{
			PassTunables passTunables = PassTunables.GetInstance();
			float lengthCap = 0;
			if (isOffloadPass)
			{
				lengthCap = passTunables.OffloadPassLengthCap;
			}
			else if (isChistera)
			{
				lengthCap = passTunables.ChisteraPassLengthCap;
			}
			else if (formationType == FormationType.Ruck)
			{
				lengthCap = passTunables.RuckSHPassLengthCap;
			}
			else if (formationType == FormationType.Scrum)
			{
				lengthCap = passTunables.ScrumSHPassLengthCap;
			}
			else if (formationType == FormationType.Maul)
			{
				lengthCap = passTunables.MaulSHPassLengthCap;
			}
			else
			{
				lengthCap = passTunables.OpenPlayPassLengthCap;
			}

			return lengthCap;
		}

		/// <summary>
		/// Furthest z, in attacking terms, that a catch may lie ahead of ballZPosition. The flag
		/// adds OffloadForwardThreshold; callers pass whether the passer is being tackled. Other
		/// passes add PassForwardThreshold. When the passer's speed is at or above
		/// PassForwardSpeedCutoff times the global player max speed, Util.ScaleToRange moves it
		/// towards PassForwardFastThreshold; with cutoff 0.5 and max 8 this starts at speed 4.
		/// </summary>
		private float GetBallZThreshold(float ballZPosition, bool startedAsOffload, float passerTotalSpeed)
		{
			PassTunables passTunables = PassTunables.GetInstance();
			float target = ballZPosition;
			if (startedAsOffload)
			{
				target += passTunables.OffloadForwardThreshold * TargetGoalDirection;
			}
			else
			{
				float forwardThreshold = passTunables.PassForwardThreshold;

				if (passerTotalSpeed >= passTunables.PassForwardSpeedCutoff * MovementTunables.GetInstance().PlayerMaxSpeed)
				{
					float oldMin = passTunables.PassForwardSpeedCutoff * MovementTunables.GetInstance().PlayerMaxSpeed;
					float oldMax = MovementTunables.GetInstance().PlayerMaxSpeed;
					float newMin = passTunables.PassForwardThreshold;
					float newMax = passTunables.PassForwardFastThreshold;
					forwardThreshold = Util.ScaleToRange(passerTotalSpeed, oldMin, oldMax, newMin, newMax, true);
				}
				target += forwardThreshold * TargetGoalDirection;
			}

			return target;
		}

		/// <summary>
		/// Builds a ray from the ball at IdealCatchPositionAngleDegrees off the sideways axis,
		/// pointing back towards the own goal and towards the receiver's side of this player, and
		/// intersects it in XZ with the receiver's run. The intersection's depth behind the ball is
		/// pushed into [IdealCatchPositionMinZDist, IdealCatchPositionMaxZDist]. Without an
		/// intersection, the point is the receiver's x at the minimum depth behind the ball, with y
		/// 0.
		/// </summary>
		public Vector3 GetIdealCatchPosition(Vector3 catcherPosition, Vector3 catcherMoveVector, Vector3 ballPosition)
		{
			// Player is right of ball.
			Vector3 ballToTarget = Vector3.right;

			// Rotate the ball-target vector with yaw.
			ballToTarget = Util.RotateVectorAroundY(ballToTarget, PassTunables.GetInstance().IdealCatchPositionAngleDegrees);
			// Forces the ray's z to point away from the goal being attacked.
			if (ballToTarget.z * Player.TargetGoalDirection > 0)
			{
				ballToTarget.z *= -1;
			}

			// Mirrors the ray to the receiver's side of this player. Mathf.Sign(0) is 1, so a
			// receiver level in x counts as on the +x side.
			if (Mathf.Sign(ballToTarget.x) != Mathf.Sign(catcherPosition.x - Player.Position.x ))
			{
				ballToTarget.x *= -1;
			}

			DebugGraphics.DrawLine(ballPosition, ballPosition + ballToTarget * RunTargetOffset, Color.red, true);

			// Whether or not they actually intersect, it will produce the closest line-line collision.
			Vector3 catchingPosInterception = Vector3.zero;
			bool recievedValidInterception =
				Util.GetIntersectionOfRaysXZ(ballPosition, ballToTarget, catcherPosition, catcherMoveVector, ref catchingPosInterception);

			if (recievedValidInterception)
			{
				// The clamps test the absolute z gap but always place the result behind the ball,
				// so an intersection in front of the ball also ends up MinZDist or MaxZDist behind
				// it.
				if (Mathf.Abs(ballPosition.z - catchingPosInterception.z) < PassTunables.GetInstance().IdealCatchPositionMinZDist)
				{
					catchingPosInterception.z = ballPosition.z - PassTunables.GetInstance().IdealCatchPositionMinZDist * Player.TargetGoalDirection;
				}
				else if (Mathf.Abs(ballPosition.z - catchingPosInterception.z) > PassTunables.GetInstance().IdealCatchPositionMaxZDist)
				{
					catchingPosInterception.z = ballPosition.z - PassTunables.GetInstance().IdealCatchPositionMaxZDist * Player.TargetGoalDirection;
				}
				DebugGraphics.DrawCircle(catchingPosInterception, SafetyDistance, Color.white, true);
			}
			else
			{
				catchingPosInterception = new Vector3(catcherPosition.x, 0f, ballPosition.z - PassTunables.GetInstance().IdealCatchPositionMinZDist * Player.TargetGoalDirection);
			}

			return catchingPosInterception;
		}

		/// <summary>
		/// Bookkeeping after the ball leaves. It fires PassReleased with the passer's and
		/// receiver's ids and roles, clears the pass flags and tells both teams' ruck logic about
		/// the pass. It then makes the receiver the passline head and marks the off-the-ball player
		/// as leaving. PassTarget must be non-null; ReleasePass calls this only after its null
		/// check.
		/// </summary>
		private void FinishReleasePass()
        {
			GameEventManager.Instance.FireEvent(new PassReleased()
			{
				PasserPlayerId = Player.PlayerId,
				IntendedReceiverPlayerId = PassTarget.PlayerId,
				PasserPositionId = Player.Role,
				IntendedReceiverPositionId = PassTarget.Role
			});

            HasPassBeenTriggered = false;
            HasPassActionBeenSet = false;
			Player.Team.RuckTeam.OnPass(Ball.PassInfo); // In Case a Player is in Ruck
			Player.Team.OtherTeam.RuckTeam.OnPass( Ball.PassInfo ); // In case someone is present to go into a tackle
            Team.Passline.SetHeadPlayer(PassTarget);
			if (object.ReferenceEquals(Player, Team.OffTheBallPlayer))
			{
				Player.IsLeavingOffTheBall = true;
			}
        }

		/// <summary>
		/// Accepts the passline's option for this type and side if he is not ahead of the passer,
		/// his distance as reported by GetPassOption is within OpenPlayPassLengthCap, and, when
		/// mustBeUnthreatened is set, he is not threatened. distCovered starts at float.MaxValue,
		/// so if no distance is written back the cap fails. target is written only on success.
		/// </summary>
		public bool CanPassToPassline(PassType passType, PassDirection direction, bool mustBeUnthreatened, ref Player target)
		{
			float distCovered = float.MaxValue;
			Player passOption = Team.Passline.GetPassOption(passType, direction, ref distCovered);

			if (passOption != null)
			{
				bool willBeForwardPass = WouldBeForwardPass(passOption.Position);

				if (!willBeForwardPass)
				{
				    if (distCovered <= PassTunables.GetInstance().OpenPlayPassLengthCap)
				    {
			            // You don't have to go for threatened players
			            if (!mustBeUnthreatened || !passOption.DefensiveLogic.IsThreatened())
			            {
			                target = passOption;
			                return true;
			            }
				    }
				}
			}

		    return false;
		}

        /// <summary>
        /// Scrum-half search in three steps: the requested type and side, then the RuckShort option
        /// on the same side, then the requested type on the opposite side, in which case direction
        /// is flipped through the ref. Each candidate must be available and onside. No forward-pass
        /// or distance check is made here. target is written only on success.
        /// </summary>
        public bool CanPassToPasslineSH(PassType passType, ref PassDirection direction, ref Player target)
        {
            float distCovered = float.MaxValue;
            Player passOption = Team.Passline.GetPassOption(passType, direction, ref distCovered);

			if (passOption == null || !passOption.IsAvailable || passOption.IsOffside)
			{
				Player fallbackShortPassForScrumHalf = Team.Passline.GetPassOption(PassType.RuckShort, direction);
				if (fallbackShortPassForScrumHalf != null && fallbackShortPassForScrumHalf.IsAvailable && !fallbackShortPassForScrumHalf.IsOffside)
				{
					passOption = fallbackShortPassForScrumHalf;
				}
				else if (direction == PassDirection.Left)
				{
					passOption = Team.Passline.GetPassOption(passType, PassDirection.Right, ref distCovered);
					if (passOption != null && passOption.IsAvailable && !passOption.IsOffside)
					{
						direction = PassDirection.Right;
					}
					else
					{
						passOption = null;
					}
				}
				else
				{
					passOption = Team.Passline.GetPassOption(passType, PassDirection.Left, ref distCovered);
					if (passOption != null && passOption.IsAvailable && !passOption.IsOffside)
					{
						direction = PassDirection.Left;
					}
					else
					{
						passOption = null;
					}
				}
			}

			if (passOption != null)
			{
				target = passOption;
				return true;
			}

			return false;
		}

		private bool WouldBeForwardPass(Vector3 targetPosition)
		{
			// Strictly ahead in attacking terms; equal z is not a forward pass.
			return (targetPosition.z * TargetGoalDirection) > (Position.z * TargetGoalDirection);
		}

		/// <summary>
		/// Projects the receiver forward for the time the ball would take over the current distance
		/// at MinPassLength.MinSpeed, then checks whether that projected spot is ahead of this
		/// player.
		/// </summary>
		private bool WillBeForwardPass(Player player)
		{
		    float distToReceiver = Extensions.DistXZ(Position, player.Position);
		    float timeToRelease = PassTunables.GetInstance().MinPassLength.MinSpeed;
		    float runRequiredToNegateDist = distToReceiver / timeToRelease;
		    Vector3 predictedReceiverPos = player.MovementLogic.PredictPositionActualSpeed(runRequiredToNegateDist);
		    return WouldBeForwardPass(predictedReceiverPos);
		}

		/// <summary>
		/// Run on the receiver's instance. It projects him along moveVector at his desired speed
		/// for the ball's flight at MinPassLength.MinSpeed plus RegularPassTime, and reports
		/// whether that spot is ahead of his own current z. Example: ball 6 m away and min speed 12
		/// give 0.5 s, plus 0.2 s, so 0.7 s of running.
		/// </summary>
		public bool WillRunForwardOfBall(Vector3 moveVector)
		{
		    float distToBall = Extensions.DistXZ(Ball.Position, Position);
		    float timeToRelease = PassTunables.GetInstance().MinPassLength.MinSpeed;
		    float runRequiredToNegateDist = distToBall / timeToRelease;
            float totalTimeToCatch = runRequiredToNegateDist + PassCatchLogic.RegularPassTime;
		    Vector3 predictedReceiverPos = Player.MovementLogic.PredictPositionWithFixedSpeed(
                totalTimeToCatch, 
                Player.MovementLogic.DesiredSpeed, 
                moveVector
            );
		    return WouldBeForwardPass(predictedReceiverPos);
		}

		/// <summary>
		/// Finds a receiver for a pass type and side; target is written only on success. Order: a
		/// human teammate in the co-op ring, the passline's primary option, fallbacks by type
		/// (Short→Long→DoubleLong, Long→Short→DoubleLong, DoubleLong→Short→Long, Chistera→Short),
		/// the RuckShort option, then any available teammate in the type's radius ring. Candidates
		/// must be on the requested side and not ahead. Chistera candidates must also pass the
		/// chistera cone, and a scissor player as primary skips the side and forward checks.
		/// </summary>
		public bool CanPassRadius( PassType passType, PassDirection direction, ref Player target )
		{
			Player passTarget = null;

			Player shortPass = null;
			Player fallbackPass = null;
			Player secondFallbackPass = null;
			Player ruckPass = null;

			passTarget = Team.Passline.GetPassOption(passType, direction);
			
			if (passType == PassType.Short)
			{
				fallbackPass = Team.Passline.GetPassOption(PassType.Long, direction);
				secondFallbackPass = Team.Passline.GetPassOption(PassType.DoubleLong, direction);
			}
			else if (passType == PassType.Long)
			{
				fallbackPass = Team.Passline.GetPassOption(PassType.Short, direction);
				secondFallbackPass = Team.Passline.GetPassOption(PassType.DoubleLong, direction);
			}
			else if (passType == PassType.DoubleLong)
			{
				fallbackPass = Team.Passline.GetPassOption(PassType.Short, direction);
				secondFallbackPass = Team.Passline.GetPassOption(PassType.Long, direction);
			}
			else if (passType == PassType.Chistera)
            {
                fallbackPass = Team.Passline.GetPassOption(PassType.Short, direction);
            }
			ruckPass = Team.Passline.GetPassOption(PassType.RuckShort, direction);

		    // Only Short and Long have co-op radii. For other types both stay 0, and the ring test
		    // below (distance > 0 and < 0) cannot pass.
		    float minRadius = 0f;
		    float maxRadius = 0f;
            if (passType == PassType.Short)
            {
                minRadius = PassTunables.GetInstance().PassShortCoopRadiusMin;
                maxRadius = PassTunables.GetInstance().PassShortCoopRadiusMax;
            }
            else if (passType == PassType.Long)
            {
                minRadius = PassTunables.GetInstance().PassLongCoopRadiusMin;
                maxRadius = PassTunables.GetInstance().PassLongCoopRadiusMax;
            }

			// Human teammates inside the co-op ring are tried first, in Team.Players order, only
			// when more than one user is connected and the pass is not a chistera.
			if (Team.TeamControllerManager.UsersConnected > 1 && passType != PassType.Chistera)
			{
				foreach (Player potentialTarget in Team.Players)
				{
					if (potentialTarget != Player && potentialTarget.IsHuman)
					{
						float distanceToTarget = (potentialTarget.Position - Position).magnitude;

						if (distanceToTarget > minRadius && distanceToTarget < maxRadius)
						{
							// Is in the correct direction
							if (direction == PassDirection.Right)
							{
								// Right side means a positive x offset in attacking terms; the
								// candidate must also not be ahead of the passer.
								if (((potentialTarget.Position.x - Position.x) * TargetGoalDirection) > 0 && !WouldBeForwardPass(potentialTarget.Position))
								{
									if (passType == PassType.Short)
									{
										target = potentialTarget;
										return true;
									}
									else if (passType == PassType.Long && shortPass != null)
									{
										if (((potentialTarget.Position.x - shortPass.Position.x) * TargetGoalDirection) > 0)
										{
											if (!WouldBeForwardPass(potentialTarget.Position))
											{
												target = potentialTarget;
												return true;
											}
										}
									}
								}
								
							}
							else if (direction == PassDirection.Left)
							{
								if (((potentialTarget.Position.x - Position.x) * TargetGoalDirection) < 0 && !WouldBeForwardPass(potentialTarget.Position))
								{
									if (passType == PassType.Short)
									{
										target = potentialTarget;
										return true;
									}
									else if (passType == PassType.Long && shortPass != null)
									{
										if (((potentialTarget.Position.x - shortPass.Position.x) * TargetGoalDirection) < 0)
										{
											if (!WouldBeForwardPass(potentialTarget.Position))
											{
												target = potentialTarget;
												return true;
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// An unavailable primary option is discarded before the other checks.
			if (passTarget != null && !passTarget.IsAvailable)
			{
				passTarget = null;
			}

			// Proceed to return primary pass option
			if (passTarget != null)
			{
				// Long-type passes first find the Short receiver on the same side by recursion and
				// store it in shortPass. Short never recurses, so this goes one level deep.
				switch (passType)
				{
				case PassType.Long:
				case PassType.DoubleLong:
				case PassType.RuckLong:
				case PassType.ScrumLong:
				case PassType.MaulLong:
					CanPassRadius(PassType.Short, direction, ref shortPass);
					break;
				default:
					break;
				}
				// Pass to scissor player regardless
				if (!object.ReferenceEquals(Team.ScissorPlayer, passTarget))
				{
					// A scissor player is kept even if he is on the other side or ahead. Anyone
					// else is dropped when on the wrong side or ahead. Left rejects a positive
					// attacking x offset and Right a negative one, so a receiver exactly level
					// passes on either side.
					if (direction == PassDirection.Left)
					{
						if ((passTarget.Position.x - Position.x) * Team.TargetDirection > 0 || WouldBeForwardPass(passTarget.Position))
						{
							passTarget = null;
						}
					}
					else if ((passTarget.Position.x - Position.x) * Team.TargetDirection < 0 || WouldBeForwardPass(passTarget.Position))
					{
						passTarget = null;
					}
				}

				// CHISTERA
				if (passTarget != null && passType == PassType.Chistera)
				{
					// Chistera receivers must be at least PassChisteraMinAngle from the passer's
					// facing.
					if (!IsTargetInConeForChistera(passTarget))
					{
						passTarget = null;
					}
				}
			}

			if (passTarget != null && passTarget.IsAvailable)
			{
				target = passTarget;
				return true;
			}

			// Proceed to return secondary pass option
			passTarget = fallbackPass;
			
			// Fallbacks go through the same side, forward and chistera checks as the primary,
			// without the scissor exception.
			if (passTarget != null && !passTarget.IsAvailable)
			{
				passTarget = null;
			}

			if (passTarget != null)
			{
				if (direction == PassDirection.Left)
				{
					if ((passTarget.Position.x - Position.x) * Team.TargetDirection > 0 || WouldBeForwardPass(passTarget.Position))
					{
						passTarget = null;
					}
				}
				else if ((passTarget.Position.x - Position.x) * Team.TargetDirection < 0 || WouldBeForwardPass(passTarget.Position))
				{
					passTarget = null;
				}

				// CHISTERA
				if (passType == PassType.Chistera && !IsTargetInConeForChistera(passTarget))
				{
					passTarget = null;
				}
			}

			if (passTarget != null)
			{
				target = passTarget;
				return true;
			}

			// The second fallback, and then the ruck option, go through the same checks.
			passTarget = secondFallbackPass;
			
			if (passTarget != null && !passTarget.IsAvailable)
			{
				passTarget = null;
			}

			if (passTarget != null)
			{
				if (direction == PassDirection.Left)
				{
					if ((passTarget.Position.x - Position.x) * Team.TargetDirection > 0 || WouldBeForwardPass(passTarget.Position))
					{
						passTarget = null;
					}
				}
				else if ((passTarget.Position.x - Position.x) * Team.TargetDirection < 0 || WouldBeForwardPass(passTarget.Position))
				{
					passTarget = null;
				}

				// CHISTERA
				if (passType == PassType.Chistera && !IsTargetInConeForChistera(passTarget))
				{
					passTarget = null;
				}
			}

			if (passTarget != null && passTarget.IsAvailable)
			{
				target = passTarget;
				return true;
			}

			passTarget = ruckPass;
			
			if (passTarget != null && !passTarget.IsAvailable)
			{
				passTarget = null;
			}

			if (passTarget != null)
			{
				if (direction == PassDirection.Left)
				{
					if ((passTarget.Position.x - Position.x) * Team.TargetDirection > 0 || WouldBeForwardPass(passTarget.Position))
					{
						passTarget = null;
					}
				}
				else if ((passTarget.Position.x - Position.x) * Team.TargetDirection < 0 || WouldBeForwardPass(passTarget.Position))
				{
					passTarget = null;
				}

				// CHISTERA
				if (passType == PassType.Chistera && !IsTargetInConeForChistera(passTarget))
				{
					passTarget = null;
				}
			}

			if (passTarget != null)
			{
				target = passTarget;
				return true;
			}

			// Final scan with the regular radii. Chistera gets radii too, but only the Short and
			// Long branches below can return, and Long also needs a shortPass from above with the
			// candidate beyond it.
			if (passType == PassType.Short)
			{
				minRadius = PassTunables.GetInstance().PassShortRadiusMin;
				maxRadius = PassTunables.GetInstance().PassShortRadiusMax;
			}
			else if (passType == PassType.Long)
			{
				minRadius = PassTunables.GetInstance().PassLongRadiusMin;
				maxRadius = PassTunables.GetInstance().PassLongRadiusMax;
			}
            else if (passType == PassType.Chistera)
            {
                minRadius = PassTunables.GetInstance().PassChisteraRadiusMin;
                maxRadius = PassTunables.GetInstance().PassChisteraRadiusMax;
            }

			// The first available teammate in Team.Players order who lies in the ring, on the
			// requested side and not ahead is taken; candidates are not ranked by distance.
			foreach (Player potentialTarget in Team.Players)
			{
				if (potentialTarget != Player && potentialTarget.IsAvailable)
				{
					float distanceToTarget = (potentialTarget.Position - Position).magnitude;

					if (distanceToTarget > minRadius && distanceToTarget < maxRadius)
					{
						// Is in the correct direction
						if (direction == PassDirection.Right)
						{
							if (((potentialTarget.Position.x - Position.x) * TargetGoalDirection) > 0 && !WouldBeForwardPass(potentialTarget.Position))
							{
								if (passType == PassType.Short)
								{
                                    if (passType == PassType.Chistera && !IsTargetInConeForChistera(potentialTarget))
                                    {
                                        continue;
                                    }
									target = potentialTarget;
									return true;
								}
								else if (passType == PassType.Long && shortPass != null)
								{
                                    if (passType == PassType.Chistera && !IsTargetInConeForChistera(potentialTarget))
                                    {
                                        continue;
                                    }
									// Long receivers must lie further out than the Short receiver
									// in the pass direction.
									if (((potentialTarget.Position.x - shortPass.Position.x) * TargetGoalDirection) > 0)
									{
										if (!WouldBeForwardPass(potentialTarget.Position))
										{
											target = potentialTarget;
											return true;
										}
									}
								}
							}

						}
						else if (direction == PassDirection.Left)
						{
							if (((potentialTarget.Position.x - Position.x) * TargetGoalDirection) < 0 && !WouldBeForwardPass(potentialTarget.Position))
							{
								if (passType == PassType.Short)
								{
                                    if (passType == PassType.Chistera && !IsTargetInConeForChistera(potentialTarget))
                                    {
                                        continue;
                                    }
									target = potentialTarget;
									return true;
								}
								else if (passType == PassType.Long && shortPass != null)
								{
                                    if (passType == PassType.Chistera && !IsTargetInConeForChistera(potentialTarget))
                                    {
                                        continue;
                                    }
									if (((potentialTarget.Position.x - shortPass.Position.x) * TargetGoalDirection) < 0)
									{
										if (!WouldBeForwardPass(potentialTarget.Position))
										{
											target = potentialTarget;
											return true;
										}
									}
								}
							}
						}
					}
				}
			}
			
			return false;
		}

        /// <summary>
        /// Chistera rule: the scissor player of the target's team always qualifies. Anyone else
        /// must be at least PassChisteraMinAngle degrees from the passer's facing, out to the side
        /// or behind. A null target returns false.
        /// </summary>
        public bool IsTargetInConeForChistera(Player target)
        {
            if (target != null)
            {
                // Scissor players are safe to chistera to!
                if (object.ReferenceEquals(target.Team.ScissorPlayer, target))
                {
                    return true;
                }

                float angle = Util.GetAngleBetweenVectors(Player.Forward, target.Position - Player.Position) * Mathf.Rad2Deg;
                if (angle >= PassTunables.GetInstance().PassChisteraMinAngle)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same angle test against PassChisteraMinAngleForOverride, with no scissor exception.
        /// </summary>
        private bool IsTargetInConeForChisteraOverride(Player target)
        {
            if (target != null)
            {
                float angle = Util.GetAngleBetweenVectors(Player.Forward, target.Position - Player.Position) * Mathf.Rad2Deg;
                if (angle >= PassTunables.GetInstance().PassChisteraMinAngleForOverride)
                {
                    return true;
                }
            }

            return false;
        }

		public bool DoesCapsuleIntersectSphere(Vector3 capsuleStart, Vector3 capsuleEnd, float capsuleRadius, Vector3 sphereCentre, float sphereRadius)
		{
			// Find the distance between the centre of the sphere and the capsule
			// using the segment function. The function expects the line segment,
			// defined by the start and end of the capsule's centrepoints.
			// The final param is an empty vector that gets populated by the function
			// with the closest point on the line. Doesn't matter for collision test.
			Vector3 closestPosOfCapsuleToSphere = new Vector3();
			float distToSphere = Util.GetMinimumDistancePointToLineSegment(capsuleStart, capsuleEnd, sphereCentre, ref closestPosOfCapsuleToSphere);

			// If the distance is smaller than sum of the sphere's radius and the
			// capsule's radius, they will intersect.
			return distToSphere < capsuleRadius + sphereRadius;
		}

		public bool DoesCapsuleIntersectCapsule(Vector3 capsuleOneStart, Vector3 capsuleOneEnd, float capsuleOneRadius, Vector3 capsuleTwoStart, Vector3 capsuleTwoEnd, float capsuleTwoRadius)
		{
			// Find the shortest distance between the two line
			// segments defined by the centrepoints of these two capsules
			Vector3 closestPosOfCapsuleOne = new Vector3();
			Vector3 closestPosOfCapsuleTwo = new Vector3();
			float smallestDistanceBetweenCapsules = Util.GetMinimumDistanceBetweenTwoLineSegments(
				capsuleOneStart,
				capsuleOneEnd,
				capsuleTwoStart,
				capsuleTwoEnd,
				ref closestPosOfCapsuleOne,
				ref closestPosOfCapsuleTwo
				);
			// If the distance between the two capsules is smaller than their combined radii, they intersect
			return smallestDistanceBetweenCapsules < capsuleOneRadius + capsuleTwoRadius;
		}

		/// <summary>
		/// Gate for a catch. The kicker cannot take his own kick until the ball has been out of
		/// hand for 0.75 s, and anyone but the intended catcher of the current pass must wait
		/// MinTimeFreeBeforeHolding. The player must be in or entering the masked catch state, the
		/// skier catch or the self quick-lineout state, and the ball must not be mid-kick.
		/// </summary>
		public bool IsValidToCatch()
		{
		    bool isFreeToCatch = Ball.KickedBy != Player || Ball.TimeSinceHeld > 0.75f;
			bool isNotCurrentlyIntercepted = Ball.PassInfo == null
					|| Ball.PassInfo.IntendedCatcher == Player
					|| Ball.TimeSinceHeld > BallTunables.GetInstance().MinTimeFreeBeforeHolding;

			return (Player.Animator.IsInMaskedCatchingState() || Player.Animator.IsTransitioningToMaskedCatchingState() || Player.Animator.IsInAnimState(PlayerAnimator.SkierCatchForward) || Player.Animator.IsInSelfQuickLineoutState())
				&& isFreeToCatch && isNotCurrentlyIntercepted && !Ball.IsBeingKicked;
		}

		/// <summary>
		/// Hand contact test for this frame. The ball's path since last frame is a 0.25-radius
		/// capsule, checked against a BallMinCatchRadius sphere at each hand. On contact, the catch
		/// counts only once the ball has reached the hands. With sweepHands, each hand's own
		/// movement since StorePreviousFrameHandPositions is also tested as a capsule. Injured
		/// players never catch.
		/// </summary>
		public bool CanCatchBall(bool sweepHands)
		{
			if (Player.IsInjured)
			{
				return false;
			}
			
			// Check a capsule between the ball's previous and current position
			Vector3 ballPositionLastFrame = Ball.LastFramePosition;
			Vector3 ballPositionThisFrame = Ball.Position;
			
			Vector3 rightHandPos = Player.RightHand.position;
			Vector3 leftHandPos = Player.LeftHand.position;

			bool isCurrentlyReaching = DoesCapsuleIntersectSphere(ballPositionLastFrame, ballPositionThisFrame, 0.25f, rightHandPos, Tunables.GetInstance().BallMinCatchRadius);
			bool isCurrentlyReachingWithLeftHand = DoesCapsuleIntersectSphere(ballPositionLastFrame, ballPositionThisFrame, 0.25f, leftHandPos, Tunables.GetInstance().BallMinCatchRadius);

			if (isCurrentlyReaching || isCurrentlyReachingWithLeftHand)
			{
				Vector3 averagedPresentPos = (rightHandPos + leftHandPos) * 0.5f;
				Vector3 toBallFromCore = ballPositionThisFrame - averagedPresentPos;
				Vector3 toBallReleaseFromCore = ballPositionLastFrame - averagedPresentPos;

				// A negative dot product means the last and current ball positions lie on opposite
				// sides of the hands' midpoint; a larger current distance means the ball is moving
				// away. A ball that is still approaching returns false and is tested again next
				// frame.
				if (Vector3.Dot(toBallFromCore, toBallReleaseFromCore ) < 0f
					|| (toBallReleaseFromCore.sqrMagnitude < toBallFromCore.sqrMagnitude))
				{
					return IsValidToCatch();
				}

				return false;
			}
			else if (sweepHands)
			{
				// Hand on previous frame vs hand on this frame
				DebugGraphics.DrawLine(rightHandPreviousFramePos, rightHandPos, Color.cyan, false);
				DebugGraphics.DrawLine(leftHandPreviousFramePos, leftHandPos, Color.green, false);
				DebugGraphics.DrawLine(ballPositionLastFrame, ballPositionThisFrame, Color.Lerp(Color.red, Color.yellow, 0.5f), false);
				bool didSweepFromPreivousFrameRight = DoesCapsuleIntersectCapsule(ballPositionLastFrame, ballPositionThisFrame, 0.25f, rightHandPreviousFramePos, rightHandPos, Tunables.GetInstance().BallMinCatchRadius);
				bool didSweepFromPreviousFrameLeft = DoesCapsuleIntersectCapsule(ballPositionLastFrame, ballPositionThisFrame, 0.25f, leftHandPreviousFramePos, leftHandPos, Tunables.GetInstance().BallMinCatchRadius);
				if (didSweepFromPreivousFrameRight || didSweepFromPreviousFrameLeft)
				{
					return IsValidToCatch();
				}
			}

			return false;
		}

		/// <summary>
		/// Sign of the angle from this player's facing to the flattened direction from catchPos to
		/// the ball, after normalizing to [-180, 180]; zero counts as +1. Catch code mirrors clip
		/// offsets in x when the result is -1.
		/// </summary>
		private int GetCatchDirection(Vector3 catchPos)
		{
			float result = Util.GetSignedAngleBetweenVectors(Player.Forward, (Ball.Position - catchPos).Flattened().normalized);
			result = Util.NormalizeAngleDegrees180Minus180(result);

			int catchDirection = 0;
			if (result < 0)
			{
				catchDirection = -1;	
			}
			else
			{
				catchDirection = 1;
			}

			return catchDirection;
		}

		/// <summary>
		/// Manual movement step. Once within CloseEnough of the target with pastTime true, speed
		/// drops to zero. Otherwise the player turns instantly towards the target and ForwardSpeed
		/// changes by acceleration × DeltaTime within ±max speed; for example 4 + 6 × 1/60 gives
		/// 4.1. The animator Speed is ForwardSpeed over the global PlayerMaxSpeed, and target
		/// delays are cleared on every call.
		/// </summary>
		private void UpdateSpeedsLinearAcceleration(float acceleration, bool pastTime)
		{
			Player.MovementLogic.TargetDelay = 0f;
			Player.MovementLogic.TargetInterpolationDelay = 0f;

			float distToTarget = Extensions.DistXZ(Player.Position, Player.MovementLogic.Target);
			if (distToTarget < Player.MovementLogic.CloseEnough && pastTime)
			{
				Player.MovementLogic.ForwardSpeed = 0f;
				Player.MovementLogic.DesiredSpeed = 0f;
				Player.Animator.SetFloat(PlayerAnimator.Speed, Player.MovementLogic.ForwardSpeed / MovementTunables.GetInstance().PlayerMaxSpeed);
				Player.Animator.SetFloat(PlayerAnimator.SideSpeed, 0f);
			}
			else
			{
				Player.MovementLogic.MoveVector = Player.MovementLogic.Target - Player.Position;
				Player.SetFacingImmediateWithForward(Player.MovementLogic.MoveVector);
				Player.MovementLogic.ForwardSpeed = Mathf.Clamp(
					Player.MovementLogic.ForwardSpeed + acceleration * Player.DeltaTime,
					-1f * Player.Attributes.GetMaxSpeed(),
					Player.Attributes.GetMaxSpeed());
				Player.MovementLogic.DesiredSpeed = Player.MovementLogic.ForwardSpeed;
				Player.Animator.SetFloat(PlayerAnimator.Speed, Player.MovementLogic.ForwardSpeed / MovementTunables.GetInstance().PlayerMaxSpeed);
				Player.Animator.SetFloat(PlayerAnimator.SideSpeed, 0f);
			}
		}

		// Is used to override movement
		public IEnumerator DoCatch(Vector3 catchPos, float catchAnimLength, float catchTime)
		{
			// Catch coroutine for a known catchPos and catchTime. It places the root so the chosen
			// clip's hand offset reaches catchPos. Within 0.7 m the player stands still. Further
			// away he runs there with a forced linear acceleration when normal movement would miss
			// by more than CatchLinearAccelerationThreshold, and at an exact constant speed
			// otherwise. It triggers the clip when the remaining time fits it. While the ball
			// flies it ramps hand IK, nudges position and polls CanCatchBall(true), ending in
			// MakeCatchAction on success.
			IsCatching = true;
			int catchDirection = GetCatchDirection(catchPos);

            // Catch Database!
            CatchInfo catchInfo = CatchAnimationDatabase.ChooseCatch(catchPos.y, Player.ActualAverageSpeed);

			Vector3 toCatchPos = catchPos - Position;

            Vector3 offset = catchInfo.OffsetFromRoot;
            if (catchDirection == -1)
            {
                offset.x *= -1f;
            }
            
            offset.y = 0;

            // How much player rotated from middle of the map
            Vector3 rotatedOffset = Util.RotateVectorAroundYWithOtherVector(Vector3.forward, Player.Forward, offset);
			// Root target: the catch point minus the hand offset rotated into the current facing.
			Vector3 catchTarget = catchPos - rotatedOffset;

            bool overrideMovement = false;
            float acceleration = 0f;
            Player.MovementLogic.TargetDelay = 0f;
            Player.MovementLogic.TargetInterpolationDelay = 0f;
            Player.MovementLogic.IgnoreAnimationForMovement = true;
            // Beyond 0.7 m, the movement target is placed GraceDistance past the catch target
            // along the approach, and StopAtTarget is set false below.
            if (Extensions.DistXZ(Position, catchTarget) > 0.7f)
            {
                Player.MovementLogic.Target = Extensions.Flattened(catchTarget + toCatchPos.normalized * GraceDistance);

                Vector3 predictedPos = Player.MovementLogic.PredictPositionIgnoreAnimation(catchTime);
                float distBetweenPredictedAndTarget = Extensions.DistXZ(predictedPos, catchTarget);
                // Position predicted under normal movement after catchTime. A miss beyond the
                // threshold switches to forced acceleration.
                if (distBetweenPredictedAndTarget > PassTunables.GetInstance().CatchLinearAccelerationThreshold)
                {
                    overrideMovement = true;

                    float distToCatchTarget = Extensions.DistXZ(Position, catchTarget);

                    // Starting speed for the acceleration: the animator's speed when it is zero or
                    // negative, otherwise the measured average speed.
                    if (Player.MovementLogic.AnimatorForwardSpeed <= 0f)
                    {
                        Player.MovementLogic.ForwardSpeed = Player.MovementLogic.AnimatorForwardSpeed;
                    }
                    else
                    {
                        Player.MovementLogic.ForwardSpeed = Player.ActualAverageSpeed;
                    }

                    // Acceleration returned by Util for covering distToCatchTarget in catchTime
                    // from the starting speed; MovementLogic applies it as a forced acceleration.
                    acceleration = Util.GetAccelerationToCoverDistanceInTime(distToCatchTarget, Player.MovementLogic.ForwardSpeed, catchTime);
                    Player.MovementLogic.ForcedAcceleration = acceleration;
                    Player.MovementLogic.UseForcedAcceleration = true;

                    Player.MovementLogic.MoveVector = Player.MovementLogic.Target - Player.Position;
                    Player.SetFacingImmediateWithForward(Player.MovementLogic.MoveVector);
                    Player.Animator.SetFloat(PlayerAnimator.Speed, Player.MovementLogic.ForwardSpeed / MovementTunables.GetInstance().PlayerMaxSpeed);

                    Player.Animator.SetFloat(PlayerAnimator.SideSpeed, 0f);
                    Player.Animator.SetFloat(PlayerAnimator.TurnAngle, 0f);
                }
                else
                {
                    Vector3 toCatchTarget = Extensions.Flattened(catchTarget - Position);
                    Player.MovementLogic.MoveVector = toCatchTarget.normalized;
                    float exactSpeed = Player.ActualAverageSpeed;
                    // Constant speed that covers the flat distance exactly in catchTime; for
                    // example 3 m in 0.6 s gives 5. With catchTime 0 or less, the measured speed
                    // is kept.
                    if (catchTime > 0f)
                    {
                        exactSpeed = Extensions.MagXZ(toCatchTarget) / catchTime;
                    }
                    Player.MovementLogic.ForwardSpeed = exactSpeed;
                    Player.MovementLogic.ForcedAcceleration = 0f;
                    Player.MovementLogic.UseForcedAcceleration = false;
                    Player.MovementLogic.DesiredSpeed = Player.MovementLogic.ForwardSpeed;

                    Player.Animator.SetFloat(PlayerAnimator.Speed, Player.MovementLogic.ForwardSpeed / MovementTunables.GetInstance().PlayerMaxSpeed);
                    Player.Animator.SetFloat(PlayerAnimator.SideSpeed, 0f);
                    Player.Animator.SetFloat(PlayerAnimator.TurnAngle, 0f);
                }
				
                Player.MovementLogic.StopAtTarget = false;
            }
            // Too close
            else
            {
                Player.MovementLogic.Target = Position;
                Player.MovementLogic.DesiredSpeed = 0f;
                Player.MovementLogic.ForwardSpeed = 0f;
                Player.MovementLogic.StopAtTarget = true;

                Player.Animator.SetFloat(PlayerAnimator.Speed, Player.MovementLogic.ForwardSpeed / MovementTunables.GetInstance().PlayerMaxSpeed);
                Player.Animator.SetFloat(PlayerAnimator.SideSpeed, 0f);
                Player.Animator.SetFloat(PlayerAnimator.TurnAngle, 0f);
            }
            Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidProps;

			bool startedAnimation = false;
			// Countdown: the catch clip is triggered on the first frame where the remaining time
			// is at most the clip length plus one frame. Example: catchTime 1.0 and clip 0.4 at 60
			// fps trigger after about 35 frames, at 0.4167 s or less.
			while (!startedAnimation && !Ball.IsHeld)
			{
                if (overrideMovement)
                {
                    // pastTime is catchTime < 0, so the stop-near-target rule only applies once
                    // the planned catch moment has passed.
                    UpdateSpeedsLinearAcceleration(acceleration, catchTime < 0f);
                }

				if (catchTime <= catchAnimLength + Player.DeltaTime)
				{
                    Player.Animator.SetInteger(PlayerAnimator.CatchChoice, catchInfo.ChoiceIndex);
                    Player.Animator.SetInteger(PlayerAnimator.CatchDirection, catchDirection);
					Player.Animator.SetLayerWeight(2, 1.0f);
					Player.Animator.SetTrigger(PlayerAnimator.MaskCatch);
					startedAnimation = true;
				}
				else
				{
				    catchTime -= Player.DeltaTime;
				}

				yield return null;
			}

			bool hasSetTarget = false;
			float weightIK = 0f;
			// Flight loop; it is left when the ball stops being a pass or someone holds it.
			while (Ball.IsBeingPassed && !Ball.IsHeld)
			{
                if (overrideMovement)
                {
                    UpdateSpeedsLinearAcceleration(acceleration, catchTime < 0f);
                }
                // IK and position correction only apply to passes from a teammate; opponents'
                // passes go straight to the catch check.
                if (Ball.PassedBy != null && Ball.PassedBy.Team == Team)
				{
					if (DebugFlags.GetInstance().IKActive)
					{
						if (!hasSetTarget)
						{
							Player.RightHandTarget = catchPos;
							Player.RightHandWeight = weightIK;
							hasSetTarget = true;
						}
						else
						{
							// The IK weight grows by DeltaTime / catchAnimLength per frame,
							// reaching 1 after one clip length.
							float weightIncrement = Player.DeltaTime / catchAnimLength;
							weightIK += weightIncrement;
							weightIK = Mathf.Clamp(weightIK, 0, 1);
							Player.RightHandWeight = weightIK;
						}
					}

                    // Small position warp for an intended catcher under normal movement. It
                    // predicts where he will be at catch time and moves him by DeltaTime /
                    // catchTime of the error each frame. It applies only while the error is within
                    // AcceptableCatchWarpAngle of his move vector and shorter than
                    // AcceptableCatchWarpDistance. Example: 0.3 s left at 60 fps moves him about
                    // 5.6 percent of the error.
                    if (!overrideMovement && Ball.PassInfo != null && Ball.PassInfo.IntendedCatcher == Player && catchTime > 0f)
                    {
                        float speed = Player.ActualAverageSpeed;
                        Vector3 moveVector = Player.MovementLogic.MoveVector;
                        Vector3 expectedResultLocation = Position + moveVector * speed * catchTime;

                        float correctionProportion = Player.DeltaTime / catchTime;
                        correctionProportion = Mathf.Clamp01(correctionProportion);
                        Vector3 error = Extensions.Flattened(catchTarget - expectedResultLocation);
                        if (!Extensions.EqualsFloat(Extensions.MagXZ(error), 0f))
                        {
                            // We don't want to stray beyond the maximum angle and maximum distance
                            if (Vector3.Angle(error, Player.MovementLogic.MoveVector) < PassTunables.GetInstance().AcceptableCatchWarpAngle &&
                                Extensions.MagXZ(error) < PassTunables.GetInstance().AcceptableCatchWarpDistance)
                            {
                                Vector3 correctedPosition = Position + new Vector3(error.x * correctionProportion, 0f, error.z * correctionProportion);
                                Player.Position = correctedPosition;
                            }
                        }
                    }
				}

                if (CanCatchBall(true))
				{
				    if (DebugFlags.GetInstance().IKActive)
				    {
	                    Player.RightHandWeight = 0f;
					}
                    IsCatching = false;
                    // On a catch, IsCatching is cleared and control moves to MakeCatchAction
                    // through a TailCall.
                    yield return new TailCall(MakeCatchAction());
				}
			    
			    catchTime -= Player.DeltaTime;

				yield return null;
			}

		    // Cleanup when the ball was caught by someone else or stopped being a pass.
		    if (DebugFlags.GetInstance().IKActive)
		    {
		        Player.RightHandWeight = 0f;
		    }
            Player.MovementLogic.IgnoreAnimationForMovement = false;
            Player.MovementLogic.UseForcedAcceleration = false;
			IsCatching = false;
		}

		/// <summary>
		/// Supplies the previous-frame hand positions used by CanCatchBall's sweep. If it is not
		/// called every frame, the sweep spans more than one frame.
		/// </summary>
		public void StorePreviousFrameHandPositions()
		{
			rightHandPreviousFramePos = Player.RightHand.position;
			leftHandPreviousFramePos = Player.LeftHand.position;
		}

		public bool IsIntendedCatcher()
		{
			if (Ball.PassInfo != null)
			{
				return Ball.PassInfo.IntendedCatcher == Player;
			}

			return false;
		}

		/// <summary>
		/// Seconds until release as seen by receivers: 0.5 when the ball's PassInfo is a chistera,
		/// 0.2 otherwise.
		/// </summary>
		private float GetLengthOfPassAnim()
		{
		    float lengthOfPassAnim = PassCatchLogic.RegularPassTime;
            if (Ball.PassInfo != null && Ball.PassInfo.IsChistera)
            {
                lengthOfPassAnim = PassCatchLogic.ChisteraTime;
            }

		    return lengthOfPassAnim;
		}

		// Wait to do the real catch - run in the correct direction and position
		public IEnumerator IntendedCatcherPreCatch()
		{
			// Runs on the intended receiver while the passer still holds the ball, re-aiming his
			// run and speed each frame so he meets the pass without drifting past the forward
			// threshold. It predicts the release point from the carrier's velocity and the
			// remaining animation time. It picks a direction (follow a fast carrier, square up, or
			// turn back towards a distant ball for offloads and chisteras) and turns gradually.
			// Speed comes from interception tests at top and current speed. The coroutine ends
			// when the ball is no longer held or the PassInfo is gone.
			if (Ball.PassInfo == null || Ball.PassInfo.IntendedCatcher != Player)
			{
				yield break;
			}

		    // Below 0.2, the move vector is replaced with facing.
		    if (Player.ActualAverageSpeed < PassCatchLogic.RegularPassTime)
		    {
		        Player.MovementLogic.MoveVector = Player.Forward;
		    }

            IsCatching = true;
            Player.MovementLogic.TargetDelay = 0f;
            Player.MovementLogic.TargetInterpolationDelay = 0f;
            float estimatedTimeUntilRelease = GetLengthOfPassAnim();
            Vector3 actualBallcarrierMovement = Vector3.zero;
            float actualBallcarrierSpeed = 0f;
            Vector3 estimatedReleasePosition = Vector3.zero;
            Vector3 ballPosition = Vector3.zero;

            Vector3 squareUpVector = Vector3.forward * TargetGoalDirection;
            Vector3 currentMoveVector = Player.MovementLogic.MoveVector;

            // Ball.HoldingPlayer is read before the loop checks Ball.IsHeld, so the ball must be
            // held when this coroutine starts.
            Vector3 actualBallcarrierMoveVector = Ball.HoldingPlayer.MoveVector;

            // Initial threshold from a zero release point; the loop recomputes it before use.
            float ballZThreshold = GetBallZThreshold(estimatedReleasePosition.z, Ball.PassInfo.Passer.TackleLogic.IsBeingTackled,
				actualBallcarrierSpeed);
		    if (ballZThreshold * TargetGoalDirection > estimatedReleasePosition.z * TargetGoalDirection)
		    {
		        ballZThreshold = estimatedReleasePosition.z;
		    }
		    PassTunables.TunablePassSpeed tunablePassSpeed = GetTunablePassSpeed(formationType, Ball, Ball.HoldingPlayer);
		    // A slow receiver whose move vector is more than 45 degrees off facing starts from
		    // facing instead.
		    if (Mathf.Abs(Player.MovementLogic.ForwardSpeed) < RetainMomentumSpeed &&
		        Vector3.Angle(Player.MovementLogic.MoveVector, Player.Forward) > 45f)
		    {
		        Player.MovementLogic.MoveVector = Player.Forward;
		    }
		    while (Ball.IsHeld && Ball.PassInfo != null)
			{
				actualBallcarrierMovement = Ball.HoldingPlayer.ActualAverageVelocityVector;
				actualBallcarrierSpeed = Extensions.MagXZ(actualBallcarrierMovement);
				ballPosition = Ball.Position;
				// Release point: the ball's position plus the carrier's measured velocity over the
				// remaining animation time.
				estimatedReleasePosition = ballPosition + (actualBallcarrierMovement * estimatedTimeUntilRelease);
                currentMoveVector = Player.MovementLogic.MoveVector;

                // The carrier's direction is his measured velocity when he is moving, otherwise
                // his move vector.
                if (actualBallcarrierSpeed > 0f)
                {
                    actualBallcarrierMoveVector = actualBallcarrierMovement.normalized;
                }
                else
                {
                    actualBallcarrierMoveVector = Ball.HoldingPlayer.MoveVector;
                }

				// Max that is allowed to be ahead.
				ballZThreshold = GetBallZThreshold(estimatedReleasePosition.z, Ball.PassInfo.Passer.TackleLogic.IsBeingTackled, actualBallcarrierSpeed);
				// The threshold never lies ahead of the release point itself.
				if (ballZThreshold * TargetGoalDirection > estimatedReleasePosition.z * TargetGoalDirection)
				{
					ballZThreshold = estimatedReleasePosition.z;
				}

                // This moveVector will be modified, the others stay the same
                Vector3 moveVector = currentMoveVector;
                Vector3 targetMoveVector = currentMoveVector;

                // If the ball carrier is running, the receiver will imitate until certain threshold
                if (actualBallcarrierSpeed > RetainMomentumSpeed
                    && !Ball.PassInfo.StartedAsOffload && !Ball.PassInfo.IsChistera)
                {
			        // Fast carrier in open play: copy his direction. If it is more than 70 degrees
			        // from straight ahead, take only a 10 percent Slerp step from it towards
			        // straight ahead.
			        if (Vector3.Angle(actualBallcarrierMoveVector, squareUpVector) > 70f)
                    {
                        targetMoveVector = Vector3.Slerp(actualBallcarrierMoveVector, squareUpVector, SafetyDistance);
                    }
                    else
                    {
                        targetMoveVector = actualBallcarrierMoveVector;
                    }
                }
                else
                {
                    // Square him up if he's not breaking the ballZThreshold,
                    // but only if that's more viable than vectoring to the intercept angle
                    bool choseSquareUp = false;
                    // Square up only when running forwards and a straight run at current speed
                    // gives an interception behind the threshold.
                    if (Player.MovementLogic.ForwardSpeed >= 0f)
                    {
                        Vector3 squareUpPrediction = Vector3.zero;
                        float squareUpTime = GetTimeToEarliestInterception(tunablePassSpeed,
                            estimatedReleasePosition,
                            Player.Position,
                            squareUpVector,
                            Player.MovementLogic.ForwardSpeed,
                            SixtyFPS,
                            DistToConsiderForEarliestCatchPosition,
                            estimatedTimeUntilRelease,
                            ref squareUpPrediction);

                        if (squareUpTime > 0f && 
                            squareUpPrediction.z * TargetGoalDirection < ballZThreshold * TargetGoalDirection)
                        {
                            targetMoveVector = squareUpVector;
                            choseSquareUp = true;
                        }
                    }

                    // Get optimal angle
                    if (!choseSquareUp)
                    {
                        // Offloads and chisteras only: when the ball is beyond MaxLength and the
                        // run points more than 90 degrees away from the ball, the heading is
                        // blended from straight ahead towards halfway to the ball as the distance
                        // grows from MaxLength to twice MaxLength.
                        if (Ball.PassInfo.StartedAsOffload || Ball.PassInfo.IsChistera)
                        {
                            float distToBallCarrier = Extensions.DistXZ(Player.Position, ballPosition);

                            if (distToBallCarrier > tunablePassSpeed.MaxLength)
                            {
                                Vector3 directionToBall = (ballPosition - Player.Position).normalized;

                                // Going backwards, must turn
                                if (Vector3.Angle(directionToBall, moveVector) > ForwardAngleThreshold)
                                {
                                    Vector3 atMaxLength = squareUpVector;
                                    Vector3 atTwiceMaxLength = Vector3.Slerp(squareUpVector, directionToBall, 0.5f);

                                    float toBallProportion = Util.ScaleToRange(
                                        distToBallCarrier,
                                        tunablePassSpeed.MaxLength,
                                        tunablePassSpeed.MaxLength * 2f,
                                        0f,
                                        1f,
                                        true
                                    );

                                    targetMoveVector = Vector3.Slerp(atMaxLength, atTwiceMaxLength, toBallProportion);
                                }
                            }
                        }
                    }
                }

                // Now slerp
                if (Vector3.Angle(moveVector, targetMoveVector) > RunTargetOffset 
                    && estimatedTimeUntilRelease > 0f 
                    && estimatedTimeUntilRelease > Player.DeltaTime)
                {
                    // Turns by DeltaTime / remaining time per frame, so the turn completes around
                    // release. Differences of RunTargetOffset (10) degrees or less, or no time
                    // left, snap directly.
                    moveVector = Vector3.Slerp(moveVector, targetMoveVector, Player.DeltaTime / estimatedTimeUntilRelease);
                }
                else
                {
                    moveVector = targetMoveVector;
                }

                Player.MovementLogic.MoveVector = moveVector;

                // Target is always a fixed distance
                Player.MovementLogic.Target = Player.Position + moveVector * RunTargetOffset;

				float speed = Player.MovementLogic.ForwardSpeed;
                float targetSpeed = Player.MovementLogic.ForwardSpeed;

                // Speed changes only while below top speed; at top speed the current speed is
                // kept.
                if (Player.MovementLogic.ForwardSpeed < Player.Attributes.GetMaxSpeed())
                {
                    // Test max predicted speed
                    Vector3 maxSpeedPrediction = Vector3.zero;

                    // Top-speed test, accepted when it gives an interception behind the threshold.
                    float maxSpeedTime = GetTimeToEarliestInterception(tunablePassSpeed,
                        estimatedReleasePosition,
                        Player.Position,
                        moveVector,
                        Player.Attributes.GetMaxSpeed(),
						SixtyFPS,
                        DistToConsiderForEarliestCatchPosition,
                        estimatedTimeUntilRelease,
                        ref maxSpeedPrediction);

                    bool maxSpeedChosen = false;
                    bool maxSpeedValid = false;
                    bool validSpeedChosen = false;
                    if (maxSpeedTime > 0)
                    {
                        maxSpeedValid = true;

                        // Don't accept it if the prediction is too far forward
                        if (maxSpeedPrediction.z * TargetGoalDirection < ballZThreshold * TargetGoalDirection)
                        {
                            targetSpeed = Player.Attributes.GetMaxSpeed();
                            maxSpeedChosen = true;
                            validSpeedChosen = true;
                        }
                    }

                    if (!maxSpeedChosen)
                    {
                        // Test current predicted speed
                        if (speed >= 0f)
                        {
                            Vector3 currentSpeedPrediction = Vector3.zero;

                            float currentSpeedTime = GetTimeToEarliestInterception(tunablePassSpeed,
                                estimatedReleasePosition,
                                Player.Position,
                                moveVector,
                                speed,
								SixtyFPS,
                                DistToConsiderForEarliestCatchPosition,
                                estimatedTimeUntilRelease,
                                ref currentSpeedPrediction);

                            // Current-speed test behind the threshold. When top speed also
                            // intercepts but too far forward, speed is set part way to top speed
                            // according to how much room the threshold leaves. Example with attack
                            // towards +z: threshold 0, current prediction -4, top-speed prediction
                            // 2 give (0 + 4) / 6 ≈ 0.67; minus 0.1 leaves 0.57 for
                            // Util.ScaleToRange between current and top speed. At 0.1 or less, the
                            // current speed is kept.
                            if (currentSpeedTime > 0f && currentSpeedPrediction.z * TargetGoalDirection < ballZThreshold * TargetGoalDirection)
                            {
                                if (maxSpeedValid)
                                {
                                    float proportionToMax = (ballZThreshold - currentSpeedPrediction.z) / (maxSpeedPrediction.z - currentSpeedPrediction.z);

                                    // Bargain it down proportionately: closer to max means more acceleration
                                    if (proportionToMax > SafetyDistance)
                                    {
                                        targetSpeed = Util.ScaleToRange(
                                            proportionToMax - SafetyDistance,
                                            0f,
                                            1f,
                                            speed,
                                            Player.Attributes.GetMaxSpeed(),
                                            true

                                        );

                                        validSpeedChosen = true;
                                    }
                                }

                                // Otherwise, nothing else worked out, just set the speed to his current speed
                                if (!validSpeedChosen)
                                {
                                    targetSpeed = speed;
                                    validSpeedChosen = true;
                                }
                            }
                        }

                        // Are we still in doubt?
                        if (!validSpeedChosen)
                        {
                            // No usable interception: if the release point is beyond MaxLength he
                            // runs straight for it at top speed; otherwise he stops.
                            float maxPassLength = tunablePassSpeed.MaxLength;
                            if (Extensions.DistXZ(Position, estimatedReleasePosition) > maxPassLength)
                            {
                                targetMoveVector = (estimatedReleasePosition - Position).normalized.Flattened();

                                if (Vector3.Angle(moveVector, targetMoveVector) > RunTargetOffset
                                    && estimatedTimeUntilRelease > 0f
                                    && estimatedTimeUntilRelease > Player.DeltaTime)
                                {
                                    moveVector = Vector3.Slerp(moveVector, targetMoveVector, Player.DeltaTime / estimatedTimeUntilRelease);
                                }
                                else
                                {
                                    moveVector = targetMoveVector;
                                }

                                Player.MovementLogic.MoveVector = moveVector;

                                // Target is always a fixed distance
                                Player.MovementLogic.Target = Player.Position + moveVector * RunTargetOffset;

                                targetSpeed = Player.Attributes.GetMaxSpeed();

                            }
                            // Don't move - can't intercept
                            else
                            {
                                targetSpeed = 0f;
                            }
                        }
                    }

                    // Speed-ups are spread over the remaining time (DeltaTime / remaining per
                    // frame). Slow-downs, and any change once no time is left, apply at once.
                    if (targetSpeed > speed 
                        && estimatedTimeUntilRelease > 0f
                        && estimatedTimeUntilRelease > Player.DeltaTime)
                    {
                        speed += (targetSpeed - speed) * (Player.DeltaTime / estimatedTimeUntilRelease);
                    }
                    else
                    {
                        speed = targetSpeed;
                    }
                }

                Player.MovementLogic.ForwardSpeed = speed;
                
                // Turn them in the actual game code too, for the animator.
				if (Player.MovementLogic.ForwardSpeed > 0)
				{
				    // Facing follows the run while moving and turns straight upfield when stopped.
				    Player.Forward = Player.MoveVector;
				}
				else
				{
				    Player.Forward = squareUpVector;
				}

			    Player.MovementLogic.DesiredSpeed = Player.MovementLogic.ForwardSpeed;
			    Player.Animator.SetFloat(PlayerAnimator.Speed, Player.MovementLogic.ForwardSpeed / MovementTunables.GetInstance().PlayerMaxSpeed);
			    Player.Animator.SetFloat(PlayerAnimator.Effort, 1f);
			    Player.Animator.SetFloat(PlayerAnimator.SideSpeed, 0f);
			    Player.Animator.SetFloat(PlayerAnimator.TurnAngle, 0f);

				// The remaining pass time counts down to 0 and stays there.
				if (estimatedTimeUntilRelease > 0f)
				{
					estimatedTimeUntilRelease -= Player.DeltaTime;
				}

				if (estimatedTimeUntilRelease < 0)
				{
					estimatedTimeUntilRelease = 0f;
				}

				yield return null;
			}
		}

		/// <summary>
		/// Mirrors the receiver's z to point forwards when the carrier moves forwards and the
		/// receiver moves backwards; otherwise the move vector is returned as is.
		/// </summary>
		private Vector3 GetStabilizedCatcherMoveVector()
		{
			Vector3 catcherMoveVector = Player.MovementLogic.MoveVector;
			
			if (Ball.HoldingPlayer != null)
			{
				if (Ball.HoldingPlayer.MovementLogic.MoveVector.z * TargetGoalDirection > 0)
				{
					if (Player.MovementLogic.MoveVector.z * TargetGoalDirection < 0)
					{
						catcherMoveVector.z *= -1;
					}
				}
			}

			return catcherMoveVector;
		}

	    /// <summary>
	    /// Shared setup for the stabilize coroutines. It sets IsCatching, clears target delays,
	    /// sets the move vector, places the target 10 m along it and cancels any turn in progress.
	    /// </summary>
	    private void InitializeStabilizeMovement(Vector3 moveVector)
	    {
            IsCatching = true;
            Player.MovementLogic.TargetDelay = 0f;
            Player.MovementLogic.TargetInterpolationDelay = 0f;
            Player.MovementLogic.MoveVector = moveVector;
            Player.MovementLogic.Target = Player.Position + Player.MovementLogic.MoveVector * RunTargetOffset;
			Player.MovementLogic.MovementManager.TurnManager.HardCancelTurn();
	    }

        // do not call when Forward is near zero
	    private void SetStabilizedSpeeds()
	    {
	        // ForwardSpeed takes DesiredSpeed directly, with no acceleration.
	        Player.MovementLogic.ForwardSpeed = Player.MovementLogic.DesiredSpeed;
	        Player.Animator.SetFloat(PlayerAnimator.Speed, Player.MovementLogic.ForwardSpeed / MovementTunables.GetInstance().PlayerMaxSpeed);
	        Player.Animator.SetFloat(PlayerAnimator.Effort, 1f);
	        Player.Animator.SetFloat(PlayerAnimator.SideSpeed, 0f);
	        Player.Animator.SetFloat(PlayerAnimator.TurnAngle, 0f);
	    }

		/// <summary>
		/// Keeps the receiver on a fixed stabilized heading. The loop never ends on its own, so
		/// whatever runs it must replace or stop it.
		/// </summary>
		public IEnumerator IntendedCatcherStabilizeMovement()
		{
            InitializeStabilizeMovement(GetStabilizedCatcherMoveVector());

			while (true)
			{
                Player.Forward = Player.MovementLogic.MoveVector;
                SetStabilizedSpeeds();

				yield return null;
			}
		}

	    /// <summary>
	    /// Heading for a receiver keeping pace with the carrier. The carrier's direction is his
	    /// stick move vector, or his measured velocity when the catcher's heading is closer to
	    /// that. Passline players copy it. Others blend from it towards straight upfield by their z
	    /// gap to the carrier over 5 m, so a 2.5 m gap gives halfway. A tackled carrier sends them
	    /// straight upfield, as does a heading whose position plus vector passes ±31.82 in x.
	    /// </summary>
	    private Vector3 GetStabilizedCatcherFollowBallCarrierMoveVector()
		{
			Vector3 catcherMoveVector = Player.MovementLogic.MoveVector;

			if (Ball.HoldingPlayer != null)
			{
                // Keep tabs on the ball carrier, but maintain independence
                if (!Ball.HoldingPlayer.TackleLogic.IsBeingTackled)
                {
					Vector3 carrierMoveVector = Ball.HoldingPlayer.MovementLogic.MoveVector;
					Vector3 carrierActualMoveVector = Ball.HoldingPlayer.ActualAverageVelocityVector;

					if (carrierActualMoveVector.sqrMagnitude > 0)
					{
						carrierActualMoveVector = carrierActualMoveVector.normalized;
						float carrierMoveVectorAngleDegrees = Vector3.Angle(catcherMoveVector, carrierMoveVector);
						float carrierActualMoveVectorAngleDegrees = Vector3.Angle(catcherMoveVector, carrierActualMoveVector);
						// If the angle that we are away from the actual movement is less 
						// than the angle we are away from the stick input,
						// ignore his stick input
						if (carrierActualMoveVectorAngleDegrees < carrierMoveVectorAngleDegrees)
						{
							carrierMoveVector = carrierActualMoveVector;
						}
					}

					if (Team.Passline.IsInPassline(Player))
					{
						catcherMoveVector = carrierMoveVector;
					}
					else
					{
						Vector3 towardsTeamGoal = new Vector3(0, 0, TargetGoalDirection);

						float zDelta = Mathf.Abs(Player.Position.z - Ball.HoldingPlayer.Position.z);
						float interpolate = zDelta / 5f;
						interpolate = Mathf.Clamp01(interpolate);

						catcherMoveVector = Vector3.Slerp(carrierMoveVector, towardsTeamGoal, interpolate);
					}
				}
				// If the player is being tackled just run your own way
				else
				{
					catcherMoveVector = new Vector3(0, 0, TargetGoalDirection);
				}
			}

			if (Mathf.Abs((Player.Position + catcherMoveVector).x) > 31.82f)
			{
				catcherMoveVector = new Vector3(0, 0, TargetGoalDirection);
			}
			return catcherMoveVector;
		}

		/// <summary>
		/// Stabilized run alongside the carrier. The receiver faces his move vector and matches the
		/// faster of his own and the carrier's speed. When the carrier is tackled and no further
		/// ahead in z than the receiver would run in the remaining catch time, he drops to the
		/// carrier's speed; at speed 6 with 0.5 s left that is 3 m, so a tackled carrier 2 m ahead
		/// is matched. The catch time counts down from the PassInfo's IntendedCatchTime, or from
		/// animation time plus MaxPassInAirTime without one.
		/// </summary>
		public IEnumerator IntendedCatcherStabilizeMovementFollowBallCarrier()
		{
            InitializeStabilizeMovement(GetStabilizedCatcherFollowBallCarrierMoveVector());

			float timeUntilPass = GetLengthOfPassAnim();

            float intendedCatchTime = timeUntilPass + PassTunables.GetInstance().MaxPassInAirTime;

            if (Referee.Ball.PassInfo != null)
            {
                intendedCatchTime = Referee.Ball.PassInfo.IntendedCatchTime;
            }

			while (true)
			{
				float ballcarrierSpeed = 0f;
				if (Ball.HoldingPlayer != null)
				{
					ballcarrierSpeed = Ball.HoldingPlayer.ActualAverageSpeed;
				}

				// Turn in their direction instantly for smooth pass player overlaps.
				Player.Forward = Player.MovementLogic.MoveVector;

                // Take my speed and the ball carrier's into account - whichever is faster
                Player.MovementLogic.DesiredSpeed = Mathf.Max(Player.ActualAverageSpeed, ballcarrierSpeed);

                if (Ball.HoldingPlayer != null && Ball.HoldingPlayer.TackleLogic.IsBeingTackled)
                {
                    float zDiff = (Ball.HoldingPlayer.Position.z - Player.Position.z) * TargetGoalDirection;

                    if (Player.MovementLogic.DesiredSpeed > 0f && zDiff <= Player.MovementLogic.DesiredSpeed * intendedCatchTime)
                    {
                        Player.MovementLogic.DesiredSpeed = ballcarrierSpeed;
                    }
                }

			    SetStabilizedSpeeds();

                intendedCatchTime -= Player.DeltaTime;

			    if (intendedCatchTime < 0f)
			    {
			        intendedCatchTime = 0f;
			    }

				yield return null;
			}
		}

		/// <summary>
		/// Metres ahead for run targets. Also reused as the degree threshold for snapping turns in
		/// IntendedCatcherPreCatch and as a fallback time in RunForHighCatch.
		/// </summary>
		private const float RunTargetOffset = 10f;

		private Vector3 GetRunForwardTarget()
		{
			return Player.Position + new Vector3(0f, 0f, Player.TargetGoalDirection * RunTargetOffset);
		}

        private Vector3 GetContinueRunTarget()
        {
            return Player.Position + Player.MovementLogic.MoveVector * RunTargetOffset;
        }
		
		/// <summary>
		/// Extra acceleration applies only to the intended catcher of a scrum-half pass. The
		/// passline player next to the head gets
		/// FirstPasslineOptionFormationAccelerationMultiplier, and a support player who is one of
		/// the RuckShort options gets SupportLineFormationAccelerationMultiplier. Everyone else
		/// gets 1.
		/// </summary>
		private float GetAccelerationMultiplier()
		{
			float result = 1f;
			if (Ball.PassInfo != null)
			{
				if (Ball.PassInfo.IsScrumHalfAction && Ball.PassInfo.IntendedCatcher == Player)
				{
					int index = Team.Passline.GetPasslinePlayerIndex(Player);
					if (index >= 0)
					{
						int offsetFromHead = Mathf.Abs(Team.Passline.HeadIndex - index);

						if (offsetFromHead == 1)
						{
							result *= PasslineTunables.GetInstance().FirstPasslineOptionFormationAccelerationMultiplier;
						}
					}
					else
					{
						index = Team.Passline.GetSupportPlayerIndex(Player);
						if (index >= 0)
						{
							if (Team.Passline.GetPassOption(PassType.RuckShort, PassDirection.Left) == Player
								|| Team.Passline.GetPassOption(PassType.RuckShort, PassDirection.Right) == Player)
							{
								result *= PasslineTunables.GetInstance().SupportLineFormationAccelerationMultiplier;
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Starts the run-onto-ball coroutines with the target on the player's own position and the
		/// move vector straight upfield; the real target is set once the waiting loop ends.
		/// </summary>
		private void InitializeRunOntoBallAction()
		{
			IsCatching = true;
            Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidProps;
            Player.MovementLogic.TargetDelay = 0f;
            Player.MovementLogic.TargetInterpolationDelay = 0f;
            Player.MovementLogic.MoveVector = new Vector3(0f, 0f, Player.TargetGoalDirection);
            Player.MovementLogic.Target = Position;
		}

		/// <summary>
		/// Scrum-half pass receiver. After the ball has been held for 0.1 s, he runs straight
		/// upfield under manual acceleration with top speed as desired speed. The head's ruck
		/// support players use the acceleration computed once at the start; others recompute it
		/// every frame. The loop never ends on its own.
		/// </summary>
		public IEnumerator ScrumHalfActionIntendedCatcherRunOntoBall()
		{
			InitializeRunOntoBallAction();

			// Only run onto a friend if the ball has been held for at least 0.1 seconds
			while (Ball.TimeHeld < SafetyDistance)
			{
				yield return null;
			}
		
			Vector3 target = GetRunForwardTarget();
			Player.MovementLogic.Target = target;
			Player.MovementLogic.StopAtTarget = false;
			Player.MovementLogic.DesiredSpeed = Player.Attributes.GetMaxSpeed();
			
			bool useLinearAcceleration = false;
			float acceleration = 0f;
			
			Passline.PasslinePlayer head = Team.Passline.Head;
			
			float accelerationMultiplier = GetAccelerationMultiplier();
			
			// With no head, everyone recomputes the acceleration each frame.
			if (!object.ReferenceEquals(head, null))
			{
				if (Player == head.GetRuckLeftSupportPlayer() ||
				    Player == head.GetRuckRightSupportPlayer())
				{
					useLinearAcceleration = true;
					acceleration = Player.MovementLogic.GetModifiedAcceleration();
					acceleration *= accelerationMultiplier;
				}
			}
			
			while (true)
			{
				if (!useLinearAcceleration)
				{
					acceleration = Player.MovementLogic.GetModifiedAcceleration();
					acceleration *= accelerationMultiplier;
				}
				
				UpdateSpeedsLinearAcceleration(acceleration, false);
                Player.MovementLogic.DesiredSpeed = Player.Attributes.GetMaxSpeed();
				
				yield return null;
			}
		}

	    // This will estimate the forward speed they NEED to reach the ball
        private float DetermineIdealAcceleration(float timeUntilPass, PassTunables.TunablePassSpeed passSpeedTunables, ref float idealSpeed)
        {
            // Returns the acceleration needed to reach the catch point by release plus flight
            // time. It returns 0 when no speed-up is needed, when there is no carrier or no
            // tunables, or when timeUntilPass is 0. The catch point is where the receiver's
            // heading crosses the predicted release z. The needed speed is capped at top speed and
            // written to idealSpeed. Example: needing 6 at current speed 4 with 0.2 s to release
            // gives 10.
            if (object.ReferenceEquals(Ball.HoldingPlayer, null) || passSpeedTunables == null || Extensions.EqualsFloat(timeUntilPass, 0f))
            {
                return 0f;
            }

            // Predict the position of the ball at release
            Vector3 xTargetOnly = Ball.Position + (Ball.HoldingPlayer.ActualAverageVelocityVector * timeUntilPass);
            // Predict the position at which the catcher can meet the ball. 
            Vector3 catchPos = xTargetOnly;

            // Correct to match the new x-z values
            catchPos.x = Position.x;
            // A heading with both x and z components is extended along its slope to the release z;
            // for example a 4 m z gap with x/z 0.25 shifts x by 1. A heading without both keeps
            // the receiver's x.
            if (!Extensions.EqualsFloat(Player.MovementLogic.MoveVector.x, 0f))
            {
                if (!Extensions.EqualsFloat(Player.MovementLogic.MoveVector.z, 0f))
                {
                    float zDiff = xTargetOnly.z - Position.z;
                    float xDiff = zDiff * Player.MovementLogic.MoveVector.x / Player.MovementLogic.MoveVector.z;

                    catchPos.x = Position.x + xDiff;
                }
            }
            
            // Flight distance from the release point to the catch point, and the ball's flight
            // time at the tunable speed.
            float distToCover = Extensions.DistXZ(catchPos, xTargetOnly);
            float timeTaken = GetPassSpeedNewPassCalculation(passSpeedTunables, distToCover);
            float timeUntilCatch = distToCover / timeTaken;
            float distToCatchPos = Extensions.DistXZ(Player.Position, catchPos);
            // The speed required to cross the distance within the time
            float gradualSpeed = distToCatchPos / (timeUntilPass + timeUntilCatch);
            float acceleration = 0f;
            idealSpeed = Player.MovementLogic.ForwardSpeed;

            // He's going too slow
            if (gradualSpeed > Player.MovementLogic.ForwardSpeed)
            {
                // Too fast
                if (gradualSpeed > Player.Attributes.GetMaxSpeed())
                {
                    gradualSpeed = Player.Attributes.GetMaxSpeed();
                }

                acceleration = (gradualSpeed - Player.MovementLogic.ForwardSpeed) / timeUntilPass;

                idealSpeed = gradualSpeed;
            }
            
            return acceleration;
        }

		// Just keep running with him
		public IEnumerator IntendedCatcherRunOntoBall()
		{
			// Open-play run onto the ball. After the ball has been held for 0.1 s, the receiver
			// aims 10 m along his current heading. He turns straight upfield instead when stopped
			// or heading backwards, unless the carrier is tackled while not moving back and the
			// receiver is close behind. Each frame the acceleration comes from
			// DetermineIdealAcceleration and the pass time counts down to 0. The coroutine ends
			// when the ball is no longer held.
			InitializeRunOntoBallAction();
		
			// Only run onto a friend if the ball has been held for at least 0.1 seconds
			while (Ball.TimeHeld < SafetyDistance)
			{
				yield return null;
			}
		
            Vector3 target = GetContinueRunTarget();
            float timeUntilPass = GetLengthOfPassAnim();

            // Carrier in a tackle whose velocity does not point towards this team's own goal.
            bool ballcarrierBeingPushedBack = Ball.IsHeld
                                              && Ball.HoldingPlayer.TackleLogic.IsBeingTackled
                                              && Ball.HoldingPlayer.ActualAverageVelocityVector.z * Player.TargetGoalDirection >= 0f;
            // Receiver further behind the carrier in z than the carrier's z travel during the pass
            // animation. Example: velocity 5 along z over 0.2 s is 1 m, so a receiver 3 m behind
            // qualifies.
            bool wellBehindBallcarrier = Ball.IsHeld
                                         && (Ball.HoldingPlayer.Position - Player.Position).z * Player.TargetGoalDirection > Mathf.Abs(Ball.HoldingPlayer.ActualAverageVelocityVector.z * timeUntilPass);
            if (!ballcarrierBeingPushedBack || wellBehindBallcarrier)
            {
                if (Player.MovementLogic.IsStopped || Mathf.Sign(Player.MovementLogic.MoveVector.z) != Mathf.Sign(Player.TargetGoalDirection))
                {
                    target = GetRunForwardTarget();
                }
            }

            Player.MovementLogic.Target = target;
            Player.MovementLogic.MoveVector = (target - Position).normalized;
			Player.MovementLogic.StopAtTarget = false;
			Player.MovementLogic.DesiredSpeed = Player.Attributes.GetMaxSpeed();

            // Cache speed tunables for improved performance
            PassTunables.TunablePassSpeed passSpeedTunables = GetTunablePassSpeed(formationType, Ball, Ball.HoldingPlayer);

            float acceleration = 0f;
            float desiredSpeed = Player.Attributes.GetMaxSpeed();

			// Runs only while the ball is held, since DetermineIdealAcceleration reads
			// Ball.HoldingPlayer.
			while (Ball.IsHeld)
			{
                // Work out the acceleration we need to run perfectly in time
                acceleration = DetermineIdealAcceleration(timeUntilPass, passSpeedTunables, ref desiredSpeed);
                
                // Update his forward speed according to the computed acceleration
				UpdateSpeedsLinearAcceleration(acceleration, false);
                Player.MovementLogic.DesiredSpeed = desiredSpeed;

                timeUntilPass -= Player.DeltaTime;
                if (timeUntilPass < 0f)
                {
                    timeUntilPass = 0f;
                }

				yield return null;
			}
		}
	
		/// <summary>
		/// Teammates who are not receiving run upfield with the pass. Support-line players first
		/// wait SupportLineRunOntoBallDelay. The target goes to DelayedTarget while a delay is
		/// active; when TargetDelay is far enough below zero, new random delays scaled by distance
		/// from the head are drawn; otherwise the target is set directly. With a pass in the air
		/// they speed-match the intended catcher, otherwise they run at top speed. The loop never
		/// ends.
		/// </summary>
		public IEnumerator NonCatcherRunWithCatcher()
		{
		    // The heading is reset to upfield before the target is computed, so the target below
		    // lies straight ahead.
		    Player.MovementLogic.MoveVector = new Vector3(0f, 0f, Player.TargetGoalDirection);

            // Delay supports
            if (Team.Passline.IsInSupportLine(Player))
			{
				float waitedTime = 0f;
				while (waitedTime < PasslineTunables.GetInstance().SupportLineRunOntoBallDelay)
				{
					waitedTime += Player.DeltaTime;
					yield return null;
				}
			}

			Vector3 target = Player.Position + Player.MovementLogic.MoveVector * RunTargetOffset;
			
			if (Player.MovementLogic.IsStopped || Mathf.Sign(Player.MovementLogic.MoveVector.z) != Mathf.Sign(Player.TargetGoalDirection))
			{
				target = Player.Position + new Vector3(0f, 0f, Player.TargetGoalDirection * RunTargetOffset);
			}

            // Real final target:
            if (Player.MovementLogic.TargetDelay > 0f || Player.MovementLogic.TargetInterpolationDelay > 0f)
            {
                Player.MovementLogic.DelayedTarget = target;
            }
            else if (Player.MovementLogic.TargetDelay < -PasslineTunables.GetInstance().TargetDelayBeforeNextDelay)
            {
                int index = Team.Passline.GetPasslinePlayerIndex(Player);
                int offsetFromHead = 0;
                if (index >= 0)
                {
                    float minDelayMultiplier = 1f;
                    float maxDelayMultiplier = 1f;

                    // Delays grow with distance from the head: each slot beyond the first
                    // multiplies the range once. Example: offset 3 applies the multipliers twice,
                    // so 1.2 gives 1.44, before the caps.
                    offsetFromHead = Mathf.Abs(Team.Passline.HeadIndex - index);
                    if (offsetFromHead > 1)
                    {
                        for (int i = offsetFromHead - 1; i > 0; i--)
                        {
                            minDelayMultiplier *= PasslineTunables.GetInstance().TargetDelayMinMultiplier;
                            maxDelayMultiplier *= PasslineTunables.GetInstance().TargetDelayMaxMultiplier;
                        }
                    }

                    float minTime = Mathf.Min(PasslineTunables.GetInstance().TargetDelayMinTime * minDelayMultiplier, PasslineTunables.GetInstance().TargetDelayMinCap);
                    float maxTime = Mathf.Min(PasslineTunables.GetInstance().TargetDelayMaxTime * maxDelayMultiplier, PasslineTunables.GetInstance().TargetDelayMaxCap);

                    Player.MovementLogic.TargetDelay = UnityEngine.Random.Range(minTime, maxTime);
                    Player.MovementLogic.TargetInterpolationDelay = UnityEngine.Random.Range(
                        PasslineTunables.GetInstance().TargetDelayInterpolationMinTime, 
                        PasslineTunables.GetInstance().TargetDelayInterpolationMaxTime);
                    Player.MovementLogic.DelayedTarget = target;
                }
            }
            else
            {
                Player.MovementLogic.Target = target;
            }            
			Player.MovementLogic.StopAtTarget = false;
			// If there's no pass, though, the behaviour should take precedence
		    if (Ball.PassInfo != null)
		    {
				// Speed matching is delegated to MovementLogic.SpeedMatch with the intended
				// catcher.
				Player.MovementLogic.SpeedMatch = Ball.PassInfo.IntendedCatcher;
		    }
		    else
		    {
				Player.MovementLogic.DesiredSpeed = Player.Attributes.GetMaxSpeed();
		    }

			while (true)
			{
				yield return null;
			}
		}
		
		/// <summary>
		/// Stops the receiver on the spot and holds him there indefinitely.
		/// </summary>
		public IEnumerator IntendedCatcherWaitForBall()
		{
			Player.MovementLogic.Target = Position;
			Player.MovementLogic.StopAtTarget = true;
			Player.MovementLogic.DesiredSpeed = 0f;
            Player.MovementLogic.TargetDelay = 0f;
            Player.MovementLogic.TargetInterpolationDelay = 0f;
			
			while (true)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Offload receivers reuse the pre-catch run by yielding that enumerator.
		/// </summary>
		public IEnumerator IntendedOffloadCatcherRunOntoBall()
		{
			yield return IntendedCatcherPreCatch();
		}

		/// <summary>
		/// Catch for the intended receiver at the pass's planned point and time, with the clip
		/// chosen from the planned hand height and current speed. Without a PassInfo it ends at
		/// once.
		/// </summary>
		public IEnumerator IntendedCatcherDoCatch()
		{
			if (Ball.PassInfo == null)
			{
				yield break;
			}

			PassInfo passInfo = Ball.PassInfo;

            // Catch Database!
            CatchInfo catchInfo = CatchAnimationDatabase.ChooseCatch(passInfo.IntendedCatchPos.y, Player.ActualAverageSpeed);

            Vector3 catchPos = passInfo.IntendedCatchPos;
            float catchAnimLength = catchInfo.Time;
            float catchTime = passInfo.IntendedCatchTime;

			yield return DoCatch(catchPos, catchAnimLength, catchTime);
		}
		
		/// <summary>
		/// Scores how well this player can intercept the current pass; 0 means he cannot try. For
		/// each clip in his speed group it finds where the ball next passes the clip's hand height
		/// and whether running there at top speed plus the clip length beats the ball, keeping the
		/// quickest option. If that point comes before the intended catch time, the weight is
		/// InterceptionBaseWeight adjusted for heading and pace. The ref outputs hold the best
		/// point, clip length and ball time.
		/// </summary>
		public float GetInterceptPassWeight( ref Vector3 bestCatchPos, ref float bestAnimLength, ref float bestCatchTime)
		{
			if (Ball.PassInfo == null || Ball.IsHeld || !Player.IsAvailable || Player.IsRemovedFromField)
			{
				return 0 ;
			}

		    bestCatchPos = Vector3.zero;
		    bestAnimLength = float.MaxValue;
		    float bestTotalTime = float.MaxValue;
		    bestCatchTime = float.MaxValue;

            int bestAnimCatchInfoIndex = -1;

            // Only clips in the speed group for his current average speed are considered.
            CatchAnimationDatabase.CatchInfoSpeedGroup speedGroup = CatchAnimationDatabase.GetSpeedGroup(Player.ActualAverageSpeed);
			for (int i = 0; i < speedGroup.CatchInfoList.Length; i++)
			{
				float animLen = speedGroup.CatchInfoList[i].Time;
				float catchPosY = speedGroup.CatchInfoList[i].OffsetFromRoot.y;

				Vector3 ballCatchPos;
				float timeAtBallCatchPos = 0f;
				// Clips whose hand height the ball will not pass again are skipped.
				if (!Ball.GetNextHeight(catchPosY, out ballCatchPos, out timeAtBallCatchPos))
				{
					continue;
				}

				Vector3 toCatchPos = ballCatchPos - Position;

				Vector3 offset = Extensions.Flattened(speedGroup.CatchInfoList[i].OffsetFromRoot);

				Vector3 rotatedOffset = Util.RotateVectorAroundYWithOtherVector(Vector3.forward, toCatchPos.normalized, offset);

				Vector3 catchTarget = ballCatchPos - rotatedOffset;

				Vector3 toCatchTarget = catchTarget - Position;

				float timeToMoveToCatchTarget = Player.MovementLogic.GetTimeToCoverDistance(Player.Attributes.GetMaxSpeed(), Extensions.MagXZ(toCatchTarget));

				float totalTime = animLen + timeToMoveToCatchTarget;

				// A clip counts only if the player is in place before the ball arrives; the
				// quickest total time wins.
				if (totalTime < timeAtBallCatchPos
					&& totalTime < bestTotalTime)

				{
				    bestAnimLength = speedGroup.CatchInfoList[i].Time;
				    bestCatchPos = ballCatchPos;
					bestTotalTime = totalTime;
					bestCatchTime = timeAtBallCatchPos;
					bestAnimCatchInfoIndex = i;
				}
			}

			float weightPercentage = 0;
			// With no reachable clip, bestCatchTime stays float.MaxValue, this test fails and 0 is
			// returned.
			if (bestCatchTime < Ball.PassInfo.IntendedCatchTime)
            {
                CatchInfo bestCatchInfo = speedGroup.CatchInfoList[bestAnimCatchInfoIndex];
                
                PassTunables.DifficultyPassTunables difficultyTunables = PassTunables.GetInstance().GetDifficultyTunables();
                weightPercentage = difficultyTunables.InterceptionBaseWeight;

                // Bonus/penalty for facing towards the interception, tunable
                Vector3 toInterceptPoint = bestCatchPos - Position;
                float angleDiff = Vector3.Angle(Player.MovementLogic.MoveVector, toInterceptPoint);
                // Heading term: each degree under InterceptionAngleThreshold adds the bonus and
                // each degree over subtracts the penalty. Example: threshold 30, angle 10 and 0.5
                // per degree give +10.
                if (angleDiff < difficultyTunables.InterceptionAngleThreshold)
                {
                    weightPercentage += (difficultyTunables.InterceptionAngleThreshold - angleDiff) * difficultyTunables.InterceptionAngleBonusPerDegree;
                }
                else
                {
                    weightPercentage -= (angleDiff - difficultyTunables.InterceptionAngleThreshold) * difficultyTunables.InterceptionAnglePenaltyPerDegree;
                }
                
                Vector3 offset = Extensions.Flattened(bestCatchInfo.OffsetFromRoot);
                Vector3 rotatedOffset = Util.RotateVectorAroundYWithOtherVector(Vector3.forward, toInterceptPoint.normalized, offset);
                Vector3 catchTarget = bestCatchPos - rotatedOffset;
                
                Vector3 toCatchTarget = catchTarget - Position;
                float distToCatchTarget = Extensions.MagXZ(toCatchTarget);
                float distCoveredInTotalTime = Player.MovementLogic.GetDistanceCoveredInTime(Player.MovementLogic.TotalSpeed, bestCatchTime);
                // Pace term: compares the distance to the catch target with the distance his
                // current speed covers by the ball's arrival. A close match adds per metre; a
                // mismatch subtracts per metre.
                float distDiff = Mathf.Abs(distToCatchTarget - distCoveredInTotalTime);
                
                // Bonus/penalty for distance - the ideality of pursuit
                if (distDiff < difficultyTunables.InterceptionDistanceMatchThreshold)
                {
                    weightPercentage += (difficultyTunables.InterceptionDistanceMatchThreshold - distDiff) * difficultyTunables.InterceptionDistanceBonusPerMetre;
                }
                else
                {
                    weightPercentage -= (distDiff - difficultyTunables.InterceptionDistanceMatchThreshold) * difficultyTunables.InterceptionDistancePenaltyPerMetre;
                }
			}

			return weightPercentage;
		}

		// Ray cast done beforehand
		public bool DecideIfShouldAttemptInterception()
		{
		    // Marks the decision as taken, then rolls once against the sum of the agility-based
		    // and handling-based chances (percent tunables divided by 100). Example: 20 and 15
		    // percent give a 0.35 chance.
		    HasMadeInterceptionDecision = true;

            // Calculate new agility and chance weights
		    float minAgility = PassTunables.GetInstance().MinAgilityRatingForInterceptionChance;
		    float maxAgility = PassTunables.GetInstance().MaxAgilityRatingForInterceptionChance;
		    float minAgilityChance = PassTunables.GetInstance().ChanceForInterceptionAtMinAgility;
		    float maxAgilityChance = PassTunables.GetInstance().ChanceForInterceptionAtMaxAgility;
		    float agilityPercentage = Util.ScaleToRange(Player.Attributes.Agility, minAgility, maxAgility, minAgilityChance, maxAgilityChance, true) / 100;

		    float minHandling= PassTunables.GetInstance().MinHandlingRatingForInterceptionChance;
		    float maxHandling= PassTunables.GetInstance().MaxHandlingRatingForInterceptionChance;
		    float minHandlingChance = PassTunables.GetInstance().ChanceForInterceptionAtMinHandling;
		    float maxHandlingChance = PassTunables.GetInstance().ChanceForInterceptionAtMaxHandling;
		    float handlingPercentage = Util.ScaleToRange(Player.Attributes.GetHandling(), minHandling, maxHandling, minHandlingChance, maxHandlingChance, true) / 100;

            if (UnityEngine.Random.value < (agilityPercentage + handlingPercentage))
            {
                return true;
            }

		    return false;
		}

		/// <summary>
		/// Interception coroutine using the catch point, time and clip length the defence computed.
		/// Like DoCatch, it aims the root so the clip's hand offset meets the point. Each frame it
		/// sets DesiredSpeed to remaining distance over remaining time and triggers the clip once
		/// it fits. A catch is accepted only after the clip has started and the planned catch time
		/// is reached.
		/// </summary>
		public IEnumerator InterceptPass()
		{
			IsIntercepting = true;
			
			Vector3 catchPos = Team.Defense.IdealInterceptPosition;
			float catchTime = Team.Defense.IdealInterceptTotalCatchTime;
			float catchAnimLength = Team.Defense.IdealInterceptAnimTime;
			
			int catchDirection = GetCatchDirection(catchPos);

            // Catch
			CatchInfo catchInfo = CatchAnimationDatabase.ChooseCatch(catchPos.y, Player.ActualAverageSpeed);

			Vector3 toCatchPos = catchPos - Position;

            // The hand offset is rotated towards the catch point rather than along the current
            // facing.
            Vector3 offset = Extensions.Flattened(catchInfo.OffsetFromRoot);
			Vector3 rotatedOffset = Util.RotateVectorAroundYWithOtherVector(Vector3.forward, toCatchPos.normalized, offset);
			Vector3 catchTarget = catchPos - rotatedOffset;

			Player.MovementLogic.TargetDelay = 0f;
			Player.MovementLogic.TargetInterpolationDelay = 0f;
			float distanceToCatchTarget = Extensions.DistXZ(Position, catchTarget);

			if (distanceToCatchTarget > 0.7f)
			{
				Player.MovementLogic.Target = catchTarget + toCatchPos.normalized * GraceDistance;
				Player.MovementLogic.DesiredSpeed = distanceToCatchTarget / catchTime;
                
                Player.MovementLogic.StopAtTarget = false;
			}
			else
			{
				Player.MovementLogic.Target = Position;
				Player.MovementLogic.DesiredSpeed = 0f;
                
                Player.MovementLogic.StopAtTarget = true;
			}
            Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidProps;

			bool startedAnimation = false;
			while (!startedAnimation && !Ball.IsHeld)
			{
				if (catchTime <= catchAnimLength + Player.DeltaTime)
				{
                    Player.Animator.SetInteger(PlayerAnimator.CatchChoice, catchInfo.ChoiceIndex);
                    Player.Animator.SetInteger(PlayerAnimator.CatchDirection, catchDirection);
					Player.Animator.SetLayerWeight(2, 1.0f);
					Player.Animator.SetTrigger(PlayerAnimator.MaskCatch);
					startedAnimation = true;
				}
				else
				{
					catchTime -= Player.DeltaTime;
				}
				distanceToCatchTarget = Extensions.DistXZ(Position, catchTarget);
				Player.MovementLogic.DesiredSpeed = distanceToCatchTarget / catchTime;
                
				yield return null;
			}
			
			while (Ball.IsBeingPassed && !Ball.IsHeld)
			{
				// Unlike DoCatch, hand sweeps are not tested, and the catch waits for catchTime to
				// run out.
				if (CanCatchBall(false) && startedAnimation && catchTime <= 0f)
				{
					IsIntercepting = false;
					yield return new TailCall(MakeCatchAction());
				}

				catchTime -= Player.DeltaTime;
				distanceToCatchTarget = Extensions.DistXZ(Position, catchTarget);
				Player.MovementLogic.DesiredSpeed = distanceToCatchTarget / catchTime;
				yield return null;
			}
			
			IsIntercepting = false;
		}

		public bool IsOnBreakaway()
		{
			// Breakaway when either RunLogic breakaway test passes with its PassTunables
			// parameters.
			return Player.RunLogic.IsOnBreakaway(PassTunables.GetInstance().MinOpponentDistanceForLineBreak)
				|| Player.RunLogic.IsOnBreakawayNoEnemyInFront(
					PassTunables.GetInstance().MinOpponentDistanceInFrontForLineBreak,
					PassTunables.GetInstance().CorridorSizeForLineBreak,
					PassTunables.GetInstance().AngleInFrontForLineBreak);
		}

        /// <summary>
        /// Sum of weighted factors for how much this carrier wants to pass, cached until
        /// IsDesireToPassValid is set false. The factors are pressure when tackled or threatened,
        /// depth relative to the gain line, passing ability, facing away from the goal when not
        /// tackled, a breakaway and a recent special move. The tunables decide each factor's sign.
        /// </summary>
        public float GetDesireToPassWeight()
        {
            if (isDesireToPassValid)
            {
                return desireToPassCache;
            }

            // Always reset to zero
            desireToPassCache = 0f;

            float tackledPressure = 0f;
            float positionScore = 0f;
            float lackOfPositionScore = 0f;
			float passingAbility = 0f;
			float forwardBlockingFactor = 0f;
            float breakawayFactor = 0f;
            float successfulSpecialMove = 0f;

            if (Player.TackleLogic.IsBeingTackled || Player.DefensiveLogic.IsThreatened())
            {
                tackledPressure = PassTunables.GetInstance().DesireThreatenedBonus;   
            }

            Vector3 gainLinePos = Referee.GainLinePosition;
            // Positive when past the gain line in attacking terms. Example: 4 m short of it with a
            // 0.5 bonus gives 2.
            float distancePastGainLineZ = (Position.z * TargetGoalDirection) - (gainLinePos.z * TargetGoalDirection);
            
            if (distancePastGainLineZ > 0f)
            {
                // The further past the gain line we are, the LESS we wanna pass
                positionScore = distancePastGainLineZ * PassTunables.GetInstance().DesireBeyondGainLinePenalty;
            }
            else
            {
                lackOfPositionScore = -1f * distancePastGainLineZ * PassTunables.GetInstance().DesireBeforeGainlineBonus;
            }

            float playerPassingAbility = Player.Attributes.GetPassing();
            passingAbility = playerPassingAbility * PassTunables.GetInstance().DesirePassingAbilityMultiplier;

            // Move towards goal line: TUNABLE
            if (!Player.TackleLogic.IsBeingTackled)
            {
                Vector3 towardsGoalLine = Vector3.forward * TargetGoalDirection;
                float angleBetweenForwardAndGoalLine = Vector3.Angle(Player.Forward, towardsGoalLine);
                forwardBlockingFactor = angleBetweenForwardAndGoalLine * PassTunables.GetInstance().DesireDirectionToGoalLinePenaltyPerDegree;
            }

            if (IsOnBreakaway())
            {
                breakawayFactor += PassTunables.GetInstance().DesireBreakawayPenalty;
            }

            if (Player.SpecialMoveLogic.SpecialMoveNoPassTimer > 0f)
            {
                successfulSpecialMove = PassTunables.GetInstance().DesireSuccessfulSpecialMoveEffect;
            }

            desireToPassCache += tackledPressure;
            desireToPassCache += positionScore;
            desireToPassCache += lackOfPositionScore;
			desireToPassCache += passingAbility;
			desireToPassCache += forwardBlockingFactor;
            desireToPassCache += breakawayFactor;
            desireToPassCache += successfulSpecialMove;

            isDesireToPassValid = true;
            return desireToPassCache;
        }

		public float GetSuitabilityAsPassOptionDummyPass()
		{
			return GetSuitabilityAsPassOption(PassOptionSuitabilityDummyPass, PassTunables.GetInstance().DummyPassSuitability);
		}

		public float GetSuitabilityAsPassOptionStandard()
		{
			return GetSuitabilityAsPassOption(PassOptionSuitabilityStandard, PassTunables.GetInstance().StandardSuitability);
		}

		/// <summary>
		/// Memoized suitability: computed only when the cache is dirty, then marked clean. Callers
		/// must set Dirty again when the situation changes.
		/// </summary>
		public float GetSuitabilityAsPassOption(CachedFloat suitabilityCache, PassTunables.SuitabilityTunables tunables)
		{
			if (!suitabilityCache.Dirty)
			{
				return suitabilityCache.Value;
			}

			suitabilityCache.Value = GetSuitabilityAsPassOption(tunables);
			suitabilityCache.Dirty = false;

			return suitabilityCache.Value;
		}

        /// <summary>
        /// Scores this player as a receiver for the current ball position, as a sum of tunable
        /// terms whose signs come from the tunables. The terms are depth relative to the ball,
        /// being threatened, a nearby gap, place in the pass or support line, moving towards the
        /// wrong side, agreement with the last pass direction, facing away from goal, and total
        /// distance. Unavailable players get CompletelyUnsuitableWeight at once.
        /// </summary>
        public float GetSuitabilityAsPassOption(PassTunables.SuitabilityTunables tunables)
        {
            if (!Player.IsAvailable)
            {
                return CompletelyUnsuitableWeight;
            }

			// All variables for weights computed here
            float suitability = 0f;
            float ballPositionZBehindReceiverZOrTooCloseInFront = 0f;
            float threatenedPenalty = 0f;
            float gapBonus = 0f;
            float wrongSide = 0f;
            float passlineOffsetPenalty = 0f;
            float lastDirectionComparison = 0f;
            float isRunningBackwards = 0f;
            float distance = 0f;
            Vector3 ballPosition = Ball.Position;

            // 1 - position relative to the ball
            if (Position.z * TargetGoalDirection > ballPosition.z * TargetGoalDirection)
            {
                // DIRECT PENALTY FOR FORWARD PASSES
                ballPositionZBehindReceiverZOrTooCloseInFront = tunables.ForwardPassPenalty;
            }
            else
            {
                // Depth behind the ball. If he can close it within MinPassInAirTime at his current
                // speed, he gets the forward-pass penalty as well. Otherwise depth is multiplied
                // by BehindPenalty up to BehindThreshold and by BehindThresholdPenalty beyond it.
                float ballToReceiverDistForwardness = (ballPosition.z * TargetGoalDirection) - (Position.z * TargetGoalDirection);
                // Check if the distance in forwardness between the ball and the receiver is smaller than 
                // the distance travellable within the minimum pass time
                float minPassTime = PassTunables.GetInstance().MinPassInAirTime;
                float distanceReceiverCanCoverInMinPassTime = Player.MovementLogic.GetDistanceCoveredInTime(Player.MovementLogic.TotalSpeed, minPassTime);
                if (ballToReceiverDistForwardness <= distanceReceiverCanCoverInMinPassTime)
                {
                    // Player will be hugely penalised for passes too close and in front of him
                    ballPositionZBehindReceiverZOrTooCloseInFront = tunables.ForwardPassPenalty;
                }
                else if (ballToReceiverDistForwardness <= tunables.BehindThreshold)
                {
                    ballPositionZBehindReceiverZOrTooCloseInFront = (ballPosition.z * TargetGoalDirection - Position.z * TargetGoalDirection) * tunables.BehindPenalty;
                }
                else
                {
                    ballPositionZBehindReceiverZOrTooCloseInFront = (ballPosition.z * TargetGoalDirection - Position.z * TargetGoalDirection) * tunables.BehindThresholdPenalty;
                }
            }

            // Receiver is pressured
			if (Player.DefensiveLogic.IsThreatened())
			{
				threatenedPenalty = tunables.ThreatenedPenalty;
			}

            // 2 - position on the field where closest to gap
            Vector3 closestGapLocation = new Vector3();
            float sizeOfGap = 0f;
            // Gap bonus: gap size times SizeOfGapBonus plus the x and z distances to the gap times
            // their tunables, floored at 0.
            bool gapInField = Player.RunLogic.IsGapAvailable(ref closestGapLocation, ref sizeOfGap);

            if (gapInField)
            {
                float bonusForSizeOfGap = sizeOfGap * tunables.SizeOfGapBonus;
                float xdistBetweenReceiverAndGap = Mathf.Abs(Position.x - closestGapLocation.x);
                float zdistBetweenReceiverAndGap = Mathf.Abs(Position.z - closestGapLocation.z);
                bonusForSizeOfGap += (xdistBetweenReceiverAndGap * tunables.XDistToGapPenalty);
                bonusForSizeOfGap += (zdistBetweenReceiverAndGap * tunables.ZDistToGapPenalty);

                // Only ever give these benefits
                if (bonusForSizeOfGap < 0)
                {
                    bonusForSizeOfGap = 0;
                }
                gapBonus = bonusForSizeOfGap;
            }

            // 3 - The player is in the passline          
            int passlineIndex = Team.Passline.GetPasslinePlayerIndex(Player);
            if (passlineIndex >= 0)
            {
                // Offset from the passline head times PasslineOffsetPenalty; with the head at
                // index 2 and the player at 5 that is 3 times the penalty.
                int offsetFromHead = Mathf.Abs(Team.Passline.HeadIndex - passlineIndex);

                passlineOffsetPenalty = offsetFromHead * tunables.PasslineOffsetPenalty;

                // Also assert that the player is on the right side
                if (Mathf.Sign(Player.MovementLogic.Target.x - Ball.Position.x) != Mathf.Sign(Player.MovementLogic.Position.x - Ball.Position.x))
                {
                    // Wrong side: his movement target lies on the other side of the ball from
                    // where he stands.
                    wrongSide = tunables.WrongSidePenalty;
                }
            }
            else
            {
                // The player is in the support line
                passlineIndex = Team.Passline.GetSupportPlayerIndex(Player);
                if (passlineIndex >= 0)
                {
                    // We additionally penalise how far away the supported player is from the head
                    int supportedPlayerIndex = Team.Passline.GetSupportPlayerSupportedPlayerIndex(passlineIndex);
                    if (supportedPlayerIndex >= 0)
                    {
                        // Support players are penalized by the head offset of the player they
                        // support.
                        int offsetFromHead = Mathf.Abs(Team.Passline.HeadIndex - supportedPlayerIndex);
                        passlineOffsetPenalty = offsetFromHead * tunables.SupportLineOffsetPenalty;
                    }

                    // Also assert that the player is on the right side
                    if (Mathf.Sign(Player.MovementLogic.Target.x - Ball.Position.x) != Mathf.Sign(Player.MovementLogic.Position.x - Ball.Position.x))
                    {
                        wrongSide = tunables.WrongSidePenalty;
                    }
                }
            }

            // 4 - compare with the direction of the last pass
            PassDirection lastDirection = PassDirection.None;
            // The side he stands on relative to the ball (level counts as Right) is compared with
            // the ball's last pass direction. The same side earns DirectionBonus, the other side
            // WrongDirectionPenalty, and None neither.
            float passXOffsetFromReceiver = Position.x - ballPosition.x;
            if (passXOffsetFromReceiver * TargetGoalDirection < 0)
            {
                lastDirection = PassDirection.Left;
            }
            else
            {
                lastDirection = PassDirection.Right;
            }
            
            if (lastDirection == Ball.LastPassDirection)
            {
                lastDirectionComparison = tunables.DirectionBonus;
            }
            else if (Ball.LastPassDirection != PassDirection.None)
            {
                lastDirectionComparison = tunables.WrongDirectionPenalty;
            }

            // the player is facing backwards, bad news
            Vector3 movingVector = Player.Forward;
            Vector3 towardsGoal = new Vector3(0f, 0f, TargetGoalDirection);
            float angleWithGoalLine = Vector3.Angle(movingVector, towardsGoal);

            if (angleWithGoalLine > tunables.RunningBackwardsAngleThreshold)
            {
                isRunningBackwards = tunables.RunningBackwardsPenalty;
            }

			// Offloads and open play use different distance thresholds for the flat
			// TotalDistancePenalty.
			bool isOffload = Referee.IsTackleOccuring() && Referee.Ball.HoldingPlayer != null && Referee.Ball.HoldingPlayer.TackleLogic.IsBeingTackled;
			float totalDistance = Extensions.DistXZ(ballPosition, Player.Position);
			if (isOffload)
			{
				if (totalDistance > tunables.TotalDistanceOffloadThreshold)
				{
					distance = tunables.TotalDistancePenalty;
				}
			}
			else
			{
				if (totalDistance > tunables.TotalDistanceOpenPlayThreshold)
				{
					distance = tunables.TotalDistancePenalty;
				}
			}

            suitability += ballPositionZBehindReceiverZOrTooCloseInFront;
            suitability += threatenedPenalty;
            suitability += gapBonus;
            suitability += passlineOffsetPenalty;
            suitability += wrongSide;
            suitability += lastDirectionComparison;
            suitability += isRunningBackwards;
            suitability += distance;

            return suitability;
        }

        /// <summary>
        /// Returns the passline player, other than this one, with the highest standard suitability,
        /// and sets the ref outputs to his score and passline index. Ties keep the earlier index,
        /// and an empty passline gives null and -1. When isMostSuitablePassOptionValid is already
        /// true, the cached player is returned and the ref outputs are left as passed in. This
        /// method does not set that flag.
        /// </summary>
        public Player FindMostSuitablePassOption(ref float passOptionSuitability, ref int index)
        {
            if (isMostSuitablePassOptionValid)
            {
                return mostSuitablePassOption;
            }

            passOptionSuitability = float.MinValue;
            mostSuitablePassOption = null;
            index = -1;

            for (int i = 0; i < Team.Passline.PasslineCount; i++)
            {
                Player passline = Team.Passline.GetPasslinePlayer(i);
                if (object.ReferenceEquals(passline, Player))
                {
                    continue;
                }
                
                float suitabilityForPasslinePlayer = passline.PassCatchLogic.GetSuitabilityAsPassOptionStandard();
                if (suitabilityForPasslinePlayer > passOptionSuitability)
                {
                    index = i;
                    passOptionSuitability = suitabilityForPasslinePlayer;
                    mostSuitablePassOption = passline;
                }
            }

            return mostSuitablePassOption;
        }

		/// <summary>
		/// Completes a catch. It fires PassReceived for a teammate's pass, or Interception for an
		/// opponent's while clearing the last pass direction. The player then takes the ball and
		/// becomes passline head, and a pass queued during a teammate's pass starts at once. A
		/// scrum-half drop goal is kicked when the team flags it. Nothing happens if the ball is
		/// already held.
		/// </summary>
		public IEnumerator MakeCatchAction()
		{
			if (Ball == null || Player == null || Ball.IsHeld)
			{
				yield break;
			}

			if (Ball.PassedBy != null)
			{
				if (Ball.PassedBy.Team == Player.Team)
				{
					GameEventManager.Instance.FireEvent(new PassReceived()
					{
						PasserPlayerId = Ball.PassedBy.PlayerId,
						PasserPositionId = Ball.PassedBy.Role,
						ReceiverPlayerId = Player.PlayerId,
						ReceiverPositionId = Player.Role
					});
				}
				// Intercepted from the other team
				else
				{
					PELRILOR.Rugby.GameEvents.Interception interception = new PELRILOR.Rugby.GameEvents.Interception();
					interception.CatcherPlayerID = Player.PlayerId;
					interception.PassingPlayerID = Ball.PassedBy.PlayerId;
					GameEventManager.Instance.FireEvent(interception);
					Ball.LastPassDirection = PassDirection.None;
				}
			}

			// Scrum-half and queued-pass data are read from the PassInfo before HoldBall is
			// called.
			bool wasScrumHalfPass = false;
            if (Ball.PassInfo != null)
            {
                wasScrumHalfPass = Ball.PassInfo.IsScrumHalfAction;
            }

			bool wasPassedByThisTeam = false;
			
	        QueuedInfo queuedInfo = null;
            if (Ball.PassInfo != null)
	        {
	            queuedInfo = Ball.PassInfo.QueuedInfo;
				wasPassedByThisTeam = Ball.PassInfo.Passer.Team == Player.Team;
	        }
			
            Player.State = Player.PlayerState.Free;
            Player.HoldBall(false);
            ResetDirectionalPassTarget();
			
			if (Player == null || Player.MovementLogic == null || Player.IsSubstitutedOut)
			{
				yield break;
			}
            
			// With zero sideways speed, the move vector is reset to facing.
			if (Extensions.EqualsFloat(Player.MovementLogic.SideSpeed, 0f))
			{
				Player.MovementLogic.MoveVector = Player.Forward;
			}

			if (Team.Passline.HeadPlayer != Player) 
			{
				Team.Passline.SetHeadPlayer(Player);
			}
			
			if (wasScrumHalfPass)
			{
				// After a scrum-half pass, the passline is told to reassess its first slots.
				Team.Passline.ShouldAssessFirstSlots = true;
			}
			
            if (queuedInfo != null && queuedInfo.IsPassQueued 
                && wasPassedByThisTeam)
			{
                PassDirection passDirection = queuedInfo.PassDirection;
                Player target = null;

                // A stick direction picks a directional target. For Long or DoubleLong to a
                // passline player, CanPassRadius may replace it. A stick direction with no target
                // runs no queued pass.
                if (queuedInfo.RightStick != Vector3.zero)
                {
                    target = ChooseDirectionalPassTarget(queuedInfo.RightStick, queuedInfo.PassType);
                    if (target != null)
                    {
                        // The side comes from the target's x offset, with level counting as Right.
                        passDirection = (target.Position.x - Position.x) * Player.TargetGoalDirection >= 0 ? PassDirection.Right : PassDirection.Left;
						if (queuedInfo.PassType == PassType.Long || queuedInfo.PassType == PassType.DoubleLong)
						{
							if (Player.Team.Passline.IsInPassline(target))
							{
								Player newTarget = null;
								if (CanPassRadius(queuedInfo.PassType, passDirection, ref newTarget))
								{
									if (newTarget != null)
									{
										target = newTarget;
									}
								}
							}
						}

                        IsPerformingQueuedPass = true;
						yield return new TailCall( PassBallAction(target, queuedInfo.PassType, passDirection, false, true, queuedInfo.OffTheBallInfo) );
                    }
                }
                else if (CanPassRadius(queuedInfo.PassType, passDirection, ref target))
                {
                    IsPerformingQueuedPass = true;
					yield return new TailCall(PassBallAction(target, queuedInfo.PassType, passDirection, false, false, queuedInfo.OffTheBallInfo));
                }
				// No target
                else
                {
                    IsPerformingQueuedPass = true;
                    yield return new TailCall(PassBallToNobody(queuedInfo.PassType, passDirection));
                }

                IsPerformingQueuedPass = false;
                queuedInfo = null;
			}
			
			// A pending drop goal is checked whether or not a pass was queued.
			if (Team.FormationScrumHalfDropGoal)
			{
				yield return new TailCall(Player.KickLogic.KickBall(Kicking.KickType.DropGoal));
			}
		}

        /// <summary>
        /// First table entry matching type and side with the angle inside [MinAngle, MaxAngle],
        /// both ends included. An angle of exactly 112.5 matches the 90 entry because it comes
        /// first. Returns null when nothing matches, for example above 180.
        /// </summary>
        private ScrumHalfAnimationInfo ChooseScrumHalfAnimation(int type, int direction, float angle)
        {
            for (int i = 0; i < scrumHalfInfoList.Length; i++)
            {
                if (scrumHalfInfoList[i].Type == type &&
                    scrumHalfInfoList[i].Direction == direction &&
                    angle >= scrumHalfInfoList[i].MinAngle &&
                    angle <= scrumHalfInfoList[i].MaxAngle)
                {
                    return scrumHalfInfoList[i];
                }
            }
            return null;
        }

		/// <summary>
		/// Turns the sideways sign of the right stick into the team's pass direction; a stick with
		/// zero x leaves it unchanged. It then tries CanPassToPasslineSH and CanPassRadius in turn,
		/// and target stays null if both fail.
		/// </summary>
		private void FindDirectionalPassTargetScrumHalfFallbackLogic(ref Player target)
		{
			if (Player.Team.FormationScrumHalfRightStick.x * Player.TargetGoalDirection < 0)
			{
				Player.Team.FormationScrumHalfPassDirection = PassDirection.Left;
			}
			else if (Player.Team.FormationScrumHalfRightStick.x * Player.TargetGoalDirection > 0)
			{
				Player.Team.FormationScrumHalfPassDirection = PassDirection.Right;
			}

            // If the passline option isn't available, fall back to the pass radius
			if (!CanPassToPasslineSH(Player.Team.FormationScrumHalfPassType, ref Player.Team.FormationScrumHalfPassDirection, ref target)
				&& !CanPassRadius(Player.Team.FormationScrumHalfPassType, Player.Team.FormationScrumHalfPassDirection, ref target))
			{
			}
		}

        /// <summary>
        /// Scrum-half pass from a ruck, scrum or maul. It fixes the team's pass type: scrum short
        /// becomes long, and Dummy becomes the formation's long pass to a side chosen by position.
        /// The scrum half faces the ball and finds a target by right stick or by passline and
        /// radius search. It then decides whether the receiver runs onto the ball, predicts his
        /// position, picks Short, Long or Dive by distance and chance, calls SetupPass and runs
        /// ScrumHalfPassBall.
        /// </summary>
        public IEnumerator SetupScrumHalfPassBall(FormationType formationType, OffTheBallInfo offTheBallInfo)
        {
            Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidProps;
            if (formationType == FormationType.Scrum)
            {
                Team.ScrumTeam.ScrumHalfAction = Team.ScrumHalfAction.Pass;

                if (Player.Team.FormationScrumHalfPassType == PassType.ScrumShort)
                {
                    Player.Team.FormationScrumHalfPassType = PassType.ScrumLong;
                }
            }

            Player.ScrumHalfLogic.IsPerformingScrumHalfAction = true;
            if (Player.Team.FormationScrumHalfPassType == PassType.Dummy)
            {
                // Decide Which Direction
                if (Position.x * Player.Team.TargetDirection >= 0)
                {
                    switch (formationType)
                    {
                        case FormationType.Ruck:
                            Player.Team.FormationScrumHalfPassType = PassType.RuckLong;
                            Player.Team.FormationScrumHalfPassDirection = PassDirection.Left;
                            break;
                        case FormationType.Scrum:
                            Player.Team.FormationScrumHalfPassType = PassType.ScrumLong;
                            Player.Team.FormationScrumHalfPassDirection = PassDirection.Left;
                            break;
                        case FormationType.Maul:
                        default:
                            Player.Team.FormationScrumHalfPassType = PassType.MaulLong;
                            Player.Team.FormationScrumHalfPassDirection = PassDirection.Left;
                            break;
                    }
                }
                else
                {
                    switch (formationType)
                    {
                        case FormationType.Ruck:
                            Player.Team.FormationScrumHalfPassType = PassType.RuckLong;
                            Player.Team.FormationScrumHalfPassDirection = PassDirection.Right;
                            break;
                        case FormationType.Scrum:
                            Player.Team.FormationScrumHalfPassType = PassType.ScrumLong;
                            Player.Team.FormationScrumHalfPassDirection = PassDirection.Right;
                            break;
                        case FormationType.Maul:
                        default:
                            Player.Team.FormationScrumHalfPassType = PassType.MaulLong;
                            Player.Team.FormationScrumHalfPassDirection = PassDirection.Right;
                            break;
                    }
                }
            }

            // Facing the ball before the search fixes the reference for the pass angles below.
            Player.Forward = Player.Ball.Position - Player.Position;
            Player.TargetFacingDirectionRadians = Player.FacingDirectionRadians;
            Player target = null;
            bool isDirectionalPass = false;
            if (Player.Team.FormationScrumHalfRightStick != Vector3.zero)
            {
				// Handle the deadzone case based on the formation used
				if (Player.Team.FormationScrumHalfPassType == PassType.RuckShort
					|| Player.Team.FormationScrumHalfPassType == PassType.MaulShort)
				{
					// Ruck and maul short passes skip the directional choice and use the stick
					// only for the side.
					FindDirectionalPassTargetScrumHalfFallbackLogic(ref target);
				}
				else
				{
					// Other types choose by stick direction with PassType.None, so no long-pass
					// swap happens; the side then follows the chosen target.
					target = ChooseDirectionalPassTarget(Player.Team.FormationScrumHalfRightStick, PassType.None);

					// May not have an appropriate pass option, so fall back
					if (object.ReferenceEquals(target, null))
					{
						FindDirectionalPassTargetScrumHalfFallbackLogic(ref target);
					}

					if (!object.ReferenceEquals(target, null))
					{
						Team.FormationScrumHalfPassDirection = (target.Position.x - Position.x) * TargetGoalDirection >= 0 ? PassDirection.Right : PassDirection.Left;
					}
					// Or, just a final default option if everything else fails
					else if (Player.Team.FormationScrumHalfRightStick.x * Player.TargetGoalDirection < 0)
					{
						Player.Team.FormationScrumHalfPassDirection = PassDirection.Left;
					}
					else if (Player.Team.FormationScrumHalfRightStick.x * Player.TargetGoalDirection > 0)
					{
						Player.Team.FormationScrumHalfPassDirection = PassDirection.Right;
					}

					// Marked as directional even when the fallback found the target.
					isDirectionalPass = true;
				}
            }
            else if (!CanPassToPasslineSH(Player.Team.FormationScrumHalfPassType, ref Player.Team.FormationScrumHalfPassDirection, ref target)
                && !CanPassRadius(Player.Team.FormationScrumHalfPassType, Player.Team.FormationScrumHalfPassDirection, ref target))
            {
            }

            // PRE-CALCULATING EVERYTHING FROM HERE ON DOWN

            bool runOntoBall = true;
            // runOntoBall stays true for AI teams passing to the head's ruck support players.
            // Otherwise it needs the left stick outside the dead zone and pointing upfield.
            bool isRuckOrMaul = formationType == FormationType.Ruck || formationType == FormationType.Maul;
            Player ruckLeftSP = null;
            Player ruckRightSP = null;
            Passline.PasslinePlayer pl = Team.Passline.Head;
            if (isRuckOrMaul && !object.ReferenceEquals(pl, null))
            {
                ruckLeftSP = pl.GetRuckLeftSupportPlayer();
                ruckRightSP = pl.GetRuckRightSupportPlayer();
            }
            if (isRuckOrMaul && !Team.IsHumanControlled && (target == ruckLeftSP || target == ruckRightSP))
            {
                // Run onto ball is prerequisite A.I. passes
            }
            else if (Extensions.EqualsFloat(Player.Team.FormationScrumHalfLeftStick.magnitude, 0f, ControlTunables.GetInstance().GetLeftAnalogDeadZone()) ||
                Mathf.Sign(Player.Team.FormationScrumHalfLeftStick.z) != TargetGoalDirection)
            {
                runOntoBall = false;
            }

            // Pass to nobody
            Vector3 predictedPosition = new Vector3(Position.x + PassTunables.GetInstance().PassToNobodyOffset.x * Player.TargetGoalDirection, 1f,
                    Position.z + PassTunables.GetInstance().PassToNobodyOffset.y * Team.TargetDirection);
            // Without a target, the aim point is the pass-to-nobody offset from the scrum half.
            // With one, it is his position, or for a run-onto-ball set piece his position after
            // ScrumHalfRunOntoBallPredictionTime, with his move vector first reset to facing.
            if (target != null)
            {
                predictedPosition = target.Position;
                // Predict new scrumhalf to ruck pass
                if (formationType != FormationType.None && runOntoBall)
                {
                    target.MovementLogic.MoveVector = target.Forward;

                    predictedPosition = target.MovementLogic.PredictPositionWithAcceleration(PassTunables.GetInstance().ScrumHalfRunOntoBallPredictionTime);
                }
            }
            
            float distToTarget = Extensions.DistXZ(Ball.Position, predictedPosition);
            // A distance above ScrumHalfLongPassDistanceThreshold gives a Long pass, which becomes
            // a Dive with probability ScrumHalfDivePassChance.
            ScrumHalfPassType scrumHalfPassType = distToTarget > PassTunables.GetInstance().ScrumHalfLongPassDistanceThreshold ? ScrumHalfPassType.Long : ScrumHalfPassType.Short;
            if (scrumHalfPassType == ScrumHalfPassType.Long)
            {
                float randomCheck = UnityEngine.Random.value;
                if (randomCheck <= PassTunables.GetInstance().ScrumHalfDivePassChance)
                {
                    scrumHalfPassType = ScrumHalfPassType.Dive;
                }
            }

            // SetupPass receives the first prediction; the re-prediction below only changes
            // passAngle for the rotation.
            SetupPass(target, formationType, Player.Team.FormationScrumHalfPassDirection, runOntoBall, isDirectionalPass, predictedPosition, Player.Team.FormationScrumHalfPassType, offTheBallInfo);

            // Determine pass angle early on
            float passAngle = Vector3.Angle(Player.Forward, predictedPosition - Position);

            // Extra bit of runtime for wide long and dive passes
            if (target != null && scrumHalfPassType != ScrumHalfPassType.Short && passAngle > 112.5f)
            {
                // Wide non-short passes (over 112.5 degrees) look further ahead by
                // ScrumHalf135ExtraPredictionTime.
                predictedPosition = target.MovementLogic.PredictPositionWithAcceleration(
                    PassTunables.GetInstance().ScrumHalfRunOntoBallPredictionTime
                    + PassTunables.GetInstance().ScrumHalf135ExtraPredictionTime
                );

                // Re-calc pass angle
                passAngle = Vector3.Angle(Player.Forward, predictedPosition - Position);
            }

            // Set the ball up with the pass animation, then the player.
            yield return ScrumHalfPassBall(scrumHalfPassType, predictedPosition, passAngle);
        }

        /// <summary>
        /// Plays the scrum-half pass. It sets the animator parameters and waits for ShouldHoldBall
        /// before taking the ball, first releasing it from its holder in a maul. It then closes the
        /// set piece's prompts and flags and rotates the scrum half while waiting for the release
        /// flag. Finally it calls ReleasePass, removes the scrum half from the passline and fires
        /// ScrumEnded or MaulEnded.
        /// </summary>
        public IEnumerator ScrumHalfPassBall(ScrumHalfPassType passType, Vector3 predictedPosition, float passAngle)
        {
            Player.Animator.SetInteger(PlayerAnimator.ScrumHalfPassType, (int)passType);
            Player.Animator.SetBool(PlayerAnimator.ScrumHalfForMaul, formationType == FormationType.Maul);
            // Cleared before the trigger, so the wait below ends only on this animation's pickup
            // frame.
            Player.ShouldHoldBall = false;
            Player.Animator.SetTrigger(PlayerAnimator.ScrumHalfPass);

            yield return Player.WaitForBool( () => Player.ShouldHoldBall );

            if (formationType == FormationType.Maul && Player.Ball.IsHeld)
            {
                Player.Ball.ReleaseBall(Player.Referee.Ball.HoldingPlayer, true);
            }

            // Alter animations and align other stuff for the ball
            Player.HoldBall(true);
	        if (formationType == FormationType.Scrum)
	        {
	            Scrum.GetInstance().ScrumBallTaken = true;
	            Scrum.GetInstance().ShowPrompts = false;
	        }
	        else if (formationType == FormationType.Ruck)
	        {
	            Ruck.GetInstance().RuckBallTaken = true;
	        }
	        else if (formationType == FormationType.Maul)
	        {
	            Maul.GetInstance().ShowPrompts = false;
	        }
            InGameHUDManager.GetInstance().HideAllButtonPrompts();

            // Apply the rotation here
            bool hasStartedRotation = false;
            float deflectionRate = 0f;

            int passDirection = Player.Team.FormationScrumHalfPassDirection == PassDirection.Left ? LeftSide : RightSide;

            while (!Player.ShouldReleaseBall)
            {
                // The rotation rate is fixed on the first frame: the signed difference between the
                // wanted and actual pass angle divided by ScrumHalfTimeToRotate. Each frame's
                // deflection is rate times DeltaTime. Example: wanted 130, actual 110, side -1 and
                // 0.25 s give -80 degrees per second, about -1.33 per frame at 60 fps.
                if (Player.ScrumHalfLogic.ApplyScrumHalfRotation && Player.ScrumHalfLogic.ScrumHalfTimeToRotate > 0f)
				{
                    if (!hasStartedRotation)
                    {
                        hasStartedRotation = true;
                        float differenceInAngle = passDirection * passAngle - passDirection * Player.ScrumHalfLogic.ActualScrumHalfPassAngle;
                        deflectionRate = differenceInAngle / Player.ScrumHalfLogic.ScrumHalfTimeToRotate;
                    }

                    Player.ScrumHalfLogic.ScrumHalfDeflection = deflectionRate * Player.DeltaTime;
                }

				yield return null;
            }

            Player.ScrumHalfLogic.ApplyScrumHalfRotation = false;
            
            ReleasePass();

            // The scrum half leaves the passline only if he was in it.
            int passlineIndex = Team.Passline.GetPasslinePlayerIndex(Player);

            // The scrum half should leave the passline after passing
            if (Player.Role == PlayerRole.ScrumHalf && passlineIndex >= 0)
            {
                Player.ShouldLeavePassLine = true;
            }

			if (formationType == FormationType.Scrum)
			{
				GameEventManager.Instance.FireEvent(new ScrumEnded());
			}
			else if (formationType == FormationType.Maul)
			{
				GameEventManager.Instance.FireEvent(new MaulEnded()
					{
						PlayerId = Player.PlayerId,
						EndReason = Maul.EndMaulReason.BallPlayed
					});
			}
        }

        /// <summary>
        /// Claims the team's kick-receiver role for this player. The ball's target is the pass's
        /// catch point or the next bounce. With no receiver set, the closest available player takes
        /// the role when a pass is in the air or a kick has finished. With one set, another player
        /// takes over only if he is also closest and more than 2 m nearer than the current
        /// receiver. Returns true only when the role is taken here.
        /// </summary>
        public bool ShouldReceiveKick()
        {
            Vector3 ballTarget = Ball.PassInfo != null ? Ball.PassInfo.IntendedCatchPos : Ball.GetNextBounce();
            if (Team.KickReceiver == null)
            {
                if ((Ball.PassInfo != null || (Ball.KickedBy != null && !Ball.IsBeingKicked)) && Player.IsClosestOnTeamToTarget(ballTarget, true))
                {
	                if (Player.IsAvailable)
	                {
		                Team.KickReceiver = Player;
		                return true;
	                }
                }
            }
            else
            {
                // Outfield catcher overrides behaviourlogic controlling the kickreceiver too!
                if ((Ball.PassInfo != null || (Ball.KickedBy != null && !Ball.IsBeingKicked)) && Player.IsClosestOnTeamToTarget(ballTarget, true) &&
                    Player.IsAvailable && Extensions.DistXZ(Position, ballTarget) < Extensions.DistXZ(Team.KickReceiver.Position, ballTarget) - 2)
                {
                    Team.KickReceiver = Player;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// High-ball catch. The player walks to the planned catch point with free movement, facing
        /// the passing spot, until he is in place and turned or the 0.57 s clip must start
        /// (playTime = catch time − 0.57, so 2.0 s gives 1.43). Human players are slid towards the
        /// target. Beyond BallMinCatchRadius he gives up. Otherwise he idles if early, claims the
        /// ball when unclaimed, waits, plays the skier catch and polls CanCatchBall until the
        /// PassInfo clears, then releases the claim.
        /// </summary>
        public IEnumerator CatchHighBall()
        {
            if (Ball.PassInfo != null && Ball.PassInfo.Passer != null)
            {
                Vector3 target = Ball.PassInfo.IntendedCatchPos;
                Player.MovementLogic.LevelOfPathfinding = MovementLogic.PathfindingLevel.AvoidAll;

                target.y = Position.y;

                Player.MovementLogic.UsingFreeMovement = true;
				Player.MovementLogic.Target = target;
				Player.MovementLogic.StopAtTarget = true;
				Player.MovementLogic.SetFaceTarget(Ball.PassInfo.PassedFromPos);

                float playTime = Ball.PassInfo.IntendedCatchTime - HighCatchAnimLength;

                while ((!Position.FlatEquals(Player.MovementLogic.Target, Player.MovementLogic.CloseEnough) || !Extensions.EqualsFloat(Player.FacingDirectionRadians, Player.TargetFacingDirectionRadians))
                    && Ball.TimeSinceVelocity < playTime - Player.DeltaTime)
                {
                    // See OffTheBallLogic SwapPlayerTargets() for details on this.
                    if (Player.IsHuman)
                    {
                        Player.Position = Vector3.MoveTowards(Position, target, Tunables.GetInstance().HighCatchTargetAssistSpeed * Player.DeltaTime);
                    }

                    yield return null;
                }

                // Give-up radius, squared to compare with a squared distance.
                float GiveUpDistanceSqr = Tunables.GetInstance().BallMinCatchRadius * Tunables.GetInstance().BallMinCatchRadius;

                if (Extensions.DistXZSqr(Player.MovementLogic.Target, Position) > GiveUpDistanceSqr)
                {
                    yield break;
                }

                if (Ball.TimeSinceVelocity < playTime - Player.DeltaTime)
                {
                    Player.Animator.CrossFadeAbsoluteTransition(PlayerAnimator.SkierIdle, SafetyDistance);
                }

                // Only one player may claim the ball; a player arriving while it is claimed skips
                // the catch.
                if (Ball.WillBePickedUpByPlayer == null)
                {
                    Ball.WillBePickedUpByPlayer = Player;

                    while (Ball.TimeSinceVelocity < playTime - Player.DeltaTime)
                    {
                        yield return null;
                    }

                    Player.Animator.CrossFadeAbsoluteTransition(PlayerAnimator.SkierCatchForward, SafetyDistance);

                    while (Ball.PassInfo != null)
                    {
                        if (Player.PassCatchLogic.CanCatchBall(false))
                        {
							// Stop acting like human
							if (!Player.IsHuman)
							{
								Player.MoveVector = Player.Forward;
							}

                            yield return new TailCall(Player.PassCatchLogic.MakeCatchAction());
                        }

                        yield return null;
                    }

                    Ball.WillBePickedUpByPlayer = null;
                }
            }
        }

        /// <summary>
        /// Resets a skier idle animator, zeroes speeds, aligns movement with facing and clears the
        /// catch flags.
        /// </summary>
        public void FinishCatchHighBall()
        {
            if (Player.Animator.IsInAnimState(PlayerAnimator.SkierIdle))
            {
                Player.ResetAnimator();
            }
            Player.MovementLogic.ForwardSpeed = 0f;
            Player.MovementLogic.SideSpeed = 0f;
            Player.MovementLogic.MoveVector = Player.Forward;
            FinishCatching();
        }

        private const float HighCatchAnimLength = 0.57f;
        /// <summary>
        /// True when someone other than the passer is within CloseEnough of the ball's landing
        /// point (the pass's catch point or the next bounce) and the ball's predicted apex is at
        /// least 3. Lower balls skip the distance test.
        /// </summary>
        public bool ShouldPerformHighCatch()
        {
            if (Ball.PassInfo != null && object.ReferenceEquals(Ball.PassInfo.Passer, Player))
            {
                return false;
            }

            float predictedApex = Ball.GetPredictedApex();
            // Early out reject to skip calculating the prediction
            if (predictedApex >= 3f)
            {
                Vector3 ballTarget = Ball.PassInfo != null ? Ball.PassInfo.IntendedCatchPos : Ball.GetNextBounce();
                float distToCatch = Extensions.DistXZ(Position, ballTarget);
                return distToCatch <= Player.MovementLogic.CloseEnough;
            }
            return false;
        }

        /// <summary>
        /// Runs at top speed to the catch point or next bounce until within CloseEnough or the ball
        /// leaves play. StopAtTarget is set when his average speed would bring him there before the
        /// high-catch clip must start; when he is still, RunTargetOffset seconds is assumed. If
        /// CanCatchBall succeeds on the way, he catches early.
        /// </summary>
        public IEnumerator RunForHighCatch()
        {
            Vector3 target = Vector3.zero;
            float playTime = 0f;

            if (Ball.PassInfo != null)
            {
                target = Ball.PassInfo.IntendedCatchPos;
                playTime = Ball.PassInfo.IntendedCatchTime - HighCatchAnimLength;
            }
            else
            {
                target = Ball.GetNextBounce();
                playTime = Ball.GetTimeToBounce() - HighCatchAnimLength;
            }

            while (Extensions.DistXZ(Position, target) > Player.MovementLogic.CloseEnough
                && Ball.IsInBounds())
            {
                Player.MovementLogic.Target = target;

                float distToTarget = Extensions.DistXZ(Position, target);
                float timeToTarget = Player.ActualAverageSpeed > 0 ? distToTarget / Player.ActualAverageSpeed : RunTargetOffset;
                if (Ball.TimeSinceVelocity < playTime - Player.DeltaTime
                    && timeToTarget < playTime - Ball.TimeSinceVelocity)
                {
                    Player.MovementLogic.StopAtTarget = true;
                }
                else
                {
                    Player.MovementLogic.StopAtTarget = false;
                }

                Player.MovementLogic.SetFaceTarget(target);
				Player.MovementLogic.DesiredSpeed = Player.Attributes.GetMaxSpeed();

                if (CanCatchBall(false))
                {
                    yield return new TailCall(MakeCatchAction());
                }

                // Continually update the running target to match the catch position.
                yield return null;
            }
        }

		/// <summary>
		/// Clears the catching, interception and queued-pass flags and removes forced movement.
		/// IsDummyPassing and the pass flags are left alone.
		/// </summary>
		public void FinishCatching()
		{
			IsCatching = false;
			IsIntercepting = false;
		    IsPerformingQueuedPass = false;
		    HasMadeInterceptionDecision = false;
            Player.MovementLogic.IgnoreAnimationForMovement = false;
            Player.MovementLogic.UseForcedAcceleration = false;
            Player.MovementLogic.ForcedAcceleration = 0f;
		}
    }
}
