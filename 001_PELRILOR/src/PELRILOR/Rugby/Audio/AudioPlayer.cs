using System.Collections;
using UnityEngine;

namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// Plays AudioEvents through the audio toolkit. Play starts an item at once. PlayAsync first
	/// loads the clip (speech samples, crowd reactions and stadium PA are not kept loaded) and then
	/// plays it, telling the caller when it is done; PlaySnd does the same with no one to tell.
	/// The speech playing now is kept in SpeechReference.
	/// </summary>
	public class AudioPlayer : MonoBehaviour
	{
		/// <summary>
		/// Told when a PlayAsync has loaded its clip and started it (or found nothing to start).
		/// </summary>
		public interface IAudioCallback
		{
			void OnAsyncFinished();
		}

		/// <summary>
		/// Clips load from Resources under this folder, by audio id.
		/// </summary>
		private const string ClipFolder = "Audio/";

		private int asyncLoads;
		private int stadiumPALoads;
		private PoolableReference<AudioObject> speechReference = new PoolableReference<AudioObject>();

		/// <summary>
		/// True while a clip other than a stadium PA one is loading.
		/// </summary>
		public bool IsLoadingAsync
		{
			get { return asyncLoads > 0; }
		}

		public bool IsStadiumPALoadingAsync
		{
			get { return stadiumPALoads > 0; }
		}

		/// <summary>
		/// Set while stadium PA clips load: they are dropped when loaded instead of played. The
		/// flag clears when the last of them has loaded.
		/// </summary>
		public bool ForceAssetUnload { get; set; }

		public PoolableReference<AudioObject> SpeechReference
		{
			get { return speechReference; }
		}

		/// <summary>
		/// Starts the event's sound now. Returns null when there is nothing to play or the toolkit
		/// plays nothing (audio disabled).
		/// </summary>
		public AudioObject Play(AudioEvent audioEvent)
		{
			if (audioEvent == null || !audioEvent.IsPlayable)
			{
				return null;
			}

			AudioObject audioObject = AudioController.Play(audioEvent.AudioID, audioEvent.Parent);
			if (audioObject != null)
			{
				if (audioEvent.HasCategory)
				{
					audioObject.category = AudioController.GetCategory(audioEvent.Category.ToString());
				}
				audioObject.volumeItem = audioEvent.Volume;
				audioObject.pitch = audioEvent.Pitch;
				if (audioEvent.Delay > 0f)
				{
					audioObject.scheduledPlayingAtDspTime = AudioSettings.dspTime + audioEvent.Delay;
				}
				if (audioEvent.FadeIn > 0f)
				{
					audioObject.FadeIn(audioEvent.FadeIn);
				}
			}
			return audioObject;
		}

		/// <summary>
		/// Loads the event's clip and plays it, with no callback.
		/// </summary>
		public void PlaySnd(AudioEvent audioEvent)
		{
			StartCoroutine(PlayAsync(audioEvent, null));
		}

		/// <summary>
		/// Loads the event's clip over the next frames, then plays it; a speech sample becomes the
		/// SpeechReference. The callback is told at the end either way.
		/// </summary>
		public IEnumerator PlayAsync(AudioEvent audioEvent, IAudioCallback callback)
		{
			bool stadiumPA = audioEvent.HasCategory && audioEvent.Category == AudioCategories.StadiumPA;
			if (stadiumPA)
			{
				stadiumPALoads++;
			}
			else
			{
				asyncLoads++;
			}

			ResourceRequest request = Resources.LoadAsync(ClipFolder + audioEvent.AudioID, typeof(AudioClip));
			yield return request;
			AudioClip clip = request.asset as AudioClip;

			if (stadiumPA)
			{
				stadiumPALoads--;
			}
			else
			{
				asyncLoads--;
			}

			if (stadiumPA && ForceAssetUnload)
			{
				UnloadClipAsync(clip);
				if (stadiumPALoads == 0)
				{
					ForceAssetUnload = false;
				}
			}
			else
			{
				AudioObject audioObject = Play(audioEvent);
				if (audioObject != null)
				{
					audioObject.subItem.Clip = clip;
					if (audioEvent.HasCategory && audioEvent.Category == AudioCategories.Speech)
					{
						speechReference.Set(audioObject);
					}
				}
			}

			if (callback != null)
			{
				callback.OnAsyncFinished();
			}
		}

		/// <summary>
		/// Releases a clip loaded by PlayAsync once its sound has stopped.
		/// </summary>
		public void UnloadClipAsync(AudioClip clip)
		{
			if (clip != null)
			{
				Resources.UnloadAsset(clip);
			}
		}
	}
}
