// A plain stand-in for the audio toolkit's PoolableReference, not the real one: a reference that
// reads null once its object was destroyed or, for an audio object, has stopped.
using UnityEngine;

public class PoolableReference<T> where T : Component
{
	T mObject;

	public void Set(T obj)
	{
		mObject = obj;
	}

	public T Get()
	{
		if (mObject == null)
		{
			return null;
		}
		AudioObject audioObject = mObject as AudioObject;
		if (audioObject != null && audioObject.finished)
		{
			return null;
		}
		return mObject;
	}

	public void Reset()
	{
		mObject = null;
	}
}
