/*
 * Exercises the city: placing buildings on the isometric grid, timed construction, upgrades and
 * demolition, activation through dependencies, and statue boosts. Each test calls Start, then
 * changes the city through the builder, the buildings and GameState counters, and moves the clock
 * with FrameLoop. Again restarts and starts the game so saved timers and flags must resume from
 * Serializing.Saved and GameState. Buildings are found again after each Again because the objects
 * held from before are replaced.
 */
using System.Collections.Generic;
using System.Linq;
using Engine;
using RWEnums;
using UnityEngine;
using Xunit;

public class CityTests : GameTest
{
	/// <summary>
	/// Set by each Start. After Again it points at the new empire, and building references taken
	/// earlier must be fetched anew.
	/// </summary>
	IsometricEmpire empire;

	void Start()
	{
		empire = StartGame().empire;
		// One frame is run without advancing the clock.
		FrameLoop.Step(0f);
	}

	void Again()
	{
		Restart();
		Start();
	}

	/// <summary>
	/// Confirms placement and returns the building, usually still under construction. A fountain is
	/// Normal at once.
	/// </summary>
	RWBuilding Place(string name, int u, int v)
	{
		GridTile tile = empire.builder.StartPlacing(name);
		Assert.True(empire.builder.MovePlacing(u, v));
		Assert.True(empire.builder.ConfirmPlacing());
		return tile.GetComponent<RWBuilding>();
	}

	RWBuilding Built(string name, int u, int v)
	{
		RWBuilding building = Place(name, u, v);
		building.FinishConstruction();
		return building;
	}

	/// <summary>
	/// Matches the GameObject name and takes the first of that type. First throws when none exists.
	/// </summary>
	static RWBuilding Find(string name) { return RWBuildingsManager.Instance.BuildingsByType<RWBuildingType>().Select(t => t.building).First(b => b.name == name); }
	static int Get(string key) { return GameState.Instance.GetValue(key, 0); }
	/// <summary>
	/// The raw saved dictionary of a component. Tests edit it before Again to feign saved values.
	/// </summary>
	static Dictionary<string, object> Saved(Component c) { return (Dictionary<string, object>)Serializing.Saved[c.GetComponent<Serializing>().key]; }
	static RWGameState State { get { return GameState.InstanceAs<RWGameState>(); } }

	static void UpgradeNow(RWBuilding building)
	{
		Assert.True(building.StartUpgrade());
		building.FinishUpgrade();
	}

	[Fact]
	public void APlacedBuildingIsBuiltInItsTimeAndTheWaitResumesAfterARestart()
	{
		Start();
		GridTile tile = empire.builder.StartPlacing("barracks");
		RWBuilding b = tile.GetComponent<RWBuilding>();
		Assert.Equal((GridTile.Status.Preview, BuildingState.Preview), (tile.status, b.state));
		Assert.True(empire.builder.ConfirmPlacing());
		Assert.Equal((GridTile.Status.Normal, BuildingState.Constructing), (tile.status, b.state));
		Assert.NotNull(b.transform.Find("construction(Clone)").GetComponent<ConstructionDude>());
		Assert.False(tile.Renderer.enabled);
		// The balances left after paying for the barracks, in Currencies.Names order.
		Assert.Equal(new long[] { 250, 300, 100, 400, 10 }, Currencies.Names.Select(State.Balance.GetValue));
		FrameLoop.Run(4f);
		Again();
		b = Find("barracks");
		Assert.Equal(BuildingState.Constructing, b.state);
		// About 6 s remain after 4 s, so construction takes 10 s and counts on across the restart.
		Assert.InRange(b.ConstructionTimeLeft, 5.5, 6.1);
		FrameLoop.Run(6.2f);
		Assert.Equal(BuildingState.Normal, b.state);
		Assert.True(b.Tile.Renderer.enabled);
		Assert.Null(b.transform.Find("construction(Clone)"));
		// A finished barracks counts as built at level 0. maxlevel stays 0 until an upgrade.
		Assert.Equal((1, 1, 0), (Get("barracks.built"), Get("barracks.level.0"), Get("barracks.maxlevel")));
		b = empire.builder.StartPlacing("market").GetComponent<RWBuilding>();
		b.BuildImmediately();
		FrameLoop.Run(20f);
		Assert.Equal((BuildingState.Normal, 1), (b.state, Get("market.built")));
	}

	[Fact]
	public void AResumedFinishTimeIsClampedToTheDurationAndAPastOrZeroTimeCompletesAtOnce()
	{
		Start();
		RWBuilding late = Place("barracks", 6, 6), early = Place("market", 10, 10);
		Assert.Equal(BuildingState.Normal, Place("fountain", 3, 3).state);
		Saved(late)["constructed"] = Timing.time + 1000;
		Saved(early)["constructed"] = Timing.time - 1;
		Again();
		Assert.Equal(BuildingState.Normal, Find("market").state);
		// A finish time 1000 s ahead is clamped to the 10 s duration.
		Assert.InRange(Find("barracks").ConstructionTimeLeft, 9.5, 10.01);
		// The barracks is still under construction, so it does not count as built yet.
		Assert.Equal((1, 1, 0), (Get("fountain.built"), Get("market.built"), Get("barracks.built")));
	}

	[Fact]
	public void PlacingTakesTheFirstFreeCellsMovesOnlyToFreeOnesAndConfirmingPays()
	{
		Start();
		GridTile tile = empire.builder.StartPlacing("barracks");
		Assert.Equal((4, 1), (tile.index.u, tile.index.v));
		// Only free cells accept the preview. (2, 2) is taken.
		Assert.False(empire.builder.MovePlacing(2, 2));
		empire.builder.CancelPlacing();
		Assert.Null(empire.builder.Placing);
		Assert.Null(empire.grid[4, 1]);
		State.SpendCurrencies(new Currencies("Stone", 300), null);
		tile = empire.builder.StartPlacing("wall");
		// After spending 300 stone a wall cannot be paid for. The tile stays a preview and a popup
		// explains.
		Assert.False(empire.builder.ConfirmPlacing());
		Assert.Equal(GridTile.Status.Preview, tile.status);
		Assert.NotNull(PopupManager.Instance.FindOpenPopup<GenericPopupController>());
	}

	[Fact]
	public void AnUpgradeTakesItsTimeResumesAfterARestartAndIsRefusedAtTheMaximum()
	{
		Localization.Set("English", new Dictionary<string, string> { { "object_upgraded_to_maximum_level", "At the top" } });
		Start();
		RWBuilding b = Built("barracks", 6, 6);
		Assert.True(b.StartUpgrade());
		// An upgrade already running refuses a second one.
		Assert.False(b.StartUpgrade());
		Assert.NotNull(b.transform.Find(Building.UpgradeIconKey));
		FrameLoop.Run(5f);
		Again();
		b = Find("barracks");
		var levels = new List<int>();
		b.LevelChangedEvent += (building, level) => levels.Add(level);
		Assert.True(b.IsUpgrading);
		// About 15 s remain after 5 s, so the upgrade takes 20 s.
		Assert.InRange(b.UpgradeTimeLeft, 14.5, 15.1);
		FrameLoop.Run(15.2f);
		Assert.Equal(1, b.CurrentLevel);
		Assert.Null(b.transform.Find(Building.UpgradeIconKey));
		Assert.Equal((0, 1, 1), (Get("barracks.level.0"), Get("barracks.level.1"), Get("barracks.maxlevel")));
		UpgradeNow(b);
		Assert.Equal(new[] { 1, 2 }, levels);
		// Level 2 is the top, so the next upgrade is refused with the localized warning.
		Assert.False(b.StartUpgrade());
		Localization.Set("English", new Dictionary<string, string>());
		Assert.Contains("Warning: At the top", Logs);
	}

	[Fact]
	public void DemolishingStartsOnlyFromNormalDropsTheCountersAndRemovesTheTileAfterItsTime()
	{
		Start();
		RWBuilding b = Place("barracks", 6, 6), other = Built("barracks", 10, 10);
		// Demolishing is refused during construction and only logs a warning.
		b.StartDemolishing();
		Assert.Equal(BuildingState.Constructing, b.state);
		Assert.Contains("Warning: barracks: Cannot demolish in state Constructing", Logs);
		b.FinishConstruction();
		b.StartDemolishing();
		Assert.Equal((BuildingState.Demolishing, 1), (b.state, Get("barracks.built")));
		Again();
		b = empire.grid[6, 6].GetComponent<RWBuilding>();
		other = empire.grid[10, 10].GetComponent<RWBuilding>();
		// Counters keep the building until its demolition ends, even across a restart.
		Assert.Equal((BuildingState.Demolishing, 1, 1), (b.state, Get("barracks.built"), Get("barracks.level.0")));
		Assert.NotNull(b.transform.Find(Building.DemolishIconKey));
		string key = b.serializing.key, otherKey = other.serializing.key;
		// Demolition takes about 5 s, then the tile is destroyed and its cell freed.
		FrameLoop.Run(5.2f);
		Assert.True(b == null);
		Assert.Null(empire.grid[6, 6]);
		other.ImmediatelyDemolish();
		// The destruction shows only after a frame.
		FrameLoop.Step(0f);
		Assert.True(other == null);
		Assert.Equal((0, 0), (Get("barracks.built"), Get("barracks.level.0")));
		// Both saved entries are removed with their buildings.
		Assert.False(Serializing.Saved.ContainsKey(key) || Serializing.Saved.ContainsKey(otherKey));
	}

	[Fact]
	public void LevelIconsShowOnAllTilesAndAnOutOfRangeLevelDropsTheIcon()
	{
		Start();
		RWBuilding hall = Find("city_hall"), b = Built("barracks", 6, 6);
		Building.SetLevelIconsHidden(false, empire.grid);
		try
		{
			Sprite level0 = empire.upgradeLevelIcons[0].GetComponent<SpriteRenderer>().sprite;
			Assert.Same(level0, hall.transform.Find(Building.LevelIconKey).GetComponent<SpriteRenderer>().sprite);
			Assert.Same(level0, b.transform.Find(Building.LevelIconKey).GetComponent<SpriteRenderer>().sprite);
			// Level 3 is outside the icon list, so the icon is dropped and a warning logged.
			b.UpdateLevelIcon(3);
			Assert.Null(b.transform.Find(Building.LevelIconKey));
			Assert.Contains("Warning: barracks: level is out of bounds 3", Logs);
		}
		finally
		{
			// Restores the hidden state even if an assertion fails.
			Building.SetLevelIconsHidden(true, empire.grid);
		}
		Assert.Null(hall.transform.Find(Building.LevelIconKey));
	}

	[Fact]
	public void ActivationFollowsItsDependencyWithTheGreyShaderAndLockIconAndIsSaved()
	{
		Start();
		RWActivateBuilding mars = Built("mars", 6, 6).activateBuilding;
		var events = new List<bool>();
		mars.BuildingActivatedEvent += (b, active) => events.Add(active);
		Assert.False(mars.IsActivated);
		// An inactive building is drawn with the greyscale shader and a lock icon.
		Assert.Equal("Sprites/Greyscale", mars.spriteRenderer.material.shader.name);
		Assert.NotNull(mars.transform.Find(RWActivateBuilding.LockedIconKey));
		UpgradeNow(Find("city_hall"));
		// Upgrading the city hall already activated it through its dependency, so this call
		// changes nothing.
		Assert.False(mars.SetActivated(true));
		Assert.Equal(new[] { true }, events);
		Assert.Equal("Sprites/Default", mars.spriteRenderer.material.shader.name);
		Assert.Null(mars.transform.Find(RWActivateBuilding.LockedIconKey));
		// The activation is saved.
		Assert.Equal(true, Saved(mars)["active"]);
	}

	[Fact]
	public void ADependencyFollowsTheCountersAndAnActivationMayIgnoreItsChanges()
	{
		Start();
		Dependency d;
		Assert.False(DependencyTree.Instance.TryGetDependency("barracks/activate", out d));
		Assert.True(DependencyTree.Instance.TryGetDependency("saturn/activate", out d));
		var seen = new List<bool>();
		d.AchievedChangedEvent += (x, achieved) => seen.Add(achieved);
		GameState.Instance.SetValue("city_hall.maxlevel", 2);
		// Raising maxlevel from 2 to 3 keeps the dependency achieved and raises no event.
		GameState.Instance.SetValue("city_hall.maxlevel", 3);
		GameState.Instance.SetValue("city_hall.built", 0);
		Assert.Equal(new[] { true, false }, seen);
		GameState.Instance.SetValue("city_hall.built", 1);
		GameState.Instance.SetValue("city_hall.maxlevel", 0);
		Built("mars", 6, 6);
		Again();
		RWActivateBuilding mars = Find("mars").activateBuilding;
		// With this off, an achieved dependency leaves the statue inactive.
		mars.activateWithDependency = false;
		UpgradeNow(Find("city_hall"));
		Assert.False(mars.IsActivated);
	}

	[Fact]
	public void StatuesAddTheirDefenceAndABoostRaisesTheUnitsBonusUntilItEnds()
	{
		Start();
		Built("mars", 6, 6);
		UpgradeNow(Find("city_hall"));
		Again();
		RWStatue mars = Find("mars").GetComponent<RWStatue>();
		// The upgrade activated Mars, which adds 100 defence. Saturn adds none.
		Assert.Equal((100L, 0L), (RWStatueState.Instance.StatuesDefense.GetValue(StatueType.Mars), RWStatueState.Instance.StatuesDefense.GetValue(StatueType.Saturn)));
		mars.StartBoost(StatueBoostType.UnitDefense, 0);
		// A unit-defence boost adds 10 to the statue and to the swordsman's bonus. The archer is
		// not under Mars.
		Assert.Equal((110L, 110L, 100L), (RWStatueState.Instance.StatuesDefense.GetValue(StatueType.Mars), RWStatueState.Instance.DefenseBonus("swordsman"), RWStatueState.Instance.DefenseBonus("archer")));
		Again();
		FrameLoop.Run(61f);
		// The boost survives a restart and ends within 61 s.
		Assert.Equal((100L, StatueBoostType.None), (RWStatueState.Instance.DefenseBonus("swordsman"), Find("mars").GetComponent<RWStatue>().BoostType));
		Find("mars").GetComponent<RWStatue>().StartBoost(StatueBoostType.UnitDefense, 0);
		Find("mars").ImmediatelyDemolish();
		// Demolishing a boosted statue takes its bonus away.
		Assert.Equal(100L, RWStatueState.Instance.DefenseBonus("axeman"));
	}

	[Fact]
	public void StatueBonusesAreSummedByTypeClampedAtTheBaseAndUnitsMapToTheirStatue()
	{
		Start();
		RWStatue mars = Built("mars", 6, 6).GetComponent<RWStatue>();
		RWStatueState state = RWStatueState.Instance;
		mars.StartBoost(StatueBoostType.ResourceProduction, 1);
		Assert.Equal(110L, state.ProductionBonus("Iron"));
		mars.StartBoost(StatueBoostType.UnitDefense, 1);
		// Switching the boost ends the production bonus and raises the units under Mars.
		Assert.Equal((100L, 110L, 110L), (state.ProductionBonus("Iron"), state.DefenseBonus("axeman"), state.DefenseBonus("swordsman")));
		state.BoostEnded(mars);
		// A second end logs an error and leaves the bonus at the base of 100.
		state.BoostEnded(mars);
		Assert.Equal(100L, state.DefenseBonus("axeman"));
		Assert.Contains("Error: BoostEnded on statue mars but current defenseBonus = 100", Logs);
		// Cavalry has no statue, so Mars is returned and an error logged.
		Assert.Equal((StatueType.Mars, StatueType.Mars), (RWStatueState.ResponsibleStatue(UnitType.Axeman), RWStatueState.ResponsibleStatue(UnitType.Cavalry)));
		Assert.Contains("Error: Could not find responsible statue for unit cavalry", Logs);
	}

	[Fact]
	public void TheManagerCountsPlacedBuildingsAndTellsEachChange()
	{
		Start();
		RWBuildingsManager manager = RWBuildingsManager.Instance;
		int changes = 0;
		manager.BuildingCountChangedEvent += () => changes++;
		empire.builder.StartPlacing("barracks");
		// A preview is not counted and raises no change.
		Assert.Equal((0, 0), (manager.CountBuildings("barracks"), changes));
		Assert.True(empire.builder.ConfirmPlacing());
		Assert.Equal((1, 1), (manager.CountBuildings("barracks"), manager.BuildingsByType<RWMilitary>().Count()));
		Assert.Null(manager.GetConstructedBuildingByName("barracks"));
		Find("barracks").RequestSpeedup();
		// The speedup finishes construction, which is the second change, and costs 1 of the 10
		// gold.
		Assert.Equal((2, 9L), (changes, State.Balance.GetValue("Gold")));
		Assert.NotNull(manager.GetConstructedBuildingByName("barracks"));
		Assert.Equal(0, RWSpecialBuildingsManager.Instance.CityHall.building.CurrentLevel);
	}

	[Fact]
	public void ArmorFactoryResearchResumesAfterARestartAndCanBeSpedUp()
	{
		Start();
		RWArmorFactory factory = Place("armor_factory", 6, 6).GetComponent<RWArmorFactory>();
		// Under construction the factory is busy but not researching.
		Assert.True(factory.IsBusy && !factory.IsResearching);
		factory.building.FinishConstruction();
		factory.StartResearching(RWMilitaryState.Instance.GetUnit(UnitType.Archer));
		Assert.Equal("archer", RWMilitaryState.Instance.ResearchingUnit.name);
		FrameLoop.Run(10f);
		Again();
		factory = RWBuildingsManager.Instance.GetArmorFactory();
		Assert.Equal(("archer", true), (factory.ResearchingUnit.name, factory.IsBusy));
		// About 20 s remain after 10 s, so this research takes 30 s.
		Assert.InRange(factory.ResearchTimeRemaining, 19.5, 20.1);
		factory.RequestSpeedup();
		// The speedup ends the research at once, raises archers to level 2 and costs 1 gold.
		Assert.Equal((false, 2, 9L), (factory.IsResearching, RWMilitaryState.Instance.GetUnit(UnitType.Archer).Level, State.Balance.GetValue("Gold")));
		Assert.Null(RWMilitaryState.Instance.ResearchingUnit);
	}

	[Fact]
	public void ABuildingPictureFitsTheWidgetKeepingItsAspectAndIncreasesArePercentages()
	{
		Start();
		UI2DSprite image = new GameObject("image").AddComponent<UI2DSprite>();
		UIWidget widget = new GameObject("widget").AddComponent<UIWidget>();
		RWUtilities.ShowBuildingIn(RWBuilder.Instance.GetPrefab("wall").GetComponent<RWBuilding>(), image, widget);
		// The wall keeps its aspect at 66 by 100 and is shifted by −16.67.
		Assert.Equal((66, 100), (image.width, image.height));
		Assert.Equal(-16.67f, image.transform.localPosition.x, 2);
		RWUtilities.ShowBuildingIn(RWBuilder.Instance.GetPrefab("barracks").GetComponent<RWBuilding>(), image, widget);
		Assert.Equal((100, 100, 0f), (image.width, image.height, image.transform.localPosition.x));
		// Increases are percent of the first value: (75 − 50) / 50 = 50 and (40 − 50) / 50 = −20.
		Assert.Equal((50, -20L), (RWUtilities.GetPercentualIncrease(50, 75), RWUtilities.GetPercentualIncrease(50L, 40L)));
	}

	[Fact]
	public void ARoadIsHalfSeenWhilePlacedRedForDemolishingLaidAtTheBackAndItsClickOpensItsMenu()
	{
		Start();
		GridTile road = empire.builder.StartPlacing("road");
		SpriteRenderer sprite = road.GetComponent<SpriteRenderer>();
		// A road under placement is drawn half transparent.
		Assert.Equal(0.5f, sprite.color.a);
		Assert.True(empire.builder.ConfirmPlacing());
		Assert.Equal(1f, sprite.color.a);
		// A laid road sits at the grid's back depth, zFar.
		Assert.Equal(road.grid.zFar, road.transform.localPosition.z);
		road.status = GridTile.Status.PreviewDestroy;
		// Marking it for demolition tints it red at half alpha.
		Assert.Equal(new Color(1f, 0f, 0f, 0.5f), sprite.color);

		FrameLoop.Step(0f);
		road.gameObject.SendMessage("OnClick");
		Assert.Same(road.GetComponent<RoadOverlayController>(), UnusEtSemiClickManager.Instance.OpenOn);
		Again();
		// The back depth is restored after a restart.
		Assert.Equal(empire.grid.zFar, GameObject.Find("/Empire/road").transform.localPosition.z);
	}
}
