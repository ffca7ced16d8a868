using System.Collections.Generic;
using LanvoRix;
using LanvoRix.Tracking;
using UnityEngine;

/// <summary>
/// Hands each game event to the registered trackers and logs it.
/// </summary>
public class Trackers : Singleton<Trackers>
{
	private readonly List<ITracker> trackers = new List<ITracker>();

	public void AddTracker(ITracker tracker)
	{
		trackers.Add(tracker);
	}

	public void Track(IGameEvent gameEvent)
	{
		Debug.Log("[Tracking] " + gameEvent);
		foreach (ITracker tracker in trackers.ToArray())
		{
			tracker.Track(gameEvent);
		}
	}
}
