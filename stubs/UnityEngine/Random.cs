// A plain stand-in for the Unity engine, not the real one: a seedable, deterministic random source.
namespace UnityEngine
{
	public static class Random
	{
		static int seedValue;
		static System.Random generator = new System.Random(0);

		/// <summary>Setting the seed restarts the sequence; EngineHost.Reset sets it back to 0.</summary>
		public static int seed
		{
			get { return seedValue; }
			set { seedValue = value; generator = new System.Random(value); }
		}

		/// <summary>From 0 to 1, both included.</summary>
		public static float value { get { return (float)(generator.Next() / (double)(int.MaxValue - 1)); } }

		/// <summary>From min to max, both included.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }

		/// <summary>From min included to max excluded; min when they are equal.</summary>
		public static int Range(int min, int max)
		{
			if (max == min) return min;
			return max > min ? generator.Next(min, max) : min - generator.Next(0, min - max);
		}
	}
}
