// A plain stand-in for the NGUI-style UI toolkit's UICamera, not the real one: there is no
// pointer, so it only watches the screen size and calls onScreenResize when it changes.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public delegate void OnScreenResize();

	public static OnScreenResize onScreenResize;

	int mWidth;
	int mHeight;

	void Start()
	{
		mWidth = Screen.width;
		mHeight = Screen.height;
	}

	void Update()
	{
		if (mWidth != Screen.width || mHeight != Screen.height)
		{
			mWidth = Screen.width;
			mHeight = Screen.height;
			if (onScreenResize != null)
			{
				onScreenResize();
			}
		}
	}
}
