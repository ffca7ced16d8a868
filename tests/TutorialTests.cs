/*
 * Drives the tutorial through a running game and checks where each step leads. The constructor
 * resets the battle, web and social fakes. The static helpers read the live tutorial manager, its
 * UI, game state and stats, and reduce the screen to a speech key (Said) and an arrow target
 * (Arrow). The tests follow the steps from building the barracks, through the battle and army
 * steps, to the finished tutorial. They also call the UI placement methods directly and test each
 * step's completion check on its own.
 */
using System.Linq;
using Engine;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	/// <summary>
	/// xUnit builds a new instance for every Fact, so these resets run before each test.
	/// </summary>
	public TutorialTests()
	{
		BattleServer.Reset();
		GameWebServer.Reset();
		SocialPlatform.Reset();
	}

	/// <summary>
	/// The manager is looked up on every access, so after a Restart the helpers reach whichever
	/// manager the scene holds at that moment. Unity returns null here when none exists.
	/// </summary>
	static RWTutorialManager Manager { get { return Object.FindObjectOfType<RWTutorialManager>(); } }
	static RWTutorialUIController UI { get { return Manager.UIController; } }
	static GameObject Find(string path) { return GameObject.Find(path); }
	static RWGameState State { get { return GameState.InstanceAs<RWGameState>(); } }
	static RWGameStats Stats { get { return GameStats.InstanceAs<RWGameStats>(); } }
	static RWBattleManager Battles { get { return RWBattleManager.Instance; } }
	/// <summary>
	/// Null means no character is showing, even if the label still holds old text. This lets the
	/// tests compare the speech with null inside tuples.
	/// </summary>
	static string Said { get { return UI.characterGameObject.activeInHierarchy ? UI.speechLabel.text : null; } }
	/// <summary>
	/// The arrow is reparented under the element it points at, so the parent's name identifies the
	/// target.
	/// </summary>
	static string Arrow { get { return UI.arrowGameObject.activeSelf ? UI.arrowGameObject.transform.parent.name : null; } }
	static void Click(string path) { Find(path).SendMessage("OnClick"); }
	/// <summary>
	/// Places the named prefab through the empire builder and returns the resulting tile, skipping
	/// the shop and confirm flow.
	/// </summary>
	static GridTile Build(string name) { return RomanWars.Instance.empire.builder.Build(RWBuilder.Instance.GetPrefab(name)); }

	[Fact]
	public void ANewGameStartsAtTheBarracksStepResumesItsStepAndFinishesAfterTheLast()
	{
		StartGame();
		Assert.IsType<BuildBarracksTutorialState>(Manager.CurrentState);
		// A restart before any progress must bring back the same first step.
		Restart();
		StartGame();
		Assert.IsType<BuildBarracksTutorialState>(Manager.CurrentState);
		Build("barracks");
		// One frame step lets the manager notice the finished barracks and switch to the next
		// state.
		FrameLoop.Step(0);
		Assert.IsType<BattleTutorialState>(Manager.CurrentState);
		Assert.True(FakeOpponent.DummyIsKnownToBattleManager && FakeOpponent.DummyWorldMapItem != null);
		Restart();
		StartGame();
		Assert.IsType<BattleTutorialState>(Manager.CurrentState);
		// A defense log arriving during the tutorial is discarded and logged instead of starting a
		// fake attack.
		Battles.CreateFakeDefenseLog(new RWArmy(RWEnums.UnitType.Archer, 1), new RWArmy(RWEnums.UnitType.Archer, 4));
		FrameLoop.Run(2);
		Assert.Contains("Log: Dropped attacks because still in tutorial", Logs);
		// One battle fought and nine units trained meet both later steps' completion rules, so the
		// restart below skips straight to the finished tutorial.
		Stats.SetValue("BattlesFought", 1L);
		Stats.SetValue("AllUnitsEverTrained", 9L);
		Restart();
		StartGame();
		FrameLoop.Step(0);
		Assert.True(Manager.CurrentState == null && RWTutorialManager.TutorialFinished);
		// Finishing removes the practice dummy from the battle manager.
		Assert.False(FakeOpponent.DummyIsKnownToBattleManager);
		Battles.AddFakeOpponent(new FakeOpponent());
		// Clearing the log makes sure the assertions below see only messages written after the
		// tutorial ended.
		Logs.Clear();
		Battles.CreateFakeDefenseLog(new RWArmy(RWEnums.UnitType.Archer, 1), new RWArmy(RWEnums.UnitType.Archer, 4));
		FrameLoop.Run(2);
		Assert.Contains(Logs, l => l.StartsWith("Warning: Creating fake attack!"));
		Assert.DoesNotContain("Log: Dropped attacks because still in tutorial", Logs);
	}

	[Fact]
	public void TheBarracksStepWalksTheArrowFromTheShopToTheConfirmButtonAndEndsWithTheBarracks()
	{
		StartGame();
		FrameLoop.Step(0);
		// Tuple equality compares element by element, so one assert checks speech, arrow and
		// overlay together.
		Assert.Equal(("tutorial.new_general", "shopButton", true), (Said, Arrow, UI.overlayGameObject.activeSelf));
		Click("/UIRoot/HUD/shopButton");
		ShopController shop = PopupManager.Instance.FindOpenPopup<ShopController>();
		Assert.Equal(("militaryButton", RWEnums.ShopType.Army), (Arrow, shop.OnlyShopAllowed));
		// The shop is limited to the Army tab, so clicking Housing must leave the same shop popup
		// open.
		shop.transform.Find("Housing").SendMessage("OnClick");
		Assert.Same(shop, PopupManager.Instance.FindOpenPopup<ShopController>());
		shop.transform.Find("Army").SendMessage("OnClick");
		Assert.Equal("barracksButton", Arrow);
		ShopItem barracks = PopupManager.Instance.FindOpenPopup<ShopItemsController>().GetComponentsInChildren<ShopItem>().First(i => ((GameObject)i.item).name == "barracks");
		barracks.SendMessage("OnClick");
		FrameLoop.Step(0);
		Assert.Equal(("tutorial.barracks_info", "confirmBuildingButton"), (Said, Arrow));
		// Moving the building being placed hides the character and the overlay until the confirm
		// click.
		RomanWars.Instance.empire.builder.MovePlacing(8, 8);
		FrameLoop.Step(0);
		Assert.Equal((null, false), (Said, UI.overlayGameObject.activeSelf));
		Click("/UIRoot/HUD/confirmBuildingButton");
		// The confirm click marks the step complete at once, but the switch to the battle state
		// waits for the next frame.
		Assert.True(Manager.CurrentState.completed);
		FrameLoop.Step(0);
		Assert.IsType<BattleTutorialState>(Manager.CurrentState);
	}

	/// <summary>
	/// A new game at the battle step, with the new game's five axemen at home.
	/// </summary>
	void StartAtTheBattle()
	{
		StartGame();
		// Seven frames run before the build, so the barracks is added to a game that has already
		// settled.
		FrameLoop.Run(7);
		Build("barracks");
		FrameLoop.Step(0);
	}

	[Fact]
	public void TheBattleStepLeadsFromTheCityToTheAttackOnThePracticeOpponent()
	{
		StartAtTheBattle();
		Assert.Equal(("tutorial.loot_cities", "worldMapButton"), (Said, Arrow));
		Click("/UIRoot/HUD/worldMapButton");
		WorldMapItem practice = FakeOpponent.DummyWorldMapItem;
		// Opening the world map opens the practice opponent's overlay.
		Assert.Same(practice.GetComponent<OverlayController>(), UnusEtSemiClickManager.Instance.OpenOn);
		// Opening and closing the social login popup must not move the open overlay away from the
		// practice opponent.
		Click("/UIRoot/HUD/socialButton");
		PopupManager.Instance.FindOpenPopup<QuanoTroLoginController>().Close();
		Assert.Same(practice.GetComponent<OverlayController>(), UnusEtSemiClickManager.Instance.OpenOn);
		Assert.Equal(("tutorial.city_attack", true), (Said, UI.worldMapArrowGameObject.activeSelf));
		practice.GetComponent<UnemiScoutOpponent>().OnClick(null);
		Assert.Equal(("tutorial.pityful_defense", "attackEnemyButton"), (Said, Arrow));
		PopupManager.Instance.FindOpenPopup<ScoutController>().Attack();
		Assert.Equal(("tutorial.select_axemen", "selectAxemenButton", true), (Said, Arrow, PopupManager.Instance.FindOpenPopup<ScoutController>() != null));
		SelectUnitsController select = PopupManager.Instance.FindOpenPopup<SelectUnitsController>();
		UnitSlider axemen = select.GetComponentsInChildren<UnitSlider>().Single(s => s.unitType == RWEnums.UnitType.Axeman);
		// Two axemen trigger the attack strength explanation. Going back to one returns to the
		// selection prompt after some frames.
		axemen.NewValue(2);
		Assert.Equal(("tutorial.explain_attack_strength", "attackStrength"), (Said, Arrow));
		axemen.NewValue(1);
		FrameLoop.Run(8);
		Assert.Equal(("tutorial.select_axemen", "selectAxemenButton"), (Said, Arrow));
		// Here the slider value is set directly instead of through NewValue, and seven frames
		// later the defense strength explanation appears.
		axemen.slider.value = 1f;
		FrameLoop.Run(7);
		Assert.Equal(("tutorial.explain_defense_strength", "defenseStrength"), (Said, Arrow));
		// The first overlay click is ignored. Only after two more frames does a click advance to
		// the launch prompt.
		Click("/UIRoot/HUD/overlay");
		Assert.Equal("tutorial.explain_defense_strength", Said);
		FrameLoop.Run(2);
		Click("/UIRoot/HUD/overlay");
		Assert.Equal(("tutorial.launch_attack", "launchAttackButton"), (Said, Arrow));
		select.LaunchAttack();
		FrameLoop.Step(0);
		Assert.IsType<ArmyUpspeedTutorialState>(Manager.CurrentState);
		// Launching the attack must leave no popup open.
		Assert.False(PopupManager.Instance.ShowingPopups);
	}

	[Fact]
	public void TheArmyStepFollowsTheMarchThenHasUnitsTrainedAndEndsTheTutorial()
	{
		StartAtTheBattle();
		Click("/UIRoot/HUD/worldMapButton");
		// The army is sent directly, so the battle step completes without the scout and select
		// popups.
		Battles.SendArmy(Battles.GetOpponentFromUID(FakeOpponent.fake_UID), new RWArmy(RWEnums.UnitType.Axeman, 2));
		FrameLoop.Step(0);
		Assert.IsType<ArmyUpspeedTutorialState>(Manager.CurrentState);
		Assert.Same(MarchingArmyManager.Instance.OutGoingArmies[FakeOpponent.fake_UID].GetComponent<OverlayController>(), UnusEtSemiClickManager.Instance.OpenOn);
		Assert.Equal(("tutorial.army_underway", true), (Said, UI.worldMapArrowGameObject.activeSelf));
		// After 56 frames the march has ended and the battle results popup hides the speech.
		FrameLoop.Run(56);
		Assert.Null(Said);
		PopupManager.Instance.FindOpenPopup<BattleResultsController>().Close();
		Assert.Equal(("tutorial.train_defense", true), (Said, UI.worldMapArrowGameObject.activeSelf));
		Assert.Same(InterfaceManager.Instance.worldmapController.ownCity.GetComponent<OverlayController>(), UnusEtSemiClickManager.Instance.OpenOn);
		Click("/UIRoot/HUD/cityButton");
		Assert.Equal(("tutorial.train_defense", "openBarracksButton"), (Said, Arrow));
		PopupManager.Instance.CreatePopup<MilitaryView>().Show();
		// Nine recruits are more than eight units, which meets the army step's rule.
		for (int i = 0; i < 9; i++) RWArmyTraining.Instance.Recruit(RWEnums.UnitType.Axeman);
		PopupManager.Instance.FindOpenPopup<MilitaryController>().Close();
		FrameLoop.Step(0);
		Assert.True(RWTutorialManager.TutorialFinished);
		Assert.False(FakeOpponent.DummyIsKnownToBattleManager);
	}

	[Fact]
	public void TheUIPlacesCharactersOverlayAndArrows()
	{
		StartGame();
		RWTutorialUIController ui = UI;
		// The Right position puts the character at the bottom right with its speech bubble on the
		// left anchor, flipped horizontally, with offsets of -20 and 60.
		ui.DisplayCharacter(RWTutorialUICharacter.Caesar, RWTutorialUIPosition.Right, "Ave");
		Assert.Same(ui.anchorBottomRight.transform, ui.characterGameObject.transform.parent);
		Assert.Same(ui.characterAnchorLeft.transform, ui.speechGameObject.transform.parent);
		Assert.Equal(new object[] { "turorial caesar", UIWidget.Pivot.BottomRight, UISprite.Flip.Horizontally, -20, 60, "Ave" },
			new object[] { ui.characterSprite.spriteName, ui.characterSprite.pivot, ui.speechSprite.flip, ui.speechSprite.leftAnchor.absolute, ui.speechSprite.rightAnchor.absolute, ui.speechLabel.text });
		// TopLeft mirrors this: the character sits at the bottom left, the bubble is not flipped,
		// the offsets are -60 and 20, and the character is shifted to x -250.
		ui.DisplayCharacter(RWTutorialUICharacter.General, RWTutorialUIPosition.TopLeft, "Hail");
		Assert.Same(ui.anchorBottomLeft.transform, ui.characterGameObject.transform.parent);
		Assert.Same(ui.characterAnchorRight.transform, ui.speechGameObject.transform.parent);
		Assert.Equal(new object[] { "tutorial general", UIWidget.Pivot.BottomLeft, UISprite.Flip.Nothing, -60, 20, -250f },
			new object[] { ui.characterSprite.spriteName, ui.characterSprite.pivot, ui.characterSprite.flip, ui.speechSprite.leftAnchor.absolute, ui.speechSprite.rightAnchor.absolute, ui.characterGameObject.transform.localPosition.x });

		ui.ShowOverlay(true);
		BoxCollider collider = ui.overlayGameObject.GetComponent<BoxCollider>();
		// The overlay collider spans 1280 by 720 so it catches clicks anywhere on the HUD.
		Assert.Equal(new Vector3(1280, 720, 0), collider.size);
		Assert.Same(Find("/UIRoot/HUD"), ui.overlayGameObject.transform.parent.gameObject);
		ui.ShowOverlay(false);
		Assert.False(collider.enabled);
		// Clicking the overlay hides both the character and the overlay.
		Find("/UIRoot/HUD/overlay").SendMessage("OnClick");
		Assert.False(ui.characterGameObject.activeSelf || ui.overlayGameObject.activeSelf);

		UISprite shop = Find("/UIRoot/HUD/shopButton").GetComponent<UISprite>();
		// Pointing at an element raises its depth to 150 and parents the arrow under it. Hiding
		// the arrow puts the depth back to 0.
		ui.ShowArrowAtElement(RWTutorialUIElement.ShopButton);
		Assert.Equal(150, shop.depth);
		Assert.Same(shop.transform, ui.arrowGameObject.transform.parent);
		ui.HideArrow();
		Assert.Equal(0, shop.depth);
		Assert.False(ui.arrowGameObject.activeSelf);

		GridTile hall = Find("/Empire/city_hall").GetComponent<GridTile>();
		GridTile road = RomanWars.Instance.empire.builder.StartPlacing("road");
		// Only a true flag adds a child named TutorialArrow to the tile.
		ui.ShowTileArrow(hall, true);
		ui.ShowTileArrow(road, false);
		Assert.NotNull(hall.transform.Find("TutorialArrow"));
		Assert.Null(road.transform.Find("TutorialArrow"));

		ui.ShowWorldMapArrowUnder(hall.transform, Vector3.zero, false);
		Assert.True(ui.worldMapArrowGameObject.activeSelf);
		// Clicking any other overlay through the click manager hides the world map arrow.
		UnusEtSemiClickManager.Instance.OnClick(road.GetComponent<RoadOverlayController>());
		Assert.False(ui.worldMapArrowGameObject.activeSelf);
	}

	[Fact]
	public void StepsCompleteOnABarracksStandingOnAFightOrMarchAndOnMoreThanEightUnitsTrainedOrTraining()
	{
		// Marking the tutorial finished keeps the manager from running its own states, so each
		// state here is built and checked by hand.
		RWTutorialManager.TutorialFinished = true;
		StartGame();
		FrameLoop.Run(7);
		BuildBarracksTutorialState barracks = new BuildBarracksTutorialState(Manager);
		barracks.EnterState();
		GridTile built = Build("barracks");
		Assert.True(barracks.completed);
		// Completion is rechecked after the barracks is destroyed, so the flag drops back to false
		// after one frame.
		RomanWars.Instance.empire.builder.DestroyTile(built, true);
		FrameLoop.Step(0);
		Assert.False(barracks.completed);

		BattleTutorialState battle = new BattleTutorialState(Manager);
		battle.CheckDone();
		Assert.False(battle.completed);
		State.Army = new RWArmy(RWEnums.UnitType.Axeman, 1);
		Battles.AddFakeOpponent(new FakeOpponent());
		// Sending any army to the practice opponent completes the battle step, even with a single
		// axeman.
		Battles.SendArmy(Battles.GetOpponentFromUID(FakeOpponent.fake_UID), State.Army);
		battle.CheckDone();
		Assert.True(battle.completed);

		ArmyUpspeedTutorialState army = new ArmyUpspeedTutorialState(Manager);
		// Trained and training units are added together. Five plus three makes eight, which does
		// not complete the step. Five plus four makes nine, which does.
		Stats.SetValue("AllUnitsEverTrained", 5L);
		State.SetValue("ArmyTraining", new RWArmy(RWEnums.UnitType.Axeman, 3));
		army.CheckDone();
		Assert.False(army.completed);
		State.SetValue("ArmyTraining", new RWArmy(RWEnums.UnitType.Axeman, 4));
		army.CheckDone();
		Assert.True(army.completed);
	}
}
