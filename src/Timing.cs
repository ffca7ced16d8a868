using System;

/// <summary>
/// Absolute game time in seconds: the UTC time when the engine clock started plus that clock, so
/// saved finish times stay valid across runs and the clock can be fast-forwarded.
/// </summary>
public static class Timing
{
	private static double startedAt = UtcSeconds;
	private static float lastClock;

	private static double UtcSeconds
	{
		get { return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds; }
	}

	public static double time
	{
		get
		{
			float clock = UnityEngine.Time.time;
			if (clock < lastClock)
			{
				// The engine clock started again (a new run in this process): go on from the later of
				// now and where the last run stopped.
				startedAt = Math.Max(UtcSeconds, startedAt + lastClock);
			}
			lastClock = clock;
			return startedAt + clock;
		}
	}
}
