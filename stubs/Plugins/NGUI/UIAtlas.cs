// A plain stand-in for the NGUI-style UI toolkit's UIAtlas, not the real one: a named list of
// sprites (there is no sprite art, so it holds only what is put in it).
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public List<string> spriteNames = new List<string>();

	public List<string> GetListOfSprites()
	{
		return new List<string>(spriteNames);
	}
}
