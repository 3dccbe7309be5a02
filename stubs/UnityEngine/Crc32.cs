// A plain stand-in for the Unity engine, not the real one: the CRC-32 checksum (reflected polynomial 0xEDB88320) that PNG files and name hashes use.
namespace UnityEngine
{
	internal static class Crc32
	{
		/// <summary>Carries crc on over count bytes of data from start; begin with 0xFFFFFFFF and invert the end result.</summary>
		internal static uint Update(uint crc, byte[] data, int start, int count)
		{
			for (int i = start; i < start + count; i++)
			{
				crc ^= data[i];
				for (int bit = 0; bit < 8; bit++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return crc;
		}
	}
}
