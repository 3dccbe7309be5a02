/*
 * Runs one player's part in a lineout: the thrower's aimed throw, the jumpers' catch tests and
 * catch handling, the quick throw to self, and a timed slide into a maul. AILineOutThrow takes
 * distance, speed, height and delay from tunables by target and formation, then hands over to
 * LineoutThrowBall, which waits for the animator's release signal before sending the ball. Catches
 * rest on a per-frame sweep of the ball from its last to its current position, tested against each
 * hand. DoLineoutCatch gives the player the ball and, on a back throw, sets WillTriggerMaul and
 * moves pod animators toward a maul. Update must run every frame: it moves any slide begun by
 * StartSlidingForMaul and raises the referee's maul trigger once the carrier is mauling; Reset
 * clears both.
 */
using System.Collections;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{	
	////////////////////////////////////////////////////////////////////////
	// class LineoutLogic
	////////////////////////////////////////////////////////////////////////
	public class LineoutLogic
	{
		// constants
		public const int FrontLineoutPodFrontIndex = 0;
		public const int FrontLineoutPodMidIndex = 3;
		public const int FrontLineoutPodBackIndex = 2;
		public const int MidLineoutPodFrontIndex = 5;
		public const int MidLineoutPodMidIndex = 4;
		public const int MidLineoutPodBackIndex = 6;
		public const int BackLineoutIndex = 7;
		public const int MidLineoutPodFrontIndexFiveMan = 2;
		public const int MidLineoutPodMidIndexFiveMan = 3;
		public const int MidLineoutPodBackIndexFiveMan = 5;
		public const int BackLineoutIndexFiveMan = 4;
        public const int LineoutIndexTwoMan = 4;

		#region Declarations

		private Player player;
		/// <summary>
		/// Set only by DoLineoutCatch on a back-target throw, and cleared by the constructor and
		/// Reset; DoLineoutCatch uses it to choose left-hand holding and Update uses it to raise
		/// the referee's maul trigger.
		/// </summary>
		private bool willTriggerMaul = false;
		
		public LineoutLogic(Player player)
		{
			this.player = player;
			WillTriggerMaul = false;
		}

		public Player Player { get { return player; } }
		public Team Team { get { return Player.Team; } }
		/// <summary>
		/// Read only by CanDoLineoutCatch, as one of the gates a lineout catch must pass.
		/// </summary>
		public bool CanCatchLineout { get; set; }
		public bool WillTriggerMaul { get { return willTriggerMaul; } private set { willTriggerMaul = value; } }

		/// <summary>
		/// isSliding is set by StartSlidingForMaul only when the animator is in a front-pod miss or
		/// lineout-to-maul state, and cleared by Update once slideTimer reaches slideDuration, or
		/// by Reset.
		/// </summary>
		private bool isSliding = false;
		private float slideTimer = 0;
		private float slideDuration;
		
		/// <summary>
		/// Slide offsets from the player's position, scaled by the negated TargetGoalDirection so x
		/// and z flip with the attacking direction; with TargetGoalDirection 1 the jump offset
		/// moves the player by (-0.381, 0, 0.429).
		/// </summary>
		Vector3 jumpOffsetFromMaul = new Vector3(0.381f, 0f, -0.429f);
		Vector3 idleOffsetFromMaul = new Vector3(0.087f, 0f, -0.613f);

		Vector3 slideStartPosition = Vector3.zero;
		Vector3 slideTargetPosition = Vector3.zero;
		
		public void OnDestroy()
		{
			// After this, any member that reaches Player.Team, Player.Ball or player.Position
			// fails with a null reference.
			player = null;
		}

		/// <summary>
		/// Calls to Log are removed at compile time unless the DEBUGBUILD symbol is defined.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUGBUILD")]
		public void Log(string s)
		{
		}
		#endregion

		#region Lineout throw logic

		///<summary> Does the lineout throw targetting a specific lineout position. </summary>
		public IEnumerator AILineOutThrow(LineoutTeam.LineoutThrowTarget throwTarget)
		{
			LineoutTunables lineoutTunables = LineoutTunables.GetInstance();
			
			// default to middle, overriden based on target
			float distance = LineoutPositionTunables.GetInstance().ThrowingTeam[MidLineoutPodMidIndex].X;
			float ballSpeed = lineoutTunables.LineoutMiddleBallSpeed;
			float throwHeight = lineoutTunables.LineoutMiddleThrowHeight;
			float throwDelay = lineoutTunables.LineoutThrowMiddleDelay;
			
			switch (throwTarget)
			{
				// Each case also reports the chosen target to the team's LineoutTeam through its
				// Target...Throw call.
				case LineoutTeam.LineoutThrowTarget.Front:
					distance = LineoutPositionTunables.GetInstance().ThrowingTeam[FrontLineoutPodMidIndex].X;
					ballSpeed = lineoutTunables.LineoutFrontBallSpeed;
					throwHeight = lineoutTunables.LineoutFrontThrowHeight;
					throwDelay = lineoutTunables.LineoutThrowFrontDelay;
					Team.LineoutTeam.TargetFrontThrow();
					break;
				case LineoutTeam.LineoutThrowTarget.Middle:
					// The standard and two-man formations keep the middle defaults set above; only
					// the five-man formation has its own middle values.
					if(Team.LineoutTeam.Formation == LineoutTeam.LineoutFormation.FiveMan)
					{
						distance = LineoutPositionFiveManTunables.GetInstance().ThrowingTeam[MidLineoutPodMidIndexFiveMan].X;
						ballSpeed = lineoutTunables.LineoutMiddleBallSpeedFiveMan;
						throwHeight = lineoutTunables.LineoutMiddleThrowHeightFiveMan;
						throwDelay = lineoutTunables.LineoutThrowMiddleDelayFiveMan;	
					}
					Team.LineoutTeam.TargetMiddleThrow();
					break;
				case LineoutTeam.LineoutThrowTarget.Back:
					switch(this.Team.LineoutTeam.Formation)
					{
						case LineoutTeam.LineoutFormation.FiveMan:
						{
							distance = LineoutPositionFiveManTunables.GetInstance().ThrowingTeam[BackLineoutIndexFiveMan].X;
							ballSpeed = lineoutTunables.LineoutBackBallSpeedFiveMan;
							throwHeight = lineoutTunables.LineoutBackThrowHeightFiveMan;
							throwDelay = lineoutTunables.LineoutThrowBackDelayFiveMan;		
							break;
						}
						case LineoutTeam.LineoutFormation.TwoMan:
						{
							// Uses the entry at MaxIndex - 1 of the two-man table; with MaxIndex 5
							// that is entry 4.
							distance = LineoutPositionTwoManTunables.GetInstance().ThrowingTeam[LineoutPositionTwoManTunables.GetInstance().MaxIndex-1].X;
							ballSpeed = lineoutTunables.LineoutBallSpeedTwoMan;
							throwHeight = lineoutTunables.LineoutThrowHeightTwoMan;
							throwDelay = lineoutTunables.LineoutThrowDelayTwoMan;		
							break;
						}
						default:
						{
							distance = LineoutPositionTunables.GetInstance().ThrowingTeam[BackLineoutIndex].X;
							ballSpeed = lineoutTunables.LineoutBackBallSpeed;
							throwHeight = lineoutTunables.LineoutBackThrowHeight;
							throwDelay = lineoutTunables.LineoutThrowBackDelay;
							break;
						}
					}
					Team.LineoutTeam.TargetBackThrow();
					break;	
			}
			
			// Face towards jumper
			float desiredFacing = Player.Ball.Position.x > 0 ? -1 : 1;

			// Facing is written to both the target and the current value, so the thrower snaps
			// round at once instead of turning over several frames; with the ball at x = 20,
			// desiredFacing is -1 and the thrower faces -x, toward x = 0.
			Player.MovementLogic.TargetFacingDirectionRadians = Util.GetAngleOfVector(new Vector3(desiredFacing, 0, 0));
			Player.MovementLogic.FacingDirectionRadians = Player.MovementLogic.TargetFacingDirectionRadians;
			Team.LineoutTeam.ForceBackPodPosition = false;
			Team.OtherTeam.LineoutTeam.ForceBackPodPosition = false;
			// Jumpers are prepared with the throw delay only for an AI thrower or when a single
			// user is connected; a human thrower with more users connected skips this call.
			if(!Player.IsHuman || Team.TeamControllerManager.UsersConnected == 1)
			{
				Team.LineoutTeam.PrepareForJump( throwDelay );
			}

			// Moves the target distance toward x = 0 from the ball's x and keeps the ball's z;
			// with the ball at x = 35 and distance 8 the target x is 27, and at x = -35 it is -27.
			Vector3 balltarget = new Vector3(Player.Ball.Position.x - (distance * Mathf.Sign(Player.Ball.Position.x)), 
				throwHeight, 
				Player.Ball.Position.z);
				
			// LineoutThrowBall does the release and flight; this coroutine only chooses its target
			// and speed.
			yield return new TailCall(Player.LineoutLogic.LineoutThrowBall(balltarget, ballSpeed));
			}
			
		/// <summary>
		/// Sweeps the ball from last frame to this frame as a capsule of radius 0.25 and tests it
		/// against a sphere of radius BallMinCatchRadius at each hand. The direction test then
		/// passes only once the ball is at or past its closest approach to the hands' midpoint:
		/// along one axis with the hands at 0, last -0.2 and current 0.1 give a negative dot and
		/// pass, last 0.1 and current 0.3 pass because the ball is moving away, and last 0.3 and
		/// current 0.1 fail because it is still closing. A passing sweep must also meet the
		/// animator, CanCatchLineout, AllowCatch and opponents-not-secured gates.
		/// </summary>
		public bool CanDoLineoutCatch()
		{
			Vector3 lastPos = Player.Ball.LastFramePosition;
			Vector3 currentPos = Player.Ball.Position;
			Vector3 rightHandPos = Player.RightHand.position;
			Vector3 leftHandPos = Player.LeftHand.position;

			bool isGonnaCatch = Player.PassCatchLogic.DoesCapsuleIntersectSphere(lastPos, currentPos, 0.25f, 
											rightHandPos, Tunables.GetInstance().BallMinCatchRadius);
			isGonnaCatch |= Player.PassCatchLogic.DoesCapsuleIntersectSphere(lastPos, currentPos, 0.25f, 
											leftHandPos, Tunables.GetInstance().BallMinCatchRadius);

			if(isGonnaCatch)
			{
				Vector3 hands = (rightHandPos + leftHandPos) * 0.5f;
				Vector3 forward = currentPos - hands;
				Vector3 backward = lastPos - hands;

				if(Vector3.Dot(forward, backward) < 0f || backward.sqrMagnitude < forward.sqrMagnitude)
				{
					if (Player.Animator.IsInLineoutCatchState() && CanCatchLineout && Team.LineoutTeam.AllowCatch()
						&& !Team.OtherTeam.LineoutTeam.LineoutSecured)
					{
						return true;
					}
				}
			}

			return false;
		}
		
		/// <summary>
		/// Same sweep and closest-approach test as CanDoLineoutCatch, without the animator, team or
		/// secured gates.
		/// </summary>
		public bool CanCatchLineoutPassOrTap()
		{
			Vector3 lastPos = Player.Ball.LastFramePosition;
			Vector3 currentPos = Player.Ball.Position;
			Vector3 rightHandPos = Player.RightHand.position;
			Vector3 leftHandPos = Player.LeftHand.position;

			bool isGonnaCatch = Player.PassCatchLogic.DoesCapsuleIntersectSphere(lastPos, currentPos, 0.25f, 
											rightHandPos, Tunables.GetInstance().BallMinCatchRadius);
			isGonnaCatch |= Player.PassCatchLogic.DoesCapsuleIntersectSphere(lastPos, currentPos, 0.25f, 
											leftHandPos, Tunables.GetInstance().BallMinCatchRadius);

			if(isGonnaCatch)
			{
				Vector3 hands = (rightHandPos + leftHandPos) * 0.5f;
				Vector3 forward = currentPos - hands;
				Vector3 backward = lastPos - hands;

				if(Vector3.Dot(forward, backward) < 0f || backward.sqrMagnitude < forward.sqrMagnitude)
				{
					return true;
				}
			}

			return false;
		}

		public void DoLineoutCatch()
		{
			// Does nothing if the ball is already held, so a second call in the same catch has no
			// effect.
			if (Player.Ball.IsHeld)
				return;
				
			if(Team.LineoutTeam.ThrowTarget == LineoutTeam.LineoutThrowTarget.Back)
			{
				WillTriggerMaul = true;
				Player.Animator.SetTrigger(PlayerAnimator.LineoutCaught);
			}

			// The event is built from Ball.PassedBy, which LineoutThrowBall sets to the thrower,
			// before HoldBall runs, and is fired only after the catch is recorded; IsSteal is true
			// when the thrower is on the other team.
			GameEvents.LineoutCatch lineoutCatch = null;
			if (Player.Ball.PassedBy != null)
			{
				lineoutCatch = new GameEvents.LineoutCatch
				{
					PasserPlayerId = Player.Ball.PassedBy.PlayerId,
					ReceiverPlayerId = Player.PlayerId,
					IsSteal = Player.Ball.PassedBy.Team != Team
				};
			}

			Player.State = Player.PlayerState.Free;
			
			if (WillTriggerMaul)
			{
				// Left hand is used when the player's x has the same sign as TargetDirection; with
				// TargetDirection 1, x = 10 takes the left hand and x = -10 takes HoldBall. Any
				// TargetDirection other than 1 or -1 also takes HoldBall.
				if ((Team.TargetDirection == 1 && Player.Position.x > 0) || (Team.TargetDirection == -1 && Player.Position.x < 0))
				{
					Player.HoldBallInLeftHand(false);
				} else
				{
					Player.HoldBall(false);
				}
			}
			else
			{
				Player.HoldBall(false);
			}
			
			// CanDoLineoutCatch checks the other team's LineoutSecured, so from here the opposing
			// jumpers fail that gate.
			Team.LineoutTeam.LineoutSecured = true;

			if (Player.CurrentRole == PlayerRole.ScrumHalf)
			{
				// Overrides the Free state set above and stores the catch point for the scrum-half
				// logic.
				Player.State = Player.PlayerState.PostLineoutScrumHalf;
				Player.ScrumHalfLogic.ScrumHalfLineoutCatchPosition = Player.Position;
			}
			
			if (lineoutCatch != null)
				GameEventManager.Instance.FireEvent(lineoutCatch);

			if (Team.LineoutTeam.ThrowTarget == LineoutTeam.LineoutThrowTarget.Back)
			{
				// On a back throw the catcher and the front pod's front and back slots enter the
				// lineout-to-maul path; the opposing front pod's three slots follow only if that
				// pod is idling, catching or already heading to a maul.
				Player.Animator.SetBool(PlayerAnimator.LineoutToMaul, true);
					
				Team.LineoutTeam.GetPlayerAtFormationIndex(FrontLineoutPodFrontIndex).Animator.SetTrigger(PlayerAnimator.LineoutCaught);
				Team.LineoutTeam.GetPlayerAtFormationIndex(FrontLineoutPodBackIndex).Animator.SetTrigger(PlayerAnimator.LineoutCaught);
				
				Team.LineoutTeam.GetPlayerAtFormationIndex(FrontLineoutPodFrontIndex).Animator.SetBool(PlayerAnimator.LineoutToMaul, true);
				Team.LineoutTeam.GetPlayerAtFormationIndex(FrontLineoutPodBackIndex).Animator.SetBool(PlayerAnimator.LineoutToMaul, true);
				if(Team.OtherTeam.LineoutTeam.FrontPodIdling() || Team.OtherTeam.LineoutTeam.FrontPodCatching() || Team.OtherTeam.LineoutTeam.FrontPodToMaul())
				{
					Team.OtherTeam.LineoutTeam.GetPlayerAtFormationIndex(FrontLineoutPodFrontIndex).Animator.SetBool(PlayerAnimator.LineoutToMaul, true);	
					Team.OtherTeam.LineoutTeam.GetPlayerAtFormationIndex(FrontLineoutPodMidIndex).Animator.SetBool(PlayerAnimator.LineoutToMaul, true);	
					Team.OtherTeam.LineoutTeam.GetPlayerAtFormationIndex(FrontLineoutPodBackIndex).Animator.SetBool(PlayerAnimator.LineoutToMaul, true);						
				}
			}

			if (Player.CurrentRole == PlayerRole.ScrumHalf)
			{
				Team.Passline.SetHeadPlayer(Player);
			}
		}

		public IEnumerator DoLineoutScrumHalfCatch()
		{
			// Times the catch from the pass's intended arrival. catchTime counts down by
			// DeltaTime, and the masked catch animation starts once the remaining time is within
			// one frame of its length, so the animation ends as the ball arrives. With a 0.6 s
			// animation, 0.02 s frames and catchTime 1.0, it starts when catchTime reaches 0.62 or
			// less.
			Vector3 catchPos = Player.Ball.PassInfo.IntendedCatchPos;
			float catchTime = Player.Ball.PassInfo.IntendedCatchTime;
			int catchDirection = 1;	// in team direction

			// Choose a type of catch
			CatchInfo catchChoice = Player.PassCatchLogic.CatchAnimationDatabase.ChooseCatch(catchPos.y, Player.ActualAverageSpeed);
			float catchAnimLength = catchChoice.Time;
			bool startedAnimation = false;

			while(!startedAnimation && !Player.Ball.IsHeld)
			{
				if(catchTime <= catchAnimLength + Player.DeltaTime)
				{
					Player.Animator.SetInteger(PlayerAnimator.CatchChoice, catchChoice.ChoiceIndex);
					Player.Animator.SetInteger(PlayerAnimator.CatchDirection, catchDirection);
					// Layer 2 weight is raised to 1 so the catch plays as a masked layer over the
					// current movement.
					Player.Animator.SetLayerWeight(2, 1.0f);
					Player.Animator.SetTrigger(PlayerAnimator.MaskCatch);
					startedAnimation = true;
				}

				catchTime -= Player.DeltaTime;
				yield return null;
			}
				
			// Continue checking for catch
			while(!Player.Ball.IsHeld && Player.Ball.PassInfo != null)
			{
				if(Player.PassCatchLogic.CanCatchBall(false))
				{
					DoLineoutCatch();
					yield break;
				}

				catchTime -= Player.DeltaTime;
				yield return null;
			}
		}
		
		public void LineOutMoveToPosition()
		{
			// Only snaps facing toward x = 0, by the same rule as AILineOutThrow, but through the
			// Player's own facing properties rather than MovementLogic.
			float desiredFacing = Player.Ball.Position.x > 0 ? -1 : 1;
			Player.TargetFacingDirectionRadians = Util.GetAngleOfVector(new Vector3(desiredFacing, 0, 0));
			Player.FacingDirectionRadians = Player.TargetFacingDirectionRadians;
		}

		public IEnumerator LineoutThrowBall(Vector3 target, float ballSpeed)
		{
			// If animator was frozen unfreeze it
			if (Player.Animator.PlaybackSpeed.EqualsFloat(0.0f))
				Player.Animator.Unfreeze();

			// Hard cut animation to idle frame if needed. Sometimes the Animator gets stuck on this 
			// previous state otherwise this can happen
			if (!Player.Animator.IsInAnimState(PlayerAnimator.LineoutHookerIdleState))
				Player.Animator.Play(PlayerAnimator.LineoutHookerIdleState);

			// Mark the start of the lineout throw
			Lineout.GetInstance().StartThrow();
			// Cleared before the trigger is set, so a true value left from an earlier release
			// cannot end the wait loop below at once.
			Player.ShouldReleaseBall = false;

			Player.Animator.SetTrigger(PlayerAnimator.LineoutThrow);

			// Wait for throw signal to be triggered in Animator StateMachine
			while (!Player.ShouldReleaseBall)
			{
				// The animator is unfrozen on each waiting frame as well, because the release
				// signal comes only from its state machine and a frozen animator would never send
				// it.
				if (Player.Animator.PlaybackSpeed.EqualsFloat(0.0f))
					Player.Animator.Unfreeze();

				yield return null;
			}

			Player.ReleaseBall();

			GameEventManager.Instance.FireEvent(new GameEvents.BallInPlay());

			// Target gets passed in world space and is relative to the field
			Player.Ball.SendToTarget(target, ballSpeed, Player.Ball.rigidbody.angularVelocity, Vector3.zero, true);
			// DoLineoutCatch reads this to fill the catch event's passer and its steal flag.
			Player.Ball.PassedBy = Player;

			// The coroutine ends only when the player can move again, so callers waiting on it
			// also wait out the throw animation.
			while(!Player.CanMove)
				yield return null;
		}
				
		public IEnumerator QuickLineoutToSelf()
		{
			// Same release handshake as LineoutThrowBall, waited out through WaitForBool instead
			// of a manual loop.
			Player.ShouldReleaseBall = false;
			Lineout.GetInstance().StartThrow();

			Player.Animator.SetTrigger(PlayerAnimator.LineoutSelf);
			yield return Player.WaitForBool(() => Player.ShouldReleaseBall);
				
			Player.ReleaseBall();

			// Pick-ups stay blocked for the whole self-throw and are allowed again only after the
			// catch loop below ends; ShouldReleaseBall is cleared again for the next release.
			Player.PreventPickUps = true;
			Player.ShouldReleaseBall = false;

			float allowCatchTimer = 0f;

			// Find the emote to target
			var lineoutTags = AnimationTagging.AnimationTagCollection.instance.GetTagList(PlayerAnimator.Lineout);
			if (lineoutTags != null)
			{
				// Collects the tags of the no-pick-up self pass state. tags[1] is the later stamp, the
				// grab, so tags[1] minus tags[0] gives seconds.
				var tags = new AnimationTagging.IAnimationTag[2];
				// index counts the matching tags in the order the collection holds them.
				int index = 0;
				for (int i = 0; i < lineoutTags.Count; ++i)
				{
					if (lineoutTags[i].StateHash == PlayerAnimator.LineoutSelfPassNoPickUp)
					{
						tags[index] = lineoutTags[i];
						++index;
					}
				}

				if (tags != null)
				{
					// Work out rotation based on where player is facing
					float tagAngle = Vector3.Angle(Vector3.forward, Player.Forward) *
						Mathf.Sign(Player.Forward.x);
					// Vector3.Angle is unsigned, so the sign of Forward.x turns it into a yaw;
					// facing +x gives 90 degrees and facing -x gives -90.
					Quaternion tagRotation = Quaternion.Euler(new Vector3(0f, tagAngle, 0.0f));

					// Work out grab point
					Vector3 grabOffset = tagRotation * (tags[1].Transform.position + (tags[1].rootPosition - tags[0].rootPosition));
					Vector3 grabPoint = new Vector3(Player.Position.x, 0, Player.Position.z) + grabOffset;

					// Calculate flat speed to reach grab point. Time to contact will always be greater than 0

					// The stamps will always be in ascending order
					var timeToContact = tags[1].Length * tags[1].NormalizedTimeStamp - tags[0].Length * tags[0].NormalizedTimeStamp;

					// Speed covers only the flat XZ distance; 3 m over 1.0 s gives 3 m/s.
					var throwSpeed = Vector3.Distance(new Vector3(grabPoint.x, 0, grabPoint.z), 
										new Vector3(Player.Ball.Position.x, 0, Player.Ball.Position.z)) / timeToContact;
					Player.Ball.SendToTarget(grabPoint, throwSpeed, Player.Ball.rigidbody.angularVelocity, 
							Vector3.zero, true);
						
					// The ball should be in base layer to be catchable.
					// When the ball is sent to target the variable length normalized time stamps are
					// in the animation layer. Therefore half way between will be the time when its in the
					// base layer and catchable.
					allowCatchTimer = timeToContact / 2f;
				}
			}

			// Ball will be catchable
			while (allowCatchTimer > 0.0f)
			{
				// When there are no lineout tags, allowCatchTimer stays 0 so this loop is skipped,
				// and the ball is released with no SendToTarget call.
				allowCatchTimer -= Player.DeltaTime;
				yield return null;
			}

			// Tries a catch every frame while the self-lineout animation lasts; the loop ends when
			// the ball is held or the state ends, whichever comes first.
			while(Player.Animator.IsInSelfQuickLineoutState() && !Player.Ball.IsHeld)
			{
				if (Player.PassCatchLogic.CanCatchBall(false))
				{
					Player.HoldBall(false);
				}
				
				yield return null;
			}

			Player.PreventPickUps = false;
		}

		public void StartSlidingForMaul(float slideDuration)
		{
			// Timer, start point and duration are reset even when neither animator state matches;
			// then no target is chosen and isSliding keeps its earlier value.
			slideTimer = 0;
            slideStartPosition = player.Position;
			this.slideDuration = slideDuration;

			if(player.Animator.IsInLineoutFrontPodCatchMissState())
			{
				slideTargetPosition = player.Position + jumpOffsetFromMaul * -player.TargetGoalDirection;
				isSliding = true;
			}
			else if(player.Animator.IsInLineoutToMaulState())
			{
				slideTargetPosition = player.Position + idleOffsetFromMaul * -player.TargetGoalDirection;
				isSliding = true;
			}
		}

		public void Update(float deltaTime)
		{
			if(isSliding)
			{
				slideTimer += deltaTime;

				// The fraction is clamped, so the last step lands exactly on the target; with a
				// 0.5 s slide, 0.25 s in puts the player halfway. A zero duration gives an
				// infinite ratio, clamped to 1, so the player jumps to the target on the first
				// frame.
				float slideLerp = Mathf.Clamp(slideTimer / slideDuration, 0, 1);
				player.Position = Vector3.Lerp(slideStartPosition, slideTargetPosition, slideLerp);
				
				isSliding = slideTimer < slideDuration; 
			}
			
			// Sets the referee flag on every frame while all three conditions hold;
			// MaulLogic.JoinMaulNonTackle clears it, and WillTriggerMaul stays true until Reset.
			if(player.HasBall && player.Animator.IsInMaulingState() && WillTriggerMaul)
				player.Referee.TriggerMaul = true;
		}

		public void Reset()
		{
			// Leaves slideTimer and CanCatchLineout unchanged.
			WillTriggerMaul = false;
			isSliding = false;
		}
		#endregion
	}
}
