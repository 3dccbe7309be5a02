// A plain stand-in for the NGUI-style UI toolkit's UIFont, not the real one: a font that is
// dynamic when it wraps an engine Font.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public Font dynamicFont;

	public bool isDynamic
	{
		get { return dynamicFont != null; }
	}

	/// <summary>True when one of the font's characters is c.</summary>
	public static bool DoesFontContainCharacter(CharacterInfo[] characters, char c)
	{
		if (characters == null)
		{
			return false;
		}
		foreach (CharacterInfo info in characters)
		{
			if (info.index == c)
			{
				return true;
			}
		}
		return false;
	}
}
