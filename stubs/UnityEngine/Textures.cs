// A plain stand-in for the Unity engine, not the real one: textures hold their size and pixels; nothing is drawn into them.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		ARGB32 = 5,
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
	}

	public enum FilterMode
	{
		Bilinear = 1,
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		ARGBHalf = 2,
		ARGBFloat = 11,
		DefaultHDR = 9,
	}

	public enum RenderTextureReadWrite
	{
		Linear = 1,
		sRGB = 2,
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public float mipMapBias { get; set; }
	}

	public class Texture2D : Texture
	{
		// Row by row from the bottom-left corner, as the engine numbers pixels.
		Color[] pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap)
		{
		}

		/// <summary>Takes the image data; the bytes are not decoded, so the pixels stay as they are.</summary>
		public bool LoadImage(byte[] data) { return true; }

		/// <summary>Copies from the active render texture, into which nothing is drawn, so the pixels stay as they are.</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

		public void Apply() { }

		/// <summary>The pixels stay as they are: the stand-in keeps textures uncompressed.</summary>
		public void Compress(bool highQuality) { }

		/// <summary>The pixels as a PNG file: 8-bit RGBA, top row first.</summary>
		public byte[] EncodeToPNG()
		{
			byte[] raw = new byte[height * (1 + width * 4)];
			int at = 0;
			for (int row = height - 1; row >= 0; row--)
			{
				raw[at++] = 0; // no filter
				for (int column = 0; column < width; column++)
				{
					Color c = pixels[row * width + column];
					raw[at++] = ToByte(c.r);
					raw[at++] = ToByte(c.g);
					raw[at++] = ToByte(c.b);
					raw[at++] = ToByte(c.a);
				}
			}
			byte[] compressed;
			using (var buffer = new MemoryStream())
			{
				using (var zlib = new ZLibStream(buffer, CompressionLevel.Optimal))
					zlib.Write(raw, 0, raw.Length);
				compressed = buffer.ToArray();
			}
			using (var png = new MemoryStream())
			{
				png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
				byte[] header = new byte[13];
				WriteBigEndian(header, 0, (uint)width);
				WriteBigEndian(header, 4, (uint)height);
				header[8] = 8; // bits per channel
				header[9] = 6; // RGBA
				WriteChunk(png, "IHDR", header);
				WriteChunk(png, "IDAT", compressed);
				WriteChunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		static byte ToByte(float channel) { return (byte)Math.Round(Mathf.Clamp01(channel) * 255f); }

		static void WriteChunk(Stream png, string type, byte[] data)
		{
			byte[] head = new byte[8];
			WriteBigEndian(head, 0, (uint)data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			png.Write(head, 0, 8);
			png.Write(data, 0, data.Length);
			uint crc = Crc32.Update(0xFFFFFFFFu, head, 4, 4);
			crc = Crc32.Update(crc, data, 0, data.Length) ^ 0xFFFFFFFFu;
			byte[] tail = new byte[4];
			WriteBigEndian(tail, 0, crc);
			png.Write(tail, 0, 4);
		}

		static void WriteBigEndian(byte[] into, int at, uint value)
		{
			into[at] = (byte)(value >> 24);
			into[at + 1] = (byte)(value >> 16);
			into[at + 2] = (byte)(value >> 8);
			into[at + 3] = (byte)value;
		}
	}

	public class RenderTexture : Texture
	{
		/// <summary>The render target that ReadPixels reads from; null for the screen.</summary>
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			return new RenderTexture(width, height, depthBuffer, format);
		}

		public static void ReleaseTemporary(RenderTexture temp) { }

		public void Release() { }
	}
}
