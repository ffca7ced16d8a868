/*
 * Awake reads the managers' Instance properties in a fixed order, builds the Empire object with
 * its grid, builder and store, and sets up the ad manager. It then builds the UI root, the HUD and
 * the tutorial. Migrations and the bootstrap come before all of this. Pausing hands the pause
 * state to the game interface and saves when going into pause, and quitting saves.
 */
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
	public IsometricEmpire empire;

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
		UnusEtSemiClickManager clickMenu = UnusEtSemiClickManager.Instance;
		AudioManager audio = AudioManager.Instance;
		RWWebService webService = RWWebService.Instance;
		RWQuanotroServices quanotro = RWQuanotroServices.Instance;
		new GameObject("Island").AddComponent<CIGAchievementManager>();
		new GameObject("Sample").AddComponent<SampleController>();
		CrossSellLoader crossSell = CrossSellInstance.Get();
		IngameCrossSellingPopup crossSellPopup = IngameCrossSellingPopup.Instance;
		RWBuildingsManager buildings = RWBuildingsManager.Instance;
		RWSpecialBuildingsManager specialBuildings = RWSpecialBuildingsManager.Instance;
		RWStatueState statues = RWStatueState.Instance;
		DependencyTree dependencies = DependencyTree.Instance;

		GameObject city = new GameObject("Empire");
		empire = city.AddComponent<IsometricEmpire>();
		// The builder is given the same Grid component as the empire, so both work on one grid.
		empire.grid = city.AddComponent<Engine.Grid>();
		empire.builder = city.AddComponent<Builder>();
		empire.builder.grid = empire.grid;
		empire.store = city.AddComponent<Store>();
		city.AddComponent<RWBuilder>();

		GameObject ads = new GameObject("AdManager");
		AdManager adManager = ads.AddComponent<AdManager>();
		adManager.serializing = ads.AddComponent<Serializing>();
		// The AdColony and Vungle weights are both set to 1, so they are equal.
		adManager.adColonyWeight = adManager.vungleWeight = 1;

		RWBattleServerManager battleServer = RWBattleServerManager.Instance;
		InterfaceManager interfaces = InterfaceManager.Instance;
		RWBattleManager battles = RWBattleManager.Instance;
		MarchingArmyManager armies = MarchingArmyManager.Instance;
		RWBattlePopupManager battlePopups = RWBattlePopupManager.Instance;
		RWArmyTraining training = RWArmyTraining.Instance;

		GameObject ui = new GameObject("UIRoot");
		// HUDView.Build takes empire.builder, so the empire must be set up before this line. The
		// tutorial gets the HUD so it can point its arrows at the HUD's buttons.
		RWTutorialManager.Build(ui, HUDView.Build(ui, empire.builder));
	}

	private void OnApplicationPause(bool paused)
	{
		Singleton<GameInterface>.Instance.OnApplicationPause(paused);
		// The game interface is told about both pausing and resuming, but storage is saved only
		// when going into pause.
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
