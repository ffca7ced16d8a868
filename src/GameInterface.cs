using System;
using System.Collections.Generic;
using System.Linq;
using LanvoRix;
using UnityEngine;

/// <summary>
/// The game's identity and the plain work the LanvoRix services ask of the game, done through the
/// audio manager, the web service, the trackers and the native bindings.
/// </summary>
public class GameInterface : IGameInterface, IAppInfo
{
	public const string ApplicationId = "YOUR_APPLICATION_ID";

	private readonly List<object> providers = new List<object>();
	private readonly List<Action<bool>> pauseHandlers = new List<Action<bool>>();
	private bool muted;
	private bool musicBeforeMute;
	private bool sfxBeforeMute;

	public string GetApplicationId() { return ApplicationId; }
	public string GetApplicationUrlScheme() { return "YOUR_URL_SCHEME"; }
	public string GetApplicationVersion() { return "1.0.3"; }
	public int GetApplicationBuildNumber() { return 97; }

	/// <summary>
	/// Ad providers announce themselves here; the ad managers find them through GetProviders.
	/// </summary>
	public void AddProvider(object provider)
	{
		providers.Add(provider);
	}

	public IEnumerable<T> GetProviders<T>() where T : class
	{
		return providers.OfType<T>().ToList();
	}

	public DeviceFormFactor GetDeviceFormFactor() { return GetNativeBindings().DeviceFormFactor; }

	public bool RepositionAdmobBanner(int offset) { return GetNativeBindings().RepositionAdmobBanner(offset); }

	public void TrackScreenView(string screen) { Singleton<Trackers>.Instance.Track(new ScreenView(screen)); }

	public void TrackVideoWatched(string provider) { TrackingManager.VideoWatched(provider); }

	public void RegisterOnApplicationPauseHandler(Action<bool> action) { pauseHandlers.Add(action); }

	/// <summary>
	/// For the start's OnApplicationPause: hands the flag to every registered handler.
	/// </summary>
	public void OnApplicationPause(bool paused)
	{
		foreach (Action<bool> handler in pauseHandlers.ToArray())
		{
			handler(paused);
		}
	}

	public long GetUserId() { return RWWebService.Instance.UserId; }

	/// <summary>
	/// Minutes of play in this run.
	/// </summary>
	public long GetTotalMinutesPlayed() { return (long)(Time.realtimeSinceStartup / 60f); }

	/// <summary>
	/// Silences music and effects, remembering how they were for RestoreAudio.
	/// </summary>
	public void MuteAudio()
	{
		AudioManager audio = AudioManager.Instance;
		if (!muted)
		{
			musicBeforeMute = audio.MusicEnabled;
			sfxBeforeMute = audio.SFXEnabled;
			muted = true;
		}
		audio.EnableMusic(false, false);
		audio.EnableSFX(false);
	}

	public void RestoreAudio()
	{
		if (!muted)
		{
			return;
		}
		muted = false;
		AudioManager.Instance.EnableMusic(musicBeforeMute, false);
		AudioManager.Instance.EnableSFX(sfxBeforeMute);
	}

	public bool IsWebServiceAvailable()
	{
		RWWebService webService = RWWebService.InstanceIfAvailable;
		return webService != null && webService.IsAvailable;
	}

	public void RegisterPullRequestCompletedHandler(Action action) { RWWebService.Instance.PullRequestCompleted += action; }

	public Dictionary<string, string> GetServerSettings() { return RWWebService.Instance.Settings; }

	public void ForcePullRequest() { RWWebService.Instance.ForcePullRequest(); }

	/// <summary>
	/// The game has no ad info popup, so none is shown.
	/// </summary>
	public bool ShowAdInfoPopup() { return false; }

	public void ShowFullscreenOverlay() { GetNativeBindings().ShowSpinner(); }

	public void HideFullscreenOverlay() { GetNativeBindings().HideSpinner(); }

	/// <summary>
	/// Counts the video towards the island's achievement, when the island is there.
	/// </summary>
	public void AddVideoWatched()
	{
		GameObject island = GameObject.Find("/Island");
		if (island != null)
		{
			island.GetComponent<CIGAchievementManager>().WatchVideoAds.Add(1);
		}
	}

	public string GetCountryCode() { return GetNativeBindings().CountryCode; }

	public INativeBindings GetNativeBindings() { return Singleton<Engine.MultiplatformManager>.Instance.NativeBindings; }
}
