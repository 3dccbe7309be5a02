// A plain stand-in for the JPGEncoder library, not the real one: it encodes nothing. The engine
// stand-in's textures hold no drawn pixels and give none out, so there is no image to encode; the
// encoder is done at once and hands back no bytes (ScreenshotCreator then saves no file).
using UnityEngine;

public class JPGEncoder
{
	public bool isDone;

	public JPGEncoder(Texture2D texture, float quality)
	{
		isDone = true;
	}

	public byte[] GetBytes()
	{
		return new byte[0];
	}
}
