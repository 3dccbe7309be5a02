// A plain stand-in for the NGUI-style UI toolkit's UIRect, not the real one: the common base of
// widgets and panels, so that a tween can set the alpha of whichever one it sits on.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}
