// A plain stand-in for the Unity engine, not the real one: no sound is made; the audio clock runs with the game's own clock.
namespace UnityEngine
{
	public enum AudioSpeakerMode
	{
		Mode5point1 = 6,
	}

	public class AudioListener : Behaviour
	{
	}

	public class AudioClip : Object
	{
	}

	public static class AudioSettings
	{
		public static AudioSpeakerMode speakerMode { get; set; }

		/// <summary>Seconds of audio played since start: the host's unscaled game time.</summary>
		public static double dspTime { get { return Time.realtimeSinceStartup; } }
	}
}
