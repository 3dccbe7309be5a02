/*
 * Plays the practice-session ambience bed when the game is ready to start. Awake subscribes to
 * GameReadyToStart and finds the AudioPlayer only when audio is enabled, and OnDestroy
 * unsubscribes. The handler first sets the shared crowd excitement level to 10, then starts the
 * ambience with a FadeIn of 2.
 */
using UnityEngine;
using PELRILOR;
using PELRILOR.Rugby;
using PELRILOR.Rugby.GameEvents;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby.Audio {
	public class PracticeAmbience : MonoBehaviour {

		private AudioPlayer	audioPlayer;		// the audio player

		public PracticeAmbience () : base () {
		}

		void Awake () {
			// With audio disabled, no listener is registered and audioPlayer stays null, so the
			// handler never runs.
			if (!AudioController.Instance.DisableAudio) {

				RegisterEventHandlers();
			
				audioPlayer = FindObjectOfType(typeof(AudioPlayer)) as AudioPlayer;
			}
		}

		void OnDestroy () {
			ReleaseEventHandlers();
			audioPlayer = null;
		}

		#region EVENT
		
		
		/// <summary>
		/// Register event handlers 
		/// </summary>
		public void RegisterEventHandlers () {
			GameEventManager.Instance.AddEventListener<GameReadyToStart>(OnGameReadyToStart);
		}
		
		
		/// <summary>
		/// Release event handlers
		/// </summary>
		public void ReleaseEventHandlers () {
			// Skips removal when no GameEventManager exists.
			if (GameEventManager.Exists()) {
				GameEventManager.Instance.RemoveEventListener<GameReadyToStart>(OnGameReadyToStart);
			}
		}

		/// <summary>
		/// handler for Game Ready to Start
		/// </summary>
		/// <param name="eventData">event data</param>
		private void OnGameReadyToStart(GameReadyToStart eventData) {

			// Fixes the shared crowd excitement at 10 for practice, which other audio code reads
			// through AudioHelpers.
			AudioHelpers.Instance.CrowdExcitementLevel = 10;
			
			AudioEvent ambientAE = new AudioEvent(AudioItemNames.bed_practice_ambience, transform) { FadeIn = 2 };
			audioPlayer.Play(ambientAE);
		}
		
		#endregion 
		
		
	}
}
