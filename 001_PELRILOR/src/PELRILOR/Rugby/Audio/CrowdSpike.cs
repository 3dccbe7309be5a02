using UnityEngine;

namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// A short burst of crowd excitement, from a preset {value, duration in seconds}: the value is
	/// the share of the remaining headroom it takes, and Crowd lowers CurrentValue along its falloff
	/// curve as the time runs out. A duration of 0 lasts until the spikes are cleared.
	/// </summary>
	public class CrowdSpike
	{
		private float duration;
		private float startTime;

		public CrowdSpike(float[] preset)
		{
			OriginalValue = preset[0];
			CurrentValue = preset[0];
			duration = preset[1];
			startTime = Time.time;
		}

		public float OriginalValue { get; private set; }

		public float CurrentValue { get; set; }

		/// <summary>
		/// The share of its time still to run: 1 when new, 0 when over.
		/// </summary>
		public float RemainingNormalized()
		{
			if (duration <= 0f)
			{
				return 1f;
			}
			return Mathf.Clamp01(1f - (Time.time - startTime) / duration);
		}

		public bool HasExpired()
		{
			return duration > 0f && Time.time - startTime >= duration;
		}
	}
}
