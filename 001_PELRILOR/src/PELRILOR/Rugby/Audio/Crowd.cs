using UnityEngine;
using System.Collections.Generic;

using PELRILOR.Rugby.Gameplay;

using PELRILOR.SystemEvents;

namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// This class blends the low, medium and high crowd beds from one intensity from 0 to 100. The
	/// intensity is built from a floor, six modifiers and decaying spikes, and match events play
	/// one-shot reactions.
	/// </summary>
	public class Crowd : MonoBehaviour
	{

		#region ----------------------------- CONSTANTS -----------------------------
		
		/// <summary>
		/// This is the volume step per frame for each bed.
		/// </summary>
		private const float CROWD_VOLUME_RATE = 0.2F;
		private const float CROWD_FLOOR_VARIATION = 4.0F;
		private const float CROWD_INTENSITY_MAX = 100.0F;
		/// <summary>
		/// This is the upper limit of the set piece modifier [4].
		/// </summary>
		private const float CROWD_MOD_SET_PIECE_MAX = 30.0F;
		/// <summary>
		/// These thresholds pick the large, medium or small reaction sound.
		/// </summary>
		private const float CROWD_THRESHOLD_HIGH = 60.0F;
		private const float CROWD_THRESHOLD_MED = 35.0F;
		
		private const float CROWD_PITCH_LOW = 0.95F;
		private const float CROWD_PITCH_MAX = 1.05F;
		/// <summary>
		/// These are pitch steps per frame. The rise is three times faster than the fall.
		/// </summary>
		private const float CROWD_PITCH_UP_SPEED = 0.0015F;
		private const float CROWD_PITCH_DOWN_SPEED = 0.0005F;
		/// <summary>
		/// This scale is applied to boosts and spikes that favour the non-focus team in a
		/// non-neutral game.
		/// </summary>
		private const float NON_FOCUS_TEAM_MOD = 0.5F;
		
		#endregion
		
		#region ----------------------------- MEMBERS -----------------------------
		
		private AudioPlayer audioPlayer;
		
		// if the last hit was from someone's boot, and the ball is off the ground.
		private bool isFirstBounceFromKick;
		
		private float crowdIntensity;
		
		private float crowdIntensityTarget;
		private float crowdIntensityLast;
		private float crowdTargetSpeed;
		
		private float crowdPitch;
		private float crowdPitchLast;
		
		private List<CrowdSpike> activeCrowdSpikes;
		private float crowdSpikeTotal;
		
		// crowdModifiers contains the following:
		// [0] = TryHungerMod
		// [1] = BallPositionMod (distribution relative to the ball in the field)
		// [2] = PossessionMod (ramp up for current team possession)
		// [3] = PostGameMod (applied once the game is over)
		// [4] = SetPieceMod (ramps up while a scrum, ruck or maul is undecided)
		// [5] = TimeRemainingMod (rises as the half goes on, scaled by the score differential)
		private CrowdBedModifier[] crowdModifiers;
		/// <summary>
		/// The floor is set from the match type in OnGameReadyToStart.
		/// </summary>
		private float crowdIntensityFloor;
		private float crowdIntensityFloorSine;
		private float crowdIntensityFloorTotal;
		
		/// <summary>
		/// When true, the target intensity is not recomputed.
		/// </summary>
		private bool CrowdIntensityOverride;
		private bool AllowCrowdUpdate;
		
		// For the crowd intensity curves, the X axis is an actionable event in the game, and the Y axis
		// is the value we use to influence the crowd.
		
		// The value range for these crowd modifier curves are: 0 - 100
		
		[SerializeField] private AnimationCurve crowdCurveGoalKick;	// X = score differential (pos/neg), Y = crowd intensity
		[SerializeField] private AnimationCurve crowdCurveBallPosition;	// X = ball Z, Y = crowd intensity
		[SerializeField] private AnimationCurve crowdCurveTimeRemaining; // X  = Percent time remaining, Y = crowd intensity
		[SerializeField] private AnimationCurve crowdCurveScoreDiff; // X = score differential, Y = multiplier on the time remaining intensity
		[SerializeField] private AnimationCurve crowdCurvePostGame; // X = Difference in score from the focus team.  Y = crowd intensity
		
		[SerializeField] private AnimationCurve crowdIntensityRise; // X = crowd intensity delta (normalized to 0f - 1f), Y = crowd speed to reach the target
		[SerializeField] private AnimationCurve crowdIntensityFalloff; // X = crowd intensity delta (normalized to 0f - 1f), Y = crowd speed to reach the target
		[SerializeField] private AnimationCurve crowdSpikeFalloff; // X = normalized time remaining for the spike, Y = multiplier on the spike's original value
		
		[SerializeField] private AnimationCurve lowCrowdBedVol; // X = crowd intensity (normalized), Y = low bed volume
		[SerializeField] private AnimationCurve medCrowdBedVol; // X = crowd intensity (normalized), Y = med bed volume
		[SerializeField] private AnimationCurve highCrowdBedVol; // X = crowd intensity (normalized), Y = high bed volume
		
		[SerializeField] private float crowdModBreakawayStep;
		[SerializeField] private float crowdModPossessionStep;
		[SerializeField] private float crowdModSetPieceUndecidedStep;
		[SerializeField] private float crowdModSetPieceDecidedStep;
		
		private Team lastTeamPossession;
		private bool lastBreakawayState;
		
		private float lowVolTarget;
		private float medVolTarget;
		private float highVolTarget;
		
		private PoolableReference<AudioObject> lowBedReference;
		private PoolableReference<AudioObject> medBedReference;
		private PoolableReference<AudioObject> highBedReference;
		
		private AudioObject lowBedObject;
		private AudioObject medBedObject;
		private AudioObject highBedObject;
		
		#endregion
		
		#region ----------------------------- PROPERTIES -----------------------------

		private Referee referee
		{
			get{return RugbyGame.GetInstance().Referee;}
		}
		
		#endregion
		
		#region ----------------------------- UNITY METHODS -----------------------------

		private void Awake()
		{
			// When audio is disabled, nothing is allocated and no handlers are registered.
			if(!AudioController.Instance.DisableAudio)
			{
				lowBedReference = new PoolableReference<AudioObject>();
	            medBedReference = new PoolableReference<AudioObject>();
	            highBedReference = new PoolableReference<AudioObject>();
				
				this.activeCrowdSpikes = new List<CrowdSpike>();
				this.crowdModifiers = new CrowdBedModifier[6];
				
				for(int i=0; i < 6; ++i)
				{
					this.crowdModifiers[i] = new CrowdBedModifier();
				}
				
				// Pitch starts at the low end, so the first rise sweeps up from 0.95.
				this.crowdPitchLast = CROWD_PITCH_LOW;
					
				this.audioPlayer = FindObjectOfType(typeof(AudioPlayer)) as AudioPlayer;
				RegisterEventHandlers();
			}
		}
		
		private void OnDestroy()
		{
			ReleaseEventHandlers();
			
			audioPlayer = null;
			lastTeamPossession = null;
			
			if(lowBedReference != null)
			{
				lowBedReference.Reset();
				medBedReference.Reset();
				highBedReference.Reset();
			}

            lowBedObject = null;
            medBedObject = null;
            highBedObject = null;

            lowBedReference = null;
            medBedReference = null;
            highBedReference = null;
			
			if(this.activeCrowdSpikes != null)
			{
				this.activeCrowdSpikes.Clear();
			}
			
			this.activeCrowdSpikes = null;
			this.crowdModifiers = null;
		}

		private void Update()
		{
			if(this.AllowCrowdUpdate)
			{
				// Contains the logic necessary to interpret the game and update the crowd bed with the best intensity.
				this.UpdateCrowdBedIntensity();

				// This is where we are applying the spikes and controlling the rate of those changes.
				this.SetCrowdIntensity();
				
				// set all the crowd volume targets
				this.UpdateCrowdBedVolumes();

				// update the last state
				this.lastTeamPossession = referee.PossessionTeam;
				// These are recorded after the update, so on the next frame lastTeamPossession
				// holds the previous frame's team. The turnover and breakaway checks compare
				// against it and fire only on the frame the state changes.
				this.lastBreakawayState = AudioHelpers.Instance.IsOnABreakAway;
			}
		}
		
		private void UpdateCrowdBedIntensity()
		{
			// While paused, the override freezes the target set in OnPauseChange, and only the
			// smoothing below keeps running.
			if(CrowdIntensityOverride == false)
			{
				// Boost excitement when a team has the ball, and is not stopped by a referee.
				// If the team has lost the ball, the crowdModifierPossession will fall back to (0.0F)
				if(referee.Ball.IsHeld && referee.State == Referee.GameState.OpenPlay)
				{
					// if the team is on a breakaway, detect it, and provide the BreakawayState
					// that will maximize the excitement of the focus team's crowd.
					if(AudioHelpers.Instance.IsOnABreakAway)
					{
						// The cheer plays only on the frame a breakaway starts, not on every frame
						// of it.
						if(lastBreakawayState == false)
						{
							audioPlayer.PlaySnd(new AudioEvent(GetCrowdCheerEvent(), transform) {	Category = AudioCategories.CrowdReactions	});
						}
						
						// The possession boost grows per second while the ball is held in open
						// play. A breakaway uses its own step, and a non-focus team gets half.
						crowdModifiers[2].Value += crowdModBreakawayStep * Time.deltaTime * focusTeamCrowdMod(referee.PossessionTeam);
					}
					else
					{
						crowdModifiers[2].Value += crowdModPossessionStep * Time.deltaTime * focusTeamCrowdMod(referee.PossessionTeam);
					}
				}
				else
				{
					crowdModifiers[2].ResetModifier();
				}
				
				// crowd has excitement when the team is traveling closer to goal line.
				if(referee.State == Referee.GameState.OpenPlay || referee.State == Referee.GameState.Ruck || referee.State == Referee.GameState.Scrum || referee.State == Referee.GameState.Maul)
				{
					// When the player is coming close to the end zone, turn up excitement.
					// The excitement meter fades out when the backline clears either end zone.
					crowdModifiers[1].Value = AudioHelpers.Instance.ApplyCurve(crowdCurveBallPosition, referee.PossessionTeam.TargetDirection * referee.Ball.Position.z) * focusTeamCrowdMod(referee.PossessionTeam);
				}
				else
				{
					// Fade out on non-play.
					crowdModifiers[1].ResetModifier();
				}	
				
				// clear the possession boost when possession changes.
				if(lastTeamPossession != referee.PossessionTeam)
				{
					// This runs after this frame's possession increment, so the increment is
					// discarded on the frame possession changes.
					crowdModifiers[2].ClearModifier();
				}
				
				// if a kick is about ready to go, crowd excitement ramps up for both teams individually!
				if(referee.State == Referee.GameState.Conversion ||referee.State == Referee.GameState.PenaltyKickForGoal)
				{
					// When the post is kicking a drop goal or a penalty for goal... boost up the crowd based on who is lined up.
					crowdModifiers[2].Value = AudioHelpers.Instance.ApplyCurve(crowdCurveGoalKick, referee.ScoreDifferential);
				}
				else
				{
					crowdModifiers[0].ResetModifier();
				}
				
				// ramp up the crowd excitement between scrums / rucks or mauls
				switch(referee.State)
				{
					case Referee.GameState.Scrum:
						if(Scrum.GetInstance().State == Scrum.ScrumState.Pushing && Scrum.GetInstance().AllowScrumEnd == false)
						{
							this.crowdModifiers[4].Value += this.crowdModSetPieceUndecidedStep * Time.deltaTime;
						}
						else
						{
							this.crowdModifiers[4].Value -= this.crowdModSetPieceDecidedStep * Time.deltaTime;
						}
						
						// Comparing with last frame's possession makes the turnover reaction fire
						// once, when the winner takes the ball.
						if(Scrum.GetInstance().ClearWinningTeam != null && lastTeamPossession != referee.PossessionTeam)
						{
							this.OnSetPieceTurnover(referee.PossessionTeam);
						}
						break;
					
					case Referee.GameState.Ruck:
						if(Ruck.GetInstance().RuckDecided == false)
						{
							this.crowdModifiers[4].Value += this.crowdModSetPieceUndecidedStep * Time.deltaTime;
						}
						else
						{
							this.crowdModifiers[4].Value -= this.crowdModSetPieceDecidedStep * Time.deltaTime;
						}
						
						if(Ruck.GetInstance().RuckDecided && lastTeamPossession != referee.PossessionTeam)
						{
							this.OnSetPieceTurnover(referee.PossessionTeam);
						}
						break;
					
					case Referee.GameState.Maul:
						// Crowd is getting excited as the maul is happening...
						this.crowdModifiers[4].Value += this.crowdModSetPieceUndecidedStep * Time.deltaTime;
						break;
						
					default:
						this.crowdModifiers[4].ResetModifier();
						break;
				}
				
				// clamp it to a fixed range so it doesn't build forever...
				this.crowdModifiers[4].Value = Mathf.Clamp(this.crowdModifiers[4].Value, 0.0F, CROWD_MOD_SET_PIECE_MAX);		
				
				
				
				// crowd excitement ramps up toward the end of the game depending on the score
				// it is a pretty steep ramp
				// (at the end of the game; frenzied mode for closer games and higher base excitement
				//  between scrums; fever pitch.)
				if(AudioHelpers.Instance.IsGameOver(referee.State))
				{
					// Apply a different curve if the game is over.
					this.crowdModifiers[3].Value = AudioHelpers.Instance.ApplyCurve(this.crowdCurvePostGame, AudioHelpers.Instance.FocusTeamScoreDiff());
				}
				else
				{
					// Crowd excitement rises over time (early on, hardly any, later on, considerable amounts)
					
                    int halfLength = (referee.MatchClock.matchState == MatchClock.MatchState.FirstHalf) ? 2400 : 4800;

					this.crowdModifiers[5].Value = AudioHelpers.Instance.ApplyCurve(this.crowdCurveTimeRemaining, AudioHelpers.Instance.GameTime, true, halfLength);
					
					// Crowd excitement is also affected by the score differential. (less boost, the farther the pace.)
					this.crowdModifiers[5].Value *= AudioHelpers.Instance.ApplyCurve(this.crowdCurveScoreDiff, referee.ScoreDifferential);

				}
				
				// We apply a sine wave after the crowd floor before calculating spikes / modifiers.
				this.crowdIntensityFloorSine = Mathf.Sin(Time.time / 2.0F) * CROWD_FLOOR_VARIATION;
				
				// The floor total is the base floor plus the sine plus all six modifiers.
				this.crowdIntensityFloorTotal = this.crowdIntensityFloor + this.crowdIntensityFloorSine;
				// combine all of the floor modifiers to get the base crowd sound intensity.
				for(int i = 0; i < this.crowdModifiers.Length; ++i)
				{
					this.crowdIntensityFloorTotal += this.crowdModifiers[i].Value;
				}
				
				#region ----------------------------- TRACK SPIKES -----------------------------
				
				// calculate the combined spike total
				this.crowdSpikeTotal = 0.0F;
				
				// Sort any spikes in the list
				if(this.activeCrowdSpikes.Count > 0)
				{
					// Sort the active crowd spikes by excitement (could take quite a while!)
					this.activeCrowdSpikes.Sort(
					delegate(CrowdSpike p1, CrowdSpike p2)
					{
						return p2.CurrentValue.CompareTo(p1.CurrentValue);
					});
					
					// Calculate the crowd cheer "delta", and adjust the falloff for the spike.
					for(int i = 0; i < this.activeCrowdSpikes.Count; i++)
					{
						// Each spike takes its CurrentValue as a fraction of the headroom left
						// above the floor and the spikes already counted. With a floor total of 40
						// and spikes of 0.5 and 0.2, the first adds 0.5 * (100 - 40) = 30 and the
						// second adds 0.2 * (100 - 70) = 6, for 36 in all. If the floor total is
						// above 100, the headroom is negative and a spike lowers the sum.
						this.crowdSpikeTotal += ((CROWD_INTENSITY_MAX - (this.crowdIntensityFloorTotal + this.crowdSpikeTotal)) * this.activeCrowdSpikes[i].CurrentValue);
						
						// The falloff is applied after the contribution above, so a new spike
						// counts at its full starting value on its first frame. Its value then
						// follows OriginalValue times the falloff curve over its remaining time.
						this.activeCrowdSpikes[i].CurrentValue = 
							this.activeCrowdSpikes[i].OriginalValue * 
							AudioHelpers.Instance.ApplyCurve(this.crowdSpikeFalloff, this.activeCrowdSpikes[i].RemainingNormalized());
					}
					
					// Clean up old spikes
					for(int i = this.activeCrowdSpikes.Count - 1; i >= 0; --i)
					{
						if(this.activeCrowdSpikes[i].HasExpired())
						{
							this.activeCrowdSpikes.RemoveAt(i);
						}
					}
				}
				#endregion ----------------------------- END TRACK SPIKES -----------------------------
				
				// Clamp the crowd intensity between min and max.
				this.crowdIntensityTarget = Mathf.Clamp(this.crowdIntensityFloorTotal + this.crowdSpikeTotal, this.crowdIntensityFloor + this.crowdIntensityFloorSine, CROWD_INTENSITY_MAX);
			}
		}
		
		///
		/// Controls the speed the value changes.
		///
		private void SetCrowdIntensity()
		{
			// The delta is in intensity units from 0 to 100. It selects the speed from the rise or
			// falloff curve, so a large gap can use a different speed than a small one.
			float intensityDelta = Mathf.Abs(this.crowdIntensityLast - this.crowdIntensityTarget);
			
			float pitchTarget = 0.0F;
			float pitchStep = 0.0F;
			
			// calculate the changes between the last intensity, and the current one.
			if(referee.State == Referee.GameState.OpenPlay || referee.State == Referee.GameState.Scrum || referee.State == Referee.GameState.Ruck || referee.State == Referee.GameState.Maul)
			{
				// During play, use the smoothing curve to fall or rise (computed by the target delta).
				if(this.crowdIntensityTarget <= this.crowdIntensityLast)
				{
					// We're headed over to our new falloffset value.
					this.crowdTargetSpeed = AudioHelpers.Instance.ApplyCurve(this.crowdIntensityFalloff, intensityDelta);
					pitchTarget = CROWD_PITCH_LOW;
					pitchStep = CROWD_PITCH_DOWN_SPEED;
				}
				else
				{
					// We're headed up the target intensity.
					this.crowdTargetSpeed = AudioHelpers.Instance.ApplyCurve(this.crowdIntensityRise, intensityDelta);
					pitchTarget = CROWD_PITCH_MAX;
					pitchStep = CROWD_PITCH_UP_SPEED;
				}
			}
			else
			{
				// In all other game states, use the falloff curve.
				this.crowdTargetSpeed = AudioHelpers.Instance.ApplyCurve(this.crowdIntensityFalloff, intensityDelta);
				pitchTarget = CROWD_PITCH_LOW;
				pitchStep = CROWD_PITCH_DOWN_SPEED;
			}
			
			// move towards the target, by "speed" amount.
			this.crowdIntensity = Mathf.MoveTowards(crowdIntensityLast, crowdIntensityTarget, crowdTargetSpeed);
			// Pitch moves 0.0015 per frame going up and 0.0005 going down. The full 0.95 to 1.05
			// sweep takes about 67 frames up and 200 frames down.
			this.crowdPitch = Mathf.MoveTowards(this.crowdPitchLast, pitchTarget, pitchStep);
			
			// set the last intensity.
			this.crowdIntensityLast = this.crowdIntensity;
			
			// Update the audio helpers with current excitement level;
			AudioHelpers.Instance.CrowdExcitementLevel = this.crowdIntensity;
			
			this.crowdPitchLast = crowdPitch;
		}
		

		
		private void UpdateCrowdBedVolumes()
		{
			// calculate the low, med, and high volumes based on the current crowd intensity
			this.lowVolTarget = AudioHelpers.Instance.ApplyCurve(this.lowCrowdBedVol, this.crowdIntensity, true, CROWD_INTENSITY_MAX);
			this.medVolTarget = AudioHelpers.Instance.ApplyCurve(this.medCrowdBedVol, this.crowdIntensity, true, CROWD_INTENSITY_MAX);
			this.highVolTarget = AudioHelpers.Instance.ApplyCurve(this.highCrowdBedVol, this.crowdIntensity, true, CROWD_INTENSITY_MAX);
			
			// Gradually adjust the volume; This is really easy to alter in the inspector.
			if(this.lowBedObject != null)
			{
				// Each bed moves by at most 0.2 volume per frame, so a change from 0 to 1 takes
				// five frames.
				this.lowBedObject.volumeItem = Mathf.MoveTowards(this.lowBedObject.volumeItem, lowVolTarget, CROWD_VOLUME_RATE);
			}
			
			if(this.medBedObject != null)
			{
				this.medBedObject.volumeItem = Mathf.MoveTowards(this.medBedObject.volumeItem, medVolTarget, CROWD_VOLUME_RATE);
				// Only the medium and high beds follow crowdPitch. The low bed keeps its own
				// pitch.
				this.medBedObject.pitch = this.crowdPitch;
			}
			
			if(this.highBedObject != null)
			{
				this.highBedObject.volumeItem = Mathf.MoveTowards(this.highBedObject.volumeItem, highVolTarget, CROWD_VOLUME_RATE);
				this.highBedObject.pitch = this.crowdPitch;
			}


		}
		
		#endregion
		
		#region ----------------------------- EVENT HANDLING -----------------------------
		
		public void RegisterEventHandlers()
		{
			GameEventManager.Instance.AddEventListener<GameEvents.AdvantageBegin>(OnAdvantageBegin);
			GameEventManager.Instance.AddEventListener<GameEvents.BallHeld>(OnBallHeld);
			GameEventManager.Instance.AddEventListener<GameEvents.BallBounce>(OnBallBounce);
			GameEventManager.Instance.AddEventListener<GameEvents.BallHitPost>(OnBallHitPost);
			GameEventManager.Instance.AddEventListener<GameEvents.BallHitCrossbar>(OnBallHitCrossbar);
			GameEventManager.Instance.AddEventListener<GameEvents.BallKicked>(OnBallKicked);
			GameEventManager.Instance.AddEventListener<GameEvents.ConversionStateChange>(OnKickConversion);
			GameEventManager.Instance.AddEventListener<GameEvents.ScoreDropGoal>(OnScoreDropGoal);
			GameEventManager.Instance.AddEventListener<GameEvents.Interception>(OnInterceptionEvent);
			GameEventManager.Instance.AddEventListener<GameEvents.LineoutCatch>(OnLineoutCatchEvent);
			GameEventManager.Instance.AddEventListener<GameEvents.GamePauseChange>(OnPauseChange);
			GameEventManager.Instance.AddEventListener<GameEvents.GameReadyToStart>(OnGameReadyToStart);
			GameEventManager.Instance.AddEventListener<GameEvents.GameStateChange>(OnGameStateChangeEvent);
			GameEventManager.Instance.AddEventListener<GameEvents.MarkCaught>(OnMarkCaught);
			GameEventManager.Instance.AddEventListener<GameEvents.RefereeStoppage>(OnRefStoppage);
			GameEventManager.Instance.AddEventListener<GameEvents.ScoreTry>(OnScoreTry);
			GameEventManager.Instance.AddEventListener<GameEvents.TackleStart>(OnTackle);
			GameEventManager.Instance.AddEventListener<GameEvents.TackleBroken>(OnTackleBroken);
			
			GameEventManager.Instance.AddEventListener<GameEvents.PregameCameraChange>(OnPregameCameraChange);
			GameEventManager.Instance.AddEventListener<GameEvents.PresentationFinished>(OnPresentationFinished);
			GameEventManager.Instance.AddEventListener<GameEvents.Halftime>(OnHalfTime);
			GameEventManager.Instance.AddEventListener<GameEvents.Fulltime>(OnFulltime);
			GameEventManager.Instance.AddEventListener<GameEvents.ExtraTime>(OnExtraTime);
			GameEventManager.Instance.AddEventListener<GameEvents.SuddenDeath>(OnSuddenDeath);
			
			GameEventManager.Instance.AddEventListener<SystemUIEvent>(OnSystemUIEvent);
			
		}
		
		public void ReleaseEventHandlers()
		{
			if(GameEventManager.Exists())
			{
				GameEventManager.Instance.RemoveEventListener<GameEvents.AdvantageBegin>(OnAdvantageBegin);
				GameEventManager.Instance.RemoveEventListener<GameEvents.BallHeld>(OnBallHeld);
				GameEventManager.Instance.RemoveEventListener<GameEvents.BallBounce>(OnBallBounce);
				GameEventManager.Instance.RemoveEventListener<GameEvents.BallHitPost>(OnBallHitPost);
				GameEventManager.Instance.RemoveEventListener<GameEvents.BallHitCrossbar>(OnBallHitCrossbar);
				GameEventManager.Instance.RemoveEventListener<GameEvents.BallKicked>(OnBallKicked);
				GameEventManager.Instance.RemoveEventListener<GameEvents.ConversionStateChange>(OnKickConversion);
				GameEventManager.Instance.RemoveEventListener<GameEvents.ScoreDropGoal>(OnScoreDropGoal);
				GameEventManager.Instance.RemoveEventListener<GameEvents.Interception>(OnInterceptionEvent);
				GameEventManager.Instance.RemoveEventListener<GameEvents.LineoutCatch>(OnLineoutCatchEvent);
				GameEventManager.Instance.RemoveEventListener<GameEvents.GamePauseChange>(OnPauseChange);
				GameEventManager.Instance.RemoveEventListener<GameEvents.GameReadyToStart>(OnGameReadyToStart);
				GameEventManager.Instance.RemoveEventListener<GameEvents.GameStateChange>(OnGameStateChangeEvent);
				GameEventManager.Instance.RemoveEventListener<GameEvents.MarkCaught>(OnMarkCaught);
				GameEventManager.Instance.RemoveEventListener<GameEvents.RefereeStoppage>(OnRefStoppage);
				GameEventManager.Instance.RemoveEventListener<GameEvents.ScoreTry>(OnScoreTry);
				GameEventManager.Instance.RemoveEventListener<GameEvents.TackleStart>(OnTackle);
				GameEventManager.Instance.RemoveEventListener<GameEvents.TackleBroken>(OnTackleBroken);
				
				GameEventManager.Instance.RemoveEventListener<GameEvents.PregameCameraChange>(OnPregameCameraChange);
				GameEventManager.Instance.RemoveEventListener<GameEvents.PresentationFinished>(OnPresentationFinished);
				GameEventManager.Instance.RemoveEventListener<GameEvents.Halftime>(OnHalfTime);
				GameEventManager.Instance.RemoveEventListener<GameEvents.Fulltime>(OnFulltime);
				GameEventManager.Instance.RemoveEventListener<GameEvents.ExtraTime>(OnExtraTime);
				GameEventManager.Instance.RemoveEventListener<GameEvents.SuddenDeath>(OnSuddenDeath);
				
				GameEventManager.Instance.RemoveEventListener<SystemUIEvent>(OnSystemUIEvent);
			}
		}
		
		private void OnPregameCameraChange(GameEvents.PregameCameraChange eventData)
		{
			if(eventData.CurrentPan == 1 ||
				eventData.CurrentPan == 2)
			{
				// The following gives us the total delay required before the sound should be fired off.
				this.audioPlayer.PlaySnd(new AudioEvent(	GetCrowdApplauseEvent(), transform)
									{
										Category = AudioCategories.CrowdReactions,
										Delay = eventData.PanDuration - 2.0F
									}
								);
			}
		}
		
		private void OnPresentationFinished(GameEvents.PresentationFinished eventData)
		{
			if(eventData.GameState == Referee.GameState.PreGame)
			{
				// Loop through the reactions, and begin playing them at the current time.
				AudioObject[] crowdExcitementObjects = AudioController.GetPlayingAudioObjectsInCategory(AudioCategories.CrowdReactions.ToString(), false);
				foreach(AudioObject a in crowdExcitementObjects)
				{
					// Setting the scheduled time to the current DSP time makes any delayed
					// reactions start now instead of at their original delay.
					a.scheduledPlayingAtDspTime = AudioSettings.dspTime;
				}
			}
		}
		
		
		
		///
		/// Temporarily ramp up the crowd sound intensity!
		///
		private void OnScoreTry(GameEvents.ScoreTry eventData)
		{
			// This is true when the focus team holds possession at the moment of the try.
			bool isBonusPoints = AudioHelpers.Instance.IsFocusTeam(referee.PossessionTeam);
			
			// In a non-neutral game the try spike is halved when the other team scores.
			ApplyCrowdSpike(highestReaction, isBonusPoints);
			if(isBonusPoints)
			{
				audioPlayer.PlaySnd(new AudioEvent(	GetCrowdCheerEvent(), transform)
					{
						Category = AudioCategories.CrowdReactions
					}
				);
				
				audioPlayer.PlaySnd(new AudioEvent(AudioItemNames.crowd_applause_big, transform)
					{
						Category = AudioCategories.CrowdReactions
					}
				);					
			}
			else
			{
				audioPlayer.PlaySnd(new AudioEvent(AudioItemNames.crowd_boos, transform)
					{
						Category = AudioCategories.CrowdReactions
					}
				);
			}
		}
		
		private void OnAdvantageBegin(GameEvents.AdvantageBegin eventData)
		{
			if(eventData.AdvantageTeam != null)
			{
				// In a neutral game isFocus is always false, so an advantage plays boos. The spike
				// is not halved, because the game is neutral.
				bool isFocus = AudioHelpers.Instance.IsNeutralGame() == false ? 
					AudioHelpers.Instance.IsFocusTeam(eventData.AdvantageTeam) : false;
				
				ApplyCrowdSpike(lowestReaction, isFocus);
				
				if(isFocus)
				{
					audioPlayer.PlaySnd(new AudioEvent(	GetCrowdCheerEvent(), transform)
						{
							Category = AudioCategories.CrowdReactions
						}
					);
				}
				else
				{
					audioPlayer.PlaySnd(new AudioEvent(AudioItemNames.crowd_boos, transform)
						{
							Category = AudioCategories.CrowdReactions
						}
					);
				}
			}
		}
		
		private void OnBallHeld(GameEvents.BallHeld eventData)
		{
			// The crowd reacts only when it is above 35, the ball has bounced, and play is open.
			if(crowdIntensity > CROWD_THRESHOLD_MED &&												// Don't reaction on empty fields...
				eventData.Player.Ball.HasBounced &&													// Fixes a bug where players pick up the ball on the tee...
				referee.State == Referee.GameState.OpenPlay)											// Only respond to positive play...
			{
				if(AudioHelpers.Instance.IsFocusTeam(eventData.Player.Team))
				{
					audioPlayer.PlaySnd(new AudioEvent(	GetCrowdCheerEvent(), transform)
						{
							Category = AudioCategories.CrowdReactions
						}
					);
				}
				else
				{
					audioPlayer.PlaySnd(new AudioEvent(	GetCrowdOhEvent(), transform)
						{
							Category = AudioCategories.CrowdReactions
						}
					);
				}
			}
		}
		
		private void OnBallKicked(GameEvents.BallKicked eventData)
		{
			switch(eventData.KickType)
			{
				case Kicking.KickType.DropGoal:
					if(AudioHelpers.Instance.IsValidDropKickAttempt(referee.BallKickedPosition, eventData.KickingPlayer.TargetGoalDirection, eventData.KickingPlayer.FacingDirectionRadians))
					{
						ApplyCrowdSpike(medLowReaction, AudioHelpers.Instance.IsFocusTeam(eventData.KickingPlayer.Team));
					}
					break;
					
				case Kicking.KickType.Conversion:
					// this one is incredibly tiny, just to build tension...
					ApplyCrowdSpike(lowestReaction);
					break;
				
				case Kicking.KickType.ForTouch:
				
					ApplyCrowdSpike(medLowReaction);
					break;
				
				case Kicking.KickType.ForTouchMaxGain:
					ApplyCrowdSpike(medHighReaction);
					break;
					
				case Kicking.KickType.Kickoff:
					audioPlayer.PlaySnd(new AudioEvent(	GetCrowdApplauseEvent(), transform)
						{
							Category = AudioCategories.CrowdReactions
						}
					);
				
					ApplyCrowdSpike(lowestReaction);
					break;
					
				default:
					// Catch all case, such as what applies to punts...
					this.isFirstBounceFromKick = true;

					ApplyCrowdSpike(lowestReaction);
					break;
			}

		}
		
		private void OnTackle(GameEvents.TackleStart eventData)
		{
			bool focus;
			
			// Determine which team is involved in the tackle...
			if(AudioHelpers.Instance.IsPlayerHome(eventData.TacklerId))
			{
				// Here focus means the tackling team is the focus team, so the cheer is for the
				// defence.
				focus = AudioHelpers.Instance.IsFocusTeam(referee.HomeTeam);
			}
			else
			{
				focus = AudioHelpers.Instance.IsFocusTeam(referee.AwayTeam);
			}
			
			// Checks for break away, we don't apply a crowd spike, and we remove any additional sounds from
			// the AudioCategory to ensure the crowd mod is properly adjusted based on possession in OpenPlay.
			if(AudioHelpers.Instance.IsOnABreakAway)
			{
				audioPlayer.PlaySnd(new AudioEvent(GetCrowdOhEvent(), transform)
					{
						Category = AudioCategories.CrowdReactions
					}
				);
				
				// A tackle that ends a breakaway clears every spike and the possession build
				// instead of adding a spike.
				this.ResetCrowdSpikes();
				this.crowdModifiers[2].ClearModifier();
				return;
			}
			else
			{
				ApplyCrowdSpike(lowReaction, focus);

				if(focus)
				{
					audioPlayer.PlaySnd(new AudioEvent(	GetCrowdCheerEvent(), transform)
						{
							Category = AudioCategories.CrowdReactions
						}
					);
				}
				else
				{
					audioPlayer.PlaySnd(new AudioEvent(	GetCrowdOhEvent(), transform)
						{
							Category = AudioCategories.CrowdReactions
						}
					);
				}
			}
		}
		
		private void OnTackleBroken(GameEvents.TackleBroken eventData)
		{
			if(referee.Ball.IsHeld)
			{
				bool focus = AudioHelpers.Instance.IsFocusTeam(referee.Ball.HoldingPlayer.Team);
				ApplyCrowdSpike(medHighReaction, focus );
				
				if(focus)
				{
					audioPlayer.PlaySnd(new AudioEvent(	GetCrowdCheerEvent(), transform)
						{
							Category = AudioCategories.CrowdReactions
						}
					);
				}
				else
				{
					audioPlayer.PlaySnd(new AudioEvent(	GetCrowdOhEvent(), transform)
						{
							Category = AudioCategories.CrowdReactions
						}
					);
				}					
			}
		}
		
		private void OnSetPieceTurnover(Team holdingTeam)
		{
			bool focus = AudioHelpers.Instance.IsFocusTeam(holdingTeam);
			
			ApplyCrowdSpike(lowReaction, focus );
			
			if(focus)
			{
				audioPlayer.PlaySnd(new AudioEvent(	GetCrowdCheerEvent(), transform)
					{
						Category = AudioCategories.CrowdReactions
					}
				);
			}
			else
			{
				audioPlayer.PlaySnd(new AudioEvent(	GetCrowdOhEvent(), transform)
					{
						Category = AudioCategories.CrowdReactions
					}
				);
			}	
		}
		
		private void OnKickConversion(GameEvents.ConversionStateChange eventData)
		{
			Referee.ConversionState state = eventData.NewState;
			
			AudioEvent crowdReaction = new AudioEvent();
			crowdReaction.Category = AudioCategories.CrowdReactions;
			crowdReaction.Parent = this.transform;
			
			switch(state)
			{
				case Referee.ConversionState.Setup:
					if(!AudioHelpers.Instance.IsFocusTeam(referee.PossessionTeam))
					{
						crowdReaction.AudioItemName = AudioItemNames.crowd_whistles;
					}
					break;
					
				case Referee.ConversionState.KickIsGood:
				
					if(AudioHelpers.Instance.IsFocusTeam(referee.PossessionTeam))
					{
						crowdReaction.AudioItemName = AudioItemNames.crowd_applause_big;
						ApplyCrowdSpike(medLowReaction);
					}
					else
					{
						crowdReaction.AudioItemName = AudioItemNames.crowd_applause_small;
					}
					break;
				
				case Referee.ConversionState.KickFailed:
					if(AudioHelpers.Instance.IsFocusTeam(referee.PossessionTeam))
					{
						crowdReaction.AudioItemName = GetCrowdOhEvent();
					}
					else
					{
						crowdReaction.AudioItemName = AudioItemNames.crowd_applause_small;
					}
					
					// A missed kick clears all spikes, including the small one added when the
					// conversion was kicked.
					ResetCrowdSpikes();
					break;
			}
			
			// Playback is skipped when no case set a sound name other than NoOp.
			if(crowdReaction.AudioItemName != AudioItemNames.NoOp)
			{
				audioPlayer.PlaySnd(crowdReaction);
			}
		}
		
		private void OnScoreDropGoal(GameEvents.ScoreDropGoal eventData)
		{			
			bool isBonusPoints = AudioHelpers.Instance.IsFocusTeam(eventData.DidHomeTeamScore ? referee.HomeTeam : referee.AwayTeam);
			
			ApplyCrowdSpike(shortSpikeMedReaction, isBonusPoints);
			
			if(isBonusPoints)
			{
				audioPlayer.PlaySnd(new AudioEvent(	GetCrowdCheerEvent(), transform)
					{
						Category = AudioCategories.CrowdReactions
					}
				);		
			}
			else
			{
				audioPlayer.PlaySnd(new AudioEvent(	GetCrowdOhEvent(), transform)
					{
						Category = AudioCategories.CrowdReactions
					}
				);					
			}
		}
		
		private void OnBallHitCrossbar(GameEvents.BallHitCrossbar eventData)
		{
			if(eventData.Ball.KickedBy == null)
				return;
				
			bool isBonusPoints = AudioHelpers.Instance.IsFocusTeam(eventData.Ball.KickedBy.Team);
			
			ApplyCrowdSpike(shortSpikeMedReaction, isBonusPoints);
			
			if(isBonusPoints)
			{
				// When the focus team's kick hits the post or bar, the crowd groans. When the
				// other team's kick does, the crowd cheers.
				audioPlayer.PlaySnd(new AudioEvent(	GetCrowdOhEvent(), transform)
					{
						Category = AudioCategories.CrowdReactions
					}
				);					
			}
			else
			{
				audioPlayer.PlaySnd(new AudioEvent(	GetCrowdCheerEvent(), transform)
					{
						Category = AudioCategories.CrowdReactions
					}
				);		
			}
		}
		
		private void OnBallHitPost(GameEvents.BallHitPost eventData)
		{
			if(eventData.Ball.KickedBy == null)
				return;
				
			bool isBonusPoints = AudioHelpers.Instance.IsFocusTeam(eventData.Ball.KickedBy.Team);
			
			ApplyCrowdSpike(shortSpikeMedReaction, isBonusPoints);
			
			if(isBonusPoints)
			{
				audioPlayer.PlaySnd(new AudioEvent(	GetCrowdOhEvent(), transform)
					{
						Category = AudioCategories.CrowdReactions
					}
				);					
			}
			else
			{
				audioPlayer.PlaySnd(new AudioEvent(	GetCrowdCheerEvent(), transform)
					{
						Category = AudioCategories.CrowdReactions
					}
				);		
			}
		}
		
		private void OnGameReadyToStart(GameEvents.GameReadyToStart eventData)
		{
			// Create crowd bed, store actual instance.
            AudioEvent lowBed = new AudioEvent(AudioItemNames.bed_low_norm, transform);
            // Only the low bed fades in. The medium and high beds start without a fade and follow
            // their volume curves from the first update.
            lowBed.FadeIn = 2f;
            lowBedReference.Set(audioPlayer.Play(lowBed));
            medBedReference.Set(audioPlayer.Play(new AudioEvent(AudioItemNames.bed_med_norm, transform)));
            highBedReference.Set(audioPlayer.Play(new AudioEvent(AudioItemNames.bed_high_norm, transform)));
			
			// Stash the real AudioObjects
			lowBedObject = lowBedReference.Get();
			medBedObject = medBedReference.Get();
			highBedObject = highBedReference.Get();
			
			// Adjust crowd excitement floor based on the current Game Condition.
			switch(GameManager.GetInstance().GetGameData().GameCondition)
			{
			case GameData.GameType.QUARTER_FINAL:
				
				// The floor depends on the match type: 30 for a quarter final, 35 for a semi
				// final, 40 for the final, and 25 otherwise. The constants are used here only as
				// numbers.
				this.crowdIntensityFloor = CROWD_MOD_SET_PIECE_MAX;
				break;
				
			case GameData.GameType.SEMI_FINAL:
				this.crowdIntensityFloor = CROWD_THRESHOLD_MED;
				break;
				
			case GameData.GameType.FINAL:
				this.crowdIntensityFloor = 40;
				break;

			default: 
				this.crowdIntensityFloor = 25.0F;
				
				break;
				
			}
			
			this.crowdIntensity = this.crowdIntensityFloor;
			
			// Remember who has the ball while waiting for "Kickoff"
			this.lastTeamPossession = referee.PossessionTeam;
			// Update does nothing until this is set, which is after the beds exist.
			this.AllowCrowdUpdate = true;
			
			ApplyCrowdSpike(lowReaction);
			
			audioPlayer.PlaySnd(new AudioEvent(	GetCrowdApplauseEvent(), transform)
					{
						Category = AudioCategories.CrowdReactions,
						Delay = 1.0F	// to allow the loading screen to hide gracefully.
					}
				);
		}
		
		private void OnHalfTime(GameEvents.Halftime eventData)
		{
			ApplyCrowdSpike(medLowReaction);
			
			audioPlayer.PlaySnd(new AudioEvent(	GetCrowdApplauseEvent(), transform)
				{
					Category = AudioCategories.CrowdReactions
				}
			);
		}
		
		private void OnFulltime(GameEvents.Fulltime eventData)
		{
			if(AudioHelpers.Instance.IsGameOver(referee.State))
			{
				ApplyCrowdSpike(medHighReaction);
				audioPlayer.PlaySnd(new AudioEvent(	GetCrowdCheerEvent(), transform)
					{
						Category = AudioCategories.CrowdReactions
					}
				);			
			}
			else
			{
				ApplyCrowdSpike(medLowReaction);
				audioPlayer.PlaySnd(new AudioEvent(	GetCrowdApplauseEvent(), transform)
					{
						Category = AudioCategories.CrowdReactions
					}
				);				
			}
		}
		
		private void OnExtraTime(GameEvents.ExtraTime eventData)
		{
			if(AudioHelpers.Instance.IsGameOver(referee.State))
			{
				ApplyCrowdSpike(medHighReaction);
				audioPlayer.PlaySnd(new AudioEvent(	GetCrowdCheerEvent(), transform)
					{
						Category = AudioCategories.CrowdReactions
					}
				);			
			}
			else
			{
				ApplyCrowdSpike(medLowReaction);
				audioPlayer.PlaySnd(new AudioEvent(	GetCrowdApplauseEvent(), transform)
					{
						Category = AudioCategories.CrowdReactions
					}
				);				
			}
		}
		
		private void OnSuddenDeath(GameEvents.SuddenDeath eventData)
		{
			if(AudioHelpers.Instance.IsGameOver(referee.State))
			{
				ApplyCrowdSpike(highReaction);
				audioPlayer.PlaySnd(new AudioEvent(	GetCrowdCheerEvent(), transform)
					{
						Category = AudioCategories.CrowdReactions
					}
				);			
			}
			else
			{
				ApplyCrowdSpike(medLowReaction);
				audioPlayer.PlaySnd(new AudioEvent(	GetCrowdApplauseEvent(), transform)
					{
						Category = AudioCategories.CrowdReactions
					}
				);				
			}
		}
		
		private void OnInterceptionEvent(GameEvents.Interception eventData)
		{
			bool focus = AudioHelpers.Instance.IsFocusTeam(referee.PossessionTeam);
				
			ApplyCrowdSpike(shortSpikeHighReaction, focus);
			
			if(focus)
			{
				audioPlayer.PlaySnd(new AudioEvent(	GetCrowdCheerEvent(), transform)
				{
					Category = AudioCategories.CrowdReactions
				});
			}
			else
			{
				audioPlayer.PlaySnd(new AudioEvent(	GetCrowdOhEvent(), transform)
				{
					Category = AudioCategories.CrowdReactions
				});
			}	
		}
		
		private void OnLineoutCatchEvent(GameEvents.LineoutCatch eventData)
		{
			bool focus = AudioHelpers.Instance.IsFocusTeam(referee.PossessionTeam);
			
			if(focus)
			{
				if(eventData.IsSteal)
				{
					ApplyCrowdSpike(shortSpikeMedReaction, focus);
					
					audioPlayer.PlaySnd(new AudioEvent(	GetCrowdCheerEvent(), transform)
					{
						Category = AudioCategories.CrowdReactions
					});
				}
				else
				{
					ApplyCrowdSpike(lowestReaction, focus);
					
					audioPlayer.PlaySnd(new AudioEvent(	GetCrowdApplauseEvent(), transform)
					{
						Category = AudioCategories.CrowdReactions
					});
				}
			}
			else
			{
				if(eventData.IsSteal)
				{				
					ApplyCrowdSpike(shortSpikeLowReaction, focus);
					
					audioPlayer.PlaySnd(new AudioEvent(	GetCrowdOhEvent(), transform)
					{
						Category = AudioCategories.CrowdReactions
					});
				}
			}	
		}
		
		///
		/// Checks for a first bounce, and applies a kick/punt spike.
		///
		/// Cheers with a small spike when the distance traveled is greater than 15F and the ball lands wide.
		/// Cheers with a bigger spike otherwise when the distance traveled is more than 35F.
		///
		private void OnBallBounce(GameEvents.BallBounce eventData)
		{
			// A kick must carry more than 35 before it earns the larger cheer.
			float feetOfKick = CROWD_THRESHOLD_MED;
			
			if(eventData.Ball.LastHoldingTeam != null)
			{
				// Determine the distance the ball has traveled since being "last" held.
				// (this is fairly novel, as is, and won't work when we start kicking to ourselves, of course.)
				
				float ballTraveledDistance = (eventData.Ball.LastHeldPosition.z - eventData.Ball.Position.z) * eventData.Ball.LastHoldingTeam.TargetDirection;
				
				// Crowd reaction to punt or kick?
				if(this.isFirstBounceFromKick)
				{
					// If the ball has bounced "in bounds" apply a boost...
					if(AudioHelpers.Instance.IsBallInBounds())
					{
						if(AudioHelpers.Instance.IsFocusTeam(eventData.Ball.LastHoldingTeam))	// "FocusTeamOnly" - (true for now)
						{
							// The wide case is checked first, so a kick over 35 that lands wide,
							// beyond 26.82 in X, gets the smaller spike.
							if(ballTraveledDistance > 15.0f && Mathf.Abs(eventData.Ball.Position.x) > 26.82f)
							{
								ApplyCrowdSpike(medLowReaction);
								
								audioPlayer.PlaySnd(new AudioEvent(	GetCrowdCheerEvent(), transform)
								{
									Category = AudioCategories.CrowdReactions
								});
							}
							else if(ballTraveledDistance > feetOfKick)
							{
								ApplyCrowdSpike(medHighReaction);
								audioPlayer.PlaySnd(new AudioEvent(	GetCrowdCheerEvent(), transform)
								{
									Category = AudioCategories.CrowdReactions
								});
							}
						}
					}	
				}
			}
			
			// The flag clears on any bounce, so only the first bounce after a kick can react.
			this.isFirstBounceFromKick = false;
		}
		
		private void OnMarkCaught(GameEvents.MarkCaught eventData)
		{
			bool focus = AudioHelpers.Instance.IsFocusTeam(eventData.CatchingTeam);
			
			// quick, simple reaction...
			if(focus)
			{
				audioPlayer.PlaySnd(new AudioEvent(	GetCrowdApplauseEvent(), transform)
				{
					Category = AudioCategories.CrowdReactions
				});
			}
		}
		
		private void OnRefStoppage(GameEvents.RefereeStoppage eventData)
		{
			switch(eventData.StoppageType)
			{
				case Referee.StoppageTypes.FreeKick: break;
				case Referee.StoppageTypes.Penalty:
					// Make sure we aren't playing the crowd sounds because of a penalty kick.
					if( referee.State != Referee.GameState.PenaltyKickForGoal &&
						referee.State != Referee.GameState.PenaltyPunt &&
						referee.State != Referee.GameState.PenaltyRun &&
						referee.State != Referee.GameState.QuickPenalty && 
						referee.State != Referee.GameState.FreeKick)
					{
						if(AudioHelpers.Instance.IsFocusTeam(referee.RulesManager.InfringingTeam))
						{
							audioPlayer.PlaySnd(new AudioEvent(AudioItemNames.crowd_boos, transform)
							{
								Category = AudioCategories.CrowdReactions
							});
						}
						else
						{
							
							ApplyCrowdSpike(medLowReaction);
							audioPlayer.PlaySnd(new AudioEvent(	GetCrowdCheerEvent(), transform)
							{
								Category = AudioCategories.CrowdReactions
							});
						}
					}
					break;
				default: break;
			}
		}
		
		///
		/// When any scrum / ruck / maul begins, clear out the set piece mod...
		/// 
		private void OnGameStateChangeEvent(GameEvents.GameStateChange eventData)
		{
			switch(eventData.NewState)
			{
				case Referee.GameState.Scrum:
				case Referee.GameState.Ruck:
				case Referee.GameState.Maul:
					// Entering a scrum, ruck or maul starts the set piece build from zero.
					this.crowdModifiers[4].ClearModifier();
					
					break;
					
				default: break;
			}
		}
		
		private void OnPauseChange(GameEvents.GamePauseChange eventData)
		{
			if(eventData.Paused)
			{
				this.CrowdIntensityOverride = true;
				// Setting the target to the floor makes the crowd settle toward its base level
				// while paused. Update keeps easing toward it unless AllowCrowdUpdate is false.
				this.crowdIntensityTarget = this.crowdIntensityFloor;
			}
			else
			{
				this.CrowdIntensityOverride = false;
			}
		}
		
		private void OnSystemUIEvent(SystemUIEvent eventData)
		{
			// System UI events are ignored while the loading screen is visible, so
			// AllowCrowdUpdate is not changed then.
			if(StaticLoadingScreen.GetInstance().IsVisible())
				return;
				
			if(eventData.SystemUIState == SystemUIEvent.SYSTEM_UI_STATE.CLOSE)
			{
				// This stops all per-frame work, so the beds hold their current volume and pitch.
				this.AllowCrowdUpdate = false;
			}
			else
			{
				this.AllowCrowdUpdate = true;
			}
		}
		
		#endregion
		
		#region ----------------------------- SPIKE & MOD METHODS -----------------------------
		
		/// <summary>
		/// Each preset holds a value and a duration. The value is the fraction of the remaining
		/// headroom the spike takes, and the duration is its lifetime in seconds.
		/// </summary>
		private float[] shortSpikeHighReaction = {0.55F, 2.0F};
		private float[] shortSpikeMedReaction = {0.34F, 2.0F};
		private float[] shortSpikeLowReaction = {0.21F, 2.0F};
		private float[] maximumReaction = {1.0F, 8.0F};
		private float[] highestReaction = {0.89F, 8.0F};
		private float[] highReaction = {0.55F, 5.0F};
		private float[] medHighReaction = {0.34F, 5.0F};
		private float[] medLowReaction = {0.21F, 3.0F};
		private float[] lowReaction = {0.13F, 3.0F};
		private float[] lowestReaction = {0.08F, 2.0F};
		
		///<summary>
		/// Value: 0.00F, the amount of boost that will be added to the crowd intensity floor.
		/// Duration: 0.00F; A duration of 0.0F means that the spike remains until it is cleared.
		///</summary>
		private void ApplyCrowdSpike(float[] crowdSpikePreset, bool isPositive = true)
		{
			// create a new crowd spike...
			CrowdSpike crowdSpike = new CrowdSpike(crowdSpikePreset);
			
			if(!isPositive)
			{
				if(!AudioHelpers.Instance.IsNeutralGame())
				{
					// Outside neutral games, a spike for the other side starts at half strength.
					crowdSpike.CurrentValue *= NON_FOCUS_TEAM_MOD;
				}
			}
			
			this.activeCrowdSpikes.Add(crowdSpike);
		}
		
		// Used to reset crowd spikes (such as the tackle spike) when a turnover happens. Example of when not 
		// to do this is when the ball is kicked.  But, a tackle or a handling error.  Yeah.  For solid/strong
		// sounding stuff going down.
		private void ResetCrowdSpikes()
		{
			this.activeCrowdSpikes.Clear();
		}
		
		///<summary>
		/// Allows us to put less of a mod on the crowd intensity if the focus team isn't in possession, and
		/// apply a full boost if the player is in possession.
		///</summary>
		private float focusTeamCrowdMod(Team team)
		{
			// The result is 1 in a neutral game or for the focus team, and 0.5 otherwise.
			return AudioHelpers.Instance.IsNeutralGame() || AudioHelpers.Instance.IsFocusTeam(team) ? 1.0F : NON_FOCUS_TEAM_MOD;
		}
		
		// -------------------------- CROWD SOUND EVENTS -------------------------- //
		
		private AudioItemNames GetCrowdCheerEvent()
		{
			// At 60 and above the large cheer plays, from 35 up to 60 the medium one, and below 35
			// the small one.
			if(crowdIntensity >= CROWD_THRESHOLD_HIGH)
				return AudioItemNames.crowd_cheer_large;
			
			if(crowdIntensity >= CROWD_THRESHOLD_MED)
				return AudioItemNames.crowd_cheer_med;
			
			return AudioItemNames.crowd_cheer_small;
		}
		private AudioItemNames GetCrowdApplauseEvent()
		{
			if(crowdIntensity >= CROWD_THRESHOLD_HIGH)
				return AudioItemNames.crowd_applause_big;
			
			if(crowdIntensity >= CROWD_THRESHOLD_MED)
				return AudioItemNames.crowd_applause_med;
			
			return AudioItemNames.crowd_applause_small;
		}
		private AudioItemNames GetCrowdOhEvent()
		{
			if(crowdIntensity >= CROWD_THRESHOLD_HIGH)
				return AudioItemNames.crowd_oh_large;
			
			if(crowdIntensity >= CROWD_THRESHOLD_MED)
				return AudioItemNames.crowd_oh_med;
			
			return AudioItemNames.crowd_oh_small;
		}
		
		#endregion
			
	}
}
