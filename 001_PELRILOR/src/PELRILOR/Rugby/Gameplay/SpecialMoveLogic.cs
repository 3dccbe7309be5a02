/*
 * Runs a ball carrier's special moves and a timed advanced juke. The constructor builds five
 * evaluators that answer whether each move is allowed. PlaySpecialMove and PlayAdvancedJuke are
 * coroutines, wrapped in PlayerActions, that crossfade a tackle animation, set the player to
 * SpecialMove and set them back to Free once the transition out of movement ends and the player
 * can move. While a move plays, OnAnimatorMove applies root motion: it clamps the facing to
 * steering limits set by SetupSteeringVariables, or adds the juke's slide offset. The juke only
 * leaves its foot plant when ContinueAdvancedJuke or FailAdvancedJuke is called.
 */
using UnityEngine;
using System.Collections;

namespace PELRILOR.Rugby.Gameplay {
	public class SpecialMoveLogic {
		public SpecialMoveEvaluator SideStepEvaluator { get; set; }
		public SpecialMoveEvaluator HandoffEvaluator { get; set; }
		public SpecialMoveEvaluator SpinEvaluator { get; set; }
		public SpecialMoveEvaluator ShoulderChargeEvaluator { get; set; }
		public DummyPassEvaluator DummyPassEvaluator { get; set; }

		/// <summary>
		/// UpdateSpecialMoves clears this flag once SpecialMoveResetTimer reaches zero or below.
		/// </summary>
		public bool DecidedOnSpecialMove { get; set; }
		public float SpecialMoveResetTimer { get; set; }
		public float SpecialMoveNoPassTimer { get; set; }

		public TackleAnimationData SpecialMoveTackleData;

		/// <summary>
		/// Time.time when the latest move started; the steering windows and the juke plant timing
		/// are measured from it.
		/// </summary>
		public float specialMoveStartTime = 0f;
		private float initialAngleOfMovement = 0f;
		private float maxAngleOfMovementOnEnter = 0f;
		private float maxAngleOfMovementOnExit = 0f;
		/// <summary>
		/// Steering windows in seconds after the start: steering applies up to the enter time and
		/// again from the exit time onward, with animation rotation in between.
		/// </summary>
		private float steeringWindowStopTimeOnEnter = 0f;
		private float steeringWindowStartTimeOnExit = 0f;
		/// <summary>
		/// Set by ContinueAdvancedJuke; as a fraction of AdvancedJukeMaxTimeForPlant it scales both
		/// the slide and the tackle-break bonus.
		/// </summary>
		private float advancedJukeTimeInFootPlant = 0f;
		/// <summary>
		/// Playback speed captured when the plant begins, so CancelAdvancedJuke can restore it.
		/// </summary>
		private float advancedJukeInitialAnimSpeed = 1f;

		private Player player;
		private Vector3 steerVector;
		/// <summary>
		/// Invalid means no juke is running, and only then does OnAnimatorMove steer.
		/// </summary>
		private AdvancedJukeState advancedJukeState = AdvancedJukeState.Invalid;
		private Vector3 advancedJukeBonusOffsetDelta = Vector3.zero;

		/// <summary>
		/// PlayAdvancedJuke moves from BeginningMove to PlantingFoot on its own;
		/// ContinueAdvancedJuke leads to StartingJuke and then Juking, and FailAdvancedJuke leads
		/// to Failed and then Finalizing.
		/// </summary>
		private enum AdvancedJukeState {
			BeginningMove,
			PlantingFoot,
			StartingJuke,
			Juking,
			Failed,
			Finalizing,
			Invalid
		}

		public SpecialMoveLogic(Player player) {
			this.player = player;
			this.SideStepEvaluator = new SpecialMoveEvaluator(player, SpecialMoveTunables.GetInstance().SideStep);
			this.HandoffEvaluator = new SpecialMoveEvaluator(player, SpecialMoveTunables.GetInstance().Handoff);
			this.SpinEvaluator = new SpecialMoveEvaluator(player, SpecialMoveTunables.GetInstance().Spin);
			this.ShoulderChargeEvaluator = new SpecialMoveEvaluator(player, SpecialMoveTunables.GetInstance().ShoulderCharge);
			this.DummyPassEvaluator = new DummyPassEvaluator(player, SpecialMoveTunables.GetInstance().DummyPass);
		}

		public Player Player {
			get { return this.player; }
		}

		public Vector3 SteerVector {
			get { return this.steerVector; }
			// Stored normalized, so only the direction matters when its angle is taken.
			set { this.steerVector = value.normalized; }
		}

		public bool IsInAdvancedJukeState() {
			return this.advancedJukeState != AdvancedJukeState.Invalid;
		}

		/// <summary>
		/// Failed and Finalizing count as a juke in progress but not as a successful one.
		/// </summary>
		public bool IsInSuccessfulAdvancedJukeState() {
			return this.advancedJukeState == AdvancedJukeState.StartingJuke ||
				this.advancedJukeState == AdvancedJukeState.Juking;
		}

		/// <summary>
		/// Agility is mapped through Util.ScaleToRange onto 0 up to the difficulty's maximum break
		/// chance, then multiplied by the plant fraction; a 0.3 s plant against a 0.6 s maximum
		/// halves the scaled bonus.
		/// </summary>
		public float GetAdvancedJukeBonusToTackleBreak() {
			SpecialMoveTunables tunables = SpecialMoveTunables.GetInstance();
			float tackleBreakBonus = TackleTunables.GetInstance().GetDifficultyTunables().AdvancedJukeMaxBonusBreakChance;
			tackleBreakBonus = Util.ScaleToRange(player.Attributes.Agility, tunables.MinAgilityForAdvancedJukeBonus,
				tunables.MaxAgilityForAdvancedJukeBonus, 0f, tackleBreakBonus, true);
			tackleBreakBonus *= advancedJukeTimeInFootPlant / tunables.AdvancedJukeMaxTimeForPlant;
			return tackleBreakBonus;
		}

		/// <summary>
		/// After this the object is unusable, because every method that reaches an evaluator or the
		/// player would dereference null.
		/// </summary>
		public void OnDestroy() {
			this.SideStepEvaluator.OnDestroy();
			this.HandoffEvaluator.OnDestroy();
			this.SpinEvaluator.OnDestroy();
			this.ShoulderChargeEvaluator.OnDestroy();
			this.DummyPassEvaluator.OnDestroy();
			this.SideStepEvaluator = null;
			this.HandoffEvaluator = null;
			this.SpinEvaluator = null;
			this.ShoulderChargeEvaluator = null;
			this.DummyPassEvaluator = null;
			this.player = null;
			this.SpecialMoveTackleData = null;
		}

		public void OnAnimatorMove() {
			Animator a = this.Player.Animator.Animator;
			// With an enter time of 0.2 and an exit time of 0.8, steering applies during the first
			// 0.2 s and from 0.8 s after the start onward.
			bool inWindowStart = Time.time <= specialMoveStartTime + steeringWindowStopTimeOnEnter;
			bool inWindowEnd = Time.time - specialMoveStartTime >= steeringWindowStartTimeOnExit;
			Vector3 newPos = Vector3.zero;
			Quaternion rot = Quaternion.identity;

			if (advancedJukeState == AdvancedJukeState.Invalid && (inWindowStart || inWindowEnd)) {
				float desAngle = Util.GetAngleOfVector(steerVector) * Mathf.Rad2Deg;
				float delta = desAngle - initialAngleOfMovement;
				float maxDelta = inWindowStart ? maxAngleOfMovementOnEnter : maxAngleOfMovementOnExit;

				// Wraps the difference to the shorter turn: a desired angle of 170 against an
				// initial -170 gives 340, which becomes (360 - 340) * -1 = -20.
				if (Mathf.Abs(delta) > 180) {
					delta = (360 - Mathf.Abs(delta)) * (-delta / Mathf.Abs(delta));
				}

				// Caps the magnitude and keeps the sign, so a delta of -45 with a limit of 30
				// becomes -30.
				if (Mathf.Abs(delta) > maxDelta) {
					delta = maxDelta * (delta / Mathf.Abs(delta));
				}

				newPos = a.rootPosition;
				// The rotation is absolute, built from the initial heading rather than the current
				// one, while the position still follows the animation root.
				rot = Quaternion.AngleAxis(initialAngleOfMovement + delta, Vector3.up);
			} else if (advancedJukeState == AdvancedJukeState.Juking) {
				// The offset is a per-second velocity, applied every frame for as long as the
				// state stays Juking.
				Vector3 offsetDelta = advancedJukeBonusOffsetDelta * Time.deltaTime;
				newPos = a.rootPosition + offsetDelta;
				rot = a.rootRotation;
			} else {
				newPos = a.rootPosition;
				rot = a.rootRotation;
			}

			this.Player.SetPositionAndRotation(newPos, rot);
		}

		/// <summary>
		/// Expects the frame's delta time once per frame; a timer only counts down while its
		/// condition holds.
		/// </summary>
		public void UpdateSpecialMoves(float deltaTime) {
			if (DecidedOnSpecialMove) {
				SpecialMoveResetTimer -= deltaTime;
				if (SpecialMoveResetTimer <= 0) {
					DecidedOnSpecialMove = false;
				}
			}

			if (SpecialMoveNoPassTimer > 0) {
				SpecialMoveNoPassTimer -= deltaTime;
			}
		}

		public bool CanPerformSideStep() {
			return this.SideStepEvaluator.CanPerformSpecialMove();
		}

		public bool CanPerformHandoff() {
			return this.HandoffEvaluator.CanPerformSpecialMove();
		}

		public bool CanPerformSpin() {
			return this.SpinEvaluator.CanPerformSpecialMove();
		}

		public bool CanPerformShoulderCharge() {
			return this.ShoulderChargeEvaluator.CanPerformSpecialMove();
		}

		public bool CanPerformDummyPass() {
			return this.DummyPassEvaluator.CanPerformSpecialMove();
		}

		/// <summary>
		/// Short-circuits in this order, so the later evaluators are not queried once one succeeds.
		/// </summary>
		public bool CanPerformAnySpecialMove() {
			return this.CanPerformSideStep() || this.CanPerformShoulderCharge() || this.CanPerformHandoff()
							 || this.CanPerformSpin() || this.CanPerformDummyPass();
		}

		/// <summary>
		/// Either an opponent-distance breakaway or an empty corridor in front counts as a line
		/// break.
		/// </summary>
		public bool IsOnLineBreakForSpecialMove() {
			return this.Player.RunLogic.IsOnBreakaway(
				SpecialMoveTunables.GetInstance().MinOpponentDistanceForLineBreak)
				|| this.Player.RunLogic.IsOnBreakawayNoEnemyInFront(
					SpecialMoveTunables.GetInstance().MinOpponentDistanceInFrontForLineBreak,
					SpecialMoveTunables.GetInstance().CorridorSizeForLineBreak,
					SpecialMoveTunables.GetInstance().AngleInFrontForLineBreak);
		}

		public void InvalidateCache() {
			this.SideStepEvaluator.InvalidateCache();
			this.HandoffEvaluator.InvalidateCache();
			this.SpinEvaluator.InvalidateCache();
			this.ShoulderChargeEvaluator.InvalidateCache();
			this.DummyPassEvaluator.InvalidateCache();
		}

		public void ResetPlayer() {
			this.InvalidateCache();
		}

		/// <summary>
		/// The immediate action passed second sets the player back to Free.
		/// </summary>
		public PlayerAction GetPlaySpecialMoveAction(TackleAnimationData.SpecialCase move, Vector3 directionInPlayerSpace) {
			return new PlayerAction(this.PlaySpecialMove(move, directionInPlayerSpace),
				new PlayerAction.ImmediateAction(plyr => plyr.SpecialMoveLogic.EndSpecialMove()));
		}

		/// <summary>
		/// Returns without changing the state when no animation exists for the move and direction.
		/// </summary>
		public IEnumerator PlaySpecialMove(TackleAnimationData.SpecialCase move, Vector3 directionInPlayerSpace) {
			TackleAnimationData animData = this.Player.TackleLogic.GetSpecialMoveTackleAnimationData(move, directionInPlayerSpace);

			if (animData == null) {
				yield break;
			}

			this.Player.State = Player.PlayerState.SpecialMove;
			SpecialMoveTackleData = animData;
			this.Player.Animator.Animator.CrossFade("Tackle." + animData.clip.name, 0.1f);
			this.specialMoveStartTime = Time.time;
			this.SetupSteeringVariables(move);

			// Waits one frame so the crossfade has begun before the transition is tested.
			yield return null;

			while ((this.Player.Animator.IsInTransition(0) && this.Player.Animator.IsTransitioningFromState(PlayerAnimator.MovementState))
				|| !this.Player.CanMove)
				yield return null;

			this.EndSpecialMove();
		}

		/// <summary>
		/// The immediate action restores playback speed before freeing the player.
		/// </summary>
		public PlayerAction GetPlayAdvancedJukeAction(Vector3 directionInPlayerSpace) {
			return new PlayerAction(this.PlayAdvancedJuke(directionInPlayerSpace),
				new PlayerAction.ImmediateAction(plyr => {
					plyr.SpecialMoveLogic.CancelAdvancedJuke();
					plyr.SpecialMoveLogic.EndSpecialMove();
				}));
		}

		/// <summary>
		/// Always plays the SideStep animation and sets up no steering, since steering is skipped
		/// while a juke state is active.
		/// </summary>
		public IEnumerator PlayAdvancedJuke(Vector3 directionInPlayerSpace) {
			TackleAnimationData animData = this.Player.TackleLogic.GetSpecialMoveTackleAnimationData(TackleAnimationData.SpecialCase.SideStep, directionInPlayerSpace);

			if (animData == null) {
				yield break;
			}

			this.Player.State = Player.PlayerState.SpecialMove;
			SpecialMoveTackleData = animData;
			this.Player.Animator.Animator.CrossFade("Tackle." + animData.clip.name, 0.1f);
			this.specialMoveStartTime = Time.time;
			advancedJukeState = AdvancedJukeState.BeginningMove;

			SpecialMoveTunables tunables = SpecialMoveTunables.GetInstance();
			float timeOfStartOfPlant = tunables.AdvancedJukePlantStartTime;
			float minAnimSpeed = tunables.AdvancedJukePlantAnimSpeed;
			float deltaSpeed = tunables.AdvancedJukePlantAnimSpeedRampDownRate;
			float maxTimeInPlant = tunables.AdvancedJukeMaxTimeForPlant;
			float maxSlide = tunables.AdvancedJukeMaxBonusOffset;
			float maxSlideTime = tunables.AdvancedJukeTimeFrameForOffset;
			float initialAnimSpeed = 1f;
			float totalSlide = 0f;

			yield return null;

			while ((this.Player.Animator.IsInTransition(0) && this.Player.Animator.IsTransitioningFromState(PlayerAnimator.MovementState))
				|| !this.Player.CanMove) {
				switch (advancedJukeState) {
					case AdvancedJukeState.BeginningMove:
						// Once the plant start time has passed, records the current playback speed
						// so it can be restored later.
						if (Time.time - specialMoveStartTime >= timeOfStartOfPlant) {
							advancedJukeState = AdvancedJukeState.PlantingFoot;
							initialAnimSpeed = this.Player.Animator.PlaybackSpeed;
							advancedJukeInitialAnimSpeed = initialAnimSpeed;
						}
						break;
					case AdvancedJukeState.PlantingFoot:
						// Lowers the speed by a fixed step each frame, not each second; going from
						// 1.0 with steps of 0.1 to a minimum of 0.3 takes about seven frames.
						if (this.Player.Animator.PlaybackSpeed > minAnimSpeed) {
							this.Player.Animator.PlaybackSpeed -= deltaSpeed;
						}
						break;
					case AdvancedJukeState.StartingJuke:
						// The slide grows with the plant fraction and is then scaled by agility,
						// in the same way as the tackle-break bonus.
						totalSlide = (advancedJukeTimeInFootPlant / maxTimeInPlant) * maxSlide;
						totalSlide = Util.ScaleToRange(player.Attributes.Agility, tunables.MinAgilityForAdvancedJukeBonus,
							tunables.MaxAgilityForAdvancedJukeBonus, 0f, totalSlide, true);
						// An x of -1 gives -90 degrees and an x of 1 gives 90, so a full sideways
						// input slides the player at a right angle to their forward direction.
						float rotation = 90 * directionInPlayerSpace.x;
						Vector3 maxJukeBonusOffset = Util.RotateVectorAroundY(player.Forward, rotation) * totalSlide;
						// Dividing by the time frame turns the total slide into the per-second
						// velocity that OnAnimatorMove applies.
						this.advancedJukeBonusOffsetDelta = maxJukeBonusOffset / maxSlideTime;
						int jukeAnim = directionInPlayerSpace.x < 0 ? PlayerAnimator.StumbleEscapeLeft : PlayerAnimator.StumbleEscapeRight;
						player.Animator.CrossFadeAbsoluteTransition(jukeAnim, 0.1f);
						player.Animator.PlaybackSpeed = initialAnimSpeed;
						advancedJukeState = AdvancedJukeState.Juking;
						break;
					case AdvancedJukeState.Juking:
						// do nothing. we have to wait for the animation to play out
						break;
					// On failure, normal speed is restored, the player is slowed to the failure
					// speed, and the animator blends back to movement.
					case AdvancedJukeState.Failed:
						player.Animator.PlaybackSpeed = initialAnimSpeed;
						float speedOnFailure = SpecialMoveTunables.GetInstance().AdvancedJukePlayerSpeedAfterFailure;
						player.MovementLogic.ForwardSpeed = speedOnFailure;
						player.MovementLogic.DesiredSpeed = speedOnFailure;
						// The animator's Speed parameter is normalized against the player's
						// maximum speed.
						player.Animator.SetFloat(PlayerAnimator.Speed, speedOnFailure / MovementTunables.GetInstance().PlayerMaxSpeed);
						player.Animator.CrossFadeAbsoluteTransition(PlayerAnimator.MovementState, 0.1f);
						advancedJukeState = AdvancedJukeState.Finalizing;
						break;
					case AdvancedJukeState.Finalizing:
						// do nothing
						break;
				}
				yield return null;
			}

			// Going back to Invalid lets steering resume and makes IsInAdvancedJukeState return
			// false.
			advancedJukeState = AdvancedJukeState.Invalid;
			this.EndSpecialMove();
		}

		/// <summary>
		/// Sets the state no matter what the current state is.
		/// </summary>
		public void ContinueAdvancedJuke(float timeInFootPlant) {
			advancedJukeTimeInFootPlant = timeInFootPlant;
			advancedJukeState = AdvancedJukeState.StartingJuke;
		}

		public void FailAdvancedJuke() {
			advancedJukeState = AdvancedJukeState.Failed;
		}

		/// <summary>
		/// Speed is restored only in the states where it may still be lowered; Juking and Failed
		/// handling have already reset it.
		/// </summary>
		private void CancelAdvancedJuke() {
			if (advancedJukeState == AdvancedJukeState.PlantingFoot ||
				advancedJukeState == AdvancedJukeState.StartingJuke ||
				advancedJukeState == AdvancedJukeState.Failed) {
				this.Player.Animator.PlaybackSpeed = advancedJukeInitialAnimSpeed;
			}
			advancedJukeState = AdvancedJukeState.Invalid;
		}

		public void EndSpecialMove() {
			this.Player.State = Player.PlayerState.Free;
		}

		/// <summary>
		/// DummyPass and any other case leave the earlier steering values in place; the initial
		/// angle is taken from the player's move vector.
		/// </summary>
		private void SetupSteeringVariables(TackleAnimationData.SpecialCase move) {
			SpecialMoveTunables.PerMoveTunables moveTunables = null;
			switch (move) {
				case TackleAnimationData.SpecialCase.Bar:
					moveTunables = SpecialMoveTunables.GetInstance().Handoff;
					break;
				case TackleAnimationData.SpecialCase.Charge:
					moveTunables = SpecialMoveTunables.GetInstance().ShoulderCharge;
					break;
				case TackleAnimationData.SpecialCase.SideStep:
					moveTunables = SpecialMoveTunables.GetInstance().SideStep;
					break;
				case TackleAnimationData.SpecialCase.Spin:
					moveTunables = SpecialMoveTunables.GetInstance().Spin;
					break;
			}

			if (moveTunables != null) {
				this.steeringWindowStopTimeOnEnter = moveTunables.SteeringWindowStopTimeOnEnter;
				this.steeringWindowStartTimeOnExit = moveTunables.SteeringWindowStartTimeOnExit;
				this.maxAngleOfMovementOnEnter = moveTunables.SteeringMaxAngleOfChangeOnEnter;
				this.maxAngleOfMovementOnExit = moveTunables.SteeringMaxAngleOfChangeOnExit;
				this.initialAngleOfMovement = Util.GetAngleOfVector(this.player.MoveVector) * Mathf.Rad2Deg;
			}
		}

		/// <summary>
		/// Calls are removed at compile time unless DEBUGBUILD is defined, and the body is empty.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUGBUILD")]
		public void Log (string s) {
		}
	}
}
