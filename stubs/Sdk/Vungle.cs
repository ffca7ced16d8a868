// Stand-in for the Vungle video-ad SDK (not the real SDK): no ads are ever filled; calls are logged.
using System;
using UnityEngine;

public static class Vungle
{
#pragma warning disable 0067 // no advert ever starts or is viewed without fill
	public static event Action onAdStartedEvent;
	public static event Action<double, double> onAdViewedEvent;
#pragma warning restore 0067
	public static event Action onAdEndedEvent;

	public static void init(string androidAppId, string iosAppId)
	{
		Debug.Log(string.Format("[Vungle] init {0} / {1}", androidAppId, iosAppId));
	}

	public static bool isAdvertAvailable()
	{
		return false;
	}

	/// <summary>
	/// With no fill the advert ends at once without being viewed.
	/// </summary>
	public static void displayAdvert(bool showCloseButton)
	{
		Debug.Log("[Vungle] displayAdvert: no fill");
		onAdEndedEvent?.Invoke();
	}
}
