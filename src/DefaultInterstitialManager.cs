using LanvoRix;
using LanvoRix.Ads;
using UnityEngine;

/// <summary>
/// Keeps the sound off while an interstitial shows and brings it back when it goes.
/// </summary>
public class DefaultInterstitialManager : IInterstitialManager
{
	public void OnInterstitialWillAppear(IInterstitialProvider provider)
	{
		Singleton<GameInterface>.Instance.MuteAudio();
	}

	public void OnInterstitialDidDisappear(IInterstitialProvider provider)
	{
		Singleton<GameInterface>.Instance.RestoreAudio();
	}

	public void OnInterstitialReceived(IInterstitialProvider provider)
	{
		Debug.Log("[Interstitial] received from " + provider);
	}

	public void OnInterstitialRequestFailed(IInterstitialProvider provider)
	{
		Debug.LogWarning("[Interstitial] request failed at " + provider);
	}
}
