// Stand-in for the Unity engine's Random (not the real engine): one System.Random behind Range, value and InitState.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random source = new System.Random();

		public static void InitState(int seed)
		{
			source = new System.Random(seed);
		}

		// From min up to but not including max (swapped when max is below min).
		public static int Range(int min, int max)
		{
			if (max < min) return source.Next(max, min);
			return min == max ? min : source.Next(min, max);
		}

		// From min to max, both included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// From 0 to 1, both included.
		public static float value { get { return (float)(source.Next() / (double)(int.MaxValue - 1)); } }
	}
}
