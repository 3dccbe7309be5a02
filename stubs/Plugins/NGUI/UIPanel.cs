// A plain stand-in for the NGUI-style UI toolkit's UIPanel, not the real one: it keeps its alpha
// and depth and draws nothing. Nothing sets up clipping, so its clip region is the whole screen.
using UnityEngine;

public class UIPanel : UIRect
{
	public int depth;

	float mAlpha = 1f;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	/// <summary>Centre (x, y) and size (z, w) of the visible area.</summary>
	public Vector4 finalClipRegion
	{
		get { return new Vector4(0f, 0f, Screen.width, Screen.height); }
	}
}
