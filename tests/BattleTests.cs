/*
 * Drives the battle side of the game end to end against the in-process BattleServer, GameWebServer
 * and SocialPlatform. Each test seeds empires with Server.AddEmpire, which returns the empire's
 * UID, and calls Play to start the game and run the first server round. It then moves the shared
 * clock with FrameLoop.Run or Step and asserts on battle logs, balances, armies, map slots and
 * counters. The static helpers reach the singletons the game itself uses, so every assertion reads
 * live game state. Several tests call Restart and StartGame to check that orders, marches and
 * claims survive a reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using RWEnums;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
	/// <summary>
	/// xUnit builds a new instance for every test, so these resets run before each one, after
	/// GameTest's own constructor, which as the base runs first.
	/// </summary>
	public BattleTests()
	{
		BattleServer.Reset();
		GameWebServer.Reset();
		SocialPlatform.Reset();
	}

	static BattleServer Server { get { return BattleServer.Instance; } }
	static RWBattleManager Battles { get { return RWBattleManager.Instance; } }
	static RWGameState State { get { return GameState.InstanceAs<RWGameState>(); } }
	static RWGameStats Stats { get { return GameStats.InstanceAs<RWGameStats>(); } }
	static WorldMapInterfaceController Map { get { return InterfaceManager.Instance.worldmapController; } }
	static MarchingArmyManager Armies { get { return MarchingArmyManager.Instance; } }
	static RWArmy Army(UnitType type, long n) { return new RWArmy(type, n); }
	/// <summary>
	/// Presses OK on the open generic popup. Sending an army, bribing and speedups take effect only
	/// after this confirmation: in the first test Orders is still empty until Ok.
	/// </summary>
	static void Ok() { PopupManager.Instance.FindOpenPopup<GenericPopupController>().OK(); }
	/// <summary>
	/// Finds the map slot that holds the given UID. First throws when no slot does, so a check that
	/// an opponent has left the map uses FirstOrDefault instead.
	/// </summary>
	static OpponentContainer Slot(string uid) { return Map.worldGrid.Items.Select(i => i.GetComponent<OpponentContainer>()).First(c => c != null && c.OpponentUID == uid); }
	static T Open<T>() where T : PopupController { return PopupManager.Instance.FindOpenPopup<T>(); }
	static long Coins { get { return State.Balance.GetValue("Coins"); } }
	/// <summary>
	/// Registers a new FakeOpponent and returns whatever the manager then stores under the fixed
	/// FakeOpponent.fake_UID.
	/// </summary>
	static Opponent Fake() { Battles.AddFakeOpponent(new FakeOpponent()); return Battles.GetOpponentFromUID(FakeOpponent.fake_UID); }

	/// <summary>
	/// Starts the game and runs the battle manager's first round with the server: login, the
	/// empire's creation, the opponents, which the map's slots take. The tutorial is over.
	/// </summary>
	void Play() { RWTutorialManager.TutorialFinished = true; StartGame(); FrameLoop.Run(7); }

	/// <summary>
	/// Runs on past the periodic loop's battle-log sync (60 s after the first round).
	/// </summary>
	static void SyncLogs() { FrameLoop.Run(62); }

	[Fact]
	public void ArmyMarchesOnTheOpponentFightsAndTheSurvivorsComeHome()
	{
		string gaul = Server.AddEmpire("Gaul", 1, Army(UnitType.Archer, 2));
		Play();
		State.Army = Army(UnitType.Axeman, 5);
		long coins = Coins;
		// The shield is set 600 s ahead. The next assertion shows that sending an attack ends it.
		State.SetValue("ShieldEndsAt", Timing.time + 600);
		Battles.SendArmy(Battles.GetOpponentFromUID(gaul), Army(UnitType.Axeman, 3));
		Assert.Empty(Battles.Orders);
		Ok();
		// 5 − 3 = 2 axemen stay home once the order is confirmed.
		Assert.True(!State.IsShieldActive && State.Army.GetValue(UnitType.Axeman) == 2);
		MarchingArmy army = GameObject.Find("/InterfaceManager/WorldMap/Grid/Army1").GetComponent<MarchingArmy>();
		Assert.Same(army, Armies.OutGoingArmies[gaul]);
		FrameLoop.Run(15);
		// A progress of 0.2 after 15 s implies a 75 s march. The overlay therefore shows the
		// remaining 60 s as "1m".
		Assert.Equal(0.2f, army.overlay.Progress, 2);
		Assert.Equal("1m", GameObject.Find("/UnusEtSemiClickManager/Army1Overlay").GetComponent<OverlayUI>().timeLabel.text);

		BattleLog log = null;
		Battles.NewBattleLogEvent += l => log = l;
		// 15 + 61 = 76 s is past the 75 s march, so the battle has been fought and logged.
		FrameLoop.Run(61);
		Assert.True(log.Victory && log.IsAttackAction && army.IsReturning);
		// The expected gain is 200 * 25 / 100 = 50 coins.
		Assert.Equal(coins + 200 * 25 / 100, Coins);
		FrameLoop.Run(80);
		// 2 at home + 3 survivors = 5, so the win against two archers cost no axemen.
		Assert.Equal(5, State.Army.GetValue(UnitType.Axeman));
		// The first check passes once the marching army's object is destroyed on arrival home.
		Assert.True(army == null && Armies.OutGoingArmies.Count == 0);
	}

	[Fact]
	public void OpponentsComeFromTheServerAndAreReleasedOrBribedAway()
	{
		for (int i = 1; i <= 6; i++) Server.AddEmpire("Empire" + i, i, Army(UnitType.Archer, i));
		Play();
		List<Opponent> placed = Battles.CurrentOpponents;
		// Six empires but four slots, so two opponents wait in the cache.
		Assert.True(placed.Count == 4 && Battles.CachedOpponentsLeft);

		OpponentContainer slot = Slot(placed[0].UID);
		UnemiBribeOpponent bribe = slot.GetComponent<UnemiBribeOpponent>();
		// Bribing is offered only after a scout has been sent to that opponent.
		Assert.False(bribe.OptionPossible());
		placed[0].SendScout();
		bribe.OnClick(null);
		Ok();
		// The zero-length step lets the freed slot draw a replacement from the cache.
		FrameLoop.Step(0);
		Assert.True(slot.HasOpponent && slot.OpponentUID != placed[0].UID);

		State.Army = Army(UnitType.Axeman, 1);
		Battles.SendArmy(placed[1], Army(UnitType.Axeman, 1));
		// An opponent with an army marching on it cannot be released. One without can.
		Assert.False(Battles.ReleaseOpponent(placed[1]));
		Assert.True(Battles.ReleaseOpponent(placed[2]));
		FrameLoop.Run(66);
		Assert.DoesNotContain(Battles.CurrentOpponents, o => o.UID == placed[0].UID || o.UID == placed[2].UID);
		// All four current opponents must sit in some map slot. The bribed and released ones are
		// gone.
		Assert.Equal(4, Battles.CurrentOpponents.Count(o => Map.worldGrid.Items.Any(i => i.GetComponent<OpponentContainer>() != null && i.GetComponent<OpponentContainer>().OpponentUID == o.UID)));
	}

	[Fact]
	public void PayingGoldEndsAMarchAndSeveralArmiesCostHalf()
	{
		string gaul = Server.AddEmpire("Gaul", 1, Army(UnitType.Archer, 2));
		Play();
		State.Army = Army(UnitType.Axeman, 4);
		// The expected 30 − 2 later means the player starts with 10 gold.
		State.GiveCurrencies(RWCurrencies.Gold(20));
		Battles.SendArmy(Fake(), Army(UnitType.Axeman, 2));
		Battles.SendArmy(Battles.GetOpponentFromUID(gaul), Army(UnitType.Axeman, 1));
		MarchingArmy army = Armies.OutGoingArmies[FakeOpponent.fake_UID];
		Assert.Equal(2, army.SpeedupCosts);
		// The sum of the armies' costs is halved in integer arithmetic: (2 + 1) / 2 = 1. A single
		// army still pays its own 2.
		Assert.Equal((2 + 1) / 2, MarchingArmy.TotalUpspeedCosts(Armies.OutGoingArmies.Values.ToList()));
		Assert.Equal(2, MarchingArmy.TotalUpspeedCosts(new List<MarchingArmy> { army }));

		army.RequestSpeedup();
		Ok();
		// A paid speedup ends the outward march at once and turns the army home.
		Assert.True(army.IsReturning && State.Balance.GetValue("Gold") == 30 - 2);
		FrameLoop.Step(5);
		army.RequestSpeedup();
		Ok();
		FrameLoop.Step(0);
		// One axeman never left and one of the two sent survived. The second speedup brought it
		// home without waiting.
		Assert.True(army == null && State.Army.GetValue(UnitType.Axeman) == 1 + 1);
	}

	[Fact]
	public void IncomingAttacksAreFoughtAndALostDefenceGivesTheAttackerTheSite()
	{
		// With this setting at 2, both attacks below are processed, as the final counter of 2
		// shows.
		GameWebServer.Instance.SetSetting("matchmaking.a", "2");
		string gaul = Server.AddEmpire("Gaul", 1, Army(UnitType.Archer, 2));
		Play();
		// Dacia joins after the first round, so it is not in a slot until its attack.
		string dacia = Server.AddEmpire("Dacia", 1, Army(UnitType.Archer, 3));
		State.Army = Army(UnitType.Swordsman, 1);
		Server.Attack(gaul, State.EmpireId, Army(UnitType.Archer, 1));
		Server.Attack(dacia, State.EmpireId, Army(UnitType.Archer, 3));
		List<BattleLog> logs = new List<BattleLog>();
		Battles.NewBattleLogEvent += logs.Add;
		SyncLogs();
		// The logs arrive in attack order: Gaul's one archer is beaten, Dacia's three archers win.
		Assert.Equal(new[] { true, false }, logs.Where(l => l.IsDefenseAction).Select(l => l.ViewingPlayerWon));
		// Only the lost defence costs 20 percent: 500 − 100 = 400 coins.
		Assert.Equal(500 - 500 * 20 / 100, Coins);
		Assert.Equal(dacia, Slot(dacia).OpponentUID);
		Assert.Null(Map.worldGrid.Items.Select(i => i.GetComponent<OpponentContainer>()).FirstOrDefault(c => c != null && c.OpponentUID == gaul));
		Assert.Equal(2, Stats.GetValue("DefenseLogsProcessed", 0L));
	}

	[Fact]
	public void UnseenLogsArePlayedAsABarBattleThenShownInTheResultsPopup()
	{
		Play();
		State.Army = Army(UnitType.Axeman, 2);
		Battles.SendArmy(Fake(), State.Army);
		// 50.5 s covers the march and the battle. The unseen log is then played as a bar battle.
		FrameLoop.Run(50.5f);
		BattleLog log = Battles.PlayerBattleLogs.Single();
		Assert.True(RWBattlePopupManager.Instance.WantsToShowBattle);
		BattleDisplayLinker linker = GameObject.Find("/InterfaceManager/WorldMap/Battles/Linker").GetComponent<BattleDisplayLinker>();
		Assert.Same(log, linker.displayingLog);
		Assert.Equal(new[] { 1f, 9f / 14 }, new[] { linker.us.share, linker.them.share });
		// The losing side's bar runs for its share of 5 s: 5 * 9 / 14 ≈ 3.214 s.
		Assert.Equal(5f * 9 / 14, linker.them.duration, 3);
		// Five more seconds cover the full bar battle. The log is then marked seen and the results
		// popup opens.
		FrameLoop.Run(5);
		Assert.True(log.SeenBarBattle && !RWBattlePopupManager.Instance.WantsToShowBattle);
		BattleResultsView view = (BattleResultsView)Open<BattleResultsController>().popupView;
		Assert.Equal(new[] { "battle.won", "Barbarians" }, new[] { view.titleLabel.text, view.opponentLabel.text });
		Assert.Equal(9f / 14, linker.them.bar.value, 3);
	}

	[Fact]
	public void ClickingASlotOpensItsMenuAndTheClaimCheatClaimsTheTileAndLowersTheScore()
	{
		string gaul = Server.AddEmpire("Gaul", 1, Army(UnitType.Archer, 2));
		Play();
		InterfaceManager.Interfaces switched = InterfaceManager.Interfaces.CITY_INTERFACE;
		// The event reports the interface switched to, so this shows the world map was entered.
		InterfaceManager.Instance.InterfacesSwitchedEvent += i => switched = i;
		InterfaceManager.Instance.SwitchTo(InterfaceManager.Interfaces.WORLDMAP_INTERFACE);
		Assert.Equal(InterfaceManager.Interfaces.WORLDMAP_INTERFACE, switched);
		OpponentContainer slot = Slot(gaul);
		// A click reaches the slot as an OnClick message, which opens the slot's overlay menu.
		slot.SendMessage("OnClick");
		Assert.Same(slot.GetComponent<WorldMapOpponentOverlayController>(), UnusEtSemiClickManager.Instance.OpenOn);
		Assert.Equal("Gaul", UnusEtSemiClickManager.Instance.UnemiUIElement.title.text);

		UnemiClaimCheat claim = slot.GetComponent<UnemiClaimCheat>();
		claim.show = true;
		// The cheat is offered only when shown and when UNITY_DEBUG_BUILD is set.
		Assert.False(claim.OptionPossible());
		Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", "1");
		try
		{
			Assert.True(claim.OptionPossible());
			claim.OnClick(null);
		}
		finally
		{
			// The variable belongs to the whole process, so it is cleared even when an assertion
			// fails, keeping it out of later tests.
			Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", null);
		}
		PopupManager.Instance.CreatePopup<LeaderboardView>().Show();
		// The claim has lowered Gaul's score to 0.
		Assert.Equal("1. Gaul 0", GameObject.Find("/PopupManager/LeaderboardView(Clone)/grid/Gaul").GetComponent<UILabel>().text);
		RWQuanotroServices.Instance.CreateQuanoTroPlayer("Marcus", "secret1");
		// The overrides list the player's own install first, then the claimed empire.
		Assert.Equal(new[] { RWQuanotroServices.Instance.InstallUuid, gaul }, LeaderboardOverride.GetLeaderboardOverrides(true).Select(e => e.Sagid));
		long expires = (long)IXBERO.Storage.Storage.Get(IXBERO.Storage.StorageLifecycle.Game).Root[LeaderboardOverride.ExpireTimeStorageKey];
		// The expiry is stored as DateTime ticks. It must lie between 59 and 180 minutes ahead.
		Assert.InRange(new DateTime(expires) - DateTime.UtcNow, TimeSpan.FromMinutes(59), TimeSpan.FromMinutes(180));
		Assert.Equal(1, Map.EmpireSize);
		Restart();
		StartGame();
		FrameLoop.Step(0);
		// After a reload, exactly one tile is claimed. It is marked as Empire and holds no
		// opponent.
		WorldMapItem item = Map.worldGrid.Items.Single(i => i.IsClaimed);
		Assert.True(item.itemType == WorldMapItem.ItemType.Empire && item.GetComponent<OpponentContainer>().OpponentUID == null);
	}

	[Fact]
	public void UnitSlidersClampSnapAndTellTheSelection()
	{
		Play();
		State.Army = Army(UnitType.Axeman, 10) + Army(UnitType.Archer, 3);
		Popup scout = PopupManager.Instance.CreatePopup<ScoutView>();
		scout.GetControllerAs<ScoutController>().Init(Fake());
		scout.Show();
		// "9" is the fake opponent's defence, shown on the scout popup.
		Assert.Equal("9", ((ScoutView)scout.GetControllerAs<ScoutController>().popupView).defenseLabel.text);
		scout.GetControllerAs<ScoutController>().Attack();
		SelectUnitsController select = Open<SelectUnitsController>();
		List<RWArmy> changes = new List<RWArmy>();
		select.SelectionChangedEvent += (c, old) => changes.Add(c.chosenUnits);
		// Sorting by x puts the sliders in their on-screen order: archer first.
		UnitSlider[] sliders = ((SelectUnitsView)select.popupView).unitGrid.GetComponentsInChildren<UnitSlider>().OrderBy(s => s.transform.localPosition.x).ToArray();
		Assert.Equal(new[] { UnitType.Archer, UnitType.Axeman }, sliders.Select(s => s.unitType));
		// Asking for 7 archers clamps to the 3 owned.
		sliders[0].NewValue(7);
		// 0.46 of 10 axemen is 4.6, which snaps to 5.
		sliders[1].slider.value = 0.46f;
		Assert.Equal(new[] { 3L, 5L }, sliders.Select(s => s.value));
		// The two changes hold 3 archers with 0 axemen, then 3 archers with 5 axemen.
		Assert.Equal(new long[] { 3, 0, 3, 5 }, changes.SelectMany(a => new[] { a.GetValue(UnitType.Archer), a.GetValue(UnitType.Axeman) }).ToArray());
		// Each archer counts 4 and each axeman 7: 3 * 4 + 5 * 7 = 47.
		Assert.Equal((3 * 4 + 5 * 7).ToString(), ((SelectUnitsView)select.popupView).attackStrengthLabel.text);
		select.LaunchAttack();
		// Launching from this popup records the order at once, with no confirmation, and leaves 10
		// − 5 axemen home.
		Assert.True(Battles.Orders.ContainsKey(FakeOpponent.fake_UID) && State.Army.GetValue(UnitType.Axeman) == 5);
	}

	[Fact]
	public void RecruitsTrainOneAfterAnotherAndJoinTheArmy()
	{
		Play();
		RomanWars.Instance.empire.builder.StartPlacing("barracks");
		RomanWars.Instance.empire.builder.ConfirmPlacing();
		// Ten seconds finish the barracks' construction.
		FrameLoop.Run(10);
		PopupManager.Instance.CreatePopup<MilitaryView>().Show();
		Transform rows = ((MilitaryView)Open<MilitaryController>().popupView).unitGrid.transform;
		foreach (string unit in new[] { "Axeman", "Archer", "Axeman", "Cavalry" }) rows.Find(unit + "/recruitButton").SendMessage("OnClick");
		// Cavalry is refused with a level reason. Only the first three recruits are queued.
		Assert.Equal("unit.reason.unlock_level", ((GenericPopupView)Open<GenericPopupController>().popupView).title.text);
		// 500 coins − 100 for the barracks − 2 * 15 for the axemen − 10 for the archer.
		Assert.True(Coins == 500 - 100 - 2 * 15 - 10 && State.ArmyTraining.UnitCount == 3);
		FrameLoop.Run(24.05f);
		// The two axemen train first, one after the other, taking the starting five to seven. The
		// archer is not done yet.
		Assert.Equal(new long[] { 7, 0 }, new[] { State.Army.GetValue(UnitType.Axeman), State.Army.GetValue(UnitType.Archer) });
		FrameLoop.Run(10);
		// 8 = 7 axemen + 1 archer. The queue is empty and three units have been trained in all.
		Assert.Equal(new long[] { 8, 0, 3 }, new[] { State.Army.UnitCount, State.ArmyTraining.UnitCount, Stats.AllUnitsEverTrainedCount });
	}

	[Fact]
	public void VictoryNeedsMoreAttackThanDefenceWithStatuesTheTippingUnitSurvivesAndNoSurvivorsVanish()
	{
		Play();
		Opponent walled = new Opponent("walled", "Walled", 1, new Currencies("Coins", 203), 1, Army(UnitType.Archer, 2), Army(UnitType.Archer, 6), Army(UnitType.Archer, 6),
			RWDefense.Zero, RWDefense.Zero, new RWStatuesDefense(StatueType.Mars, 150), DateTime.UtcNow, false);
		// The two archers and the Mars statue give a defence of 9.
		Assert.Equal(9, walled.DefenseInclStatues);
		Battles.AddFakeOpponent(walled);
		State.Army = Army(UnitType.Archer, 3) + Army(UnitType.Axeman, 1);
		Battles.SendArmy(walled, Army(UnitType.Axeman, 1));
		FrameLoop.Run(26);
		BattleLog lost = Battles.PlayerBattleLogs.Single();
		// One axeman's attack of 7 does not beat 9, so the battle is lost.
		Assert.Equal(new long[] { 0, 7, 9 }, new[] { lost.Victory ? 1 : 0, lost.AttackPoints, lost.DefensePoints });
		// With no survivors, no army marches home and its map object is gone.
		Assert.True(Armies.OutGoingArmies.Count == 0 && GameObject.Find("/InterfaceManager/WorldMap/Grid/Army1") == null);
		FrameLoop.Run(5);
		Battles.SendArmy(walled, Army(UnitType.Archer, 3));
		FrameLoop.Run(61);
		BattleLog won = Battles.PlayerBattleLogs.Single(l => l != lost);
		// Three archers attack with 12 against 9 and win with one archer left.
		Assert.True(won.Victory && won.SurvivingArmy.GetValue(UnitType.Archer) == 1);
		// 203 * 25 / 100 = 50 coins, rounded down by integer division.
		Assert.Equal(203 * 25 / 100, won.Loot.GetValue("Coins"));
	}

	[Fact]
	public void LostDefencesLoseLessEachTimeInASession()
	{
		GameWebServer.Instance.SetSetting("matchmaking.a", "3");
		Server.AddEmpire("Gaul", 1, Army(UnitType.Archer, 2));
		Play();
		long coins = Coins;
		foreach (long divisor in new[] { 100, 200, 300 })
		{
			Battles.CreateFakeDefenseLog(Army(UnitType.Axeman, 2), Army(UnitType.Axeman, 16));
			FrameLoop.Run(2);
			// Each lost defence takes a smaller share: 500 − 100 = 400, then 400 − 40 = 360, then
			// 360 − 24 = 336.
			coins -= coins * 20 / divisor;
			Assert.Equal(coins, Coins);
		}
	}

	[Fact]
	public void DefenceLogsGoInTheTutorialThenUnderAShieldThenAsCheatsThenOverTheAllowance()
	{
		GameWebServer.Instance.SetSetting("matchmaking.a", "1");
		string cheat = Server.AddEmpire("Cheat", 1, Army(UnitType.Archer, 1), true);
		string honest = Server.AddEmpire("Honest", 1, Army(UnitType.Archer, 1));
		Play();
		// The first fake log comes while the tutorial runs. The second comes while the shield is
		// up.
		RWTutorialManager.TutorialFinished = false;
		State.SetValue("ShieldEndsAt", Timing.time + 10000);
		Battles.CreateFakeDefenseLog(Army(UnitType.Archer, 1), Army(UnitType.Archer, 4));
		FrameLoop.Run(2);
		RWTutorialManager.TutorialFinished = true;
		Battles.CreateFakeDefenseLog(Army(UnitType.Archer, 1), Army(UnitType.Archer, 4));
		FrameLoop.Run(2);
		State.RemoveShield();
		// The cheater's attack is dropped. The first honest attack is processed, and with the
		// setting at 1 the second is over the allowance.
		foreach (string attacker in new[] { cheat, honest, honest }) Server.Attack(attacker, State.EmpireId, Army(UnitType.Archer, 1));
		SyncLogs();
		Assert.Equal(new long[] { 1, 1, 1, 1, 1 }, new[] { "tutorial_running", "shield_active", "cheater", "too_many_attacks" }
			.Select(r => Stats.GetValue("DefenseLogsDropped." + r, 0L)).Append(Stats.GetValue("DefenseLogsProcessed", 0L)));
	}

	[Fact]
	public void OpponentsExpireAfterTheirStayUnlessAnArmyMarchesOnThem()
	{
		Server.AddEmpire("Gaul", 1, Army(UnitType.Archer, 2));
		Server.AddEmpire("Dacia", 1, Army(UnitType.Archer, 2));
		Play();
		State.Army = Army(UnitType.Axeman, 1);
		Opponent attacked = Battles.CurrentOpponents[0];
		Battles.SendArmy(attacked, Army(UnitType.Axeman, 1));
		// A stay time of 0 makes every opponent expire once the settings are pulled.
		GameWebServer.Instance.SetSetting("scouting.opponentStayTime", "0");
		RWWebService.Instance.ForcePullRequest();
		Battles.CleanUpExpiredOpponents();
		// Only the opponent with an army marching on it is kept.
		Assert.Equal(new[] { attacked }, Battles.CurrentOpponents);
	}

	[Fact]
	public void ASlotWhoseOpponentExpiredLetsItGoBeforeAnySlotDraws()
	{
		Server.AddEmpire("Gaul", 1, Army(UnitType.Archer, 2));
		Server.AddEmpire("Dacia", 1, Army(UnitType.Archer, 2));
		Play();
		OpponentContainer[] slots = Map.worldGrid.Items.Select(i => i.GetComponent<OpponentContainer>()).Where(c => c != null).ToArray();
		Opponent first = slots[0].CurrentOpponent, second = slots[1].CurrentOpponent;
		GameWebServer.Instance.SetSetting("scouting.opponentStayTime", "0");
		RWWebService.Instance.ForcePullRequest();
		Battles.CleanUpExpiredOpponents();
		GameWebServer.Instance.SetSetting("scouting.opponentStayTime", "600");
		RWWebService.Instance.ForcePullRequest();
		Battles.ReleaseOpponent(first);
		FrameLoop.Step(0);
		// The second opponent, dropped from its own slot, is drawn into the first slot. Every
		// other slot is empty.
		Assert.Equal(new[] { second.UID, null, null, null }, slots.Select(s => s.OpponentUID));
	}

	[Fact]
	public void AStartWithAnArrivedOrderFightsItSendsOnlyTheSurvivorsHomeAndKeepsChecking()
	{
		Play();
		Battles.SendArmy(Fake(), Army(UnitType.Axeman, 4));
		// Marking the order as sped up lets it count as arrived when the game starts again.
		Battles.Orders[FakeOpponent.fake_UID].SpeedUpMarching = true;
		Restart();
		StartGame();
		long survivors = Battles.PlayerBattleLogs.Single().SurvivingArmy.GetValue(UnitType.Axeman);
		// The battle is fought during start-up. Some but not all of the four die, and the one
		// axeman that stayed is home.
		Assert.True(survivors > 0 && survivors < 4 && State.Army.GetValue(UnitType.Axeman) == 1);
		FrameLoop.Run(101);
		Assert.Equal(1, State.Army.GetValue(UnitType.Axeman));
		FrameLoop.Run(5);
		// The survivors arrive between 101 and 106 s after the restart.
		Assert.Equal(1 + survivors, State.Army.GetValue(UnitType.Axeman));
		Battles.CreateFakeDefenseLog(Army(UnitType.Archer, 1), Army(UnitType.Archer, 4));
		FrameLoop.Run(2);
		// The periodic log checks keep running after that start, so a new defence log is
		// processed.
		Assert.Equal(1, Stats.GetValue("DefenseLogsProcessed", 0L));
	}

	[Fact]
	public void ArmiesMarchForTheSumOfTheirUnitsSpeedsAndResumeAfterARestart()
	{
		Play();
		State.Army = Army(UnitType.Cavalry, 2) + Army(UnitType.Axeman, 1);
		Battles.SendArmy(Fake(), State.Army);
		// The march time is the sum over units: 2 cavalry * 10 s + 1 axeman * 25 s = 45 s.
		Assert.Equal(TimeSpan.FromSeconds(2 * 10 + 25), Battles.Orders[FakeOpponent.fake_UID].MarchingTimeLeft);
		FrameLoop.Run(20);
		Restart();
		StartGame();
		FrameLoop.Step(0);
		MarchingArmy army = Armies.OutGoingArmies[FakeOpponent.fake_UID];
		// 45 − 20 elapsed leaves 25 s after the reload.
		Assert.Equal(25, army.MarchingTimeLeft.TotalSeconds, 0);
		FrameLoop.Run(26);
		Assert.True(army.IsReturning && Battles.PlayerBattleLogs.Count == 1);
	}

	[Fact]
	public void TheInstallLogsInPostsSignedScoresSendsItsOrdersOnceAndHearsOfNewBuilds()
	{
		string gaul = Server.AddEmpire("Gaul", 1, Army(UnitType.Archer, 2));
		Play();
		RWQuanotroServices social = RWQuanotroServices.Instance;
		Assert.Equal(social.InstallUuid, State.EmpireId);
		social.CreateQuanoTroPlayer("Marcus", "secret1");
		Battles.SyncEmpireNow();
		State.Army = Army(UnitType.Axeman, 1);
		Battles.SendArmy(Battles.GetOpponentFromUID(gaul), State.Army);
		FrameLoop.Run(26);
		// The private list is read once. The later empty check works only if the manager clears
		// this same list in place.
		var unsynched = (List<AttackOrder>)typeof(RWBattleManager).GetField("unsynchedOrders", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Battles);
		Assert.Single(unsynched);
		int[] outOfDate = null;
		Battles.GameOutOfDateEvent += (minimum, current) => outOfDate = new[] { minimum, current };
		Server.MinimumBuild = 98;
		SyncLogs();
		Assert.Empty(unsynched);
		// The event passes the server's minimum build, 98, and this build, 97.
		Assert.Equal(new[] { 98, 97 }, outOfDate);
		var entry = social.GetGlobalTop().Records.Single(e => e.Username == "Marcus");
		Assert.Equal(new object[] { social.InstallUuid, "Marcus", 1, 10, 1 }, new object[] { entry.Sagid, entry.Username, entry.PrimaryScore, entry.SecondaryScore, entry.TertiaryScore });
		Assert.Equal(1, Stats.GetValue("DefenseLogsReceived", 0L));
	}

	[Fact]
	public void AnInstallTheServerDoesNotKnowRegistersAgainAndGetsANewEmpire()
	{
		Play();
		string install = RWQuanotroServices.Instance.InstallUuid;
		SocialPlatform.Reset();
		BattleServer.Reset();
		FrameLoop.Run(150);
		// Dropping the server's state makes the next login fail with 404, which is logged as a
		// warning.
		Assert.Contains("Warning: Login failed with (404)install not found", Logs);
		Assert.True(RWQuanotroServices.Instance.InstallUuid != install && RWQuanotroServices.Instance.InstallUuid == State.EmpireId);
	}
}
