/*
 * Plays front-end UI sounds and runs the menu music loop. Listeners are added only once
 * AddEventHandlers is called, and OnDestroy removes them. Music plays only while
 * isValidMusicPlayback is set (by a MusicStart UI event or a full pause) and the system UI is not
 * showing, and the musicLoop reference keeps more than one loop from starting. System UI events
 * pause all audio and later resume everything except speech, while game-over cleanup stops every
 * playing object.
 */
using UnityEngine;

using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.SystemEvents;

namespace PELRILOR.Rugby.Audio {
public class UiSfxManager : MonoBehaviour{
	
	public enum UIEventType { Accept, Back, MenuUp, MenuDown, MusicStart, MusicStop, Slider, Toggle, Warning }
	
	[SerializeField]
	AudioPlayer audioPlayer;
	
	[SerializeField]
	float musicFadeOutTime;
	
	[SerializeField]
	float upClickPitchShift;
	
	/// <summary>
	/// Holds the running music object; null means no loop is playing, which StartMusicLoop requires
	/// before starting one.
	/// </summary>
	AudioObject musicLoop;
	
	bool isSystemUIVisible;
	bool isValidMusicPlayback;
	
	/// <summary>
	/// Keeps repeated AddEventHandlers calls from subscribing the same handlers twice;
	/// RemoveEventHandlers resets it.
	/// </summary>
	bool eventHandlersLoaded;
	
	void Awake () {
		eventHandlersLoaded = false;
	}
	
	private void StartMusicLoop(bool startPaused=false) {
		
		bool languageCheck = true;
		
		// Example: while the system UI is showing the loop is paused, not cleared, so musicLoop
		// stays set and closing the UI resumes it through Unpause instead of starting a second
		// copy here.
		if( musicLoop== null && languageCheck == true && !isSystemUIVisible && isValidMusicPlayback ) {
			
			AudioEvent music = new AudioEvent(AudioItemNames.Music_MainMenu);
			
			GameManager gmgr = GameManager.GetInstance();
			// Once a game is loaded, the pause-menu track replaces the main-menu track.
			if( gmgr != null && gmgr.IsGameLoaded == true)
				music.AudioItemName = AudioItemNames.Music_PauseMenu;
			
			music.Category = AudioCategories.Music;
			musicLoop = audioPlayer.Play(music);
			
			if(startPaused == true)
				musicLoop.Pause();
		}
	}
	
	
	private void StopMusicLoop (bool stopWithoutFade = false) {	
		if( musicLoop != null ) {

			// A fade time of 0 stops at once; otherwise musicFadeOutTime is used. Clearing
			// musicLoop lets the next StartMusicLoop start a new loop.
			float fadeTime = stopWithoutFade == true ? 0.0f : musicFadeOutTime;
			musicLoop.Stop(fadeTime);
			musicLoop = null;
		}
	}
	
	void OnDestroy () {
		RemoveEventHandlers();
	}

	public void AddEventHandlers() {
		if(eventHandlersLoaded == false) {
		    GameEventManager.Instance.AddEventListener<UISFXEvent>(OnAudioEvent);
    	    GameEventManager.Instance.AddEventListener<GamePauseChange>(OnPauseChange);
		    GameEventManager.Instance.AddEventListener<GameOverCleanup>(OnGameOverCleanup);
		    GameEventManager.Instance.AddEventListener<SystemUIEvent>(OnSystemUIEvent);
		}
		eventHandlersLoaded = true;
	}

	public void RemoveEventHandlers() {
		if (GameEventManager.Exists()) {
			GameEventManager.Instance.RemoveEventListener<UISFXEvent>(OnAudioEvent);
			GameEventManager.Instance.RemoveEventListener<GamePauseChange>(OnPauseChange);
			GameEventManager.Instance.RemoveEventListener<GameOverCleanup>(OnGameOverCleanup);
		    GameEventManager.Instance.RemoveEventListener<SystemUIEvent>(OnSystemUIEvent);
			eventHandlersLoaded = false;
		}
	}

	private void OnPauseChange(GamePauseChange eventData) {	
		// Only a non-temporary pause allows menu music; unpausing or a temporary pause stops it
		// without fade.
		if(eventData.Paused == true && eventData.TemporaryPause == false) {
			isValidMusicPlayback = true;
			StartMusicLoop();
		}
		else {
			isValidMusicPlayback = false;
			StopMusicLoop(true);
		}
	}

	private void OnSystemUIEvent(SystemUIEvent eventData) {
		
		if (StaticLoadingScreen.GetInstance() != null && 
			StaticLoadingScreen.GetInstance().IsVisible() == false)
		{
			// A CLOSE state marks the system UI as visible and pauses all audio with a 0.25 fade,
			// which blocks StartMusicLoop until another state arrives.
			if (eventData.SystemUIState == SystemUIEvent.SYSTEM_UI_STATE.CLOSE) 
			{
				isSystemUIVisible = true;
				AudioController.PauseAll(.25f);
			}
			else 
			{
				isSystemUIVisible = false;
				
				AudioObject[] currentlyPlayingAudio = AudioController.GetPlayingAudioObjects(true);
				for(int i = 0; i < currentlyPlayingAudio.Length; ++i) {
					// Speech stays paused; all other paused audio resumes with a 0.25 fade.
					if(currentlyPlayingAudio[i].category.Name != AudioCategories.Speech.ToString())
						currentlyPlayingAudio[i].Unpause(.25f);
				}
				
				StartMusicLoop();
			}
		}
	}

    private void OnAudioEvent(UISFXEvent eventData){
	
    AudioEvent ae = new AudioEvent();

	switch(eventData.SFXType) {
		// Music events only change the music flag and loop and return before any click sound is
		// played.
		case UIEventType.MusicStart:
			isValidMusicPlayback = true;
			StartMusicLoop();
			return;
		case UIEventType.MusicStop:
			isValidMusicPlayback = false;
			StopMusicLoop();
			return;
			
		case UIEventType.Accept:
			ae.AudioItemName = AudioItemNames.FE_Confirm;
		break;			
				
		case UIEventType.Back:
			ae.AudioItemName = AudioItemNames.FE_Back;
		break;
		
		case UIEventType.MenuDown:
			ae.AudioItemName = AudioItemNames.FE_Click;
			break;
		case UIEventType.MenuUp:
			ae.AudioItemName = AudioItemNames.FE_Click;
			// Up and down use the same click; up is told apart only by upClickPitchShift.
			ae.Pitch = upClickPitchShift;
		break;
		
		case UIEventType.Slider:
			ae.AudioItemName = AudioItemNames.FE_Slider;
			// Slider sounds take their volume from the event.
			ae.Volume = eventData.Volume;
		break;

		case UIEventType.Toggle:
			ae.AudioItemName = AudioItemNames.FE_Toggle;
		break;	
			
		case UIEventType.Warning:
			ae.AudioItemName = AudioItemNames.FE_Warning;
		break;	
		
		default:
			// Unknown types null the event so nothing is played.
			ae = null;
		break;
		
    }
		
	if (ae != null)
		audioPlayer.Play(ae);
}
	
			
    private void OnGameOverCleanup(GameOverCleanup eventData) {
		AudioObject[] currentlyPlayingAudio = AudioController.GetPlayingAudioObjects(true);
		for(int i = 0; i < currentlyPlayingAudio.Length; ++i)
			currentlyPlayingAudio[i].Stop();
	}	
}
}
