// A plain stand-in for the NGUI-style UI toolkit's TweenAlpha, not the real one: it sets the alpha
// of the widget or panel on its own object.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;

	protected override void OnUpdate(float factor)
	{
		if (mRect == null)
		{
			mRect = GetComponent<UIRect>();
		}
		if (mRect != null)
		{
			mRect.alpha = Mathf.Lerp(from, to, factor);
		}
	}
}
