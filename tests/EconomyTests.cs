/*
 * Exercises the currency, army and defence value types, spending through the game state with its
 * shortage and confirmation popups, the unit screens and their widgets, property lookup and
 * speedup pricing. Each test gets a fresh game state and stats object from the constructor, and
 * the spending test creates the state again after Restart. UI widgets are built by hand with
 * PopupView.AddChild and AddFieldChildren, and private fields are filled by reflection through
 * Set. Amounts lists a Currencies value in the order of Currencies.Names, in which Wood comes
 * first and Gold last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Engine;
using RWEnums;
using UnityEngine;
using Xunit;

public class EconomyTests : GameTest
{
	RWGameState state;
	/// <summary>
	/// Callbacks append here, so assertions can check which of them ran and in what order.
	/// </summary>
	readonly List<string> log = new List<string>();

	public EconomyTests()
	{
		state = new GameObject("GameState").AddComponent<RWGameState>();
		new GameObject("GameStats").AddComponent<RWGameStats>();
	}

	static RWMilitaryUnit Unit(UnitType type) { return RWMilitaryState.Instance.GetUnit(type); }
	/// <summary>
	/// Searches public and non-public instance fields, so private fields can be set. A wrong name
	/// makes GetField return null, and the SetValue call then throws.
	/// </summary>
	static void Set(object target, string field, object value) { target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value); }
	static void Click(Component c) { c.gameObject.SendMessage("OnClick"); }
	/// <summary>
	/// Returns the view of the topmost open generic popup, the one that a click should reach.
	/// </summary>
	static GenericPopupView Top() { return (GenericPopupView)PopupManager.Instance.FindOpenPopup<GenericPopupController>().popupView; }
	static long[] Amounts(Currencies c) { return Currencies.Names.Select(c.GetValue).ToArray(); }

	[Fact]
	public void ArmyGivesItsCountMarchingTimeAttackPointsAndSortedOrder()
	{
		var army = new RWArmy(UnitType.Catapult, 2, UnitType.Archer, 3L);
		Assert.Equal(5, army.UnitCount);
		// 2 catapults at 40 s and 3 archers at 20 s give 80 + 60 = 140 s.
		Assert.Equal(TimeSpan.FromSeconds(40 * 2 + 20 * 3), army.MarchingTime);
		Assert.Equal(2 * 25 + 3 * 4, new RWArmy(UnitType.Catapult, 50, UnitType.Archer, 12).TotalAttackPoints);
		// Sorting puts archers before catapults, whatever the construction order was.
		army.Sort();
		Assert.Equal(new[] { UnitType.Archer, UnitType.Catapult }, army.Entries.Select(e => e.Currency));
		state.Army = army;
		// Assigning the army to the state feeds the military state's defence figure, which is
		// expected to be 2 * 2 + 3 * 3 = 13.
		Assert.Equal(2 * 2 + 3 * 3, RWMilitaryState.Instance.UnitDefenses.TotalAttackPoints);
	}

	[Fact]
	public void SpendingPaysOrFailsWithAPopupAndTheBalanceSurvivesARestart()
	{
		// The shortage text is loaded only for this test. It is cleared again once the popup body
		// has been read, so later tests see no such key.
		Localization.Set("English", new Dictionary<string, string> { { "spend.shortage.body", "Missing {0}" } });
		state.SpendCurrencies(RWCurrencies.Gold(4), () => log.Add("paid"));
		// A fresh state holds 10 gold, as the confirmation test shows. After paying 4, only 6
		// remain, so asking for 7 gold plus 1 wood fails and the popup reports the 1 missing gold.
		state.SpendCurrencies(RWCurrencies.Gold(7) + new Currencies("Wood", 1), () => log.Add("paid"), () => log.Add("failed"), true);
		string body = Top().body.text;
		Localization.Set("English", new Dictionary<string, string>());
		Assert.Equal(new[] { "paid", "failed" }, log);
		Assert.Equal("Missing <icon gold>1", body);
		state.GiveCurrencies(new Currencies("Iron", 5));
		state.Army = new RWArmy(UnitType.Lion, 4);
		Restart();
		state = new GameObject("GameState").AddComponent<RWGameState>();
		// The last entry, gold, is 10 - 4 = 6. Both the balance and the army come back from
		// storage after the restart.
		Assert.Equal(new long[] { 300, 300, 105, 500, 6 }, Amounts(state.Balance));
		Assert.Equal(4, state.Army.GetValue(UnitType.Lion));
		// The previous session's end must be recent, and the gap between sessions must not be
		// negative.
		Assert.True(state.PreviousSessionEndedAt > DateTime.UtcNow.AddMinutes(-1) && state.TimeBetweenSessions >= TimeSpan.Zero);
	}

	[Fact]
	public void UnitInfoShowsTheUnitAndWiresTheRecruitClick()
	{
		UnitInfo info = new GameObject("UnitInfo").AddComponent<UnitInfo>();
		PopupView.AddFieldChildren(info.gameObject, info);
		GameObject clicked = null;
		// The callback receives the clicked GameObject, which is checked below to be the recruit
		// button itself.
		info.Init(Unit(UnitType.Axeman), go => clicked = go);
		Assert.Equal(new[] { "axeman", "1", "7", "3", "25", "12s", "<icon wood>5 <icon iron>5 <icon coins>15", "axeman" },
			new[] { info.unitNameLabel.text, info.unitLevelLabel.text, info.attackValue.text, info.defenseValue.text,
				info.marchingTimeValue.text, info.trainingTimeValue.text, info.costsValue.text, info.sprite.normalSprite });
		Click(info.recruitButton);
		Assert.Same(info.recruitButton.gameObject, clicked);
	}

	[Fact]
	public void UnitAdderClampsAtZeroAndShowsTheShortNumber()
	{
		UnitAdder adder = new GameObject("Adder").AddComponent<UnitAdder>();
		adder._label = PopupView.AddChild<UILabel>(adder.gameObject, "label");
		adder.MinOne();
		// Taking one from zero leaves the label at "0".
		string zero = adder._label.text;
		adder.NewValue(1499);
		// 1499 + 1 = 1500, which is shown in short form as "1.5K".
		adder.PlusOne();
		Assert.Equal(new[] { "0", "1.5K" }, new[] { zero, adder._label.text });
		adder.NewValue(-3);
		// A negative value is clamped to zero.
		Assert.Equal(0, adder.value);
	}

	[Fact]
	public void DisplayTableOrdersRowsByBarValueAndHidesRowsWithoutUnits()
	{
		UnitDisplayTable table = new GameObject("Table").AddComponent<UnitDisplayTable>();
		Func<string, long, float, UnitInfoBarDisplay> row = (name, count, bar) =>
		{
			UnitInfoBarDisplay r = PopupView.AddChild<UnitInfoBarDisplay>(table.gameObject, name);
			PopupView.AddFieldChildren(r.gameObject, r);
			r.Init(name, count, bar);
			return r;
		};
		// Each row gets a name, a unit count and a bar value. The row with zero units is the one
		// expected to be hidden.
		UnitInfoBarDisplay low = row("low", 3, 0.2f), none = row("none", 0, 0.9f), high = row("high", 5, 0.7f);
		table.Reposition();
		Assert.False(none.gameObject.activeSelf);
		// Rows are ordered by descending bar value, so high (0.7) sits at x 0 and low (0.2) one
		// step of 200 further along.
		Assert.Equal(new[] { 0f, 200f }, new[] { high.transform.localPosition.x, low.transform.localPosition.x });
		Assert.Equal("5", high.displayNumber.text);
	}

	[Fact]
	public void TradeoffPanelCapsValuesKeepsMaximaPositiveAndRunsTheInfoButtons()
	{
		GameObject go = new GameObject("Panel");
		// The object stays inactive while its fields are added. It is activated only once the info
		// button's click delegate is in place.
		go.SetActive(false);
		ArmyTradeoffPanel panel = go.AddComponent<ArmyTradeoffPanel>();
		PopupView.AddFieldChildren(go, panel);
		panel.defenseInfoButton.onClick.Add(new EventDelegate(panel, "InfoDefense"));
		go.SetActive(true);
		panel.AttackMax = 1000;
		panel.AttackValue = 1500;
		panel.DefenseMax = -5;
		panel.MarchingTimeMax = 600;
		panel.MarchingTimeValue = 90;
		// AttackValue 1500 is capped at the max of 1000, which fills the bar, and the negative
		// DefenseMax becomes 1. 90 of 600 s marching gives a bar of 0.15 and the label "1m 30s".
		Assert.Equal(new object[] { 1000L, "1,000", 1f, 1L, "1m 30s", 0.15f },
			new object[] { panel.AttackValue, panel.attackLabel.text, panel.attackBar.value, panel.DefenseMax, panel.marchingLabel.text, panel.marchingBar.value });
		panel.InfoDefenseAction = () => log.Add("defense info");
		Click(panel.defenseInfoButton);
		// No attack info action is set, so this call adds nothing to the log.
		panel.InfoAttack();
		Assert.Equal(new[] { "defense info" }, log);
	}

	[Fact]
	public void CostsDisplayShowsOnlyAmountsAboveZeroAndStatInfoAddsNamedEntries()
	{
		CurrenciesDisplay costs = new GameObject("Costs").AddComponent<CurrenciesDisplay>();
		SelfReference.Resolve(costs.gameObject);
		foreach (string name in new[] { "stone", "wood", "iron", "coins", "gold" })
		{
			UIWidget display = PopupView.AddChild<UIWidget>(costs.gameObject, name);
			// Field names are built from the currency name, e.g. "woodCostDisplay" and
			// "woodCostValue".
			Set(costs, name + "CostDisplay", display.gameObject);
			Set(costs, name + "CostValue", PopupView.AddChild<UILabel>(display.gameObject, "value"));
		}
		costs.Init(new Currencies("Wood", 5) + RWCurrencies.Gold(2));
		Assert.Equal(new[] { false, true, false, false, true }, new[] { costs.stoneCostDisplay, costs.woodCostDisplay,
			costs.ironCostDisplay, costs.coinsCostDisplay, costs.goldCostDisplay }.Select(g => g.activeSelf));
		// Only wood and gold are shown, and gold, the second visible entry, is placed at x 100.
		Assert.Equal(new object[] { "5", "2", 100f }, new object[] { costs.woodCostValue.text, costs.goldCostValue.text, costs.goldCostDisplay.transform.localPosition.x });
		GameObject root = new GameObject("Stats");
		root.SetActive(false);
		BERW.StatInfoDisplay stats = root.AddComponent<BERW.StatInfoDisplay>();
		UITable table = PopupView.AddChild<UITable>(root, "table");
		BERW.StatInfoEntry template = PopupView.AddChild<BERW.StatInfoEntry>(table.gameObject, "template");
		PopupView.AddFieldChildren(template.gameObject, template);
		Set(stats, "table", table);
		Set(stats, "entryTemplate", template);
		root.SetActive(true);
		stats.AddItem("Wins", 12345);
		Transform added = table.transform.Find("Wins");
		// The new entry is an active copy of the template, named after the item, while the
		// template itself stays inactive.
		Assert.True(added.gameObject.activeSelf && !template.gameObject.activeSelf);
		Assert.Equal("12,345", added.Find("amountLabel").GetComponent<UILabel>().text);
	}

	[Fact]
	public void CurrenciesClampScaleAndRefuseUnknownNames()
	{
		Currencies a = new Currencies(new Dictionary<string, long> { { "Wood", 10 }, { "Gold", 25 } });
		// 10 - 15 wood clamps to 0, and the 25 gold is left untouched.
		Assert.Equal(new long[] { 0, 0, 0, 0, 25 }, Amounts((a - new Currencies("Wood", 15)).ClampZero()));
		// Each entry uses integer maths: wood 10 * 3 / 6 = 5, and gold 25 * 3 / 6 = 75 / 6 = 12.
		Assert.Equal(new long[] { 5, 0, 0, 0, 12 }, Amounts(a * 3 / 6));
		Assert.Equal("10 Wood, 25 Gold", a.ToString());
		Assert.Throws<ArgumentException>(() => new Currencies("Diamonds", 1));
	}

	[Fact]
	public void MapVectorsSumByKeyAndKeepZeroes()
	{
		RWStatuesDefense sum = RWStatuesDefense.Zero + new RWStatuesDefense(StatueType.Mars, 0, StatueType.Saturn, 3, StatueType.Mars, 2);
		sum += new RWStatuesDefense(StatueType.Saturn, 4L, StatueType.Jupiter, 0);
		// Sums are taken by key: Mars 0 + 2 = 2, Saturn 3 + 4 = 7, and Jupiter stays listed at 0.
		// Replace drops carriage returns, so the check holds whatever line ending ToString uses.
		Assert.Equal("2x Mars\n7x Saturn\n0x Jupiter\n", sum.ToString().Replace("\r", ""));
		RWArmy army = new RWArmy(UnitType.Archer, 1);
		Assert.True((army - army).IsEmpty() && !army.IsEmpty());
		RWDefense defense = new RWDefense(DefenseUnitType.Fort, 1, DefenseUnitType.Wall, 2);
		defense.Sort();
		// Sorting puts walls before forts.
		Assert.Equal(new[] { DefenseUnitType.Wall, DefenseUnitType.Fort }, defense.Entries.Select(e => e.Currency));
	}

	[Fact]
	public void PropertiesFallBackToTheDefaultAndSpeedupsCostGoldPerStartedBlock()
	{
		PropertiesManager props = PropertiesManager.Instance;
		// A defined property (2) wins over the passed default (9), while the missing key
		// matchmaking.none yields its default of 7.
		Assert.Equal(2L, props.GetProperty("ads.videoWatchedReward", 9L));
		Assert.Equal(0.3, props.GetProperty<double>("matchmaking.a", .5, true));
		Assert.Equal(7, props.GetProperty<int>("matchmaking.none", 7, true));
		// Marching speedups of 0, 30 and 61 s cost 0, 1 and 3 gold, while a 61 s building speedup
		// costs 2.
		Assert.Equal(new long[] { 0, 1, 3 }, new[] { 0, 30, 61 }.Select(s => RWCurrencies.MarchingSpeedupCosts(s).GetValue("Gold")));
		Assert.Equal(2, RWCurrencies.BuildingSpeedupCosts(61).GetValue("Gold"));
	}

	[Fact]
	public void ConfirmationPaysOnlyOnOKAndCancelCountsAsFailure()
	{
		state.SpendCurrencies(RWCurrencies.Gold(3), () => log.Add("paid"), () => log.Add("failed"), true, true);
		// With confirmation requested, nothing is paid before the popup is answered, so gold stays
		// at the starting 10.
		Assert.Equal(10, state.Balance.GetValue("Gold"));
		Click(Top().cancelButton);
		// No failure action is passed here, so only the OK path is exercised.
		state.SpendCurrencies(RWCurrencies.Gold(3), () => log.Add("paid"), null, true, true);
		Click(Top().okButton);
		Assert.Equal(new[] { "failed", "paid" }, log);
		// Only the confirmed spend is paid: 10 - 3 = 7.
		Assert.Equal(7, state.Balance.GetValue("Gold"));
	}

	[Fact]
	public void UnitsNeedBuildingsAndLevelsAndDefenceAndBattlePointsFollowTheCounters()
	{
		RWMilitaryUnit archer = Unit(UnitType.Archer);
		// Without a barracks, the archer reports the missing building as its reason.
		Assert.Equal("unit.reason.building_missing", archer.ReasonCannotUpgrade(false));
		Assert.False(Unit(UnitType.Cavalry).Unlocked);
		// Building counters are plain state values, set here to meet the archer's requirements.
		state.SetValue("barracks.built", 1);
		state.SetValue("armor_factory.built", 1);
		state.SetValue("armor_factory.maxlevel", 1);
		Assert.True(archer.CanUpgrade && archer.Unlocked && archer.ReasonCannotRecruit(false) == null);
		RWMilitaryState.Instance.ResearchFinishedEvent += u => log.Add(u.name);
		RWMilitaryState.Instance.OnResearchStarted(archer);
		// Research in progress blocks any further upgrade until it finishes.
		Assert.False(archer.CanUpgrade);
		RWMilitaryState.Instance.OnResearchFinished(archer);
		Assert.Equal(new object[] { 2, 6L, "archer" }, new object[] { archer.Level, archer.Props.AttackValue(archer.Level), log[0] });
		// Once the archer reaches level 2, an armor factory at max level 1 no longer suffices.
		Assert.False(archer.ArmorFactoryEnoughForUpgrade);
		state.SetValue("wall.built", 2);
		// With two walls built, the per-item defence of walls reads 10.
		Assert.Equal(10, state.DefensePerItem.GetValue(DefenseUnitType.Wall));
		GameStats.InstanceAs<RWGameStats>().OnBattleFought(true, false);
		GameStats.InstanceAs<RWGameStats>().OnBattleFought(true, true);
		// Two battles with different second flags bring the battle points to 15.
		Assert.Equal(15, state.BattlePoints);
	}
}
