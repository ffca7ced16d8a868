using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;

/// <summary>
/// The game's start: runs the migrations and the bootstrap, creates the game's state and manager
/// singletons, and builds the root objects the first scene holds. Pausing or quitting saves.
/// </summary>
public class RomanWars : SingletonMonobehaviour<RomanWars>
{
	protected override void Awake()
	{
		base.Awake();
		RWBootstrapper.ManageMigrations();
		RWBootstrapper.Bootstrap(this);

		RWUserSettings settings = RWUserSettings.Instance;
		new GameObject("GameState").AddComponent<RWGameState>();
		new GameObject("GameStats").AddComponent<RWGameStats>();
		PropertiesManager properties = PropertiesManager.Instance;
		Engine.SpriteLabelManager labels = Engine.SpriteLabelManager.Instance;
		RWMilitaryState military = RWMilitaryState.Instance;
		Scheduler scheduler = Scheduler.Instance;
		PopupManager popups = PopupManager.Instance;
		AudioManager audio = AudioManager.Instance;
		RWWebService webService = RWWebService.Instance;
		RWQuanotroServices quanotro = RWQuanotroServices.Instance;
		new GameObject("SocialButton").AddComponent<SocialMenuButton>();
		new GameObject("Island").AddComponent<CIGAchievementManager>();

		GameObject ads = new GameObject("AdManager");
		ads.AddComponent<AdManager>().serializing = ads.AddComponent<Serializing>();
	}

	private void OnApplicationPause(bool paused)
	{
		Singleton<GameInterface>.Instance.OnApplicationPause(paused);
		if (paused)
		{
			Storage.SaveAll();
		}
	}

	private void OnApplicationQuit()
	{
		Storage.SaveAll();
	}
}
