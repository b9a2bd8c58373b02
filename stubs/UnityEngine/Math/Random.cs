// Stand-in for the Unity engine: Random (headless, for the game's own code).
using System;

namespace UnityEngine
{
	// Seedable random numbers: the same seed gives the same sequence (System.Random underneath).
	public sealed class Random
	{
		private const int DefaultSeed = 0;
		// value has 2^24 + 1 evenly spaced outcomes in [0, 1], both ends included.
		private const int ValueSteps = 1 << 24;

		private static int _seed = DefaultSeed;
		private static System.Random _generator = new System.Random(DefaultSeed);

		private Random()
		{
		}

		// The seed last set; setting it restarts the sequence.
		public static int seed
		{
			get { return _seed; }
			set
			{
				_seed = value;
				_generator = new System.Random(value);
			}
		}

		// In [0, 1], both ends included.
		public static float value
		{
			get { return _generator.Next(ValueSteps + 1) / (float)ValueSteps; }
		}

		// In [min, max], both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// In [min, max): max excluded; min when they are equal; in (max, min] when max < min.
		public static int Range(int min, int max)
		{
			if (min < max)
			{
				return (int)(min + _generator.NextInt64((long)max - min));
			}
			if (min > max)
			{
				return (int)(min - _generator.NextInt64((long)min - max));
			}
			return min;
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f)
					{
						return p;
					}
				}
			}
		}
	}
}
