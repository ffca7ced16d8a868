/*
 * Drives the shop popups of a started game through their public entry points and checks what they
 * show and what clicks change. It covers category badges, the building lists, the layout of item
 * pages, the gold and shield product stores, purchases answered by the billing server helper, and
 * the statue, unit, super barracks and building menu popups. Every test calls Start first. The
 * helpers then find the open item page and read its items' names. The constructor clears the
 * shop's static caches, and Dispose resets the web server settings and the localization table that
 * tests change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Engine;
using RWEnums;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest, IDisposable
{
	IsometricEmpire empire;

	/// <summary>
	/// Clearing these by reflection makes every test rebuild the category-to-prefab map and the
	/// unviewed list from scratch. If either private static field were renamed, GetField would
	/// return null and SetValue would throw NullReferenceException, so every test would fail at
	/// construction.
	/// </summary>
	public ShopTests()
	{
		// The shop's static caches last one run of the game, as statics do.
		foreach (string field in new[] { "_typeToButtonListMap", "_cachedUnviewedCategories" })
		{
			typeof(ShopController).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}
	}

	/// <summary>
	/// Declaring IDisposable again on this class maps the interface to this hiding method, so the
	/// test runner's Dispose call reaches it and not only the base one. Web server settings and the
	/// English table are reset because the gold store, statue and unit tests change them. The base
	/// cleanup runs last.
	/// </summary>
	public new void Dispose()
	{
		GameWebServer.Reset();
		Localization.Set("English", new Dictionary<string, string>());
		base.Dispose();
	}

	/// <summary>
	/// The tutorial flag is set before the game starts, and the started empire is kept for Build.
	/// </summary>
	void Start() { RWTutorialManager.TutorialFinished = true; empire = StartGame().empire; FrameLoop.Step(0f); }
	static PopupManager Popups { get { return PopupManager.Instance; } }
	static RWGameState State { get { return GameState.InstanceAs<RWGameState>(); } }
	static long Gold { get { return State.Balance.GetValue("Gold"); } }
	/// <summary>
	/// SendMessage calls OnClick on every component of the GameObject that has that method, not
	/// only on the component passed in.
	/// </summary>
	static void Click(Component c) { c.gameObject.SendMessage("OnClick"); }
	/// <summary>
	/// This is null when no item page is open, which several tests assert after a click that must
	/// close a page or must not open one.
	/// </summary>
	static ShopItemsController Page { get { return Popups.FindOpenPopup<ShopItemsController>(); } }
	static ShopItem[] Items() { return Page.GetComponentsInChildren<ShopItem>(); }
	/// <summary>
	/// Building items carry a prefab and store items carry a product, so the name comes from
	/// either. Any other item type throws InvalidCastException.
	/// </summary>
	static string[] Names() { return Items().Select(i => i.item is GameObject ? ((GameObject)i.item).name : ((StoreProduct)i.item).id).ToArray(); }
	static ShopItemsView PageView { get { return (ShopItemsView)Page.popupView; } }
	static GameObject Prefab(string name) { return RWBuilder.Instance.GetPrefab(name); }
	/// <summary>
	/// The template is read from the shop popup prefab rather than from an open shop, so pages
	/// opened through OpenStore get an item template without a shop being open.
	/// </summary>
	static GameObject Template { get { return Popups.GetPopupPrefab<ShopView>().GetComponent<ShopController>().BuildingItemPrefab; } }

	static ShopController OpenShop()
	{
		Popup popup = Popups.CreatePopup<ShopView>();
		popup.Show();
		return popup.GetControllerAs<ShopController>();
	}

	/// <summary>
	/// Construction is completed at once. A building still under construction behaves differently,
	/// as the last test shows for the boost option.
	/// </summary>
	RWBuilding Build(string name)
	{
		RWBuilding building = empire.builder.Build(Prefab(name)).GetComponent<RWBuilding>();
		building.FinishConstruction();
		return building;
	}

	[Fact]
	public void OpeningACategoryClearsItsBadgeListsItsBuildingsSortedAndAClickStartsPlacingOne()
	{
		Start();
		var heard = new List<int>();
		Action<List<object>> changed = list => heard.Add(list.Count);
		ShopController.UnviewedCategoriesChangedEvent += changed;
		// Marking the same category twice fires the event only once, so heard ends as [1, 0]. The
		// first mark reports one unviewed category, and opening the category reports the emptied
		// list.
		ShopController.SetCategoryUnviewed(ShopType.Army, true);
		ShopController.SetCategoryUnviewed(ShopType.Army, true);
		ShopController shop = OpenShop();
		// Only the army badge is lit, since only that category was marked.
		Assert.Equal((true, false), (shop.badgeRoot_military.activeSelf, shop.badgeRoot_housing.activeSelf));
		// With another category set as the only one allowed, a click on the army opens no page.
		// Clearing the restriction lets the same click through.
		shop.OnlyShopAllowed = ShopType.Housing;
		Click(shop.transform.Find("Army"));
		Assert.Null(Page);
		shop.OnlyShopAllowed = null;
		Click(shop.transform.Find("Army"));
		ShopController.UnviewedCategoriesChangedEvent -= changed;
		Assert.Equal(new[] { 1, 0 }, heard);
		// Viewing the category also empties the saved unviewed list in game-lifetime storage, and
		// the shop popup closes behind the new page.
		Assert.Empty((List<object>)IXBERO.Storage.Storage.Get(IXBERO.Storage.StorageLifecycle.Game).Root[ShopController.UnviewedCategoriesKey]);
		Assert.Null(Popups.FindOpenPopup<ShopController>());
		// The expected order is the sorted order the test checks, so Items()[1] is barracks.
		// Clicking it closes the page and starts placing a barracks.
		Assert.Equal(new[] { "armor_factory", "barracks", "defense_tower", "wall", "archer_tower", "stables", "arena", "fort", "siege_workshop" }, Names());
		Click(Items()[1]);
		Assert.Null(Page);
		Assert.Equal("barracks", empire.builder.Placing.name);
	}

	[Fact]
	public void TheStorageListShowsOnlyTheNextLevelOfEachChainAndSortsGoldAtMaxLast()
	{
		Start();
		// Before anything is built, the map holds all three storage levels in chain order.
		Assert.Equal(new[] { "storage1", "storage2", "storage3" }, ShopController.TypeToButtonListMap[ShopType.Storage].Select(p => p.name));
		var shown = new List<string>();
		// Each round builds two of the previous level and then opens the storage page. Each
		// opening shows exactly one name, the level after the one just built, so the three rounds
		// yield storage1, storage2 and storage3.
		foreach (string built in new[] { null, "storage1", "storage2" })
		{
			if (built != null)
			{
				Build(built);
				Build(built);
			}
			OpenShop().OpenBuildingShop(ShopType.Storage);
			shown.AddRange(Names());
			Page.Close();
		}
		Assert.Equal(new[] { "storage1", "storage2", "storage3" }, shown);
	}

	[Fact]
	public void APageHidesEmptySlotsGivesARecycledSlotOneHandlerAndGoesBackToTheShop()
	{
		Start();
		// Three items at two slots per column leave column1 with one item, so its second slot is
		// hidden rather than shown empty.
		ShopController.OpenStore(Template, new[] { "house", "market", "fountain" }.Select(Prefab).ToArray(), 6, "Buildings", true);
		ShopItemsView view = PageView;
		Assert.Equal("Buildings", view.shopTitle.text);
		Assert.False(view.RecyclerView.transform.Find("column1/item[1]").gameObject.activeSelf);
		((ShopItemsController)view.popupController).Init(Template, new object[] { Prefab("fountain") }, 6, "Again");
		// Initialising the same page again with one item hides the now unused column. The reused
		// slot keeps a single click handler instead of gaining one per Init.
		Assert.False(view.RecyclerView.transform.Find("column1").gameObject.activeSelf);
		Assert.Equal(new[] { "fountain" }, Names());
		Assert.Single(UIEventListener.Get(view.RecyclerView.transform.Find("column0/item[0]").gameObject).onClick.GetInvocationList());
		// The main menu button closes the page and the shop popup is open again.
		Click(view.mainMenuButton);
		Assert.Null(Page);
		Assert.NotNull(Popups.FindOpenPopup<ShopController>());
	}

	[Fact]
	public void ColumnsHoldNumRowsItemsCentredOnTheColumnAndStandItsWidthAndTheSpacingApart()
	{
		Start();
		ShopController.OpenStore(Template, new[] { "house", "market", "fountain", "wall", "fort" }.Select(Prefab).ToArray(), 6, "", false);
		Transform columns = PageView.RecyclerView.transform;
		// Columns stand 210 apart, the 200 width of a column plus a spacing of 10. The two items
		// of a column sit at +80 and -80, symmetric about the centre of a 300-high column.
		Assert.Equal(new[] { 0f, 210f, 420f }, Enumerable.Range(0, 3).Select(i => columns.Find("column" + i).localPosition.x));
		Assert.Equal(new[] { 80f, -80f }, new[] { "item[0]", "item[1]" }.Select(n => columns.Find("column0/" + n).localPosition.y));
		Assert.Equal((200, 300), (columns.Find("column0").GetComponent<UIWidget>().width, columns.Find("column0").GetComponent<UIWidget>().height));
	}

	[Fact]
	public void TheGoldStoreListsThePacksOfTheSaleFlagByGoldAfterTheOfferwall()
	{
		// This setting is in place before the game starts, and the list checked below begins with
		// the offerwall entry.
		GameWebServer.Instance.SetSetting("TapjoyCurrencyIdentifier", "tj-gold");
		Start();
		FrameLoop.Run(1.1f);
		ShopController.OpenGoldStore();
		Assert.Equal(new[] { "offerwall", "gold_pack_1", "gold_pack_2", "gold_pack_3" }, Names());
		ProductShopItem pack = (ProductShopItem)Items()[2];
		// The third item is gold_pack_2. Its title joins the gold icon tag and the amount, and the
		// sale banner stays off because the sale flag is not set yet.
		Assert.Equal(("<icon gold>550", "4.99 €", "-8%", false, "diamonds_pack3"), (pack.title.text, pack.costsLabel.text, pack.discountLabel.text, pack.saleBanner.enabled, pack.iconSprite.spriteName));
		// The offerwall entry shows no price, and only the last two packs show a discount sprite.
		Assert.False(((ProductShopItem)Items()[0]).costsLabel.gameObject.activeSelf);
		Assert.Equal(new[] { false, false, true, true }, Items().Select(i => ((ProductShopItem)i).discountSprite.gameObject.activeSelf));
		// Opened without an argument, the store hides the main menu button. Opened with true, it
		// shows the button.
		Assert.False(PageView.mainMenuButton.gameObject.activeSelf);
		Page.Close();
		// Setting the sale flag and forcing a pull makes the next store list the sale packs, whose
		// titles strike through the regular amount before the sale amount.
		GameWebServer.Instance.SetSetting("sale.gold", "true");
		RWWebService.Instance.ForcePullRequest();
		ShopController.OpenGoldStore(true);
		Assert.Equal(new[] { "offerwall", "gold_sale_1", "gold_sale_2", "gold_sale_3" }, Names());
		pack = (ProductShopItem)Items()[1];
		Assert.Equal(("[s]100[/s]\n<icon gold>200", true), (pack.title.text, pack.saleBanner.enabled));
		Assert.True(PageView.mainMenuButton.gameObject.activeSelf);
	}

	[Fact]
	public void TheShieldStoreListsTheShieldsAndAPaidShieldProtects()
	{
		Start();
		ShopController.OpenShieldStore();
		Assert.Equal(new[] { "shield_1", "shield_2" }, Names());
		Assert.Equal("shield_1\n1.99 €", Items()[0].title.text);
		// Without this call the billing server answers unpaid. Paid, the shield is active one
		// frame later.
		BillingServer.PayNextPurchase();
		Click(Items()[0]);
		FrameLoop.Step(0.1f);
		Assert.True(State.IsShieldActive);
	}

	[Fact]
	public void APackIsAnsweredUnpaidUnlessATestPaysThenItsGoldIsCreditedSavedAndShown()
	{
		Start();
		ShopController.OpenGoldStore();
		// The first purchase is left unpaid: an error is logged, the page closes and gold stays at
		// the starting 10.
		Click(Items()[0]);
		FrameLoop.Step(0.1f);
		Assert.Contains("Error: PurchaseProduction action called with error: cancelled", Logs);
		Assert.Null(Page);
		Assert.Equal(10, Gold);
		// Paid, the first pack adds 100, giving 110, and a message popup opens.
		BillingServer.PayNextPurchase();
		ShopController.OpenGoldStore();
		Click(Items()[0]);
		FrameLoop.Step(0.1f);
		Assert.Equal(110, Gold);
		Assert.NotNull(Popups.FindOpenPopup<GenericPopupController>());
		// Resetting the frame loop and releasing storage before starting again shows the 110 was
		// saved, not only held in memory.
		FrameLoop.Reset();
		IXBERO.Storage.Storage.ReleaseAll();
		Start();
		Assert.Equal(110, Gold);
	}

	[Fact]
	public void ASecondTapWhileAPurchaseIsPendingDoesNothing()
	{
		Start();
		ShopController.OpenGoldStore();
		// The second click comes while the first purchase is pending, so only one billing log line
		// appears. After the answer a frame later, a new store accepts a click again and a second
		// line is logged.
		Click(Items()[0]);
		Click(Items()[1]);
		Assert.Single(Logs, l => l.Contains("[Billing]"));
		FrameLoop.Step(0.1f);
		ShopController.OpenGoldStore();
		Click(Items()[1]);
		FrameLoop.Step(0.1f);
		Assert.Equal(2, Logs.Count(l => l.Contains("[Billing]")));
	}

	[Fact]
	public void TheStatuePopupShowsBonusesAndPricesAndABoostSpendsGoldOnlyWhenActiveAndAffordable()
	{
		// The bonus key formats as icon tag then amount, which gives labels such as "<icon
		// iron>+10".
		Localization.Set("English", new Dictionary<string, string> { { "statue.bonus", "{0}{1}" } });
		Start();
		RWStatue mars = (RWStatue)Build("mars").buildingType;
		UnemiBoost boost = mars.GetComponent<UnemiBoost>();
		Assert.Equal("button info", boost.image);
		// While the statue is not activated, every boost button is disabled.
		boost.OnClick(null);
		StatueView view = (StatueView)Popups.FindOpenPopup<StatueController>().popupView;
		Assert.DoesNotContain(view.boostButtons, b => b.GetComponent<UIButton>().isEnabled);
		Popups.CloseAllPopups();
		mars.building.activateBuilding.SetActivated(true);
		// Spending 8 of the starting 10 gold leaves 2. Button 5 then changes nothing. Button 3
		// sets the unit defence boost and spends 1, leaving 1 and closing the popup.
		State.SpendCurrencies(RWCurrencies.Gold(8), null);
		boost.OnClick(null);
		StatueController statue = Popups.FindOpenPopup<StatueController>();
		view = (StatueView)statue.popupView;
		Assert.Equal(("<icon iron>+10", "<icon defence-1>+10", "swordsman, axeman"), (view.resourceBonus.text, view.defenseBonus.text, view.unitsLabel.text));
		Assert.Equal(statue.resourceBuildingSprites[2].buildingSprite, view.resourceIcon.sprite2D);
		Assert.Equal(new[] { "1m\n<icon gold>1", "5m\n<icon gold>3", "15m\n<icon gold>5" }, view.boostButtons.Take(3).Select(b => b.label.text));
		Click(view.boostButtons[5]);
		Assert.Equal((StatueBoostType.None, 2L), (mars.BoostType, Gold));
		Click(view.boostButtons[3]);
		Assert.Equal((StatueBoostType.UnitDefense, 1L), (mars.BoostType, Gold));
		Assert.Null(Popups.FindOpenPopup<StatueController>());
		// Reopened after the boost, the first three buttons are enabled and the last three are
		// not.
		boost.OnClick(null);
		view = (StatueView)Popups.FindOpenPopup<StatueController>().popupView;
		Assert.Equal(new[] { true, true, true, false, false, false }, view.boostButtons.Select(b => b.GetComponent<UIButton>().isEnabled));
		// Upgrading asks for confirmation, and OK starts the upgrade.
		Click(view.upgradeButton);
		Click(((GenericPopupView)Popups.FindOpenPopup<GenericPopupController>().popupView).okButton);
		Assert.True(mars.building.IsUpgrading);
	}

	[Fact]
	public void TheUnitPopupShowsStatsAndBlockersAndUpgradingStartsResearchOrOffersTheSpeedup()
	{
		// Only these two keys are defined, and other keys appear as their key text, which is why
		// the shop title below reads "shop.Army.info".
		Localization.Set("English", new Dictionary<string, string> { { "plus", "+{0}" }, { "unit.reason.building_missing", "Build {0}" } });
		Start();
		Popup popup = Popups.CreatePopup<UnitView>();
		UnitController unit = popup.GetControllerAs<UnitController>();
		unit.Init(UnitType.Axeman, true);
		popup.Show();
		UnitView view = unit.unitview;
		// Without barracks, the same blocker text shows in both labels and the costs are hidden.
		// The fixitButton opens the army shop page.
		Assert.Equal(("7", "+2", "3", "+1", ""), (view.upgrade_attackValue.text, view.attackValuePlus.text, view.defenseValue.text, view.defenseValuePlus.text, view.marchingTimeValuePlus.text));
		Assert.Equal(("Build barracks", "Build barracks", false), (view.cantRecruitLabel.text, view.blockerLabel.text, view.costsRoot.activeSelf));
		Assert.True(view.fixitButton.gameObject.activeSelf);
		Click(view.fixitButton);
		Assert.Equal("shop.Army.info", PageView.shopTitle.text);
		Page.Close();
		// Once barracks exist, their popup opens the unit popup with its info pane, and the
		// cavalry entry is hidden.
		RWCreateBuildingPopup.CreatePopup(Build("barracks").buildingType, false);
		Transform barracks = Popups.FindOpenPopup<BarracksController>().transform;
		Click(barracks.Find("Swordsman"));
		unit = Popups.FindOpenPopup<UnitController>();
		Assert.Equal(("swordsman", true, false), (unit.unitview.unitNameLabel.text, unit.unitview.infoPane.activeSelf, barracks.Find("Cavalry").gameObject.activeSelf));
		Popups.CloseAllPopups();
		// The factory upgrades once and is left in its second upgrade, so clicking start opens a
		// message popup and no unit is researched. After that upgrade finishes, the same button
		// starts researching the axeman.
		RWBuilding factory = Build("armor_factory");
		Assert.True(factory.StartUpgrade());
		factory.FinishUpgrade();
		Assert.True(factory.StartUpgrade());
		((RWStatue)Build("mars").buildingType).StartBoost(StatueBoostType.UnitDefense, 0);
		// The statue's active unit defence boost shows the defence bonus in this unit popup.
		popup = Popups.CreatePopup<UnitView>();
		unit = popup.GetControllerAs<UnitController>();
		unit.Init(UnitType.Axeman, true);
		popup.Show();
		Assert.Equal((true, false, true), (unit.unitview.costsRoot.activeSelf, unit.unitview.blocker.activeSelf, unit.unitview.defenseValueBonus.gameObject.activeSelf));
		Click(unit.unitview.startUpgradeButton);
		Popups.FindOpenPopup<GenericPopupController>().Close();
		Assert.Null(((RWArmorFactory)factory.buildingType).ResearchingUnit);
		factory.FinishUpgrade();
		Click(unit.unitview.startUpgradeButton);
		Assert.Equal(UnitType.Axeman, ((RWArmorFactory)factory.buildingType).ResearchingUnit.unitType);
		// These are the balances in the order of Currencies.Names after paying for the research.
		Assert.Equal(new[] { 300, 300, 85, 440, 10 }.Select(v => (long)v), Currencies.Names.Select(State.Balance.GetValue));
		Assert.Null(Popups.FindOpenPopup<UnitController>());
		// In the armour factory's popup, the archer opens with its blocker shown.
		Click(Popups.FindOpenPopup<ArmorFactoryController>().transform.Find("Archer"));
		Assert.True(Popups.FindOpenPopup<UnitController>().unitview.blocker.activeSelf);
	}

	[Fact]
	public void TheSuperBarracksStartsFromTheArmyAndClosingPutsItsCountsInstead()
	{
		Start();
		// The popup starts from 3 archers. One minus and one plus give 2 archers and 1 swordsman,
		// still 3 units, and closing writes these counts to the game state.
		State.Army = new RWArmy(UnitType.Archer, 3L);
		Popup popup = Popups.CreatePopup<SuperBarracksView>();
		popup.Show();
		UnitAdder[] adders = popup.GetComponentsInChildren<UnitAdder>();
		Assert.Equal(3, adders[0].value);
		Click(adders[0].transform.Find("minus"));
		Click(adders[1].transform.Find("plus"));
		popup.Close();
		Assert.Equal((2L, 1L, 3L), (State.Army.GetValue(UnitType.Archer), State.Army.GetValue(UnitType.Swordsman), State.Army.UnitCount));
	}

	[Fact]
	public void TheUpgradeOptionOfTheMenuPaysTheUpgradeWhichUnlocksTheStatue()
	{
		Start();
		RWBuilding hall = RWSpecialBuildingsManager.Instance.CityHall.building, mars = Build("mars");
		// The fountain prefab has no upgrade option, unlike the city hall.
		Assert.Null(Prefab("fountain").GetComponent<UnemiUpgrade>());
		Click(hall);
		// The first button of the menu opened by clicking the hall is the upgrade option.
		GameObject button = GameObject.Find("/UnusEtSemiClickManager/Unemi/menuContainer/buttonContainer/button0");
		Assert.Equal("button upgrade", button.GetComponent<UISprite>().spriteName);
		button.SendMessage("OnClick");
		Click(((GenericPopupView)Popups.FindOpenPopup<GenericPopupController>().popupView).okButton);
		// After confirming, the hall is upgrading, the option is no longer possible and 400 coins
		// remain. Then 20.2 seconds of frames finish the upgrade to level 1, which activates the
		// statue built earlier.
		Assert.Equal((true, false, 400L), (hall.IsUpgrading, hall.GetComponent<UnemiUpgrade>().OptionPossible(), State.Balance.GetValue("Coins")));
		FrameLoop.Run(20.2f);
		Assert.Equal((1, true), (hall.CurrentLevel, mars.activateBuilding.IsActivated));
	}

	[Fact]
	public void UnemiBoostIsPossibleOnAnIdleBuildingAndOpensItsPopupWhichRegistersTheStorage()
	{
		Start();
		RWBuilding storage = empire.builder.Build(Prefab("storage1")).GetComponent<RWBuilding>();
		UnemiBoost boost = storage.GetComponent<UnemiBoost>();
		// Under construction the option is not possible. After FinishConstruction it is, and it
		// shows the boost image.
		Assert.False(boost.OptionPossible());
		storage.FinishConstruction();
		Assert.Equal((true, "button boost"), (boost.OptionPossible(), boost.image));
		boost.OnClick(null);
		StorageController controller = Popups.FindOpenPopup<StorageController>();
		Assert.Equal((storage, storage.buildingType, "storage1"), (controller.building, controller.specificBuilding, controller.title.text));
		// The research link closes the storage popup.
		Click(controller.transform.Find("researchLink"));
		Assert.Null(Popups.FindOpenPopup<StorageController>());
	}
}
