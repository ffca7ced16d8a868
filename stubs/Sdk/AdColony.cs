// Stand-in for the AdColony video-ad SDK (not the real SDK): no ads are ever filled; calls are logged.
using System;
using UnityEngine;

public static class AdColony
{
#pragma warning disable 0067 // no video ever starts without fill
	public static event Action OnVideoStarted;
#pragma warning restore 0067
	public static event Action<bool> OnVideoFinished;

	public static void Configure(string appVersion, string appId, params string[] zoneIds)
	{
		Debug.Log(string.Format("[AdColony] Configure {0} app {1}, {2} zone(s)", appVersion, appId, zoneIds == null ? 0 : zoneIds.Length));
	}

	public static bool IsVideoAvailable()
	{
		return false;
	}

	/// <summary>
	/// With no fill nothing starts and the video ends at once as not shown.
	/// </summary>
	public static void ShowVideoAd()
	{
		Debug.Log("[AdColony] ShowVideoAd: no fill");
		OnVideoFinished?.Invoke(false);
	}
}
