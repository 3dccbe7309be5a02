// A plain stand-in for the NGUI-style UI toolkit's NGUIMath, not the real one.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>0xRRGGBBAA to a colour.</summary>
	public static Color HexToColor(uint val)
	{
		return new Color(((val >> 24) & 0xFF) / 255f, ((val >> 16) & 0xFF) / 255f, ((val >> 8) & 0xFF) / 255f, (val & 0xFF) / 255f);
	}
}
