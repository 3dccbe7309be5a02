// A plain stand-in for the Unity engine, not the real one: a curve through keyframes, cubic Hermite between them.
using System;

namespace UnityEngine
{
	public struct Keyframe
	{
		internal float time;
		internal float value;
		internal float inTangent;
		internal float outTangent;

		/// <summary>A key at time with value and flat tangents.</summary>
		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = 0f;
			outTangent = 0f;
		}
	}

	public class AnimationCurve
	{
		readonly Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = (Keyframe[])keys.Clone();
			Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time));
		}

		/// <summary>The curve's value at time; it holds the first and last values outside the keys.</summary>
		public float Evaluate(float time)
		{
			if (keys.Length == 0)
				return 0f;
			if (time <= keys[0].time)
				return keys[0].value;
			int last = keys.Length - 1;
			if (time >= keys[last].time)
				return keys[last].value;
			int i = 1;
			while (keys[i].time < time)
				i++;
			Keyframe a = keys[i - 1], b = keys[i];
			float span = b.time - a.time;
			if (span <= 0f)
				return b.value;
			float s = (time - a.time) / span;
			float s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * span * a.outTangent
				+ (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * span * b.inTangent;
		}
	}
}
