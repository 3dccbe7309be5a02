// A plain stand-in for the NGUI-style UI toolkit's UIWidget, not the real one: it keeps what is
// set on it (colour, alpha, depth, size, pivot) and draws nothing.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;
	public Pivot pivot = Pivot.Center;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	/// <summary>Where the pivot sits in the widget, from (0, 0) at the bottom left to (1, 1) at the top right.</summary>
	public Vector2 pivotOffset
	{
		get
		{
			float x = pivot == Pivot.TopLeft || pivot == Pivot.Left || pivot == Pivot.BottomLeft ? 0f
				: pivot == Pivot.TopRight || pivot == Pivot.Right || pivot == Pivot.BottomRight ? 1f : 0.5f;
			float y = pivot == Pivot.BottomLeft || pivot == Pivot.Bottom || pivot == Pivot.BottomRight ? 0f
				: pivot == Pivot.TopLeft || pivot == Pivot.Top || pivot == Pivot.TopRight ? 1f : 0.5f;
			return new Vector2(x, y);
		}
	}
}
