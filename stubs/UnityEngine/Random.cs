// Stand-in for UnityEngine's Random: one shared generator behind a lock (the level generator
// calls it from a worker thread). InitState(seed) makes a run repeatable.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static readonly object s_lock = new object();
		static System.Random s_rng = new System.Random();

		public static void InitState(int seed)
		{
			lock (s_lock) s_rng = new System.Random(seed);
		}

		// [0, 1], both ends included as in Unity
		public static float value
		{
			get { lock (s_lock) return s_rng.Next(0, 0x1000001) / (float)0x1000000; }
		}

		// float: both ends included
		public static float Range(float min, float max) => min + (max - min) * value;

		// int: max excluded; equal bounds give min; min > max gives (max, min]
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			lock (s_lock)
			{
				if (min < max) return (int)(min + (long)(s_rng.NextInt64((long)max - min)));
				return (int)(min - s_rng.NextInt64((long)min - max));
			}
		}
	}
}
