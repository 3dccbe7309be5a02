using UnityEngine;

namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// What AudioPlayer is asked to play: an audio item (or, for speech samples, an audio id by
	/// name), where, and how. A new event names ERROR, so it plays nothing until AudioItemName is
	/// set. A category left unset keeps the one the toolkit gives the item.
	/// </summary>
	public class AudioEvent
	{
		private string audioID;
		private AudioCategories category;
		private bool hasCategory;

		public AudioEvent()
		{
			Clear();
		}

		public AudioEvent(AudioItemNames audioItemName, Transform parent = null) : this()
		{
			AudioItemName = audioItemName;
			Parent = parent;
		}

		public AudioEvent(string audioID, AudioCategories category, Transform parent) : this()
		{
			this.audioID = audioID;
			Category = category;
			Parent = parent;
		}

		public AudioItemNames AudioItemName { get; set; }

		public AudioCategories Category
		{
			get { return category; }
			set
			{
				category = value;
				hasCategory = true;
			}
		}

		/// <summary>
		/// Seconds over which the sound fades in; 0 starts it at full volume.
		/// </summary>
		public float FadeIn { get; set; }

		/// <summary>
		/// Seconds from now until the sound starts.
		/// </summary>
		public float Delay { get; set; }

		public float Volume { get; set; }

		public float Pitch { get; set; }

		/// <summary>
		/// The sound follows this transform; with none it plays at the origin.
		/// </summary>
		public Transform Parent { get; set; }

		/// <summary>
		/// The toolkit's id for the sound: the name given, else the item's name.
		/// </summary>
		internal string AudioID
		{
			get { return audioID ?? AudioItemName.ToString(); }
		}

		/// <summary>
		/// True when there is something to play: a name, or an item other than ERROR and NoOp.
		/// </summary>
		internal bool IsPlayable
		{
			get { return audioID != null || (AudioItemName != AudioItemNames.ERROR && AudioItemName != AudioItemNames.NoOp); }
		}

		internal bool HasCategory
		{
			get { return hasCategory; }
		}

		/// <summary>
		/// Back to a new event: ERROR, no category, full volume, normal pitch, no fade, delay or parent.
		/// </summary>
		public void Clear()
		{
			audioID = null;
			AudioItemName = AudioItemNames.ERROR;
			category = default(AudioCategories);
			hasCategory = false;
			FadeIn = 0f;
			Delay = 0f;
			Volume = 1f;
			Pitch = 1f;
			Parent = null;
		}
	}
}
