/*
 * Tests the platform services: native bindings on the device and in the editor, the rating request
 * flow, the web service's user and settings, and sound and ad handling around interstitials,
 * offerwalls and videos. The constructor resets the fake web server, so settings and cheater marks
 * from one test do not reach the next. Several tests call Restart and then create their managers
 * again, to show which state survives through storage. Log lines are checked in the "Type:
 * message" form that the shared base records.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Engine;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;
using Xunit;

public class ServicesTests : GameTest
{
	public ServicesTests()
	{
		GameWebServer.Reset();
	}

	/// <summary>
	/// Reads the notification id list directly from Forever-lifetime storage, casting the stored
	/// object to a list.
	/// </summary>
	private List<object> StoredNotificationIds { get { return (List<object>)Storage.Get(StorageLifecycle.Forever).Root["AndroidLocalNotificationIds"]; } }

	[Fact]
	public void NativeBindingsAnswerOnTheDeviceAndInTheEditor()
	{
		LanvoRix.INativeBindings device = Singleton<MultiplatformManager>.Instance.NativeBindings;
		device.ShowSpinner();
		device.HideSpinner();
		device.OpenWebpage("http://faq.example/");
		device.ScheduleLocalNotification(60, "Army is back", "open", true);
		device.ScheduleLocalNotification(90, "Statue ready", "open", false);
		Storage.ReleaseAll(); // only what the bindings saved themselves is left
		// Of the two notifications scheduled, exactly one id is stored. Its value is reused to
		// check the cancel log.
		int id = (int)Assert.Single(StoredNotificationIds);
		device.CancelLocalNotifications();
		Storage.ReleaseAll();
		Assert.Empty(StoredNotificationIds);
		Assert.Contains("Log: [Etcetera] cancelNotification #" + id, Logs);
		// Only the stored id is cancelled, and the next id is checked to make sure no other one
		// is.
		Assert.DoesNotContain("Log: [Etcetera] cancelNotification #" + (id + 1), Logs);
		Assert.Contains(Logs, line => line.EndsWith(".SpinnerOverlayer.RemoveSpinner()"));
		Assert.Contains("Log: [Etcetera] showWebView http://faq.example/", Logs);
		// The device binding formats from a currency code, while the editor binding below puts the
		// given symbol and a space in front.
		Assert.Equal("€4.99", device.FormatCurrency(4.99m, "EUR"));
		Assert.True(device.CanOpenWebpage("http://faq.example/"));
		// The culture is swapped and then restored, so the rest of the test runs with the
		// machine's own culture.
		CultureInfo machine = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		Assert.Equal(new[] { "de-DE" }, device.GetPreferredLanguages());
		CultureInfo.CurrentCulture = machine;

		var editor = new NativeEditorBindings();
		Assert.Equal("€ 4.99", editor.FormatCurrency(4.99m, "€"));
		editor.ShowPopup("Title", "Body", "OK");
		Assert.Contains(Logs, l => l.StartsWith("Warning: Now showing popup: Title"));
	}

	private RWRatingRequestManager NewRatingManager(Messenger messenger)
	{
		return new RWRatingRequestManager(Scheduler.Instance, Singleton<MultiplatformManager>.Instance.NativeBindings, Singleton<GameInterface>.Instance.GetApplicationId(), messenger);
	}

	[Fact]
	public void RatingIsAskedOnceASecondAfterTheFifthInterestingEventCountedAcrossRuns()
	{
		var screens = new List<string>();
		var messenger = new Messenger();
		messenger.Subscribe<RatingRequestManager.RatingScreenEvent>(e => screens.Add(e.ScreenName));
		RWRatingRequestManager rating = NewRatingManager(messenger);
		// Three events are sent in the first run, and Restart saves the count so the next manager
		// starts from it.
		for (int i = 0; i < 3; i++) rating.NotifyInterestingEvent();
		Restart();
		rating = NewRatingManager(messenger);
		rating.NotifyInterestingEvent();
		// The fourth event alone triggers nothing, even after two seconds.
		FrameLoop.Run(2f);
		Assert.Empty(screens);
		rating.NotifyInterestingEvent();
		// These are the fifth and sixth events. The screen appears one second later, not after
		// half a second.
		rating.NotifyInterestingEvent();
		FrameLoop.Step(0.5f);
		Assert.Empty(screens);
		FrameLoop.Step(0.5f);
		Assert.Equal(new[] { "RatingRequest" }, screens);
		// Showing the request also opens the store page for the application id.
		Assert.Contains("Log: [Application] OpenURL market://details?id=" + GameInterface.ApplicationId, Logs);
		Restart();
		rating = NewRatingManager(messenger);
		// Even six more events after another restart bring no second request, so the prompt is
		// shown once across runs.
		for (int i = 0; i < 6; i++) rating.NotifyInterestingEvent();
		FrameLoop.Run(2f);
		Assert.Single(screens);
	}

	[Fact]
	public void TheWebServiceKeepsItsUserAndSettingsAcrossRestartsAndPullsOnRequest()
	{
		GameWebServer.Instance.SetSetting("GiftAmount", "3");
		RWWebService webService = RWWebService.Instance;
		FrameLoop.Step(0.1f);
		long id = webService.UserId;
		string key = webService.UserKey;
		// The first frame registers a user with a nonzero id and an eight-character key, and pulls
		// the settings from the server.
		Assert.NotEqual(0, id);
		Assert.Equal(8, key.Length);
		Assert.Equal(3, webService.GiftAmount);
		Assert.True(Singleton<GameInterface>.Instance.IsWebServiceAvailable());

		Restart();
		GameWebServer.Instance.Online = false;
		// With the server offline after a restart, the id, key and settings must come from
		// storage.
		webService = RWWebService.Instance;
		FrameLoop.Step(0.1f);
		Assert.False(Singleton<GameInterface>.Instance.IsWebServiceAvailable());
		Assert.Equal(id, webService.UserId);
		Assert.Equal(key, webService.UserKey);
		Assert.Equal("3", Singleton<GameInterface>.Instance.GetServerSettings()["GiftAmount"]);

		GameWebServer.Instance.Online = true;
		GameWebServer.Instance.SetSetting("GiftAmount", null);
		// A forced pull drops the cleared setting but keeps the same user.
		Singleton<GameInterface>.Instance.ForcePullRequest();
		Assert.Null(webService.GetApiProperty("GiftAmount"));
		Assert.Equal(id, webService.UserId);
		Assert.False(webService.IsCheater);
		GameWebServer.Instance.MarkCheater(id);
		Singleton<GameInterface>.Instance.ForcePullRequest();
		// The cheater flag from the server reaches the player's own opponent record once a game
		// starts.
		StartGame();
		Assert.True(Opponent.Self().IsCheater);
	}

	[Fact]
	public void InterstitialsMuteTheSoundAndGiveBackWhatWasOn()
	{
		// Music is switched off first, so the test can see that it stays off after the
		// interstitial.
		AudioManager.Instance.EnableMusic(false, false);
		RWInterstitialManager.Instance.OnInterstitialWillAppear(null);
		Assert.False(AudioManager.Instance.SFXEnabled);
		// Only sound effects are restored, and music keeps its earlier off state.
		RWInterstitialManager.Instance.OnInterstitialDidDisappear(null);
		Assert.True(AudioManager.Instance.SFXEnabled);
		Assert.False(AudioManager.Instance.MusicEnabled);
	}

	[Fact]
	public void AdsStartASecondAfterAwakeAndTheOfferwallGivesTheUserSettingsBack()
	{
		GameWebServer.Instance.SetSetting("TapjoyCurrencyIdentifier", "tj-gold");
		StartGame();
		AdManager ads = AdManager.Instance;
		string gold = TapjoyProvider.Instance.RewardCurrency;
		FrameLoop.Step(0.5f);
		// Half a second after the game starts, the offerwall is not yet available; at one second
		// it is.
		Assert.False(DefaultOfferwallManager.Instance.IsAvailable(gold));
		FrameLoop.Step(0.5f);
		Assert.True(DefaultOfferwallManager.Instance.IsAvailable(gold));
		Assert.False(DefaultVideoManager.Instance.VideoAvailable);
		DefaultVideoManager.Instance.ShowVideo();
		Assert.Contains("Warning: No video available", Logs);

		RWUserSettings.Instance.MusicEnabled = false;
		DefaultOfferwallManager.Instance.ShowOfferwall(gold);
		// Showing the offerwall turns sound effects off. With no offers, they come back at once,
		// while music keeps the user's off setting.
		Assert.Contains("Log: [Audio] Sound effects off", Logs);
		Assert.Contains("Log: [Tapjoy] ShowOffersWithCurrencyID tj-gold: no offers", Logs);
		Assert.True(AudioManager.Instance.SFXEnabled);
		Assert.False(AudioManager.Instance.MusicEnabled);

		GameWebServer.Instance.SetSetting("TapjoyCurrencyIdentifier", null);
		FrameLoop.Run(5f); // the AdManager pulls five seconds after the offerwall closed
		Assert.False(ads.IsOfferwallEnabled);

		// The environment variable makes videos available, and it is cleared again near the end.
		Environment.SetEnvironmentVariable("AD_VIDEO_FILL", "1");
		GameWebServer.Instance.SetSetting("Vungle", "true");
		RWWebService.Instance.ForcePullRequest();
		Assert.True(DefaultVideoManager.Instance.VideoAvailable);
		for (int i = 0; i < 3; i++)
		{
			DefaultVideoManager.Instance.ShowVideo();
			FrameLoop.Step(0.1f);
		}
		Restart();
		StartGame();
		// Running 1.1 s lets the ad start delay pass after the restart.
		FrameLoop.Run(1.1f);
		DefaultVideoManager.Instance.ShowVideo(); // the saved counts make it Vungle's turn
		FrameLoop.Step(0.1f);
		Environment.SetEnvironmentVariable("AD_VIDEO_FILL", null);
		// Each log line starts with "Log: [" (six characters) and the provider name runs up to
		// "]", so Split and Substring(6) leave just the name. The expected list shows the two
		// providers alternating.
		Assert.Equal(new[] { "AdColony", "Vungle", "AdColony", "Vungle" }, Logs.Where(l => l.EndsWith(": playing")).Select(l => l.Split(']')[0].Substring(6)));
		Assert.Contains("Log: [Tracking] VideoWatched Vungle", Logs);
		Assert.Contains("Log: [Achievements] WatchVideoAds: 1", Logs);
	}
}
