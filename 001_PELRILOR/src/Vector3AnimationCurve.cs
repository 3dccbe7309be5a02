using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Vector3 over time, such as a clip's root position that the tackle editor samples frame by
/// frame. Evaluate interpolates linearly between the two keys around the time and holds the first
/// and last values outside them; with no keys it gives zero.
/// </summary>
[Serializable]
public class Vector3AnimationCurve
{
	[SerializeField]
	private List<float> times = new List<float>();
	[SerializeField]
	private List<Vector3> values = new List<Vector3>();

	/// <summary>
	/// Keys stay in time order; a key at a time already keyed goes after the existing one.
	/// </summary>
	public void AddKey(float time, Vector3 value)
	{
		int index = InsertIndex(times, time);
		times.Insert(index, time);
		values.Insert(index, value);
	}

	public Vector3 Evaluate(float time)
	{
		if (times.Count == 0)
		{
			return Vector3.zero;
		}
		float t;
		int next = Segment(times, time, out t);
		return next == 0 ? values[0] : Vector3.Lerp(values[next - 1], values[next], t);
	}

	internal static int InsertIndex(List<float> times, float time)
	{
		int index = times.Count;
		while (index > 0 && times[index - 1] > time)
		{
			index--;
		}
		return index;
	}

	/// <summary>
	/// The key at or after time (the last key past the end, 0 before the start) and how far time
	/// lies from the key before it to that key, from 0 to 1.
	/// </summary>
	internal static int Segment(List<float> times, float time, out float t)
	{
		t = 1f;
		int last = times.Count - 1;
		if (time <= times[0])
		{
			return 0;
		}
		if (time >= times[last])
		{
			return last;
		}
		int next = 1;
		while (times[next] < time)
		{
			next++;
		}
		float span = times[next] - times[next - 1];
		t = span > 0f ? (time - times[next - 1]) / span : 1f;
		return next;
	}
}
