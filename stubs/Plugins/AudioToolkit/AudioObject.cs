// A plain stand-in for the audio toolkit's AudioObject, not the real one: nothing is heard. It
// records what plays (id, category, volume, pitch); no clip length is known (no sound data is
// loaded), so a sound plays until it is stopped, at once or after a fade-out that runs from its
// scheduled DSP time on, pauses not counted. Stopping calls completelyPlayedDelegate and destroys
// the object.
using UnityEngine;

public class AudioObject : MonoBehaviour
{
	public delegate void AudioEventDelegate(AudioObject audioObject);

	public AudioEventDelegate completelyPlayedDelegate;

	public string audioID;
	public AudioCategory category;
	public AudioSubItem subItem = new AudioSubItem();
	public float volumeItem = 1f;
	public float pitch = 1f;
	public double scheduledPlayingAtDspTime;

	internal bool finished;
	bool paused;
	float fadeTime;      // seconds left of a fade-out
	bool fadeToPause;    // the running fade-out ends in a pause rather than a stop

	internal bool IsPaused
	{
		get { return paused; }
	}

	public void Stop()
	{
		Stop(0f);
	}

	public void Stop(float fadeOut)
	{
		if (finished)
		{
			return;
		}
		if (fadeOut > 0f && !paused)
		{
			fadeTime = fadeOut;
			fadeToPause = false;
			return;
		}
		Finish();
	}

	public void Pause()
	{
		Pause(0f);
	}

	public void Pause(float fadeOut)
	{
		if (finished || paused)
		{
			return;
		}
		if (fadeOut > 0f)
		{
			fadeTime = fadeOut;
			fadeToPause = true;
			return;
		}
		paused = true;
	}

	/// <summary>Fades the sound in from silence (nothing is heard, so nothing changes).</summary>
	public void FadeIn(float fadeInTime)
	{
	}

	/// <summary>Plays on from where it paused (the fade-in is not heard either).</summary>
	public void Unpause(float fadeIn)
	{
		paused = false;
		if (fadeToPause)
		{
			fadeTime = 0f;
		}
	}

	void Update()
	{
		if (finished || paused || AudioSettings.dspTime < scheduledPlayingAtDspTime)
		{
			return;
		}
		if (fadeTime > 0f)
		{
			fadeTime -= AudioController.systemDeltaTime;
			if (fadeTime <= 0f)
			{
				fadeTime = 0f;
				if (fadeToPause)
				{
					paused = true;
					return;
				}
				Finish();
			}
		}
	}

	void Finish()
	{
		finished = true;
		if (completelyPlayedDelegate != null)
		{
			completelyPlayedDelegate(this);
		}
		Destroy(gameObject);
	}
}
