/*
 * Holds a snapshot of another player's empire as seen by this client: army, defenses, defense
 * points, statue boosts, possessions and city hall level, plus local flags for scouting and map
 * placement. Snapshots come from the full constructor, from Self(), which reads the local game
 * singletons, or from FromStorage. update() copies a newer snapshot's data onto an existing object
 * and leaves the local flags alone. PlaceOnMap starts a stay timer that TimeLeftOnMap and
 * HasExpired measure against the scout properties' stay time. Attack orders and unseen battle logs
 * are looked up by UID in RWBattleManager, and ToStorage and FromStorage round-trip the state
 * through a string-keyed dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IXBERO.Core;
using Engine;
using System;
using System.Text;

public class Opponent : User {
	/// <summary>
	/// FromStorage reads with the same strings ToStorage writes, so renaming a key stops older
	/// stored dictionaries from restoring that field.
	/// </summary>
	private const string PossessionsKey = "possessions";
	private const string ArmyKey = "army";
	private const string DefensesKey = "defense";
	private const string ArmyDefensePointsKey="armydefensepoints";
	private const string DefensePointsKey = "defensepoints";
	private const string StatueBoostKey = "statueboost";
	private const string ReceivedDataAtKey = "received-data-at";
	private const string SentDataAtKey = "sent-data-at";
	private const string CityHallLevelKey = "cityhall-level";
	private const string ScoutHangingAroundKey = "ScoutHangingAround";
	private const string PlacedOnMapKey = "PlacedOnMap" ;
	private const string IsCheaterKey = "IsCheater";
	private const string PlaceOnMapStartTimeKey = "PlaceOnMapStartTime";
	private const string MaxArmyDefensePointsKey = "max-army-defense-points"; 
	private const string RemovedAtKey = "removed-at";
	public bool ScoutHangingAround { get; set; }
    public bool PlacedOnMap { get; private set;}
    public bool IsCheater {get; private set;}
    /// <summary>
    /// Only PlaceOnMap and FromStorage set this, so otherwise it stays at DateTime.MinValue.
    /// </summary>
    private DateTime PlacedOnMapStartTime { get; set; }

	/// <summary>
	/// Goes negative once the stay time has passed. For example, placed at 10:00 with a two-hour
	/// stay time, this returns 30 minutes at 11:30.
	/// </summary>
	public TimeSpan TimeLeftOnMap {
		get {
			var scoutProperties = new RWScoutProperties();
			return PlacedOnMapStartTime + scoutProperties.OpponentStayTime - DateTime.UtcNow;
		}
	}
	
	public TimeSpan TimeSincePlacedOnMap {
		get {
			return DateTime.UtcNow  - PlacedOnMapStartTime;
		}
	}

	/// <summary>
	/// Zero when the battle manager holds no attack order for this UID.
	/// </summary>
	public TimeSpan MarchingTimeLeft {
		get {
			var attackOrder = RWBattleManager.Instance.Orders.Get(UID, null);
			if (attackOrder != null) {
				return attackOrder.MarchingTimeLeft;
			}
			return TimeSpan.Zero;
		}
	}
	
	/// <summary>
	/// True only while an order exists and its army has not arrived.
	/// </summary>
	public bool ArmyIsUnderway {
		get {
			var attackOrder = RWBattleManager.Instance.Orders.Get(UID, null);
			if (attackOrder == null) {
				return false;
			}
			return !attackOrder.ArmyHasArrived;
		}
	}

	/// <summary>
	/// Matches by defender UID, so any unseen attack log against this empire counts, whichever
	/// object recorded it.
	/// </summary>
	public bool HasUnseenBattleLog {
		get {
			foreach (var log in RWBattleManager.Instance.UnseenBattleLogs) {
				if (log.IsAttackAction && log.Defender.UID == UID) {
					return true;
				}
			}
			return false;
		}
	}
	/// <summary>
	/// Raw sum of every unit's and defense item's points, with no statue scaling.
	/// </summary>
	public long DefenseExclStatues {
		get {
			long totalDefense = 0;
			ArmyDefensePoints.ForAll((RWEnums.UnitType u, long n) => {
				totalDefense += n;
			});
			DefensePoints.ForAll((RWEnums.DefenseUnitType u, long n) => {
				totalDefense += n;
			});
			return totalDefense;
		}
	}

	/// <summary>
	/// Statue boosts act as percentages, and only values above 100 scale a unit type. For example,
	/// 250 points with a boost of 120 gives 250 * 120 / 100 = 300, while a boost of 100 or less
	/// leaves 250. Multiplying before dividing keeps the integer result exact to the unit.
	/// </summary>
	public long DefenseInclStatues {
		get {
			long totalDefense = 0;

            ArmyDefensePoints.ForAll((RWEnums.UnitType u, long n) =>
            {
                var value = StatueBoosts.GetValue(RWStatueState.ResponsibleStatue(u));
                var statueWorking = value > 100L;
                if (statueWorking)
                {
                       totalDefense += n * value / 100L;
                }
                else
                {
                       totalDefense += n;
                }
			});
			
			// Defense items never receive a statue boost.
			DefensePoints.ForAll((RWEnums.DefenseUnitType u, long n) => {
				totalDefense += n;
			});
			
			return totalDefense;
		}
	}

	/// <summary>
	/// Scouted opponents and the fake opponent are skipped for refreshes, so the data a scout
	/// reported is not overwritten.
	/// </summary>
	public bool ShouldUpdate {
		get {
			return !ScoutHangingAround && UID != FakeOpponent.fake_UID;
		}
	}
	
	public DateTime ReceivedDataAt { get; private set; }

	public DateTime RemovedAt { get; set; }
	
	public RWArmy Army { get; private set; }

	public RWDefense Defenses { get; private set; }
	
	public RWArmy ArmyDefensePoints { get; private set; }
	
	public RWArmy MaxArmyDefensePoints { get; private set; }

	public RWDefense DefensePoints { get; private set; }

	public RWStatuesDefense StatueBoosts {get; private set;}

	public long CityHallLevel { get; private set; }
	
	/// <summary>
	/// Reset clears the local flags; every other value keeps its default.
	/// </summary>
	public Opponent() {
		Reset();
	}
	
	public Opponent(
		string uid,
		string name,
		int level,
		Currencies possessions,
		long cityHallLevel,
		RWArmy army,
		RWArmy armyDefensePoints,
		RWArmy maxArmyDefensePoints,
		RWDefense defenses,
		RWDefense defensePoints,
		RWStatuesDefense statueBoosts,
		DateTime sendDataAt,
        bool cheaterflag) : base(uid, name, level) {
		// ReceivedDataAt is stamped with the local time of construction, while SentDataAt comes
		// from the caller. PlacedOnMapStartTime and RemovedAt keep their defaults.
		Reset();
		Possessions = possessions;
		CityHallLevel = cityHallLevel;
		Army = army;
		ArmyDefensePoints = armyDefensePoints;
		MaxArmyDefensePoints = maxArmyDefensePoints;
		Defenses = defenses;
		DefensePoints = defensePoints;
		StatueBoosts = statueBoosts;
		SentDataAt = sendDataAt;
		ReceivedDataAt = DateTime.UtcNow;
		IsCheater = cheaterflag;
	}

	public void Reset() {
		PlacedOnMap = false;
		ScoutHangingAround = false;
	}
	
	public Currencies Possessions { get; private set; }

	public DateTime SentDataAt { get; private set; }

	/// <summary>
	/// Restarts the stay timer on every call. It logs an error when this instance is not the one
	/// the battle manager returns for this UID, but it still marks itself as placed.
	/// </summary>
	public void PlaceOnMap() {
		if (RWBattleManager.Instance.GetOpponentFromUID(UID) != this) {
			Debug.LogError("PlaceOnMap was called on an invalid opponent object!");
		}
		PlacedOnMap = true;
		PlacedOnMapStartTime = DateTime.UtcNow;
	}

	public void SendScout() {
		// The fake opponent may be scouted repeatedly; any other opponent must not already have a
		// scout.
		UnityAssert.Assert(UID == FakeOpponent.fake_UID || !ScoutHangingAround, "SendScout sent to opponent that already had ScoutHangingAround");
		ScoutHangingAround = true;
	}

	/// <summary>
	/// Copies only the snapshot data, not ScoutHangingAround, PlacedOnMap, the placement start time
	/// or RemovedAt, so a refresh keeps the current map state. ReceivedDataAt is set to now rather
	/// than copied.
	/// </summary>
	public void update(Opponent op) {
		this.Possessions = op.Possessions;
		this.CityHallLevel = op.CityHallLevel;
		this.Level = op.Level;
		this.Army = op.Army;
		this.ArmyDefensePoints = op.ArmyDefensePoints;
		this.Defenses = op.Defenses;
		this.DefensePoints = op.DefensePoints;
		this.StatueBoosts = op.StatueBoosts;
		this.SentDataAt = op.SentDataAt;
		this.ReceivedDataAt = DateTime.UtcNow;	
		this.BattlePoints = op.BattlePoints;
		this.MaxArmyDefensePoints = op.MaxArmyDefensePoints;
		this.IsCheater = op.IsCheater;
	}

	/// <summary>
	/// Builds a snapshot of the local player from the game singletons. The parameterless
	/// constructor leaves the scout and map flags false.
	/// </summary>
	public static Opponent Self() {
		var gameState = SingletonMonobehaviour<GameState>.InstanceAs<RWGameState>();
		var statueState = SingletonMonobehaviour<RWStatueState>.Instance;
		var result = new Opponent();
		result.UID = gameState.EmpireId;
		result.Name = gameState.EmpireName;
		result.Level = gameState.Level;
		result.CityHallLevel = SingletonMonobehaviour<RWSpecialBuildingsManager>.Instance.CityHall.building.CurrentLevel;
		result.DefensePoints = gameState.DefensePerItem;
		result.StatueBoosts = statueState.StatuesDefense;
		result.ArmyDefensePoints = SingletonMonobehaviour<RWMilitaryState>.Instance.UnitDefenses;
		result.MaxArmyDefensePoints = SingletonMonobehaviour<RWMilitaryState>.Instance.LatestMaxDefense;
		result.BattlePoints = gameState.BattlePoints;
		result.Army = gameState.Army;
		result.Defenses = gameState.DefenseItemCount;
		result.Possessions = gameState.Balance;

		// If the web service is unavailable, the error is logged and the empire is treated as not
		// cheating.
		var ws = SingletonMonobehaviour<RWWebService>.InstanceIfAvailable;
		if (ws != null) {
			result.IsCheater = ws.IsCheater;
		} else {
			Debug.LogError(string.Format( "Opponent Unable to find RWWebservice, so marked {0} as not a cheater" , result.UID));
			result.IsCheater = false;
		}

		return result;
	}

	/// <summary>
	/// Writes one line per army entry as the count, "x " and the currency name, for example "5x "
	/// followed by the unit's name.
	/// </summary>
	public string ArmyToString() {
		var result = new StringBuilder();
		
		foreach (var entry in Army.Entries) {
			result.Append(entry.Value).Append("x ").Append(entry.Currency.ToString()).AppendLine();
		}
		return result.ToString();
	}

	public string DefenseToString() {
		var result = new StringBuilder();
		
		foreach (var entry in Defenses.Entries) {
			result.Append(entry.Value).Append("x ").Append(entry.Currency.ToString()).AppendLine();
		}
		return result.ToString();
	}

	/// <summary>
	/// An opponent that is not placed, or that has an unseen attack log, never expires. If an
	/// attack order exists, the timer is ignored.
	/// </summary>
	public bool HasExpired() {
		if (!PlacedOnMap || HasUnseenBattleLog) {
			return false;
		}
		var attackOrder = RWBattleManager.Instance.Orders.Get(UID, null);
		if (attackOrder == null) {
			var scoutProperties = new RWScoutProperties();
			// Uses the same deadline as TimeLeftOnMap, so this is true exactly when that value
			// would be negative.
			if (PlacedOnMapStartTime + scoutProperties.OpponentStayTime < DateTime.UtcNow) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Only keys that are present overwrite fields, and missing keys keep the current values. Each
	/// value must hold the exact type it is unboxed to (timestamps and the city hall level as boxed
	/// long), or the cast throws.
	/// </summary>
	public override void FromStorage(IDictionary<string, object> dict) {
		base.FromStorage(dict);
		if (dict.ContainsKey(PossessionsKey)) {
			Possessions = (Currencies) dict[PossessionsKey];
		}
		if (dict.ContainsKey(ArmyKey)) {
			Army = (RWArmy) dict[ArmyKey];
		}
		if (dict.ContainsKey(DefensesKey)) {
			Defenses = (RWDefense) dict[DefensesKey];
		}
	
		if (dict.ContainsKey(ArmyDefensePointsKey)) {
			ArmyDefensePoints = (RWArmy) dict[ArmyDefensePointsKey];
		}

		if (dict.ContainsKey(MaxArmyDefensePointsKey)) {
			MaxArmyDefensePoints = (RWArmy) dict[MaxArmyDefensePointsKey];
		}
	
		if (dict.ContainsKey(StatueBoostKey)) {
			StatueBoosts = (RWStatuesDefense) dict[StatueBoostKey];
		}

		if (dict.ContainsKey(DefensePointsKey)) {
			DefensePoints = (RWDefense) dict[DefensePointsKey];
		}
		if (dict.ContainsKey(ReceivedDataAtKey)) {
			// new DateTime(ticks) restores the value with an unspecified DateTimeKind, even though
			// the UtcNow values were saved.
			ReceivedDataAt = new DateTime((long) dict [ReceivedDataAtKey]);
		}
		if (dict.ContainsKey(SentDataAtKey)) {
			SentDataAt = new DateTime((long) dict [SentDataAtKey]);
		}
		if (dict.ContainsKey(CityHallLevelKey)) {
			CityHallLevel = (long) dict [CityHallLevelKey];
		}
		if (dict.ContainsKey(ScoutHangingAroundKey)) {
			ScoutHangingAround = (bool)dict[ScoutHangingAroundKey];
		}
		if (dict.ContainsKey(PlacedOnMapKey)) {
			PlacedOnMap = (bool)dict[PlacedOnMapKey];
		}
		if (dict.ContainsKey(IsCheaterKey)) {
			IsCheater = (bool)dict[IsCheaterKey];
		}
		if (dict.ContainsKey(PlaceOnMapStartTimeKey)) {
			PlacedOnMapStartTime = new DateTime((long) dict [PlaceOnMapStartTimeKey]);
		}
		if (dict.ContainsKey(RemovedAtKey)) {
			RemovedAt = new DateTime((long) dict [RemovedAtKey]);
		}
	}

	/// <summary>
	/// Extends the base dictionary. DateTimes are written as Ticks, which FromStorage reverses.
	/// </summary>
	public override IDictionary<string, object> ToStorage() {
		var result = base.ToStorage();
		result[PossessionsKey] = Possessions;
		result[ArmyKey] = Army;
		result[DefensesKey] = Defenses;
		result[ArmyDefensePointsKey] = ArmyDefensePoints;
		result[MaxArmyDefensePointsKey] = MaxArmyDefensePoints;
		result[DefensePointsKey] = DefensePoints;
		result[StatueBoostKey] = StatueBoosts;
		result[ReceivedDataAtKey] = ReceivedDataAt.Ticks;
		result[SentDataAtKey] = SentDataAt.Ticks;
		result[IsCheaterKey] = IsCheater;
		result[CityHallLevelKey] = CityHallLevel;
		result [ScoutHangingAroundKey] = ScoutHangingAround;
		result [PlacedOnMapKey] = PlacedOnMap;
		result [PlaceOnMapStartTimeKey] = PlacedOnMapStartTime.Ticks;
		result [RemovedAtKey] = RemovedAt.Ticks;
		return result;
	}
}
