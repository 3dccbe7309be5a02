using UnityEngine;

namespace PELRILOR.Rugby.Audio
{
	/// <summary>
	/// One of the amounts Crowd adds to the crowd intensity floor, in intensity points. Clearing drops
	/// it to 0 at once; resetting, done each frame while its cause is absent, lets it fall back to 0
	/// over a few seconds.
	/// </summary>
	public class CrowdBedModifier
	{
		/// <summary>
		/// Intensity points per second a reset modifier falls by.
		/// </summary>
		private const float ResetRate = 20.0f;

		public float Value { get; set; }

		public void ClearModifier()
		{
			Value = 0f;
		}

		public void ResetModifier()
		{
			Value = Mathf.MoveTowards(Value, 0f, ResetRate * Time.deltaTime);
		}
	}
}
