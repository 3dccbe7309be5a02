/*
 * Plays the match's in-game sound effects and pregame stadium audio in response to game events.
 * Start subscribes handlers on GameEventManager and looks up the scene's AudioPlayer, and
 * OnDestroy unsubscribes them. Each handler builds an AudioEvent, mostly in the IngameSfx category
 * and parented to this transform, and passes it to that player. Ball impacts scale volume through
 * a curve, and the referee's match clock picks between whistle variants. The gamePaused flag,
 * written by the pause and system UI handlers, gates the looping player calls that Update drives
 * from crowd excitement.
 */
using UnityEngine;

using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.SystemEvents;

namespace PELRILOR.Rugby.Audio {
public class InGameSfxManager : MonoBehaviour {


	/// <summary>
	/// Looked up with FindObjectOfType in Start and used by every handler and by Update; it stays
	/// null if the scene has no AudioPlayer.
	/// </summary>
	AudioPlayer audioPlayer;

	/// <summary>
	/// Built once in Start and reused every frame by Update, so volume changes apply to the same
	/// event; OnDestroy clears it.
	/// </summary>
	AudioEvent playerCallEvent;
	
	/// <summary>
	/// Fixed volume for the group tackle sound, shared by the TackleStart handler and the TACKLE
	/// animation tag.
	/// </summary>
	[SerializeField]
	float tackleImpactVolume;
	
	/// <summary>
	/// Fixed volume for the group ground sound played on the GROUND animation tag.
	/// </summary>
	[SerializeField]
	float groundImpactVol;
	
	// Animation Curve to drive Ball Impacts for things like the ball bouncing on the ground, hitting the post, etc.
	[SerializeField]
	AnimationCurve ballImpactCurve;
	
	/// <summary>
	/// Maps the crowd excitement level to the player-call volume applied in Update.
	/// </summary>
	[SerializeField]
	AnimationCurve playerCallCurve;
	
	/// <summary>
	/// Written by OnPauseChange and OnSystemUIEvent; only Update reads it, to hold back player
	/// calls while paused.
	/// </summary>
	bool gamePaused;
	
	
	public InGameSfxManager () : base () {
	}
	
	
	#region UNITY_METHODS
	
	void Awake () {
	}
	
	// Use this for initialization
	void Start () {
		
		RegisterEventHandlers();
		
		audioPlayer = FindObjectOfType<AudioPlayer>();
		
		// Add scrum call event
		playerCallEvent = new AudioEvent(AudioItemNames.sfx_player_calls, transform) { Category = AudioCategories.IngameSfx };
	}
	
	void OnDestroy () {
		RemoveEventHandlers();
		audioPlayer = null;

		// playerCallEvent is only assigned in Start, so it can still be null here.
		if (playerCallEvent != null)
			playerCallEvent.Clear();
		playerCallEvent = null;
	}
	
	
	/// <summary>
	/// Because &amp;&amp; binds tighter than ||, the test reads (Scrum and scrum Pushing) or Ruck
	/// or Maul: a Scrum state with the scrum not yet pushing plays nothing, while a Ruck plays
	/// whatever the scrum's state is.
	/// </summary>
	void Update () {
		
		
		/*
		 * We want this audio to play while the scrum / ruck / maul is going, regardless if crowd excitment high enough
		 * 
		 */
		
		if ( AudioHelpers.Instance.referee.State == Referee.GameState.Scrum 
				&& Scrum.GetInstance().State == Scrum.ScrumState.Pushing 
				|| AudioHelpers.Instance.referee.State == Referee.GameState.Ruck 
				|| AudioHelpers.Instance.referee.State == Referee.GameState.Maul )
		{
			if(!gamePaused){
				// Volume is recomputed every frame, so the calls rise and fall with crowd
				// excitement while the phase lasts.
				playerCallEvent.Volume = AudioHelpers.Instance.ApplyCurve(playerCallCurve, AudioHelpers.Instance.CrowdExcitementLevel);
				audioPlayer.Play(playerCallEvent);
			}
		}
	}
	
	
	#endregion
	
	#region EVENTS

	/// <summary>
	/// Register game event handlers.
	/// </summary>
	void RegisterEventHandlers () {

		GameEventManager.Instance.AddEventListener<AudioAnimationEvent>(OnAudioAnimationEvent);
		GameEventManager.Instance.AddEventListener<BallKicked>(OnBallKicked);
		GameEventManager.Instance.AddEventListener<SoccerKick>(OnSoccerKick);
		GameEventManager.Instance.AddEventListener<ConversionStateChange>(OnConversionStateChange);
		GameEventManager.Instance.AddEventListener<ScoreDropGoal>(OnScoreDropGoal);
		GameEventManager.Instance.AddEventListener<GamePauseChange>(OnPauseChange);
		GameEventManager.Instance.AddEventListener<PassReceived>(OnPassReceived);
		GameEventManager.Instance.AddEventListener<RefereeStoppage>(OnRefStoppage);		 
		GameEventManager.Instance.AddEventListener<AudioStoppage>(OnAudioStoppage);		 
		GameEventManager.Instance.AddEventListener<TackleStart>(OnTackle);		


		GameEventManager.Instance.AddEventListener<GameStateChange>(OnGameStateChange);		 
		GameEventManager.Instance.AddEventListener<BallBounce>(OnBallBounce);
		GameEventManager.Instance.AddEventListener<BallHitPost>(OnBallHitPost);		 
		GameEventManager.Instance.AddEventListener<BallHitCrossbar>(OnBallHitCrossbar);		 
		GameEventManager.Instance.AddEventListener<PregameCameraChange>(OnPregameCameraChange);
		GameEventManager.Instance.AddEventListener<PresentationFinished>(OnPresentationFinished);

		GameEventManager.Instance.AddEventListener<SystemUIEvent>(OnSystemUIEvent);		 
		
	
	}
	
	
	/// <summary>
	/// Remove event handlers.
	/// </summary>
	void RemoveEventHandlers () {

		// Removal is skipped when no GameEventManager exists, so teardown does not create or touch
		// a missing manager.
		if (GameEventManager.Exists()) {

			GameEventManager.Instance.RemoveEventListener<AudioAnimationEvent>(OnAudioAnimationEvent);
			GameEventManager.Instance.RemoveEventListener<BallKicked>(OnBallKicked);
			GameEventManager.Instance.RemoveEventListener<SoccerKick>(OnSoccerKick);
			GameEventManager.Instance.RemoveEventListener<ConversionStateChange>(OnConversionStateChange);
			GameEventManager.Instance.RemoveEventListener<ScoreDropGoal>(OnScoreDropGoal);
			GameEventManager.Instance.RemoveEventListener<GamePauseChange>(OnPauseChange);
			GameEventManager.Instance.RemoveEventListener<PassReceived>(OnPassReceived);
			GameEventManager.Instance.RemoveEventListener<RefereeStoppage>(OnRefStoppage);
			GameEventManager.Instance.RemoveEventListener<AudioStoppage>(OnAudioStoppage);			
			GameEventManager.Instance.RemoveEventListener<TackleStart>(OnTackle);	
		

			GameEventManager.Instance.RemoveEventListener<GameStateChange>(OnGameStateChange);		
			GameEventManager.Instance.RemoveEventListener<BallBounce>(OnBallBounce);	
			GameEventManager.Instance.RemoveEventListener<BallHitPost>(OnBallHitPost);		
			GameEventManager.Instance.RemoveEventListener<BallHitCrossbar>(OnBallHitCrossbar);			
			GameEventManager.Instance.RemoveEventListener<PregameCameraChange>(OnPregameCameraChange);
			GameEventManager.Instance.RemoveEventListener<PresentationFinished>(OnPresentationFinished);
			
			GameEventManager.Instance.RemoveEventListener<SystemUIEvent>(OnSystemUIEvent);

		}
	}
	
	/// <summary>
	/// Any playing stadium PA audio is stopped with a fade argument of 2 before the anthem for the
	/// new pan starts; pan values other than 0, 1 or 2 only stop the PA.
	/// </summary>
	private void OnPregameCameraChange(PregameCameraChange eventData){
		
		// Shut off all playing stadium PA sounds
		AudioObject[] stadiumPA = AudioController.GetPlayingAudioObjectsInCategory(AudioCategories.StadiumPA.ToString());
		for(int i = 0; i < stadiumPA.Length; ++i)
			stadiumPA[i].Stop(2);
		
		// Play Stadium anthem depending on pan
		if(eventData.CurrentPan == 0){
			
			// Pan 0 plays the world anthem only in WORLD_CUP tournaments; other tournaments leave
			// pan 0 silent.
			if (GameManager.GetInstance().GetGameData().TournamentCondition == GameData.TournamentType.WORLD_CUP)
				audioPlayer.PlaySnd(new AudioEvent(AudioItemNames.world_in_union, transform) { FadeIn = 2, Category = AudioCategories.StadiumPA } );
			
		}else if(eventData.CurrentPan == 1){		// Home team anthem

			// TranslateTeamAnthem returns ERROR for a team id with no anthem, and the check below
			// skips playback in that case.
			AudioItemNames anthemName = AudioHelpers.TranslateTeamAnthem( AudioHelpers.Instance.referee.HomeTeam.Data.id );
			if(anthemName != AudioItemNames.ERROR)
				audioPlayer.PlaySnd(new AudioEvent(anthemName, transform) { Category = AudioCategories.StadiumPA } );

		}else if(eventData.CurrentPan == 2){		// Away team anthem

			AudioItemNames anthemName = AudioHelpers.TranslateTeamAnthem( AudioHelpers.Instance.referee.AwayTeam.Data.id );
			if(anthemName != AudioItemNames.ERROR)
				audioPlayer.PlaySnd(new AudioEvent(anthemName, transform) { Category = AudioCategories.StadiumPA } );
		}				
		
		
	}
	
	
	private void OnPresentationFinished(PresentationFinished eventData){
		
			
		// Only the end of the PreGame presentation silences the PA; if PA assets are still loading
		// asynchronously, ForceAssetUnload is set on the player before playing sounds are stopped.
		if(eventData.GameState == Referee.GameState.PreGame){

			// Stop all stadium pa audio
			if (audioPlayer.IsStadiumPALoadingAsync == true)
				audioPlayer.ForceAssetUnload = true;
			
		
			// Shut off all playing stadium PA sounds
			AudioObject[] stadiumPA = AudioController.GetPlayingAudioObjectsInCategory(AudioCategories.StadiumPA.ToString());
			for(int i = 0; i < stadiumPA.Length; ++i)
				stadiumPA[i].Stop(2);
			

		}
		
	}
	
	
	/// <summary>
	/// Same sound and volume as the TACKLE animation tag in OnAudioAnimationEvent.
	/// </summary>
	private void OnTackle(TackleStart eventData) {

		AudioEvent ae = new AudioEvent(AudioItemNames.sfx_group_tackle, transform) { Category = AudioCategories.IngameSfx };
		ae.Volume = tackleImpactVolume;
		
		audioPlayer.Play(ae);
	}

	private void OnPassReceived ( PassReceived eventData ) {
		audioPlayer.Play(new AudioEvent(AudioItemNames.sfx_catch_gen, transform) { Category = AudioCategories.IngameSfx });
	}

	private void OnBallKicked ( BallKicked eventData ) {
		audioPlayer.Play(new AudioEvent(AudioItemNames.sfx_kick_gen, transform) { Category = AudioCategories.IngameSfx });
	}

	private void OnSoccerKick ( SoccerKick eventData ) {
		audioPlayer.Play(new AudioEvent(AudioItemNames.sfx_kick_gen, transform) { Category = AudioCategories.IngameSfx });
	}


	/// <summary>
	/// Volume comes from the ball's velocity along this object's up axis fed through
	/// ballImpactCurve; a curve result of 0 or less means the bounce is too soft to play.
	/// </summary>
	private void OnBallBounce ( BallBounce eventData ) {
		AudioEvent ballImpactEvent = new AudioEvent() { Category = AudioCategories.IngameSfx };
		ballImpactEvent.AudioItemName = AudioItemNames.sfx_ball_bounce;
		ballImpactEvent.Parent = transform;
		ballImpactEvent.Volume = AudioHelpers.Instance.ApplyCurve(
				ballImpactCurve, Vector3.Dot(eventData.Ball.Velocity, transform.up), true );
		
		if (ballImpactEvent.Volume > 0)
			audioPlayer.Play(ballImpactEvent);
	}
	
	/// <summary>
	/// Post hits measure velocity along this object's forward axis instead of up; the crossbar
	/// handler below uses the same axis and the same sfx_ball_post sound.
	/// </summary>
	private void OnBallHitPost ( BallHitPost eventData ) {
		AudioEvent ballImpactEvent = new AudioEvent() { Category = AudioCategories.IngameSfx };
		ballImpactEvent.AudioItemName = AudioItemNames.sfx_ball_post;
		ballImpactEvent.Parent = transform;
		ballImpactEvent.Volume = AudioHelpers.Instance.ApplyCurve(
				ballImpactCurve, Vector3.Dot(eventData.Ball.Velocity, transform.forward), true );
		
		if (ballImpactEvent.Volume > 0)
			audioPlayer.Play(ballImpactEvent);
	}
	
	private void OnBallHitCrossbar ( BallHitCrossbar eventData ) {
		AudioEvent ballImpactEvent = new AudioEvent() { Category = AudioCategories.IngameSfx };
		ballImpactEvent.AudioItemName = AudioItemNames.sfx_ball_post;
		ballImpactEvent.Parent = transform;
		ballImpactEvent.Volume = AudioHelpers.Instance.ApplyCurve(
				ballImpactCurve, Vector3.Dot(eventData.Ball.Velocity, transform.forward), true );
		
		if (ballImpactEvent.Volume > 0)
			audioPlayer.Play(ballImpactEvent);
	}


	/// <summary>
	/// A good conversion gets a short whistle in normal time and the end whistle in extra time;
	/// other conversion states play nothing.
	/// </summary>
	private void OnConversionStateChange ( ConversionStateChange eventData ) {
		
		if ( !AudioHelpers.Instance.referee.MatchClock.InExtraTime ) {
		
			if ( eventData.CurrentState == Referee.ConversionState.KickIsGood ) {
				audioPlayer.Play(new AudioEvent(AudioItemNames.sfx_whistle_short, transform) { Category = AudioCategories.IngameSfx });
			}
			
		} else {	
			
			if ( eventData.CurrentState == Referee.ConversionState.KickIsGood ) {
				audioPlayer.Play(new AudioEvent(AudioItemNames.sfx_whistle_end, transform) { Category = AudioCategories.IngameSfx });
			}
			
		}
		
	}


	/// <summary>
	/// Drop goals whistle only in normal time; in extra time they stay silent.
	/// </summary>
	private void OnScoreDropGoal ( ScoreDropGoal eventData ) {

		if ( !AudioHelpers.Instance.referee.MatchClock.InExtraTime ) {
			audioPlayer.Play(new AudioEvent(AudioItemNames.sfx_whistle_short, transform) { Category = AudioCategories.IngameSfx });
		}

	}


	private void OnRefStoppage ( RefereeStoppage eventData ) {
		
		// The parameterless AudioEvent is filled in by the switch; cases that assign no name leave
		// AudioItemName as the constructor set it, and the ERROR check below then skips playback.
		AudioEvent refStoppageEvent = new AudioEvent() { Category = AudioCategories.IngameSfx };
		refStoppageEvent.Parent = transform;

		switch ( eventData.StoppageType ) {
			case Referee.StoppageTypes.Try: 
				refStoppageEvent.AudioItemName = AudioItemNames.sfx_whistle_short;
				break;
			case Referee.StoppageTypes.Penalty:
				// Penalties blow the long whistle except in PRACTICE games, where no name is set
				// and nothing plays.
				if(GameManager.GetInstance().GetGameData().GameCondition != GameData.GameType.PRACTICE)
					refStoppageEvent.AudioItemName = AudioItemNames.sfx_whistle_long;
				break;
			case Referee.StoppageTypes.FreeKick:
				refStoppageEvent.AudioItemName = AudioItemNames.sfx_whistle_short;
				break;
			case Referee.StoppageTypes.Scrum:
				refStoppageEvent.AudioItemName = AudioItemNames.sfx_whistle_short;
				break;
			default:
				// do nothing
				break;
		}
		
		if( refStoppageEvent.AudioItemName != AudioItemNames.ERROR )
			audioPlayer.Play(refStoppageEvent);
	}
	
	
	private void OnAudioStoppage( AudioStoppage eventData ) {
		
		AudioEvent audioStoppageEvent = new AudioEvent() { Category = AudioCategories.IngameSfx };
		audioStoppageEvent.Parent = transform;
		
		switch ( eventData.StoppageType ) {
			case AudioStoppageType.DropOut: 
				audioStoppageEvent.AudioItemName = AudioItemNames.sfx_whistle_short;
				break;
			case AudioStoppageType.Scrum:
				audioStoppageEvent.AudioItemName = AudioItemNames.sfx_whistle_short;
				break;
			default:
				// do nothing
				break;
		}
		
		// Audio stoppages are silent in extra time even when a whistle name was chosen.
		if( audioStoppageEvent.AudioItemName != AudioItemNames.ERROR && !AudioHelpers.Instance.referee.MatchClock.InExtraTime)
			audioPlayer.Play(audioStoppageEvent);
	}
	
	
	/// <summary>
	/// The first switch stops the looping player calls with a fade argument of 2 when the event's
	/// CurrentState is Scrum, Ruck or Maul; the second picks a whistle from NewState.
	/// </summary>
	private void OnGameStateChange ( GameStateChange eventData ) {
		
		switch ( eventData.CurrentState ) {
			
			case Referee.GameState.Scrum:
			case Referee.GameState.Ruck:
			case Referee.GameState.Maul:
				AudioController.Stop(AudioItemNames.sfx_player_calls.ToString(), 2);
				break;
			
			default:
				break;
		}
		
		switch ( eventData.NewState ) {
			
			case Referee.GameState.EndOfHalf:
				audioPlayer.Play(new AudioEvent(AudioItemNames.sfx_whistle_end, transform) { Category = AudioCategories.IngameSfx });				
				break;
			
			case Referee.GameState.Kickoff:
			case Referee.GameState.DropOut:
				audioPlayer.Play(new AudioEvent(AudioItemNames.sfx_whistle_long, transform) { Category = AudioCategories.IngameSfx });
				break;
				
			case Referee.GameState.PendingLineout:
				audioPlayer.Play( new AudioEvent(AudioItemNames.sfx_whistle_short, transform) { Category = AudioCategories.IngameSfx } );
				break;						
				
			default:
				break;
		}
		


	}

	
	public void OnAudioAnimationEvent ( AudioAnimationEvent eventData ) {
		
    	// AnimationTag is an int, so it is compared against the AnimationTags values cast to int;
    	// unknown tags play nothing.
    	switch(eventData.AnimationTag) {
			
			case (int)AudioAnimationEvent.AnimationTags.TACKLE:
			{
				AudioEvent ae = new AudioEvent(AudioItemNames.sfx_group_tackle, transform) { Category = AudioCategories.IngameSfx };
				ae.Volume = tackleImpactVolume;
				
				audioPlayer.Play(ae);
			}
			break;
			
			case (int)AudioAnimationEvent.AnimationTags.GROUND:
			{
				AudioEvent ae = new AudioEvent(AudioItemNames.sfx_group_ground, transform) { Category = AudioCategories.IngameSfx };
				ae.Volume = groundImpactVol;
				
				audioPlayer.Play(ae);

			}
			break;
			   
        	default:
            	break;
		}
		
	}
	
	/// <summary>
	/// Mirrors the event's Paused flag into gamePaused.
	/// </summary>
	public void OnPauseChange( GamePauseChange eventData) {
    	if( eventData.Paused == true) {
			gamePaused = true;
		}
		else {
			gamePaused = false;
		}
	}
	
	public void OnSystemUIEvent(SystemUIEvent eventData) {
		// Ignored while the static loading screen is visible.
		if (StaticLoadingScreen.GetInstance().IsVisible() == false) {
			// A CLOSE state or an already paused game sets gamePaused; only other states with the
			// game unpaused clear it, so once paused only a GamePauseChange can unpause through
			// this path.
			if (eventData.SystemUIState == SystemUIEvent.SYSTEM_UI_STATE.CLOSE ||
		    	gamePaused == true ) {
				gamePaused = true;
			}
			else {
				gamePaused = false;
			}
		}
	}
	
	#endregion
}
}
