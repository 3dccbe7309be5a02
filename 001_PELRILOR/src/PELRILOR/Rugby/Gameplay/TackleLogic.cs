/*
 * Runs one player's part in rugby tackles. For a tackler it either starts an open-play maul or
 * plays a tackle; it can also run a dive or desperation dive. For a tacklee it reacts to being
 * hit, then hands both players back to free play or to ruck logic. Each instance belongs to the
 * Player given to its constructor and reaches opponents through their own TackleLogic. During a
 * tackle both sides hold the same TacklePlaybackInfo. The tackler's PlaybackTackle sets its done,
 * separated, escaped and handoff/ruck flags, and the tacklee's BeTackled loop and the offload and
 * ruck queries read them. The rest is AI support: intercept timing, chasing the ball carrier, dive
 * decisions, and an Update that counts down two timers.
 */
using System.Collections;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	public class TackleLogic 
	{
		/// <summary>
		/// Each intercept getter reads TackleTunables when an instance exists and otherwise uses a
		/// fixed fallback. TimeUntilTackleIntercept blends the HeadOn and Chase variants by how the
		/// two move vectors line up, and blends the Slow and Fast variants by the tackler's speed.
		/// </summary>
		private float TackleMaxInterceptTimeSlowHeadOn { get { 
				return TackleTunables.Exists() ? TackleTunables.GetInstance().InterceptMaxTimeSlowHeadOn : 0.2f; } }
		
		private float TackleMaxInterceptTimeFastHeadOn { get { 
				return TackleTunables.Exists() ? TackleTunables.GetInstance().InterceptMaxTimeFastHeadOn : 0.2f; } }
		
		private float TackleMaxInterceptTimeSlowChase { get { 
				return TackleTunables.Exists() ? TackleTunables.GetInstance().InterceptMaxTimeSlowChase : 0.2f; } }
		
		private float TackleMaxInterceptTimeFastChase { get { 
				return TackleTunables.Exists() ? TackleTunables.GetInstance().InterceptMaxTimeFastChase : 0.2f; } }
		
		/// <summary>
		/// This is the sampling step of the prediction loop in TimeUntilTackleIntercept. With the
		/// fallbacks of 0.2 max time and 0.025 step, the loop checks roughly eight future moments
		/// from t = 0 upward.
		/// </summary>
		private float TackleInterceptTimeStep { get {
				return TackleTunables.Exists() ? TackleTunables.GetInstance().InterceptTimeStep : 0.025f; } }
		
		/// <summary>
		/// These two speeds set the range that the tackler's absolute speed is normalised into.
		/// With the fallbacks 1 and 9, a speed of 5 gives (5 - 1) / (9 - 1) = 0.5, halfway between
		/// the Slow and Fast values.
		/// </summary>
		private float TackleInterceptSpeedSlow { get { 
				return TackleTunables.Exists() ? TackleTunables.GetInstance().InterceptSpeedSlow : 1f; } }
		
		private float TackleInterceptSpeedFast { get { 
				return TackleTunables.Exists() ? TackleTunables.GetInstance().InterceptSpeedFast : 9f; } }
		
		/// <summary>
		/// A predicted gap counts as an intercept in TimeUntilTackleIntercept only when its squared
		/// size is below the square of the blended minimum distance built from these four values.
		/// </summary>
		public float TackleMinDistanceSlowHeadOn { get {
				return TackleTunables.Exists() ? TackleTunables.GetInstance().InterceptMinDistanceSlowHeadOn : 0.6f;} }
		
		public float TackleMinDistanceFastHeadOn { get {
				return TackleTunables.Exists() ? TackleTunables.GetInstance().InterceptMinDistanceFastHeadOn : 0.6f; } }
		
		public float TackleMinDistanceSlowChase { get {
				return TackleTunables.Exists() ? TackleTunables.GetInstance().InterceptMinDistanceSlowChase : 0.6f; } }
		
		public float TackleMinDistanceFastChase { get {
				return TackleTunables.Exists() ? TackleTunables.GetInstance().InterceptMinDistanceFastChase : 0.6f; } }
		
		/// <summary>
		/// During a tackle this one object is shared by the tackler and the tacklee. The tackler
		/// releases its resources and nulls its own reference after playback, and BeTackled nulls
		/// the tacklee's reference when it finishes.
		/// </summary>
		public TacklePlaybackInfo CurrentTacklePlaybackInfo = null;
		
		/// <summary>
		/// PlaybackTackle and PlaybackDiveTackle enable this component while a player is in the
		/// Tackle state and disable it on exit. Root matching, steering and attaching all go
		/// through it, and OnAnimatorMove applies its motion.
		/// </summary>
		private AnimatorEx tackleAnimator;
		public AnimatorEx TackleAnimator
		{
			get { return tackleAnimator; }
			set { tackleAnimator = value; }
		}
		
		private TackleAnimationDatabase tackleDB;
		public TackleAnimationDatabase TackleDB
		{
			get { return tackleDB; }
			set { tackleDB = value; }
		}
		
		// The vector the controlling player is currnently pushing on the left stick.
		// Or in the case of AI, the direction they are reaching.
		private Vector3 tackleSteerVector;
		/// <summary>
		/// GetStruggleVector reads this only for human players and normalises it. A zero vector
		/// stays zero, and ContinueStruggle treats that as too weak a push, which ends the
		/// struggle.
		/// </summary>
		public Vector3 TackleSteerVector
		{
			get
			{
				return tackleSteerVector;
			}
			set
			{
				tackleSteerVector = value;
			}
		}
		
		private Player player;
		public Player Player { get { return player; } }
		
		private bool isTackling = false;
		/// <summary>
		/// Set by MakeTackle and DiveTackle. Cleared when the tackle ends, and also by LeaveTackle,
		/// ResetPlayer and MakeTackleFinalize.
		/// </summary>
		public bool IsTackling
		{
			get { return isTackling; }
			set { isTackling = value; }
		}
		
		private bool isBeingTackled = false;
		/// <summary>
		/// The tackler sets this on the opponent before installing the BeTackled action.
		/// PlaybackDiveTackle, MoveToTackle, ShouldDiveTackle and CanMakeDesperationDive read it,
		/// so the flag stops new dives and chases at a carrier who is already being tackled. It
		/// also gates the offload and ruck queries further down.
		/// </summary>
		public bool IsBeingTackled
		{
			get { return isBeingTackled; }
			set { isBeingTackled = value; }
		}
		
		private bool tackledCheckForTry = false;
		/// <summary>
		/// While this is set and the player holds the ball, BeTackled calls BeTackledCheckForTry
		/// every frame. A successful check clears it, so the try is registered only once.
		/// </summary>
		public bool TackledCheckForTry
		{
			get { return tackledCheckForTry; }
			set { tackledCheckForTry = value; }
		}
		
		/// <summary>
		/// BeTackled sets this to ConsecutiveBreakResetTime on each broken tackle. When Update
		/// counts it down to zero, NumConsecutiveBreaks returns to 0, so breaks only count as
		/// consecutive if they fall within that window.
		/// </summary>
		private float consecutiveBreakTimer;
		
		/// <summary>
		/// Set only by BeTackledCheckForTry and cleared by ResetPlayer.
		/// </summary>
		public bool TackledForTry { get; private set; }			// was tackled and grounded the ball within the end zone

		/// <summary>
		/// DesperationDiveResetTimer: a custom function sets this to time before desperation dive can reoccur
		/// </summary>
		public float DesperationDiveResetTimer { get; set; }

		/// <summary>
		/// IsPerformingDesperationDive: A custom function will set this to true
		/// </summary>
		public bool IsPerformingDesperationDive { get; set; }

		// How many consecutive tackle breaks the player has performed.  Gets reset if the player is tackled.
		// Big numbers here are bad, lower speed.
		public int NumConsecutiveBreaks { get; set; }
		
		/// <summary>
		/// Only the player is stored here. TackleAnimator and TackleDB must be assigned through
		/// their setters before any tackle runs, because MakeTackle, PlaybackTackle and the dive
		/// code use them without null checks.
		/// </summary>
		public TackleLogic(Player player)
		{
			this.player = player;
		}
		
		/// <summary>
		/// Drops every reference this instance holds, after first giving the current playback info
		/// a chance to release its resources.
		/// </summary>
		public void OnDestroy()
		{
			player = null;
			
			tackleDB = null;
			
			if (CurrentTacklePlaybackInfo != null)
			{
				CurrentTacklePlaybackInfo.ReleaseResources();
			}
			CurrentTacklePlaybackInfo = null;
			
			tackleAnimator = null;
		}
		
		/// <summary>
		/// Puts the player back to a non-tackle state: both tackle flags, the try flag and the
		/// break count are cleared, and any held playback info is released and dropped.
		/// </summary>
		public void ResetPlayer()
		{
			IsBeingTackled 	= false;
			IsTackling 		= false;

			LeaveTackle();

			TackledForTry		= false;
			NumConsecutiveBreaks= 0;

			if( CurrentTacklePlaybackInfo != null )
			{
				CurrentTacklePlaybackInfo.ReleaseResources();
				CurrentTacklePlaybackInfo = null;
			}
		}

		
		/// <summary>
		/// Calls to this method are left out of builds that do not define DEBUGBUILD.
		/// </summary>
		[System.Diagnostics.ConditionalAttribute("DEBUGBUILD")]
		public void Log(string s)
		{

		}
		
		/// <summary>
		/// Clears both tackle flags at once. If the player is lying down, the method yields the
		/// player's stand-up action to whatever runs this enumerator.
		/// </summary>
		public IEnumerator LeaveTackle()
		{
			IsTackling = false;
			IsBeingTackled = false;
			
			// Stand back up
			if (player.IsLyingDown)
			{
				yield return player.GetStandUpAction();
			}
		}
		
		/// <summary>
		/// Tackler-side entry point. It returns with no effect for a null opponent, for lying or
		/// ball-diving players, or for a try already grounded in the end zone. Otherwise it may
		/// record an offside, then either forms a maul or plays a full tackle. In the tackle case
		/// it stays active until playback ends and the tackler has joined the ruck or been allowed
		/// to get up.
		/// </summary>
		public IEnumerator MakeTackle(Player opponent)
		{
			if (opponent == null)
			{
				yield break;
			}
			
			// Disallow these conditions.
			if (player.IsLyingDown || opponent.IsLyingDown || opponent.State == Player.PlayerState.DivingOnBall) 
			{
				yield break;
			}
			
			// Ball has been grounded in the ball carriers end zone.  Cancel the tackle
			if (opponent.IsInTryState() && opponent.HasBall && opponent.IsInOpponentEndZone(0f) && player.Ball.IsInBounds() && player.Ball.IsInEndZone()) 
			{
				yield break;
			}

			// If tackling and offside then should set infringment
			if(player.IsOffside && RulesTunables.GetInstance().EnableRules && RulesTunables.GetInstance().CheckForOffsides)
			{
				player.Referee.RulesManager.SetInfringement( RulesManager.InfringementState.Offside, player.Team, false, false);
			}


			// Chance for maul to form.
			bool shouldFormMaul = MaulTunables.GetInstance().AllowMaulsInOpenPlay &&
				(Maul.GetInstance().MaulChance < (MaulTunables.GetInstance().ChanceOfOpenPlayMauls)) &&
					player.Team.MaulTeam.EnoughPlayersInRangeToFormMaul(player.Position, MaulTunables.GetInstance().PlayerRadius);

			// On the maul path no TacklePlaybackInfo is created and IsTackling is never set. The
			// opponent's actions and behaviour are cleared before FormMaul, so nothing already
			// queued can run alongside the maul.
			if (shouldFormMaul)
			{
				player.EnterMaulStandUp();
				opponent.ClearActions();
				opponent.BehaviourLogic.EndBehaviour();
				opponent.MaulLogic.FormMaul();
			}
			else
			{
				// Get the animations we will use for this tackle.
				TacklePlaybackInfo playbackInfo = null;
				// GetTackleInfo picks the clips and decides whether the tackle is escaped. Both
				// players receive the same object, so PlaybackTackle and the opponent's BeTackled
				// read the same escaped, done and separated flags.
				playbackInfo = TackleDB.GetTackleInfo(player, opponent);
				CurrentTacklePlaybackInfo = playbackInfo;
				opponent.TackleLogic.CurrentTacklePlaybackInfo = playbackInfo;

				player.BehaviourLogic.WaitForActionsToFinish = true;
				IsTackling = true;

				// When the opponent is dummy passing, animator layer 2 is given zero weight before
				// the tackle clips start.
				if (opponent.PassCatchLogic.IsDummyPassing)
				{
					opponent.Animator.SetLayerWeight(2, 0f);
				}
				// If tackling a player who should release the ball.  Cancel the drop kick.
				if (opponent.HasBall && opponent.KickLogic.KickDropBall)
				{
					opponent.KickLogic.KickDropBall = false;
				}
				
				// The order matters: IsBeingTackled is set and the opponent's old actions and
				// behaviour are ended before BeTackled is installed. A try dive is the exception:
				// SetActionNoClear keeps the existing actions, and the follow-up clears them only
				// when the tackle is not escaped, instead of calling BeTackledFinalize.
				opponent.TackleLogic.IsBeingTackled = true;
				opponent.ClearActions();
				opponent.BehaviourLogic.EndBehaviour();
				if (opponent.IsDivingForTry)
				{
					// Dont clear actions.
					opponent.SetActionNoClear(
						new PlayerAction(opponent.TackleLogic.BeTackled(),
						                 new PlayerAction.ImmediateAction(plyr => plyr.ShouldClearActions(!playbackInfo.escaped))));
				}
				else
				{
					opponent.SetAction(
						new PlayerAction(opponent.TackleLogic.BeTackled(),
						                 new PlayerAction.ImmediateAction(plyr => plyr.TackleLogic.BeTackledFinalize())));
				}

				opponent.BehaviourLogic.WaitForActionsToFinish = true;
				
				// Could have a pass on to this guy, and then get tackled before he gets it.  Still need to release it.
				if (opponent.HasBall && (
					opponent.Animator.IsInMaskedPassingState() ||
					opponent.Animator.IsTransitioningToMaskedPassingState() ||
					opponent.PassCatchLogic.HasPassBeenTriggered) &&
					opponent.ShouldReleaseBall)
				{
					opponent.ForcePassRelease();
				}
				else
				{
					opponent.TackleLogic.AddPassReleaseListenerIfNecessary();
				}

				// The tackle statistic and the TackleStart event count only tackles that are not
				// escaped. The energy update below runs either way.
				if (player.GameStats != null && !playbackInfo.escaped)
				{
					player.GameStats.NumberOfTackles++;
				}

				if (!playbackInfo.escaped)
				{
					GameEventManager.Instance.FireEvent(new GameEvents.TackleStart{TacklerId = player.PlayerId, TacklerPositionId = player.Role, TackleeId = opponent.PlayerId, TackleePositionId = opponent.Role, Position = player.Position});
				}
				
				player.UpdatePlayerEnergy(PlayerAttributes.EnergyModifyingEvent.MakeTackle);
				
				// The tackler plays the shared animation through a nested PlayerAction built from
				// PlaybackTackle, using the speed and skip time chosen in the playback info. The
				// code after it treats playback as finished and releases the shared info.
				TacklePlaybackInfo tackleInfo = CurrentTacklePlaybackInfo;
				yield return new PlayerAction(PlaybackTackle(tackleInfo, tackleInfo.speed, tackleInfo.skipTime));
				
				if (CurrentTacklePlaybackInfo != null)
				{
					CurrentTacklePlaybackInfo.ReleaseResources();
				}
				
				CurrentTacklePlaybackInfo = null;
				
				// If the ball has landed, join the ruck
				if (player.Ball.IsHeld && opponent == player.Ball.HoldingPlayer && (!opponent.IsInOwnEndZone()) &&
				    (playbackInfo == null || !playbackInfo.escaped))
				{
					while (player.Referee.State != Referee.GameState.Ruck)
					{
						yield return null;
					}
					IsTackling = false;
					player.RuckLogic.TacklerJoinRuck();
				}
				else
				{
					IsTackling = false;
					player.Animator.SetBool(PlayerAnimator.CanGetUp, true);
					
					if (player.Animator.IsFrozen)
					{
						player.Animator.Unfreeze();
					}
				}
			}
		}
		
		/// <summary>
		/// Called on the tacklee. A player holding the ball who is in, or moving into, a masked
		/// passing state, or whose pass has been triggered, starts listening for the ball release.
		/// A pass action that has only been set first gets UpdateActions so it can take effect. The
		/// pass flags are reset in all cases, including when the player has no ball.
		/// </summary>
		public void AddPassReleaseListenerIfNecessary()
		{
			if (player.HasBall &&
			    (player.Animator.IsInMaskedPassingState() ||
             	player.Animator.IsTransitioningToMaskedPassingState() ||
             	player.PassCatchLogic.HasPassBeenTriggered))
			{
				player.ListenForShouldReleaseBall = true;
			}
			else if (player.HasBall && player.PassCatchLogic.HasPassActionBeenSet)
			{
				player.UpdateActions();
				player.ListenForShouldReleaseBall = true;
			}
			
			// Reset the pass flags.
			player.PassCatchLogic.HasPassBeenTriggered = false;
			player.PassCatchLogic.HasPassActionBeenSet = false;
		}
		
		/// <summary>
		/// Tacklee-side coroutine, run as the action the tackler installs. It handles injury and
		/// energy, polls the shared info each frame for a try and for AI offloads until
		/// PlaybackTackle marks it done or separated, then resolves a break, a take-down with the
		/// ball, or a take-down without it.
		/// </summary>
		public IEnumerator BeTackled()
		{
			player.Animator.ResetTrigger(PlayerAnimator.KickBall);
			
			// Only a kick by this player that was marked interrupted has its flag cleared and the
			// referee's recorded kick position overwritten.
			if (player.Ball.KickedBy == player && player.KickLogic.KickInterrupted)
			{
				player.KickLogic.KickInterrupted = false;
				player.Referee.BallKickedPosition = Vector3.down;
			}
			
			// This is read once, before the struggle. An escape decided later in SteerTackleTarget
			// does not undo an injury already applied here.
			var isBreakingTackle = CurrentTacklePlaybackInfo != null && CurrentTacklePlaybackInfo.escaped;
			
			// Injure
			if (player.Team.CanInjurePlayer(player) && !isBreakingTackle)
			{
			    Player.PlayerInjuryTypes injuryType = InjuryManager.GetInstance.CheckForInjury(player);
				if (injuryType != Player.PlayerInjuryTypes.None)
				{
					player.ApplyInjury(injuryType);
				}
			}
			
			player.UpdatePlayerEnergy(PlayerAttributes.EnergyModifyingEvent.GetTackled);
			
			bool firedBallTouchedDownEvent = false;
			
			while (!CurrentTacklePlaybackInfo.done && !CurrentTacklePlaybackInfo.separated)
			{
				if (tackledCheckForTry && player.HasBall && !firedBallTouchedDownEvent)
				{
					firedBallTouchedDownEvent = BeTackledCheckForTry();
				}
				
				// Check for intentional forcing of offload
				// Check if the player is actively making a pass, should keep forcing offload
				Player passTarget = null;
				// Only AI players offload here, and only if they are not already listening for a
				// release. ShouldOffloadBall fills passTarget. A target inside the chistera cone
				// gives a chistera chance of passing / 100 times the modifier, so passing 80 with
				// a modifier of 0.5 gives 0.4. Setting the listener flag afterwards stops a second
				// offload on later frames.
				if (!player.IsHuman && !player.ListenForShouldReleaseBall && player.ShouldOffloadBall(ref passTarget))
				{
					PassCatchLogic.PassType passType = PassCatchLogic.PassType.Short;
					
					if (player.PassCatchLogic.IsTargetInConeForChistera(passTarget))
					{
						var chisteraChance = (player.Attributes.GetPassing() / 100f) * PassTunables.GetInstance().GetDifficultyTunables().ChisteraChanceModifier;
						if (Random.value < chisteraChance)
						{
							passType = PassCatchLogic.PassType.Chistera;
						}
					}
					
					// Right when the target is level or further right in the attack direction in
					// x, otherwise Left.
					PassCatchLogic.PassDirection passDirection = (passTarget.Position.x - player.Position.x) * player.TargetGoalDirection >= 0f ?
						PassCatchLogic.PassDirection.Right : PassCatchLogic.PassDirection.Left;

					FormationType formationType = player.PassCatchLogic.GetFormationTypeFromPassType(passType);
					
					player.PassCatchLogic.SetupPass(passTarget, formationType, passDirection, true, false, passTarget.Position, passType, null);
					player.PassCatchLogic.TriggerPass();
					player.ListenForShouldReleaseBall = true;
				}
				
				yield return null;
			}
			
            // Soft transition from pass back to ball carry
            if (player.HasBall && !player.IsHuman)
                player.Animator.SetLayerWeight(1, 0f);
			
			// Lets be paranoid and be sure we get touchDown event even if we aren't blending yet.
			if (!CurrentTacklePlaybackInfo.escaped && !firedBallTouchedDownEvent)
			{
				GameEventManager.Instance.FireEvent(new GameEvents.BallTouchedDown
				{ 
					Player = player,
					Position = player.Ball.Position,
				});
			}
			
			if (CurrentTacklePlaybackInfo == null)
			{
				yield break;
			}
			
			// On a break, the break count and its reset timer advance and TackleBroken fires. A
			// carrier with the ball clears his team's ruck, and an AI player runs 10 units along
			// his facing. The target is clamped to ±31.82 in x and ±64.15 in z, so a player at x =
			// 30 facing +x gets a target of 31.82, not 40.
			if (CurrentTacklePlaybackInfo.escaped)
			{
				IsBeingTackled = false;
				
				NumConsecutiveBreaks++;
				consecutiveBreakTimer = TackleTunables.GetInstance().ConsecutiveBreakResetTime;
				
				GameEventManager.Instance.FireEvent(new GameEvents.TackleBroken{BreakingPlayer = player});
				
				// Tackle was broken.  Get ruck players to leave ruck.
				if (player.HasBall)
				{
					player.Team.RuckTeam.Reset();
				}
				
				if (!player.IsHuman)
				{
					// Let the player run free
					player.MoveVector = player.Forward;
					
					Vector3 target = player.Position + player.MoveVector * 10f;
					
					// Clamp Target
					target.x = Mathf.Clamp(target.x, -31.82f, 31.82f);
					target.z = Mathf.Clamp(target.z, -64.15f, 64.15f);
					
					player.MovementLogic.Target = target;
				}
			}
			else if (player.HasBall)
			{
				// A tacklee caught mid pass has the listener switched off and layer 2 restarted on
				// TorsoMovement. He stays down and forms a ruck, except inside his own end zone.
				if (player.Animator.IsInMaskedPassingState())
				{
					player.ListenForShouldReleaseBall = false;
					player.Animator.Play(PlayerAnimator.TorsoMovement, 2, 0f);
				}
				
				player.Animator.SetBool(PlayerAnimator.CanGetUp, false);
				IsBeingTackled = false;
				if (!player.IsInOwnEndZone())
				{
					player.RuckLogic.TackleeFormRuck();
				}
			}
			else
			{
				// Without the ball, the tacklee may rise and unfreeze only if uninjured; an
				// injured player stays down and frozen.
				player.Animator.SetBool(PlayerAnimator.CanGetUp, !player.IsInjured);
				IsBeingTackled = false;
				if (player.Animator.IsFrozen && !player.IsInjured)
				{
					player.Animator.Unfreeze();
				}
			}
			
			// Go back to Animator code.
			CurrentTacklePlaybackInfo = null;
		}
		
		/// <summary>
		/// Registers a try once, when both the player and the ball are in the opponent end zone. It
		/// clears tackledCheckForTry, sets TackledForTry and fires BallTouchedDown, and returns
		/// true so that BeTackled does not fire the event a second time.
		/// </summary>
		private bool BeTackledCheckForTry()
		{
			// If ball is in end zone, say you were tackled for a try, and fire event
			if (player.IsInOpponentEndZone(0) && player.Ball.IsInEndZone())
			{
				tackledCheckForTry = false;
				TackledForTry = true;
				
				GameEventManager.Instance.FireEvent(new GameEvents.BallTouchedDown
				{
					Player = player,
					Position = player.Ball.Position,
				});
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Run as the finishing step of a tackle action to clear the tackler's flag.
		/// </summary>
		public void MakeTackleFinalize()
		{
			IsTackling = false;
		}
		
		/// <summary>
		/// The ImmediateAction installed with BeTackled calls this after BeTackled ends.
		/// </summary>
		public void BeTackledFinalize()
		{
			IsBeingTackled = false;
		}
		
		/// <summary>
		/// Plays a full tackle for both players from one shared TacklePlaybackInfo: contact,
		/// optional fumble, optional struggle, then escape or take-down, then a fade. Sets done
		/// when it reaches the end or when a player leaves the Tackle state from outside; BeTackled on
		/// the tacklee waits for done or separated.
		/// </summary>
		private IEnumerator PlaybackTackle(TacklePlaybackInfo playbackInfo, float speed, float skipTime)
		{
			playbackInfo.tackler.State = Player.PlayerState.Tackle;
			playbackInfo.tacklee.State = Player.PlayerState.Tackle;
			playbackInfo.tackler.TackleLogic.TackleAnimator.enabled = true;
			playbackInfo.tacklee.TackleLogic.TackleAnimator.enabled = true;
			
			Transform tackleeTransform = playbackInfo.tackleeAnimator.transform;
			
			// These values make the two contact clips end together. With a 2 s tacklee clip and a
			// 1.5 s tackler clip, tacklerSpeed is 0.75, which stretches the tackler to 2 s. With
			// 1.5 s against 2 s, tacklerSkip is 0.5 s, so the tackler starts at normalised time (0
			// + 0.5) / 2 = 0.25.
			float tacklerSpeed = 1f;
			float tacklerSkip = 0f;
			if (playbackInfo.tackleeAnimData.clipLength > playbackInfo.tacklerAnimData.clipLength)
			{
				tacklerSpeed = playbackInfo.tacklerAnimData.clipLength / playbackInfo.tackleeAnimData.clipLength;
			}
			else if (playbackInfo.tackleeAnimData.clipLength < playbackInfo.tacklerAnimData.clipLength)
			{
				tacklerSkip = playbackInfo.tacklerAnimData.clipLength - playbackInfo.tackleeAnimData.clipLength;
			}
			
			// An escape through a special case other than None or Miss clears the tackler team's
			// ruck before the contact clips start.
			if (playbackInfo.escaped && playbackInfo.tackleeAnimData.specialCase != TackleAnimationData.SpecialCase.Miss &&
				playbackInfo.tackleeAnimData.specialCase != TackleAnimationData.SpecialCase.None)
			{
				player.Team.RuckTeam.Reset();
			}
			
			// The contact clips start on each player's own coroutine and run in parallel. Their
			// continue test is always true, so root matching lasts the whole window up to
			// endRetargetTime. Each routine's final value is the fraction of its clip left after
			// that window; the tacklee's fraction becomes timeToFade.
			var tackleeRoutine = playbackInfo.tacklee.StartCoroutine<float>(
				playbackInfo.tacklee.TackleLogic.MatchTackleTarget(playbackInfo.tackleeAnimData,
				                                                   playbackInfo.tackleeAnimator,
				                                                   speed,
				                                                   playbackInfo,
				                                                   () => true,
				                                                   null,
				                                                   true,
				                                                   0.1f,
				                                                   skipTime/playbackInfo.tackleeAnimData.clipLength));
			                                                  
			                                                  
			var tacklerRoutine = playbackInfo.tackler.StartCoroutine<float>(
				playbackInfo.tackler.TackleLogic.MatchTackleTarget(playbackInfo.tacklerAnimData,
				                                                   playbackInfo.tacklerAnimator,
				                                                   tacklerSpeed*speed,
				                                                   playbackInfo,
				                                                   () => true,
				                                                   null,
				                                                   true,
				                                                   0.1f,
				                                                   (skipTime+tacklerSkip)/playbackInfo.tacklerAnimData.clipLength));
			
			while (!tackleeRoutine.Complete || !tacklerRoutine.Complete)
			{
				yield return null;
			}

			float timeToFade = tackleeRoutine.Value;
			
			// A fumble is possible only in OpenPlay, only for a tacklee who still holds the ball,
			// and only when the tackle is not escaped. Human-controlled and AI teams use different
			// tunables. The strength and handling chances are added, so 0.05 plus 0.10 gives a 15%
			// roll.
			if (playbackInfo.tacklee.HasBall && player.Referee.State == Referee.GameState.OpenPlay && !playbackInfo.escaped)
			{
				float fumbleChanceFromStrength = 0f;
				float fumbleChanceFromHandling = 0f;
				
				var tunables = TackleTunables.GetInstance().GetDifficultyTunables();
				
				// Fumble chance is different depending on the team the player is on.
				if(playbackInfo.tacklee != null && playbackInfo.tacklee.Team.IsHumanControlled)
				{
					fumbleChanceFromStrength = Util.ScaleToRange(playbackInfo.tacklee.Attributes.Strength,
					                                             tunables.HumanTeamFumbleMaxStrength,
					                                             tunables.HumanTeamFumbleMinStrength,
					                                             tunables.HumanTeamFumbleMinChanceOnStrength,
					                                             tunables.HumanTeamFumbleMaxChanceOnStrength,
					                                             true);
					
					fumbleChanceFromHandling = Util.ScaleToRange(playbackInfo.tacklee.Attributes.GetHandling(),
					                                             tunables.HumanTeamFumbleMaxHandling,
					                                             tunables.HumanTeamFumbleMinHandling,
					                                             tunables.HumanTeamFumbleMinChanceOnHandling,
					                                             tunables.HumanTeamFumbleMaxChanceOnHandling,
					                                             true);
				}
				else
				{
					fumbleChanceFromStrength = Util.ScaleToRange(playbackInfo.tacklee.Attributes.Strength,
					                                             tunables.AITeamFumbleMaxStrength,
					                                             tunables.AITeamFumbleMinStrength,
					                                             tunables.AITeamFumbleMinChanceOnStrength,
					                                             tunables.AITeamFumbleMaxChanceOnStrength,
					                                             true);

					fumbleChanceFromHandling = Util.ScaleToRange(playbackInfo.tacklee.Attributes.GetHandling(),
					                                             tunables.AITeamFumbleMaxHandling,
					                                             tunables.AITeamFumbleMinHandling,
					                                             tunables.AITeamFumbleMinChanceOnHandling,
					                                             tunables.AITeamFumbleMaxChanceOnHandling,
					                                             true);
				}

				float fumbleChance = fumbleChanceFromStrength + fumbleChanceFromHandling;
				if (Random.value < fumbleChance)
				{
					playbackInfo.tacklee.FumbleBall();
				}
			}
			
			// With normalisation on, speed moves halfway toward 1, so 1.6 becomes 1.3. The tacklee
			// steers its struggle clip until ContinueStruggle says stop. The tackler stays
			// attached to the tacklee's transform while time remains and the struggle flag holds.
			// The previous phase's returned fraction is passed as each routine's cross-fade
			// length.
			if (playbackInfo.struggle)
			{
				if (TackleTunables.GetInstance().useSpeedNormalization)
					speed = Mathf.Lerp(speed,1f,0.5f);
				
				TackleDB.FindTackleContinuation(TackleAnimationData.ClipType.Struggle, playbackInfo);
				playbackInfo.contactPoint = tackleeTransform.TransformPoint(playbackInfo.tackleeStruggleAnimData.pointOfContactAtEnd);
				
				playbackInfo.struggle = true; // this gets cleared
				tackleeRoutine = playbackInfo.tacklee.StartCoroutine<float>(
					playbackInfo.tacklee.TackleLogic.SteerTackleTarget(
						playbackInfo.tackleeStruggleAnimData,
						playbackInfo.tackleeAnimator,
						speed,
						playbackInfo,
						() => ContinueStruggle(playbackInfo),
						timeToFade)) as Coroutine<float>;
				
				tacklerRoutine = playbackInfo.tackler.StartCoroutine<float>(
					playbackInfo.tackler.TackleLogic.AttachTackleTarget(
						playbackInfo.tacklerStruggleAnimData,
						playbackInfo.tacklerAnimator,
						playbackInfo.tackleeAnimator.transform,
						speed,
						playbackInfo,
						() => playbackInfo.struggleTimeRemaining > 0f && playbackInfo.struggle,
						timeToFade)) as Coroutine<float>;

				while (!tackleeRoutine.Complete || !tacklerRoutine.Complete)
				{
					yield return null;
				}
				
				timeToFade = tackleeRoutine.Value;
			}
			
			// This halving also applies after a struggle, so a speed of 1.6 ends at 1.15 once both
			// steps have run.
			if (TackleTunables.GetInstance().useSpeedNormalization)
				speed = Mathf.Lerp(speed,1f,0.5f);
			
			// A tacklee who escapes while in a special move gets the no-pass timer from
			// SpecialMoveTunables.
			if (playbackInfo.tacklee.State == Player.PlayerState.SpecialMove && playbackInfo.escaped)
			{
				playbackInfo.tacklee.SpecialMoveLogic.SpecialMoveNoPassTimer = SpecialMoveTunables.GetInstance().SpecialMoveNoPassTimer;
			}
			
			// Only None and Miss contact clips continue into an Escape or TakeDown clip. For every
			// other special case this whole block is skipped, and the fade below uses the
			// timeToFade from the contact or struggle phase.
			if (playbackInfo.tackleeAnimData.specialCase == TackleAnimationData.SpecialCase.None ||
				playbackInfo.tackleeAnimData.specialCase == TackleAnimationData.SpecialCase.Miss)
			{
				// The escape clips are started with a null continue test, so MatchTackleTarget
				// plays them without root matching. Take-down clips keep matching toward the
				// contact point.
				if (playbackInfo.escaped)
				{
					TackleDB.FindTackleContinuation(TackleAnimationData.ClipType.Escape, playbackInfo);
					playbackInfo.contactPoint = tackleeTransform.TransformPoint(playbackInfo.tackleeFallAnimData.pointOfContactAtEnd);
					
					tackleeRoutine = playbackInfo.tacklee.StartCoroutine<float>(
						playbackInfo.tacklee.TackleLogic.MatchTackleTarget(
							playbackInfo.tackleeFallAnimData,
							playbackInfo.tackleeAnimator,
							speed,
							playbackInfo,
							null,
							null,
							true,
							timeToFade,
							0f)) as Coroutine<float>;
					
					tacklerRoutine = playbackInfo.tackler.StartCoroutine<float>(
						playbackInfo.tackler.TackleLogic.MatchTackleTarget(
							playbackInfo.tacklerFallAnimData,
							playbackInfo.tacklerAnimator,
							speed,
							playbackInfo,
							null,
							null,
							true,
							timeToFade,
							0f)) as Coroutine<float>;
					
					player.Team.RuckTeam.Reset();
				}
				else
				{
					TackleDB.FindTackleContinuation(TackleAnimationData.ClipType.TakeDown, playbackInfo);
					playbackInfo.contactPoint = tackleeTransform.TransformPoint(playbackInfo.tackleeFallAnimData.pointOfContactAtEnd);
					
					tackleeRoutine = playbackInfo.tacklee.StartCoroutine<float>(
						playbackInfo.tacklee.TackleLogic.MatchTackleTarget(
							playbackInfo.tackleeFallAnimData,
							playbackInfo.tackleeAnimator,
							speed,
							playbackInfo,
							() => true,
							null,
							true,
							timeToFade,
							0f)) as Coroutine<float>;
					
					tacklerRoutine = playbackInfo.tackler.StartCoroutine<float>(
						playbackInfo.tackler.TackleLogic.MatchTackleTarget(
							playbackInfo.tacklerFallAnimData,
							playbackInfo.tacklerAnimator,
							speed,
							playbackInfo,
							() => true,
							null,
							true,
							timeToFade,
							0f)) as Coroutine<float>;
				}
				
				// Keyframes are normalised, so a keyframe of 0.4 on a 2.5 s contact clip closes
				// the handoff window 1 s from now. The timer runs on the tackler's player. Without
				// the tag the window is shut at once. CanOffloadPass, CouldHaveOffloadPassed and
				// CanRuckStart read these fields.
				if (playbackInfo.tackleeAnimData.HasKeyFrame(TackleAnimationData.KeyFrameType.EndHandoffs))
				{
					playbackInfo.HadHandoffTag = true;
					
					float waitTime = playbackInfo.tackleeAnimData.GetKeyframe(TackleAnimationData.KeyFrameType.EndHandoffs) * 
						playbackInfo.tackleeAnimData.clipLength;
					
					player.StartCoroutine(EndHandoffInSeconds(waitTime, playbackInfo));
				}
				else
				{
					playbackInfo.HadHandoffTag = false;
					playbackInfo.canHandoff = false;
				}
				
				// Same scheme for the ruck tag: WasStartRuckTagHit turns true after keyframe ×
				// clipLength seconds, and CanRuckStart waits for it.
				if (playbackInfo.tackleeAnimData.HasKeyFrame(TackleAnimationData.KeyFrameType.StartRuck))
				{
					playbackInfo.HadStartRuckTag = true;
					
					float waitTime = playbackInfo.tackleeAnimData.GetKeyframe(TackleAnimationData.KeyFrameType.StartRuck) *
						playbackInfo.tackleeAnimData.clipLength;
					
					player.StartCoroutine(AllowRuckInSeconds(waitTime, playbackInfo));
				}
				else
				{
					playbackInfo.HadStartRuckTag = false;
					playbackInfo.WasStartRuckTagHit = false;
				}

				// As soon as an escaping tacklee's clip finishes, he is freed and marked separated
				// while the tackler's clip plays on. If either player leaves the Tackle state from
				// outside, the other is forced to Free and done is set, so BeTackled stops waiting
				// and this method ends without the fade.
				while (!tackleeRoutine.Complete || !tacklerRoutine.Complete)
				{
					if (playbackInfo == null || playbackInfo.tackler == null || playbackInfo.tacklee == null)
					{
						// Something thinks this routine is destroyed.
						yield break;
					}
					bool needsToExitTackler = false;
					bool needsToExitTacklee = false;
					
					if (tackleeRoutine.Complete && playbackInfo.escaped && !playbackInfo.separated)
					{
						playbackInfo.tacklee.TackleLogic.TackleAnimator.enabled = false;
						playbackInfo.tacklee.State = Player.PlayerState.Free;
						playbackInfo.separated = true;
					}
					
					if (playbackInfo.tackler.State != Player.PlayerState.Tackle)
					{
						playbackInfo.tackler.TackleLogic.TackleAnimator.enabled = false;
						needsToExitTackler = true;
					}
					if (playbackInfo.tacklee.State != Player.PlayerState.Tackle &&
					    !playbackInfo.separated)
					{
						playbackInfo.tacklee.TackleLogic.TackleAnimator.enabled = false;
						needsToExitTacklee = true;
					}
					
					if (needsToExitTackler || needsToExitTacklee)
					{
						if (!needsToExitTacklee)
						{
							playbackInfo.tacklee.State = Player.PlayerState.Free;
							playbackInfo.tacklee.TackleLogic.TackleAnimator.enabled = false;
						}
						if (!needsToExitTackler)
						{
							playbackInfo.tackler.State = Player.PlayerState.Free;
							playbackInfo.tackler.TackleLogic.TackleAnimator.enabled = false;
						}
						playbackInfo.done = true;
						yield break;
					}
					yield return null;
				}
				
				timeToFade = tackleeRoutine.Value;
			}
			
			if (!playbackInfo.separated)
			{
				var startTime = Time.time;
				// The fade waits timeToFade × clipLength × (1 − normalizedTime), and this bound is
				// recomputed every frame. For example, 0.3 × 2 s × (1 − 0.5) gives 0.3 s while the
				// tacklee's clip is halfway through.
				while (Time.time - startTime < timeToFade * (playbackInfo.tackleeAnimData.clipLength * (1f - playbackInfo.tacklee.Animator.CurrentStateInfo.normalizedTime)))
				{
					yield return null;
				}
			}
			
			// Animator speed is reset only on players who are not frozen. A tacklee already
			// separated keeps the Free state he was given in the loop above.
			if (!playbackInfo.tackler.Animator.IsFrozen)
			{
				playbackInfo.tacklerAnimator.speed = 1f;
			}
			
			playbackInfo.tackler.TackleLogic.TackleAnimator.enabled = false;
			playbackInfo.tackler.State = Player.PlayerState.Free;

			if (!playbackInfo.separated)
			{
				if (!playbackInfo.tacklee.Animator.IsFrozen)
				{
					playbackInfo.tackleeAnimator.speed = 1f;
				}
				
				playbackInfo.tacklee.TackleLogic.TackleAnimator.enabled = false;
				playbackInfo.tacklee.State = Player.PlayerState.Free;
			}

			// player here is the tackler. done is set last, so BeTackled only proceeds once both
			// players have left the Tackle state.
			player.ListenForShouldReleaseBall = false;

			playbackInfo.done = true;
		}
					
		/// <summary>
		/// The tackler plays its struggle clip while pinned to the given transform until
		/// endRetargetTime or until continueSteering fails. Example: a 2 s clip at speed 1 with
		/// endRetargetTime 0.6 gives a 1.2 s window, and running it in full returns about (2 − 1.2)
		/// / 2 = 0.4 as the remaining fraction. A cut-short window returns 0.1 instead.
		/// </summary>
		private IEnumerator AttachTackleTarget (TackleAnimationData animData, Animator animator, Transform attachTo, 
		                                        float speed, TacklePlaybackInfo playbackInfo, System.Func<bool> continueSteering,
		                                        float crossFadeLength = 0.1f)
		{
			crossFadeLength = crossFadeLength < 0f ? 0f : crossFadeLength;
			
			animator.CrossFade("Tackle."+animData.clip.name, crossFadeLength);
			animator.speed = speed;
			
			float endU = animData.endRetargetTime;
			float totalLength = animData.clipLength / speed;
			float waitTimeInSeconds = totalLength * endU;
			
			AnimatorEx animatorXAttached = TackleAnimator;
			
			animatorXAttached.StartAttached(attachTo);
			
			var startTime = Time.time;
			while (Time.time - startTime < waitTimeInSeconds && continueSteering())
			{
				yield return null;
			}
			
			animatorXAttached.CancelAttached();
			
			if (Time.time - startTime < waitTimeInSeconds)
			{
				yield return 0.1f;
			}
			else
			{
				yield return ((totalLength - (Time.time - startTime)) / totalLength);
			}
		}
		
		/// <summary>
		/// The tacklee plays its struggle clip and steers it each frame from the dominant player's
		/// push until the window ends or continueSteering fails. It returns a fade fraction by the
		/// same rule as AttachTackleTarget. It stops with no value if either player reference is
		/// cleared.
		/// </summary>
		private IEnumerator SteerTackleTarget (TackleAnimationData animData, Animator animator, float speed, TacklePlaybackInfo playbackInfo, System.Func<bool> continueSteering, float crossFadeLength = 0.1f)
		{
			crossFadeLength = crossFadeLength < 0f ? 0f : crossFadeLength;
			
			animator.CrossFade("Tackle." + animData.clip.name, crossFadeLength);
			animator.speed = speed;
			
			float endU = animData.endRetargetTime;
			float totalLength = animData.clipLength / speed;
			float waitTimeInSeconds = totalLength * endU;
			
			AnimatorEx animatorX = TackleAnimator;
			
			animatorX.StartSteering();
			
			var startTime = Time.time;
			var lastTime = 0f;
			
			while (Time.time - startTime < waitTimeInSeconds && continueSteering())
			{
				if (playbackInfo.tacklee == null || playbackInfo.tackler == null)
				{
					// Something wants to force exit.
					yield break;
				}
				
				// The escape roll fires once each time elapsed time crosses a multiple of
				// struggleEscapeTestFrequency, because the remainder then drops below last frame's
				// value. With a frequency of 0.5, a step from 0.48 s to 0.51 s moves t from 0.48
				// to 0.01 and triggers one roll. Zeroing struggleTimeRemaining also ends the
				// tackler's attach condition.
				if (!playbackInfo.tacklerDominatedStruggle)
				{
					float t = (Time.time - startTime) % TackleTunables.GetInstance().struggleEscapeTestFrequency;
					if (t < lastTime && Random.value < playbackInfo.breakChance)
					{
						playbackInfo.struggleTimeRemaining = 0f;
						playbackInfo.escaped = true;
					}
					lastTime = t;
				}
				
				Vector3 moveTacklee = GetStruggleVector(playbackInfo.tacklee, false);
				Vector3 moveTackler = GetStruggleVector(playbackInfo.tackler, true);
				
				Vector3 struggleForward;
				Vector3 tackleForward;
				
				if (playbackInfo.tacklerDominatedStruggle)
				{
					struggleForward = moveTackler;
					tackleForward = playbackInfo.tackler.Forward;
				}
				else
				{
					struggleForward = moveTacklee;
					tackleForward = playbackInfo.tacklee.Forward;
				}
				
				// The turn is the signed angle from the forward direction to the push, wrapped to
				// ±π and divided by π/2. A 45° push gives 0.5; 120° clamps to 1.
				float dotWithDirection = Vector3.Dot(tackleForward, struggleForward);
				
				// Compute a turn amount
				float turnAngle = Util.NormalizeAngleRadiansPiMinusPi(Util.GetAngleOfVector(struggleForward) - Util.GetAngleOfVector(tackleForward));
				float turnRate = Mathf.Clamp(turnAngle / (Mathf.PI/2f), -1f, 1f);
				
				// Compute a momentum multiplier
				float movementMultiplier = 1f;
				float rumbleAmount = 0f;
				if (Mathf.Cos(TackleTunables.GetInstance().counterAngle1) > dotWithDirection)
				{
					movementMultiplier = 1f - (playbackInfo.tacklerDominatedStruggle ? 
					                           TackleTunables.GetInstance().counterMomentum1DropTacklerDominant :
					                           TackleTunables.GetInstance().counterMomentum1DropTackleeDominant);
					
					rumbleAmount = 1f;
				}
				else if (Mathf.Cos(TackleTunables.GetInstance().counterAngle2) > dotWithDirection)
				{
					movementMultiplier = 1f - (playbackInfo.tacklerDominatedStruggle ? 
					                           TackleTunables.GetInstance().counterMomentum2DropTacklerDominant :
					                           TackleTunables.GetInstance().counterMomentum2DropTackleeDominant);
					
					rumbleAmount = dotWithDirection * 0.7f;
				}
				else if (Mathf.Cos(TackleTunables.GetInstance().counterAngle3) > dotWithDirection)
				{
					movementMultiplier = 1f - (playbackInfo.tacklerDominatedStruggle ? 
					                           TackleTunables.GetInstance().counterMomentum3DropTacklerDominant : 
					                           TackleTunables.GetInstance().counterMomentum3DropTackleeDominant);
					
					rumbleAmount = dotWithDirection * 0.7f;
				}
				
				if (playbackInfo.tacklee.IsHuman)
				{
					playbackInfo.tacklee.Team.TeamControllerManager.GetControllerFromPlayer(playbackInfo.tacklee).VibrationManager.Vibrate(VibrationManager.VibrationType.Tackle,
						rumbleAmount,
						rumbleAmount);
				}
				if (playbackInfo.tackler.IsHuman)
				{
					playbackInfo.tackler.Team.TeamControllerManager.GetControllerFromPlayer(playbackInfo.tackler).VibrationManager.Vibrate(VibrationManager.VibrationType.Tackle,
						rumbleAmount,
						rumbleAmount);
				}
				
				// The turn rate is scaled by deltaTime and the tunable multiplier, so the amount
				// turned per second does not depend on frame rate.
				animatorX.UpdateSteering(movementMultiplier,
				                         turnRate * Time.deltaTime * TackleTunables.GetInstance().struggleTurnMultiplier);
				
				yield return null;
			}
			
			animatorX.CancelSteering();
			
			if (Time.time - startTime < waitTimeInSeconds)
			{
				yield return 0.1f;
			}
			else
			{
				yield return ((totalLength - (Time.time - startTime)) / totalLength);
			}
		}
		
		/// <summary>
		/// Plays a clip from startU and, when continueMatchTargetTest is not null, matches the root
		/// so that the clip's contact point at endRetargetTime lands on playbackInfo.contactPoint.
		/// It returns the fraction of the stretched clip still left when matching ends;
		/// PlaybackTackle uses this as its fade time.
		/// </summary>
		private IEnumerator MatchTackleTarget ( TackleAnimationData animData
		                                       , Animator animator
		                                       , float speed
		                                       , TacklePlaybackInfo playbackInfo
		                                       , System.Func<bool> continueMatchTargetTest
		                                       , System.Func<Vector3> targetMoveVector
		                                       , bool crossFade = false
		                                       , float crossFadeLength = 0.1f
		                                       , float startU = 0)
		{
			// stretch converts clip seconds into real seconds. At speed 2 it is 0.5, so a 0.1
			// cross-fade becomes 0.05; a negative length becomes 0. The Play branch calls
			// Update(0) so the new state is applied before timing starts.
			float stretch = 1 / speed;
			crossFadeLength = crossFadeLength < 0f ? 0f : crossFadeLength*stretch;
			
			if (crossFade)
			{
				animator.CrossFade("Tackle."+animData.clip.name, crossFadeLength);
				animator.speed = speed;
			}
			else
			{
				animator.Play("Tackle."+animData.clip.name);
				animator.Update(0f);
				animator.speed = speed;
			}
			
			float endU = animData.endRetargetTime;
			// Example: a 2 s clip at speed 1 with startU 0.25 and endU 0.6 gives a totalLength of
			// 1.5 s and a matching window of 0.7 s.
			float totalLength = animData.clipLength * (1f-startU) * stretch;
			float waitTimeInSeconds = animData.clipLength  * (endU-startU) * stretch;
			
			var startTime = Time.time;
			
			// The root target is the contact point minus the clip's rotated root-to-contact offset
			// at endU, flattened to y = 0. The tacklee keeps its own orientation at contact. Any
			// other animator is turned further by the tacklee clip's directionOfContact so that it
			// faces into the hit.
			Vector3 rootAtContact = animData.rootPositionCurve.Evaluate(endU);
			Vector3 totalRootOffsetAtContact =  animData.pointOfContactAtEnd - rootAtContact;
			
			Quaternion tackleeRotation = playbackInfo.tackleeAnimator.transform.rotation * playbackInfo.tackleeAnimData.rootOrientationCurve.Evaluate(endU);
			
			Quaternion rootOrientationAtContact = animator == playbackInfo.tackleeAnimator ? tackleeRotation : tackleeRotation*Quaternion.LookRotation(playbackInfo.tackleeAnimData.directionOfContact,Vector3.up);
			
			bool useMatchTarget = continueMatchTargetTest != null;
			
			if (useMatchTarget)
			{
				tackleAnimator.MatchRootTarget(
					waitTimeInSeconds,
					(playbackInfo.contactPoint -
					 rootOrientationAtContact * totalRootOffsetAtContact)
					.ReplaceY(0),
					rootOrientationAtContact,
					animData.rootPositionCurve,
					animData.rootOrientationCurve,
					startU,
					endU);
			}
			
			var oldTarget = playbackInfo.contactPoint;
			Vector3 struggleVector = Vector3.zero;
			
			while (Time.time - startTime < waitTimeInSeconds && (!useMatchTarget || continueMatchTargetTest()))
			{
				// targetMoveVector can shift the contact point every frame, but every call here
				// passes null, so the point stays where PlaybackTackle set it. The match target is
				// sent again only when the point changes.
				if (useMatchTarget && targetMoveVector != null)
				{
					struggleVector = targetMoveVector();
					playbackInfo.contactPoint = GetNewTarget(playbackInfo.contactPoint, struggleVector);
				}
				
				if (useMatchTarget && oldTarget != playbackInfo.contactPoint)
				{
					tackleAnimator.UpdateMatchTarget(
						(playbackInfo.contactPoint -
						 rootOrientationAtContact * totalRootOffsetAtContact).ReplaceY(0),
						rootOrientationAtContact);
					oldTarget = playbackInfo.contactPoint;
				}
				
				yield return null;
			}
			
			if (useMatchTarget)
			{
				tackleAnimator.CancelMatchTarget(false);
			}
			
			yield return ((totalLength - (Time.time - startTime)) / totalLength);
		}
		
		/// <summary>
		/// Struggle continues while the dominant player pushes along the world-space direction of
		/// the tacklee contact clip's velocity. A dot below struggleEndDotProduct, or a push
		/// shorter than 0.5, zeroes the remaining time, and once zeroed it stays ended. Otherwise a
		/// remaining time of 1 with a steady push lasts about one second of frames. A missing
		/// dominant player ends the struggle.
		/// </summary>
		private bool ContinueStruggle(TacklePlaybackInfo info)
		{
			float dot = 1f;
			Vector3 moveVector = Vector3.zero;
			if (info.tacklerDominatedStruggle)
			{
				if (info.tackler == null)
				{
					return false;
				}
				moveVector = GetStruggleVector(info.tackler, true);
				dot = Vector3.Dot(moveVector,
				                  info.tackleeAnimator.transform.TransformDirection(info.tackleeAnimData.velocity.normalized));
			}
			else
			{
				if (info.tacklee == null)
				{
					return false;
				}
				moveVector = GetStruggleVector(info.tacklee, false);
				dot = Vector3.Dot(moveVector,
				                  info.tackleeAnimator.transform.TransformDirection(info.tackleeAnimData.velocity.normalized));
			}
			
			
			if (dot < TackleTunables.GetInstance().struggleEndDotProduct || moveVector.sqrMagnitude < 0.5f * 0.5f)
			{
				info.struggleTimeRemaining = 0f;
			}
			info.struggleTimeRemaining -= Time.deltaTime;
			return info.struggleTimeRemaining > 0;
		}

		/// <summary>
		/// The contact target is moved by the struggle vector as a plain sum, with no scaling by
		/// time.
		/// </summary>
		private Vector3 GetNewTarget(Vector3 targetContact, Vector3 struggleVector)
		{
			return (targetContact + struggleVector);
		}

		/// <summary>
		/// Humans push along their normalised steer vector. AI players push straight along their
		/// team's target direction, except that a tacklee within struggleNearSidelineDistance of
		/// the ±31.82 bound turns 45° back inward. For example, x = 30 with a distance of 3 gives
		/// (−0.707, 0, 0.707 × direction).
		/// </summary>
		private Vector3 GetStruggleVector(Player player, bool isTackler)
		{
			if (player == null)
			{
				return Vector3.zero;
			}
			if (player.IsHuman)
			{
				return player.TackleLogic.TackleSteerVector.normalized;
			}
			else
			{
				// Check x position, to allow guy to turn out of sidline.
				float x = player.Position.x;
				if (!isTackler && Mathf.Abs(x) > 31.82f - TackleTunables.GetInstance().struggleNearSidelineDistance)
				{
					return new Vector3(
						-Mathf.Sin(Mathf.PI * 0.25f) * Mathf.Sign(x),
						0,
						Mathf.Cos(Mathf.PI * 0.25f) * player.Team.TargetDirection);
				}
				else
				{
					return new Vector3(0, 0, player.Team.TargetDirection);
				}
			}
		}

		/// <summary>
		/// Both timers use Time.time, not frame counts, and change their flag exactly once after
		/// the delay.
		/// </summary>
		public IEnumerator EndHandoffInSeconds(float totalTime, TacklePlaybackInfo playbackInfo)
		{
			var startTime = Time.time;

			while (Time.time - startTime < totalTime)
			{
				yield return null;
			}

			playbackInfo.canHandoff = false;
		}
		
		public IEnumerator AllowRuckInSeconds(float totalTime, TacklePlaybackInfo playbackInfo)
		{
			var startTime = Time.time;
			
			while (Time.time - startTime < totalTime)
			{
				yield return null;
			}
			
			playbackInfo.WasStartRuckTagHit = true;
		}
		
		/// <summary>
		/// An offload is allowed only while this player is being tackled and the handoff window is
		/// still open.
		/// </summary>
		public bool CanOffloadPass()
		{
			if (IsBeingTackled && CurrentTacklePlaybackInfo != null)
			{
				return CurrentTacklePlaybackInfo.canHandoff;
			}
			
			return false;
		}
		
		public bool CouldHaveOffloadPassed()
		{
			if (IsBeingTackled && CurrentTacklePlaybackInfo != null)
			{
				return CurrentTacklePlaybackInfo.HadHandoffTag;
			}
			
			return false;
		}
		
		/// <summary>
		/// A player who is not being tackled, or who has no playback info, never blocks a ruck. A
		/// ruck tag lets a ruck start once it has been hit. Failing that, a handoff tag lets it
		/// start once the window has closed. With neither tag the ruck is held back until the
		/// tackle state clears.
		/// </summary>
		public bool CanRuckStart()
		{
			if (!IsBeingTackled || CurrentTacklePlaybackInfo == null) return true;	
			
			if (CurrentTacklePlaybackInfo.HadStartRuckTag)
			{
				return CurrentTacklePlaybackInfo.WasStartRuckTagHit;
			}
			else if (CurrentTacklePlaybackInfo.HadHandoffTag)
			{
				return !CurrentTacklePlaybackInfo.canHandoff;
			}
			return false;
		}
		
		public bool HadRuckTag()
		{
			if (IsBeingTackled && CurrentTacklePlaybackInfo != null)
			{
				return CurrentTacklePlaybackInfo.HadStartRuckTag;
			}
			return false;
		}
		
		/// <summary>
		/// Returns the earliest sampled time at which the predicted gap is smallest while still
		/// below the blended minimum distance, or Infinity if no sample qualifies or either player
		/// is null. vectorOpposition maps the move-vector component from −1..1 to 0..1: 0 selects
		/// the HeadOn values and 1 the Chase values. The strict comparison keeps the earliest of
		/// equal gaps.
		/// </summary>
		public float TimeUntilTackleIntercept(Player player, Player target)
		{
			if (target == null || player == null)
			{
				return Mathf.Infinity;
			}
			
			float pSpeed = player.MovementLogic.AnimatorTotalSpeed;
			float tSpeed = target.MovementLogic.AnimatorTotalSpeed;
			
			float vectorOpposition = 0.5f * (Util.VectorComponent(player.MovementLogic.MoveVector, target.MovementLogic.MoveVector) + 1f);
			
			float tSpeedModifier = (Mathf.Abs(pSpeed) - TackleInterceptSpeedSlow) / (TackleInterceptSpeedFast - TackleInterceptSpeedSlow);
			tSpeedModifier = Mathf.Clamp01(tSpeedModifier);
			
			float minDistSlow = Mathf.Lerp(TackleMinDistanceSlowHeadOn, TackleMinDistanceSlowChase, vectorOpposition);
			float minDistFast = Mathf.Lerp(TackleMinDistanceFastHeadOn, TackleMinDistanceFastChase, vectorOpposition);
			
			float maxTimeSlow = Mathf.Lerp(TackleMaxInterceptTimeSlowHeadOn, TackleMaxInterceptTimeSlowChase, vectorOpposition);
			float maxTimeFast = Mathf.Lerp(TackleMaxInterceptTimeFastHeadOn, TackleMaxInterceptTimeFastChase, vectorOpposition);
			
			float minDist = Mathf.Lerp(minDistSlow, minDistFast, tSpeedModifier);
			float maxTime = Mathf.Lerp(maxTimeSlow, maxTimeFast, tSpeedModifier);
			
			float minDistSqr = minDist * minDist;
			
			float minSqrMag = Mathf.Infinity;
			float minTime = Mathf.Infinity;
			
			for (float t = 0; t < maxTime; t += TackleInterceptTimeStep)
			{
				float inter = (player.MovementLogic.PredictPositionWithFixedSpeed(t, pSpeed) - target.MovementLogic.PredictPositionWithFixedSpeed(t, tSpeed)).sqrMagnitude;
				if ((inter < minDistSqr) && (inter < minSqrMag))
				{
					minSqrMag = inter;
					minTime = t;
				}
			}
			
			return minTime;
		}

		
		/// <summary>
		/// Plays a dive tackle for this tackler. The dive clip is picked by comparing the tackler's
		/// forward speed with each clip's z velocity and starts from its leave-ground keyframe. The
		/// ball carrier counts as hit only if his predicted position at contact falls inside the
		/// forward and sideways dive limits. A hit sets up the tacklee as MakeTackle does and
		/// root-matches both players; a miss plays out the clip with a Disengage trigger.
		/// </summary>
		public IEnumerator PlaybackDiveTackle(TacklePlaybackInfo playbackInfo, float speed)
		{
			CurrentTacklePlaybackInfo = playbackInfo;
			
			TackleAnimationData diveAnim = tackleDB.FindAnimation(
				TackleAnimationData.RoleType.Defense,
				TackleAnimationData.ClipType.Dive,
				null,
				(anim) => true,
				(anim) => -Mathf.Abs(player.MovementLogic.ForwardSpeed - anim.velocity.z));
			
			playbackInfo.tacklerAnimData = diveAnim;
			
			float diveTackleLeaveGroundU = diveAnim.GetKeyframe(TackleAnimationData.KeyFrameType.DiveLeftGround);
			float diveTackleContactU = diveAnim.GetKeyframe(TackleAnimationData.KeyFrameType.EndRetarget);
			
			playbackInfo.tacklerAnimator.Play("Tackle."+diveAnim.clip.name, 0, diveTackleLeaveGroundU);
			playbackInfo.tacklerAnimator.speed = speed;
			
			float timeToWaitBeforeMatch = (diveTackleLeaveGroundU) * diveAnim.clipLength;
			float timeUntilContact = (diveTackleContactU-diveTackleLeaveGroundU) * diveAnim.clipLength;
			
			Vector3 predicted = Vector3.zero;
			
			if (player.Ball.IsHeld)
			{
				predicted = player.Ball.HoldingPlayer.MovementLogic.PredictPosition(timeToWaitBeforeMatch+timeUntilContact);
			}
			
			// startTime is moved back by the time skipped when the clip started at the
			// leave-ground frame. The miss branch's wait for diveAnim.clipLength therefore ends
			// when the clip itself would end.
			var startTime = Time.time - timeToWaitBeforeMatch; // to make this wait use normally.
			while (Time.time - startTime < timeToWaitBeforeMatch)
			{
				if (player.Ball.IsHeld)
				{
					Vector3 diffVector = predicted - playbackInfo.tackler.Position;
					Vector3 diff = diffVector.normalized;
					
					float angle = Vector3.Angle(playbackInfo.tackler.Forward, diff);
					
					if (angle < TackleTunables.GetInstance().diveTackleCorrectionAngleDegrees)
					{
						playbackInfo.tackler.transform.rotation = 
							Quaternion.Slerp(playbackInfo.tackler.transform.rotation,
							                 Quaternion.LookRotation(diff,Vector3.up),
							                 Time.deltaTime*TackleTunables.GetInstance().diveTackleCorrectionSpeed);
					}
				}
				
				yield return null;
			}
			
			// The tackler's contact position is the root movement between the leave-ground and
			// contact keyframes, taken from the tackler's current transform into world space.
			Vector3 predictedTacklerPosition = playbackInfo.tackler.transform.TransformPoint(diveAnim.rootPositionCurve.Evaluate(diveTackleContactU) - diveAnim.rootPositionCurve.Evaluate(diveTackleLeaveGroundU));

			Player closest = null;
			
			if (player.Ball.IsHeld)
			{
				var ballCarrier = player.Ball.HoldingPlayer;
				
				Vector3 predictedPosition = ballCarrier.MovementLogic.PredictPosition(timeUntilContact);
				
				Vector3 diff = predictedPosition - predictedTacklerPosition;
				
				float fwdDist = Mathf.Abs(Vector3.Dot(playbackInfo.tackler.Forward, diff));
				
				float sidewaysDist = Mathf.Abs(Vector3.Dot(playbackInfo.tackler.transform.right, diff));
				
				// determinted if in range to dive
				if (fwdDist < TackleTunables.GetInstance().diveTackleForwardDistance && 
				    sidewaysDist < TackleTunables.GetInstance().diveTackleSidwaysDistance)
				{
					closest = ballCarrier;
				}
			}
			
			// A carrier already being tackled is treated as a miss. On a hit the carrier gets the
			// same pass-release check, action reset and BeTackled action as in MakeTackle. His
			// contact clip is picked by how well its directionOfContact matches the direction of
			// the incoming dive.
			if (closest != null && !closest.TackleLogic.IsBeingTackled)
			{
				closest.TackleLogic.IsBeingTackled = true;

				// Could have a pass on to this guy, and then a dive tackle incoming.
				if (closest.HasBall && (
					closest.Animator.IsInMaskedPassingState() ||
					closest.Animator.IsTransitioningToMaskedPassingState() ||
					closest.PassCatchLogic.HasPassBeenTriggered))
				{
					closest.ListenForShouldReleaseBall = true;
				}
				
				closest.ClearActions();
				closest.BehaviourLogic.EndBehaviour();
				closest.TackleLogic.CurrentTacklePlaybackInfo = playbackInfo;
				closest.SetAction(
					new PlayerAction(closest.TackleLogic.BeTackled(),
					                 new PlayerAction.ImmediateAction(plyr => plyr.TackleLogic.BeTackledFinalize())));
				closest.BehaviourLogic.WaitForActionsToFinish = true;
				
				if (player.GameStats != null && !playbackInfo.escaped)
				{
					player.GameStats.NumberOfTackles++;
				}
				
				if (!playbackInfo.escaped)
				{
					GameEventManager.Instance.FireEvent(new GameEvents.TackleStart{TacklerId = player.PlayerId, TacklerPositionId = player.Role, TackleeId = closest.PlayerId, TackleePositionId = closest.Role, Position = player.Position});
				}
				
				playbackInfo.tacklee = closest;
				playbackInfo.tackleeAnimator = closest.Animator.Animator;
				
				Vector3 directionWorld = predictedTacklerPosition - playbackInfo.tackler.transform.position;
				Vector3 transformDirection = playbackInfo.tacklee.transform.InverseTransformDirection(directionWorld).normalized;
				
				TackleAnimationData tackleeAnim = tackleDB.FindAnimation(
					TackleAnimationData.RoleType.Offense,
					TackleAnimationData.ClipType.Dive,
					diveAnim,
					(animData) => true,
					(animData) => Vector3.Dot(animData.directionOfContact, transformDirection));
				
				playbackInfo.tackleeAnimData = tackleeAnim;
				playbackInfo.tackleePhase1AnimData = tackleeAnim;
				
				playbackInfo.contactPoint = playbackInfo.tacklee.transform.TransformPoint(tackleeAnim.pointOfContactAtEnd);

				playbackInfo.tackler.State = Player.PlayerState.Tackle;
				playbackInfo.tacklee.State = Player.PlayerState.Tackle;
				playbackInfo.tackler.TackleLogic.TackleAnimator.enabled = true;
				playbackInfo.tacklee.TackleLogic.TackleAnimator.enabled = true;
				
				Coroutine<float> routine = playbackInfo.tacklee.StartCoroutine<float>(
					playbackInfo.tacklee.TackleLogic.MatchTackleTarget(
						tackleeAnim,
						playbackInfo.tackleeAnimator,
						speed,
						playbackInfo,
						() => true,
						null,
						true,
						0.1f,
						0f)) as Coroutine<float>;
				
				Vector3 rootAtContact = diveAnim.rootPositionCurve.Evaluate(diveTackleContactU);
				Vector3 totalRootOffsetAtContact = (diveAnim.pointOfContactAtEnd - rootAtContact);
				Quaternion tackleeRotation = playbackInfo.tackleeAnimator.transform.rotation * playbackInfo.tackleeAnimData.rootOrientationCurve.Evaluate(playbackInfo.tackleeAnimData.endRetargetTime);
				Quaternion rootOrientationAtContact = tackleeRotation*Quaternion.LookRotation(playbackInfo.tackleeAnimData.directionOfContact,Vector3.up);
				
				// The tackler's root is matched only across the airborne part of the clip, from
				// the leave-ground to the contact keyframe, so it lands where the tacklee's
				// contact point will be.
				playbackInfo.tackler.TackleLogic.TackleAnimator.MatchRootTarget(
					timeUntilContact,
					(playbackInfo.contactPoint -
					 rootOrientationAtContact * totalRootOffsetAtContact)
					.ReplaceY(0),
					rootOrientationAtContact,
					diveAnim.rootPositionCurve,
					diveAnim.rootOrientationCurve,
					diveTackleLeaveGroundU,
					diveTackleContactU);
				
				while (!routine.Complete)
				{
					yield return null;
				}
				
				// After the tacklee's contact routine ends, the code waits as many seconds of
				// Time.time as the routine's returned value, then frees both players and sets done
				// so BeTackled can finish.
				float extraTime = routine.Value;
				startTime = Time.time;
				while (Time.time - startTime < extraTime)
				{
					yield return null;
				}
				
				playbackInfo.tackler.State = Player.PlayerState.Free;
				playbackInfo.tacklee.State = Player.PlayerState.Free;
				playbackInfo.tackler.TackleLogic.TackleAnimator.enabled = false;
				playbackInfo.tacklee.TackleLogic.TackleAnimator.enabled = false;
				playbackInfo.done = true;
			}
			else
			{
				// missed
				
				player.Animator.SetFloat(PlayerAnimator.Speed, 0f);
				player.Animator.SetTrigger(PlayerAnimator.Disengage);
				
				while (Time.time - startTime < diveAnim.clipLength)
				{
					yield return null;
				}
			}
		}
		
		/// <summary>
		/// Aims an AI dive 0.1 s ahead of the carrier. A carrier at speed 6 moving along (0, 0, 1)
		/// is led by 0.6 units. Facing, target facing and move vector are all snapped toward that
		/// point before DiveTackle runs.
		/// </summary>
		public IEnumerator AIDiveTackle()
		{
			if (!player.Ball.IsHeld)
			{
				yield break;
			}
			
			var ballcarrier = player.Ball.HoldingPlayer;
			Vector3 carrierMoveVector = ballcarrier.MovementLogic.MoveVector;
			float speed = ballcarrier.MovementLogic.ForwardSpeed;
			float diveTime = 0.1f;
			Vector3 ballcarrierPosition = ballcarrier.Position + (carrierMoveVector * speed * diveTime);
			
			float direction = Util.GetAngleToPoint(player.Position, ballcarrierPosition);
			player.MovementLogic.FacingDirectionRadians = direction;
			player.MovementLogic.TargetFacingDirectionRadians = direction;
			player.MovementLogic.ShortTermTargetFacingDirectionRadians = direction;
			player.MovementLogic.MoveVector = (ballcarrierPosition - player.Position).normalized;
			player.MovementLogic.Target = ballcarrierPosition;
			player.MovementLogic.StopAtTarget = false;
			
			yield return DiveTackle();
		}
		
		/// <summary>
		/// Builds a playback info with only the tackler fields set and lets PlaybackDiveTackle fill
		/// in the tacklee. The ruck join afterwards follows the same rule as in MakeTackle.
		/// FinalizeLieDown runs in every case, including when the player was already lying down and
		/// no dive happened.
		/// </summary>
		public IEnumerator DiveTackle()
		{
			if (!player.IsLyingDown)
			{
				player.Animator.SetBool(PlayerAnimator.CanGetUp, false);
				player.BehaviourLogic.WaitForActionsToFinish = true;
				player.TackleLogic.IsTackling = true;
				
				TacklePlaybackInfo playbackInfo = new TacklePlaybackInfo();
				playbackInfo.tackler = player;
				playbackInfo.tacklerAnimator = player.Animator.Animator;
				
				yield return PlaybackDiveTackle(playbackInfo, 1f);
				
				// If the ball has landed, join the ruck
				if (player.Ball.IsHeld && player.Ball.HoldingPlayer == playbackInfo.tacklee && 
				    (!playbackInfo.tacklee.IsInOwnEndZone()) &&
				    (playbackInfo == null || !playbackInfo.escaped))
				{
					while (player.Referee.State != Referee.GameState.Ruck)
					{
						yield return null;
					}
					player.RuckLogic.TacklerJoinRuck();
				}
				else
				{
					player.Animator.SetBool(PlayerAnimator.CanGetUp, true);
					
					if (player.Animator.IsFrozen)
					{
						player.Animator.Unfreeze();
					}
				}
			}
			player.FinalizeLieDown();
		}
		
		/// <summary>
		/// Each frame steers this player toward the ball carrier, or to the next bounce of a loose
		/// ball, and ends once the carrier is being tackled. A player behind the carrier (relative
		/// to the carrier's attack direction) aims half the gap ahead along the carrier's move
		/// vector, so a gap of 8 means 4 ahead. A carrier moving faster than 1 is led by 5 units
		/// when more than 10 away and by half the gap when nearer; a slower carrier is chased
		/// directly.
		/// </summary>
		public IEnumerator MoveToTackle()
		{
			while (true)
			{
				if (player.Ball.HoldingPlayer != null)
				{
					if (player.Ball.HoldingPlayer.TackleLogic.IsBeingTackled)
					{
						yield break;
					}
					if ((player.Position.z - player.Ball.HoldingPlayer.Position.z) * player.Ball.HoldingPlayer.Team.TargetDirection < 0)
					{
						float m = Extensions.MagXZ(player.Ball.HoldingPlayer.Position - player.Position) * 0.5f;
						player.MovementLogic.Target = (player.Ball.HoldingPlayer.Position + m * player.Ball.HoldingPlayer.MovementLogic.MoveVector).Flattened();
						player.MovementLogic.StopAtTarget = false;
					}
					else if (player.Ball.HoldingPlayer.MovementLogic.ForwardSpeed > 1f)
					{
						if(Extensions.MagXZSqr(player.Ball.HoldingPlayer.Position - player.Position)>100f)
						{
							Vector3 moveVector = player.Ball.HoldingPlayer.MovementLogic.MoveVector;
							
							float xTarget = player.Ball.HoldingPlayer.Position.x + 5f*moveVector.x;
							float zTarget = player.Ball.HoldingPlayer.Position.z + 5f*moveVector.z;
							player.MovementLogic.Target = new Vector3( xTarget, 0, zTarget);
							player.MovementLogic.StopAtTarget = false;
							player.MovementLogic.UsingFreeMovement = true;
						}
						else
						{
							float m = Extensions.MagXZ(player.Ball.HoldingPlayer.Position - player.Position) * 0.5f;
							player.MovementLogic.Target = (player.Ball.HoldingPlayer.Position + m * player.Ball.HoldingPlayer.MovementLogic.MoveVector).Flattened();
							player.MovementLogic.StopAtTarget = false;
							player.MovementLogic.UsingFreeMovement = true;
						}
					}
					else
					{
						player.MovementLogic.Target = new Vector3( player.Ball.HoldingPlayer.Position.x, 0, player.Ball.HoldingPlayer.Position.z );
						player.MovementLogic.StopAtTarget = false;
					}
					
					player.MovementLogic.SetFaceTarget(player.Ball.HoldingPlayer.Position);
				}
				else
				{
					player.MovementLogic.Target = player.Ball.GetNextBounce();
					player.MovementLogic.StopAtTarget = true;
					player.MovementLogic.SetFaceTarget(player.Ball.Position);
				}
				yield return null;
			}
		}
		
		/// <summary>
		/// True as soon as any opponent who is further toward this player's target goal lies within
		/// FearTackleDistance. The distance is measured in 3D, not on the XZ plane.
		/// </summary>
		public bool IsGoingToBeTackled()
		{
			for (int x = 0; x < player.Team.OtherTeam.Players.Length; ++x)
			{
				var opponent = player.Team.OtherTeam.Players[x];
				if ((opponent.Position.z*player.TargetGoalDirection) > ((player.Position).z * player.TargetGoalDirection))
				{
					float dist = (player.Position - opponent.Position).magnitude;
					if (dist < RunTunables.GetInstance().GetDifficultyTunables().FearTackleDistance)
					{
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// A dive is considered only at a held ball outside a maul or ruck, with the carrier at a
		/// flat distance in (DiveTackleMinDist, DiveTackleMaxDist]. The carrier must also not be
		/// already tackled, lying down or in a try state.
		/// </summary>
		public bool ShouldDiveTackle()
		{
			if (!player.Ball.IsHeld || player.Ball.HoldingPlayer.State == Player.PlayerState.MaulPlayer || player.Ball.HoldingPlayer.State == Player.PlayerState.RuckPlayer)
			{
				return false;
			}
			float dist = Extensions.MagXZ(player.Position - player.Ball.HoldingPlayer.Position);
			if (dist <= TackleTunables.GetInstance().DiveTackleMaxDist && dist > TackleTunables.GetInstance().DiveTackleMinDist &&
			    !player.Ball.HoldingPlayer.TackleLogic.IsBeingTackled &&
			    !player.Ball.HoldingPlayer.IsLyingDown && !player.Ball.HoldingPlayer.IsInTryState())
			{
				Player ballcarrier = player.Ball.HoldingPlayer;
				Vector3 carrierMoveVector = ballcarrier.MovementLogic.MoveVector;
				float speed = ballcarrier.MovementLogic.ForwardSpeed;
				float diveTime = 0.1f;
				// The carrier's position is predicted 0.1 s ahead, the same lead that AIDiveTackle
				// uses.
				Vector3 ballcarrierPosition = ballcarrier.Position + (carrierMoveVector * speed * diveTime);
				
				
				float myAngle = Util.GetAngleToPoint(player.Position, ballcarrierPosition);
				
				// Get the ballcarriers angle to us.
				float carrierAngle = Util.GetAngleToPoint(player.Position, ballcarrier.Position);
				
				// Get the difference
				float angleDiff = Util.NormalizeAngleRadiansPiMinusPi(myAngle - carrierAngle);
				
				// 270 degrees in radians. 
				if (Mathf.Abs(angleDiff) > (270f * Mathf.Deg2Rad))
				{
					return false;
				}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Every condition must hold, and without a held ball outside a maul or ruck all of them
		/// stay false. The carrier must be within DistanceToGoalForDesperationDive of GoalLineZ
		/// along his own attack direction and within the ball-carrier distance of this player. His
		/// facing angle must be at least the minimum, he must not already be tackled, no teammate
		/// may be diving, and the reset timer must have run out.
		/// </summary>
		public bool CanMakeDesperationDive()
		{
			var isOpponentInRange = false;
			var isOpponentNear = false;
			var isTeammateDiving  = false;
			var isOpponentFacingTackler = false;
			var isTackleTimerReady = DesperationDiveResetTimer <= 0f;
			var isBeingTackled = false;

			// Is there an opponent near our try line?
			if( player.Ball.IsHeld && player.Ball.HoldingPlayer.State != Player.PlayerState.MaulPlayer && 
				player.Ball.HoldingPlayer.State != Player.PlayerState.RuckPlayer
			) 
			{
				var ballCarrier = player.Ball.HoldingPlayer;
				var yPosition = ballCarrier.Position.z;
				var fDistanceToTryLine = TackleTunables.GetInstance().DistanceToGoalForDesperationDive;
				var fDistanceToBallCarrier = TackleTunables.GetInstance().DistanceToBallCarrierForDesperationDive;
				var minDegreesOnFacing = TackleTunables.GetInstance().MinAngleToBallCarrierFacingForDesperationDive; 

				// Is the opponent close to our try line
				isOpponentInRange = yPosition * ballCarrier.TargetGoalDirection > ( FieldConstants.GoalLineZ - fDistanceToTryLine );

				// Is the opponent near us
				isOpponentNear = Extensions.DistXZSqr(ballCarrier.Position, player.Position) <= (fDistanceToBallCarrier*fDistanceToBallCarrier);

				// Is the opponent what he is being tackled
				isBeingTackled = ballCarrier.TackleLogic.IsBeingTackled;

				// Is the opponent facing us... essentially
				var radians = Util.GetAngleBetweenVectors(ballCarrier.Forward, player.Position - ballCarrier.Position );
				var degrees = radians * Mathf.Rad2Deg;
				isOpponentFacingTackler = degrees >= minDegreesOnFacing;

				for( var i = 0; i < player.Team.Players.Length; i ++ )
				{
					// Are we on our own team
					if( player.Team.Players[i].PlayerId != player.PlayerId && player.Team.Players[i].TackleLogic.IsPerformingDesperationDive )
					{
						isTeammateDiving = true;
						break;
					}
				}
			}

			// Final check
			return isOpponentInRange && isOpponentNear && isOpponentFacingTackler && !isTeammateDiving && isTackleTimerReady && !isBeingTackled;
		}
		
		/// <summary>
		/// The reset timer restarts at once, so CanMakeDesperationDive stays false for
		/// DesperationDiveTimer seconds whatever happens next. The chance is the scaled tackling
		/// value divided by 100 times the difficulty modifier, so 40 scaled with a 0.5 modifier
		/// gives a 20% dive. A teammate already diving zeroes the timer and ends this check.
		/// </summary>
		public IEnumerator CheckForDesperationDive()
		{
			// Reset timer
			DesperationDiveResetTimer = TackleTunables.GetInstance().DesperationDiveTimer;

			// Get tackling ratio and difficulty modifier
			var difficultyModifier = TackleTunables.GetInstance().GetDifficultyTunables().ChanceForDesperationDiveTackle;
			var tacklingRating = player.Attributes.GetTackling();
			var minTackleRating = TackleTunables.GetInstance().MinTackleRatingForDesperationDive;
			var maxTackleRating = TackleTunables.GetInstance().MaxTackleRatingForDesperationDive;
			var minChance = TackleTunables.GetInstance().ChanceForDesperationDiveAtMinRating;
			var maxChance = TackleTunables.GetInstance().ChanceForDesperationDiveAtMaxRating;
			var chanceToTackle = Util.ScaleToRange(tacklingRating, minTackleRating, maxTackleRating, minChance, maxChance, true) / 100;

			// Final check
			var isTeammateDiving = false;
			for( var i = 0; i < player.Team.Players.Length; i ++ )
			{
				// Are we on our own team
				if( player.Team.Players[i].PlayerId != player.PlayerId && player.Team.Players[i].TackleLogic.IsPerformingDesperationDive )
				{
					isTeammateDiving = true;
					DesperationDiveResetTimer = 0f;
					yield break;
				}
			}

			// RNG, dive for the try!
			if (!isTeammateDiving && player.Ball.IsHeld && (UnityEngine.Random.value < (chanceToTackle * difficultyModifier)))
			{
				IsPerformingDesperationDive = true;

				yield return AIDiveTackle();
			}
		}
		
		/// <summary>
		/// Searches only PreContact offense clips whose specialCase equals the move, scored by the
		/// dot product of the given player-space direction with each clip's normalised velocity.
		/// </summary>
		public TackleAnimationData GetSpecialMoveTackleAnimationData(TackleAnimationData.SpecialCase move, Vector3 directionInPlayerSpace)
		{
			TackleAnimationData foundData = null;
			foundData = tackleDB.FindAnimation(TackleAnimationData.RoleType.Offense,
			                                   TackleAnimationData.ClipType.PreContact,
			                                   null,
			                                   (anim) => { return anim.specialCase == move; },
			                                   (anim) => Vector3.Dot(directionInPlayerSpace, anim.velocity.normalized));
			return foundData;
		}
		
		/// <summary>
		/// Applies the tackle animator's root motion and then refreshes the player's cached
		/// transform data, so other code reads the moved position in the same frame.
		/// </summary>
		public void OnAnimatorMove ()
		{
			if (TackleAnimator != null)
			{
				TackleAnimator.DoMove();
				player.UpdateCacheForTransformChanges();
			}
		}
		
		// TIMERS AND COUNTERS
		public void Update(float deltaTime)
		{
			// Timer
			if (DesperationDiveResetTimer > 0f)
			{
				DesperationDiveResetTimer	-= deltaTime;
			}
			
			// Consecutive Break Timer
			if (consecutiveBreakTimer > 0f)
			{
				consecutiveBreakTimer -= deltaTime;
				if (consecutiveBreakTimer <= 0f)
				{
					consecutiveBreakTimer = 0f;
					NumConsecutiveBreaks = 0;
				}
			}
		}
		
		/// <summary>
		/// NoChoice is −1, so the values run from SideStep = 0 to NoMove = 5.
		/// </summary>
		public enum SpecialMoveOption
		{
			NoChoice = -1,
			SideStep,
			Handoff,
			Spin,
			ShoulderCharge,
			DummyPass,
			NoMove
		}
	}
}
