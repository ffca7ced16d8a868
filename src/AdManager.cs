/*
 * Picks and plays rewarded videos from two ad networks and opens a Tapjoy offerwall, muting game
 * audio while either is on screen. Awake waits one second, then Initialize subscribes to the
 * networks' events, configures them, sets initialized and starts a two-second availability poll.
 * Until then, public actions do nothing and checks report false. A server property per provider
 * can turn it off. PlayVideo picks the allowed provider with the lowest weighted watch count and
 * falls back to the next one when that network has no video ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Engine;
using IXBERO.Core;
using UnityEngine;

public enum VideoProvider
{
	AdColony,
	Vungle,
	Count
}

public class AdManager : SingletonMonobehaviour<AdManager>
{
	public string vungleAndroidAppId = null;
	public string vungleiOSAppId = null;
	public int vungleWeight = 0;
	public string adColonyAppId = null;
	public string[] adColonyZoneIds = null;
	public int adColonyWeight = 0;
	public string tapjoyApplicationId = null;
	public string tapjoySecretKey = null;
	public Serializing serializing = null;

	/// <summary>
	/// Indexed by VideoProvider value, so the order must match the enum, with AdColony at 0 and
	/// Vungle at 1. A provider added before Count needs an entry here too.
	/// </summary>
	private readonly string[] providerApiProperty = { "AdColony", "Vungle" };
	private bool initialized = false;
	private bool _videoAvailable = false;
	/// <summary>
	/// Weighted watch totals per provider, indexed by VideoProvider. Each play adds that provider's
	/// weight, so a larger weight makes a provider come up less often.
	/// </summary>
	private int[] videosWatched = new int[(int)VideoProvider.Count];

	public delegate void VideoAvailabilityChangedDelegate(bool available);
	public event VideoAvailabilityChangedDelegate VideoAvailabilityChangedEvent;

	public void PlayVideo()
	{
		if (!initialized) {
			return;
		}

		var allowed = new bool[(int)VideoProvider.Count];
		for (int i = 0; i < (int)VideoProvider.Count; ++i) {
			var key = providerApiProperty[i];
			// Any value other than exactly "false" leaves the provider allowed.
			allowed[i] = (RWWebService.Instance.GetApiProperty(key) != "false");
		}		

		if (!TryPlayVideo(allowed)) {
			Debug.LogWarning("No video available");
		}
	}
	
	public void ShowOfferwall()
	{
		if (!initialized) {
			return;
		}

		MuteAudio();

		TapjoyPlugin.SetUserID(RWWebService.Instance.UserKey);
		TapjoyPlugin.ShowOffersWithCurrencyID(RWWebService.Instance.TapjoyCurrencyIdentifier, false);
	}

	public bool IsOfferwallEnabled
	{
		get {
			return initialized &&
					!string.IsNullOrEmpty(RWWebService.Instance.TapjoyCurrencyIdentifier) &&
					!string.IsNullOrEmpty(RWWebService.Instance.UserKey);
		}
	}

	public bool IsOfferwallSale
	{
		get { 
			return false;
		}
	}

	public bool CheckVideoAvailable()
	{
		bool result = false;

		if (initialized) {
			for(int i = 0; i < (int)VideoProvider.Count; ++i) {
				var key = providerApiProperty[i];
				var serverValue = RWWebService.Instance.GetApiProperty(key);
				// A provider the server names counts only when it says exactly "true"; an unset
				// property counts, as PlayVideo plays it too.
				if (!string.IsNullOrEmpty(serverValue) && serverValue != "true") {
					continue;
				}

				if (ProviderVideoAvailable((VideoProvider)i)) {
					result = true;
					break;
				}
			}
		}

		// The event fires only on a change, so listeners see transitions rather than every poll.
		if (result != _videoAvailable) {
			_videoAvailable = result;
			if (VideoAvailabilityChangedEvent != null) {
				VideoAvailabilityChangedEvent(_videoAvailable);
			}
		}

		return result;
	}

	public bool IsVideoAvailable
	{
		get {
			return CheckVideoAvailable();
		}
	}

	protected override void Awake()
	{
		base.Awake();
		StartCoroutine(InitializeDelayed());
	}

	private IEnumerator InitializeDelayed()
	{
		yield return new WaitForSeconds(1.0f);
		Initialize();
	}

	private void Initialize()
	{
		AdColony.OnVideoStarted += MuteAudio;
		AdColony.OnVideoFinished += OnAdColonyVideoFinished;
		AdColony.Configure(string.Format("build:{0},version:{1}", 46, "1.0.3"), adColonyAppId, adColonyZoneIds);
		
		Vungle.onAdStartedEvent += MuteAudio;
		Vungle.onAdEndedEvent += OnVungleVideoFinished;
		Vungle.onAdViewedEvent += OnVungleVideoViewed;
		Vungle.init(vungleAndroidAppId, vungleiOSAppId);

		TapjoyPlugin.viewClosed += OnTapjoyClosed;
		TapjoyPlugin.RequestTapjoyConnect(tapjoyApplicationId, tapjoySecretKey);
		
		// Set only after all three SDKs are configured, so earlier calls return without touching
		// an unconfigured SDK.
		initialized = true;

		StartCoroutine(PollAvailability());
	}
	
	protected void OnSerialize(Dictionary<string, object> values)
	{
		for (int i = 0; i < (int)VideoProvider.Count; ++i) {
			// Counts are stored under the keys Provider0 and Provider1, matching the enum order.
			var valueKey = string.Format("Provider{0}", i);
			values[valueKey] = videosWatched[i];
		}
	}
	
	protected void OnDeserialize(Dictionary<string, object> values)
	{
		for (int i = 0; i < (int)VideoProvider.Count; ++i) {
			var valueKey = string.Format("Provider{0}", i);
			if (values.ContainsKey(valueKey)) {
				// A direct unboxing cast, so the stored value must be a boxed int, as OnSerialize
				// writes it. A missing key resets that count to 0.
				videosWatched[i] = (int)values[valueKey];
			} else {
				videosWatched[i] = 0;
			}
		}
	}

	private IEnumerator PollAvailability()
	{
		while (true) {
			yield return new WaitForSeconds(2.0f);
			CheckVideoAvailable();
		}
	}

	private IEnumerator PullRequestDelayed()
	{
		yield return new WaitForSeconds(5.0f);
		RWWebService.Instance.ForcePullRequest();
	}

	/// <summary>
	/// Example with weights AdColony 1 and Vungle 2, counts 0 and 0: the strict less-than keeps the
	/// lower index on ties, so AdColony plays and goes to 1, then Vungle plays and goes to 2, then
	/// AdColony plays twice before Vungle again. If the chosen network has no video, it is marked
	/// disallowed and the method recurses, returning false once no allowed provider is left.
	/// </summary>
	private bool TryPlayVideo(bool[] allowed)
	{
		int provider = -1;
		for (int i = 0; i < (int)VideoProvider.Count; ++i) {
			if (!allowed[i]) {
				continue;
			}

			if (provider < 0 || videosWatched[i] < videosWatched[provider]) {
				provider = i;
			}
		}

		if (provider < 0) {
			return false;
		}

		if (ProviderVideoAvailable((VideoProvider)provider)) {
			ProviderPlayVideo((VideoProvider)provider);
			
			// The count rises as soon as playback starts, whether or not the viewer finishes.
			videosWatched[provider] += ProviderWeight((VideoProvider)provider);
			serializing.Serialize();

			CheckVideoAvailable();
			return true;
		} else {
			allowed[provider] = false;
			return TryPlayVideo(allowed);
		}
	}

	private bool ProviderVideoAvailable(VideoProvider provider)
	{
		switch (provider) {
		case VideoProvider.AdColony: return AdColony.IsVideoAvailable();
		case VideoProvider.Vungle: return Vungle.isAdvertAvailable();
		default:
			Debug.LogWarning(string.Format("VideoProvider {0} not implemented in ProviderVideoAvailable.", provider));
			break;
		}

		return false;
	}
	
	private void ProviderPlayVideo(VideoProvider provider)
	{
		switch (provider) {
		case VideoProvider.AdColony: AdColony.ShowVideoAd(); break;
		case VideoProvider.Vungle: Vungle.displayAdvert(false); break;
		default:
			Debug.LogWarning(string.Format("VideoProvider {0} not implemented in ProviderPlayVideo.", provider));
			break;
		}
	}

	private int ProviderWeight(VideoProvider provider)
	{
		switch (provider) {
		case VideoProvider.AdColony: return adColonyWeight;
		case VideoProvider.Vungle: return vungleWeight;
		default:
			Debug.LogWarning(string.Format("VideoProvider {0} not implemented in ProviderWeight.", provider));
			break;
		}

		return 0;
	}

	private void RestoreSoundSettings()
	{
		AudioManager.Instance.EnableMusic(RWUserSettings.Instance.MusicEnabled, false);
		AudioManager.Instance.EnableSFX(RWUserSettings.Instance.SoundEffectsEnabled);
	}

	private void AdShown()
	{
		// Needs a root object named Island with a CIGAchievementManager in the loaded scene; it is
		// looked up on every call.
		GameObject.Find("/Island").GetComponent<CIGAchievementManager>().WatchVideoAds.Add(1);
	}
	
	private void MuteAudio()
	{
		AudioManager.Instance.EnableMusic(false, false);
		AudioManager.Instance.EnableSFX(false);
	}

	private void OnTapjoyClosed(TapjoyViewType viewType)
	{
		RestoreSoundSettings();
		// After PullRequestDelayed's five-second wait, forces a pull from the web service.
		StartCoroutine(PullRequestDelayed());
	}

	private void OnVungleVideoFinished()
	{
		RestoreSoundSettings();
	}
	
	private void OnVungleVideoViewed(double timeWatched, double totalDuration)
	{
		// The view counts only when watched and total differ by under 0.01. For example, 29.995 of
		// 30.0 counts, but 29.9 does not.
		bool adShown = Math.Abs(timeWatched - totalDuration) < 0.01;
		
        if ( adShown ) {
            TrackingManager.VideoWatched("Vungle");
			AdShown();
        }
	}

	private void OnAdColonyVideoFinished(bool adShown)
	{
		// Sound is restored whether or not AdColony reports the ad as shown.
		RestoreSoundSettings();

		if (adShown) {
			TrackingManager.VideoWatched("AdColony");
			AdShown();
		}
	}
}
