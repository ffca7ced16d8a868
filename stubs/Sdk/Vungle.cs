// Stand-in for the Vungle video-ad SDK (not the real SDK): an advert is filled only with env AD_VIDEO_FILL=1 (VideoAdFill); calls are logged.
using System;
using UnityEngine;

public static class Vungle
{
	public static event Action onAdStartedEvent;
	public static event Action<double, double> onAdViewedEvent;
	public static event Action onAdEndedEvent;

	public static void init(string androidAppId, string iosAppId)
	{
		Debug.Log(string.Format("[Vungle] init {0} / {1}", androidAppId, iosAppId));
	}

	public static bool isAdvertAvailable()
	{
		return VideoAdFill.Filled;
	}

	/// <summary>
	/// With fill the advert starts at once and on the next frame is viewed to its end and ends;
	/// without, it ends at once without being viewed.
	/// </summary>
	public static void displayAdvert(bool showCloseButton)
	{
		if (!VideoAdFill.Filled)
		{
			Debug.Log("[Vungle] displayAdvert: no fill");
			onAdEndedEvent?.Invoke();
			return;
		}
		Debug.Log("[Vungle] displayAdvert: playing");
		onAdStartedEvent?.Invoke();
		VideoAdFill.Play("Vungle", seconds =>
		{
			onAdViewedEvent?.Invoke(seconds, seconds);
			onAdEndedEvent?.Invoke();
		});
	}
}
