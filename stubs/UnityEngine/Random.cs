// Stand-in for the Unity engine's Random (not the real engine): one System.Random behind Range.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random source = new System.Random();

		// From min up to but not including max (swapped when max is below min).
		public static int Range(int min, int max)
		{
			return max < min ? source.Next(max, min) : source.Next(min, max);
		}

		// From min to max, both included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * (float)(source.Next() / (double)(int.MaxValue - 1));
		}
	}
}
