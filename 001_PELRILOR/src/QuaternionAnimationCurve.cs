using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An orientation over time, such as a clip's root rotation that the tackle editor samples frame
/// by frame. Evaluate slerps between the two keys around the time and holds the first and last
/// values outside them; with no keys it gives the identity.
/// </summary>
[Serializable]
public class QuaternionAnimationCurve
{
	[SerializeField]
	private List<float> times = new List<float>();
	[SerializeField]
	private List<Quaternion> values = new List<Quaternion>();

	/// <summary>
	/// Keys stay in time order; a key at a time already keyed goes after the existing one.
	/// </summary>
	public void AddKey(float time, Quaternion value)
	{
		int index = Vector3AnimationCurve.InsertIndex(times, time);
		times.Insert(index, time);
		values.Insert(index, value);
	}

	public Quaternion Evaluate(float time)
	{
		if (times.Count == 0)
		{
			return Quaternion.identity;
		}
		float t;
		int next = Vector3AnimationCurve.Segment(times, time, out t);
		return next == 0 ? values[0] : Quaternion.Slerp(values[next - 1], values[next], t);
	}
}
