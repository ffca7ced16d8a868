// Stand-in for the AdColony video-ad SDK (not the real SDK): a video is filled only with env AD_VIDEO_FILL=1 (VideoAdFill); calls are logged.
using System;
using UnityEngine;

public static class AdColony
{
	public static event Action OnVideoStarted;
	public static event Action<bool> OnVideoFinished;

	public static void Configure(string appVersion, string appId, params string[] zoneIds)
	{
		Debug.Log(string.Format("[AdColony] Configure {0} app {1}, {2} zone(s)", appVersion, appId, zoneIds == null ? 0 : zoneIds.Length));
	}

	public static bool IsVideoAvailable()
	{
		return VideoAdFill.Filled;
	}

	/// <summary>
	/// With fill the video starts at once and finishes as shown on the next frame; without, nothing
	/// starts and the video ends at once as not shown.
	/// </summary>
	public static void ShowVideoAd()
	{
		if (!VideoAdFill.Filled)
		{
			Debug.Log("[AdColony] ShowVideoAd: no fill");
			OnVideoFinished?.Invoke(false);
			return;
		}
		Debug.Log("[AdColony] ShowVideoAd: playing");
		OnVideoStarted?.Invoke();
		VideoAdFill.Play("AdColony", seconds => OnVideoFinished?.Invoke(true));
	}
}
