// A plain stand-in for the NGUI-style UI toolkit's UITweener, not the real one: it runs its tween
// once over `duration` seconds in Update, forward (0 to 1) or in reverse (1 to 0), then disables
// itself. A tween that is enabled plays forward, as one placed in a scene does.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;

	float mFactor;
	bool mForward = true;

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	public void Play(bool forward)
	{
		mForward = forward;
		enabled = true;
	}

	/// <summary>Back to the start of the direction it plays in.</summary>
	public void ResetToBeginning()
	{
		ResetToBeginning(mForward);
	}

	/// <summary>Back to the start of the given direction: 0 going forward, 1 in reverse.</summary>
	public void ResetToBeginning(bool forward)
	{
		mFactor = forward ? 0f : 1f;
		OnUpdate(mFactor);
	}

	protected virtual void Update()
	{
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		mFactor = Mathf.Clamp01(mFactor + (mForward ? step : -step));
		OnUpdate(mFactor);
		if (mFactor == (mForward ? 1f : 0f))
		{
			enabled = false;
		}
	}

	/// <summary>Applies the tween at factor (0 = from, 1 = to).</summary>
	protected abstract void OnUpdate(float factor);
}
