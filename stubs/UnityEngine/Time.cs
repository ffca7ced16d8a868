// Stand-in for the Unity engine's Time (not the real engine): a clock that only the frame loop moves.
namespace UnityEngine
{
	public static class Time
	{
		internal static double now;
		internal static int frames;

		public static float time { get { return (float)now; } }
		public static float realtimeSinceStartup { get { return (float)now; } }
		public static float deltaTime { get; private set; }
		public static int frameCount { get { return frames; } }

		internal static void Advance(float seconds)
		{
			deltaTime = seconds;
			now += seconds;
			frames++;
		}

		internal static void Reset()
		{
			now = 0;
			frames = 0;
			deltaTime = 0f;
		}
	}
}
