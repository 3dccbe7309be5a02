// A plain stand-in for the NGUI-style UI toolkit's UILabel, not the real one: it keeps its text
// and font; nothing is drawn, so the printed size is an estimate from the text and font size.
using UnityEngine;

public class UILabel : UIWidget
{
	public string text = string.Empty;
	public UIFont bitmapFont;
	public int fontSize = 16;

	/// <summary>About half the font size per character of the longest line, one font size per line.</summary>
	public Vector2 printedSize
	{
		get
		{
			if (string.IsNullOrEmpty(text))
			{
				return Vector2.zero;
			}
			string[] lines = text.Split('\n');
			int longest = 0;
			foreach (string line in lines)
			{
				longest = Mathf.Max(longest, line.Length);
			}
			return new Vector2(longest * fontSize * 0.5f, lines.Length * fontSize);
		}
	}
}
