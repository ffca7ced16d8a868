using LanvoRix;
using LanvoRix.Tracking;
using UnityEngine;

/// <summary>
/// Logs each game event; the game registers no trackers to hand them on to.
/// </summary>
public class Trackers : Singleton<Trackers>
{
	public void Track(IGameEvent gameEvent)
	{
		Debug.Log("[Tracking] " + gameEvent);
	}
}
