using LanvoRix;
using LanvoRix.Ads;
using UnityEngine;

/// <summary>
/// Logs what the banner providers report.
/// </summary>
public class DefaultBannerManager : Singleton<DefaultBannerManager>, IBannerManager
{
	public void OnBannerShown(IBannerProvider provider)
	{
		Debug.Log("[Banner] shown by " + provider);
	}

	public void OnBannerFailed(IBannerProvider provider)
	{
		Debug.LogWarning("[Banner] failed at " + provider);
	}
}
