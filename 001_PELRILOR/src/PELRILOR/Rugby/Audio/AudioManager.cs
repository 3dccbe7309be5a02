using UnityEngine;

namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// The scene's audio object: holds the prefabs RugbyGame instantiates for a match (the match
	/// audio, or the practice audio), the language folder of the speech samples and the random
	/// numbers the speech system draws.
	/// </summary>
	public class AudioManager : MonoBehaviour
	{
		public GameObject BackendAudioPrefab;
		public GameObject PracticeAudioPrefab;

		public static System.Random RandomNumber = new System.Random();

		/// <summary>
		/// The speech samples' folder: French for the French game (which loads the French sample
		/// list), English otherwise.
		/// </summary>
		public static string SpeechLanguage
		{
			get { return Language.CurrentLanguage() == LanguageCode.FR ? "FR" : "EN"; }
		}
	}
}
