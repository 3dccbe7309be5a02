using UnityEngine;

using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.Audio {
	/// <summary>
	/// Use for testing speech events in a test scene, not called in the actual game
	/// </summary>
	public class SpeechTestbed : MonoBehaviour {

		private AudioManager audioManager = null;
		private SpeechManager speechManager = null;

		// Use this for initialization
		void Start () {
			// Either field stays null if the scene has no object of that type.
			this.audioManager   = FindObjectOfType(typeof(AudioManager)) as AudioManager;
			this.speechManager  = FindObjectOfType(typeof(SpeechManager)) as SpeechManager;
		}

		/// <summary>
		/// Dropping the references here keeps destroyed managers from being held after this object
		/// is destroyed.
		/// </summary>
		void OnDestroy() {
			this.audioManager = null;
			this.speechManager = null;
		}

		// Update is called once per frame
		void Update () {
		}
	}
}
