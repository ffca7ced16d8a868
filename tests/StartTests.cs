/*
 * Starts the game in the test host and checks what start-up leaves behind: services registered
 * with the service locator, manager objects at fixed scene paths, a storage migration run at
 * start, and user settings reloaded after a restart. The reloaded settings are applied to audio,
 * localization and number formatting.
 */
using System.Collections.Generic;
using Engine;
using IXBERO.Scheduling;
using IXBERO.Storage;
using LanvoRix;
using LanvoRix.CrossSelling;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void StartRegistersTheServicesAndCreatesTheManagers()
	{
		StartGame();
		Assert.NotNull(ServiceLocator.Find<IScheduler>());
		Assert.Same(Singleton<GameInterface>.Instance, ServiceLocator.Find<LanvoRix.IGameInterface>());
		Assert.Same(Singleton<GameInterface>.Instance, ServiceLocator.Find<IAppInfo>());
		Assert.Same(RWInterstitialManager.Instance, ServiceLocator.Find<DefaultInterstitialManager>());
		Assert.IsType<RWRatingRequestManager>(ServiceLocator.Find<IRatingRequestManager>());
		Assert.NotNull(ServiceLocator.Find<ICrossSellService>());
		foreach (string path in new[] { "/RWUserSettings", "/Scheduler", "/PopupManager", "/AudioManager", "/RWWebService", "/Island", "/AdManager", "/Sample" })
		{
			Assert.NotNull(GameObject.Find(path));
		}

		// A rating screen event published on the messenger is tracked as a screen view.
		ServiceLocator.Find<Messenger>().Publish(new RatingRequestManager.RatingScreenEvent("RatingRequest"));
		Assert.Contains("Log: [Tracking] ScreenView RatingRequest", Logs);
	}

	[Fact]
	public void MigrationMovesTheAdjustTokensToThePlayerEventStorageOnce()
	{
		// The old field is planted in forever storage before start. Start removes it and stores
		// its value in player storage.
		var fields = new Dictionary<string, object> { { "adjust_tokens_seen", "t1,t2" } };
		Storage.Get(StorageLifecycle.Forever).Root["WebService"] = new Dictionary<string, object> { { "fields", fields } };
		StartGame();
		Assert.False(fields.ContainsKey("adjust_tokens_seen"));
		Assert.Equal("t1,t2", Storage.Get(StorageLifecycle.Player).GetDictionary("edwinserverEventStorage")["adjust_key"]);
	}

	[Fact]
	public void SettingsComeBackAfterARestartAndTheLanguageSetsLocalizationAndFormatter()
	{
		StartGame();
		Assert.True(RWUserSettings.Instance.MusicEnabled);
		RWUserSettings.Instance.MusicEnabled = false;
		RWUserSettings.Instance.SoundEffectsEnabled = false;
		RWUserSettings.Instance.NotificationsEnabled = false;
		RWUserSettings.Instance.Language = RWEnums.Language.German;
		Restart();
		// Setting the language back to English after the restart shows that start applies the
		// saved German setting. German formatting then uses a dot as the thousands separator.
		Localization.language = "English";

		StartGame();
		Assert.False(RWUserSettings.Instance.MusicEnabled);
		Assert.False(RWUserSettings.Instance.SoundEffectsEnabled);
		Assert.False(RWUserSettings.Instance.NotificationsEnabled);
		Assert.False(AudioManager.Instance.MusicEnabled || AudioManager.Instance.SFXEnabled);
		Assert.Same(RWEnums.Language.German, RWUserSettings.Instance.Language);
		Assert.Equal("German", Localization.language);
		Assert.Equal("1.234", Formatter.Instance.Display(1234L, "N0"));
		RWUserSettings.Instance.Language = RWEnums.Language.English;
	}
}
