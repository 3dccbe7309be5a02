// A plain stand-in for the NGUI-style UI toolkit's UITexture, not the real one: it keeps its
// texture and draws nothing.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture;
}
