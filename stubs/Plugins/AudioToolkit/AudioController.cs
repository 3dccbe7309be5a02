// A plain stand-in for the audio toolkit's AudioController, not the real one: nothing is heard.
// It keeps the categories and their volumes, plays an item as an AudioObject on a new object
// (any non-empty id is an item; its category is "Default" until the caller sets another), and
// reports what plays. systemDeltaTime is the real time between its frames, whatever the time scale.
// The game adds InitializeAsync, handing back a finished request whose asset is a new object
// holding a (disabled) AudioController, and SetInstance, which makes that object's controller
// the instance.
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
	public bool DisableAudio;

	public static float systemDeltaTime { get; private set; }

	static AudioController sInstance;

	readonly Dictionary<string, AudioCategory> mCategories = new Dictionary<string, AudioCategory>();
	float mLastRealTime = -1f;

	/// <summary>The controller; one is created if there is none.</summary>
	public static AudioController Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new GameObject("AudioController").AddComponent<AudioController>();
			}
			return sInstance;
		}
	}

	public static bool DoesInstanceExist()
	{
		return sInstance != null;
	}

	public static ResourceRequest InitializeAsync()
	{
		GameObject go = new GameObject("AudioController");
		go.AddComponent<AudioController>().enabled = false;
		return EngineHost.FinishedRequest(go);
	}

	public static void SetInstance(GameObject go)
	{
		sInstance = go.GetComponent<AudioController>();
		DontDestroyOnLoad(go);
	}

	/// <summary>The named category, created at full volume the first time it is asked for.</summary>
	public static AudioCategory GetCategory(string name)
	{
		AudioCategory category;
		if (!Instance.mCategories.TryGetValue(name, out category))
		{
			category = new AudioCategory(name);
			Instance.mCategories[name] = category;
		}
		return category;
	}

	public static void SetCategoryVolume(string name, float volume)
	{
		GetCategory(name).Volume = volume;
	}

	public static AudioObject Play(string audioID, Transform parentObj)
	{
		if (Instance.DisableAudio)
		{
			return null;
		}
		if (string.IsNullOrEmpty(audioID))
		{
			Debug.LogWarning("AudioController: no audio item with an empty id");
			return null;
		}
		GameObject go = new GameObject("AudioObject " + audioID);
		if (parentObj != null)
		{
			go.transform.parent = parentObj;
			go.transform.localPosition = Vector3.zero;
		}
		AudioObject audioObject = go.AddComponent<AudioObject>();
		audioObject.audioID = audioID;
		audioObject.category = GetCategory("Default");
		return audioObject;
	}

	/// <summary>The audio objects that have not finished; paused ones only if includePausedAudio.</summary>
	public static AudioObject[] GetPlayingAudioObjects(bool includePausedAudio = false)
	{
		return GetPlaying(null, includePausedAudio);
	}

	public static AudioObject[] GetPlayingAudioObjectsInCategory(string categoryName, bool includePausedAudio = false)
	{
		return GetPlaying(categoryName, includePausedAudio);
	}

	static AudioObject[] GetPlaying(string categoryName, bool includePausedAudio)
	{
		List<AudioObject> playing = new List<AudioObject>();
		foreach (AudioObject audioObject in FindObjectsOfType<AudioObject>())
		{
			if (audioObject.finished || (audioObject.IsPaused && !includePausedAudio))
			{
				continue;
			}
			if (categoryName == null || (audioObject.category != null && audioObject.category.Name == categoryName))
			{
				playing.Add(audioObject);
			}
		}
		return playing.ToArray();
	}

	public static void Stop(string audioID, float fadeOut)
	{
		foreach (AudioObject audioObject in GetPlayingAudioObjects(true))
		{
			if (audioObject.audioID == audioID)
			{
				audioObject.Stop(fadeOut);
			}
		}
	}

	public static void PauseAll(float fadeOut)
	{
		foreach (AudioObject audioObject in GetPlayingAudioObjects())
		{
			audioObject.Pause(fadeOut);
		}
	}

	public static void PauseCategory(string categoryName, float fadeOut)
	{
		foreach (AudioObject audioObject in GetPlayingAudioObjectsInCategory(categoryName))
		{
			audioObject.Pause(fadeOut);
		}
	}

	public static void UnpauseCategory(string categoryName, float fadeIn)
	{
		foreach (AudioObject audioObject in GetPlayingAudioObjectsInCategory(categoryName, true))
		{
			audioObject.Unpause(fadeIn);
		}
	}

	void Awake()
	{
		if (sInstance == null)
		{
			sInstance = this;
		}
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		systemDeltaTime = mLastRealTime < 0f ? 0f : now - mLastRealTime;
		mLastRealTime = now;
	}

	void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}
}
