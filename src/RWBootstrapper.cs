using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Scheduling;
using IXBERO.Storage;
using LanvoRix;
using LanvoRix.Ads;
using LanvoRix.Tracking;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Creates singleton instances needed by the core code.
/// </summary>
public static class RWBootstrapper
{
	/// <summary>
	/// The bootstrap process creates singleton instances needed by the core code, and some game
	/// specific classes. The core code instances should have their properties initialized later,
	/// but the game specific class should define their creation process themselves. This method
	/// should not be called by concrete classes.
	/// </summary>
	public static void Bootstrap(MonoBehaviour garanteedExistingMonobehaviour)
	{
		// Keeps the device screen from dimming or locking while the game runs.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// The flag keeps the managers scene from being added again when Bootstrap runs more than
		// once in a session.
		if (!PersistentManager.SceneWasLoaded)
		{
			Application.LoadLevelAdditive("PersistentManagers");
			PersistentManager.SceneWasLoaded = true;
		}
		
		ServiceLocator.RegistorServiceObject<IScheduler>(new IXBEROScheduler(() => SingletonMonobehaviour<Scheduler>.Instance));

		ServiceLocator.RegistorServiceObject<IGameInterface>(Singleton<GameInterface>.Instance);
		ServiceLocator.RegistorServiceObject<IAppInfo>(Singleton<GameInterface>.Instance);
		ServiceLocator.RegistorServiceObject<DefaultInterstitialManager>(RWInterstitialManager.Instance);
		// These lookups are kept only to create the banner, offerwall and video singletons now;
		// nothing is registered for them.
		var bannerManager = Singleton<DefaultBannerManager>.Instance;
		var offerwallManager = Singleton<DefaultOfferwallManager>.Instance;
		var videoManager  = Singleton<DefaultVideoManager>.Instance;

		ServiceLocator.RegistorServiceObject<Messenger>(new Messenger());
		// The subscription needs the Messenger registered on the previous line, and it must exist
		// before the rating manager below is given that same Messenger.
		ServiceLocator.Find<Messenger>().Subscribe<RatingRequestManager.RatingScreenEvent>(e => Singleton<Trackers>.Instance.Track(new ScreenView(e.ScreenName)));
		ServiceLocator.RegistorServiceObject<IRatingRequestManager>(new RWRatingRequestManager(garanteedExistingMonobehaviour, Singleton<Engine.MultiplatformManager>.Instance.NativeBindings, Singleton<GameInterface>.Instance.GetApplicationId(), ServiceLocator.Find<Messenger>()));
		ServiceLocator.RegistorServiceObject<LanvoRix.CrossSelling.ICrossSellService>(new LanvoRix.CrossSelling.AndroidCrossSellService(Singleton<GameInterface>.Instance));
	}

	/// <summary>
	/// Migrations need to happen before any other IXBERO thing is initialized (scripting define symbols, storage keys, etc).
	/// Once a game is successfully deployed with new data format without any migration problem a migration can be removed.
	/// This method should be called by concrete classes before .Bootstrap.
	/// </summary>
	public static void ManageMigrations()
	{
		// Migrate 'adjust_tokens_seen'
		const string xServiceKey            = "WebService";
		const string xServiceFieldsKey      = "fields";
		const string xAdjustTokensSeenKey   = "adjust_tokens_seen";
		const string xEventStorageKey 		= "edwinserverEventStorage";
		const string xEventStorageAdjustKey	= "adjust_key";

		object xServiceObject;
		if (Storage.Get(StorageLifecycle.Forever).Root.TryGetValue(xServiceKey, out xServiceObject))
		{
			// The cast assumes the stored entry is a Dictionary<string, object>; any other type
			// throws InvalidCastException and stops the migration.
			var xServiceObjectAsDictionary   = (Dictionary<string, object>)xServiceObject;
			object xServiceObjectFields;
			if (xServiceObjectAsDictionary.TryGetValue(xServiceFieldsKey, out xServiceObjectFields))
			{
				var xServiceObjectFieldsAsDictionary = (Dictionary<string, object>)xServiceObjectFields;

				object xAdjustTokensSeen;
				if (xServiceObjectFieldsAsDictionary.TryGetValue(xAdjustTokensSeenKey, out xAdjustTokensSeen))
				{
					// Removing the key here means a second run finds nothing under the old
					// location, so the migration runs at most once per stored value.
					xServiceObjectFieldsAsDictionary.Remove(xAdjustTokensSeenKey);
					
					var xEventStorage = Storage.Get(StorageLifecycle.Player).GetDictionary(xEventStorageKey);
					// The new location should be empty while the old one still holds tokens; if
					// both hold one, the old value overwrites the new one.
					if (xEventStorage.ContainsKey(xEventStorageAdjustKey))
					{
						Debug.LogError("Impossible! Old place still contained edwinserverEventStorage, but new place as well!");
						xEventStorage[xEventStorageAdjustKey] = xAdjustTokensSeen;
					}
					else
					{
						xEventStorage.Add(xEventStorageAdjustKey, xAdjustTokensSeen);
					}
				}
			}
		}
	}

}
