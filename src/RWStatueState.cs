/*
 * Keeps statue bonuses as stored state. Two dictionaries under fixed keys map unit names to a
 * defense percentage and resource names to a production percentage, and 100 means no bonus.
 * BoostStarted and BoostEnded add or subtract a statue's boost for its current level, and
 * DefenseBonus and ProductionBonus read the values, filling in 100 for missing keys.
 * StatuesDefense and SetStatueValues instead work out per-statue defense from the statues owned by
 * the buildings manager. ResponsibleStatue links a unit to a statue by name.
 */
using UnityEngine;
using System.Collections.Generic;
using LanvoRix;
using Engine;
using IXBERO.Core;
using IXBERO.Storage;

/// <summary>
/// List of all the statues in the game. Also keeps the bonuses all the statues gives.
/// </summary>
public class RWStatueState : AbstractState<RWStatueState>
{
	public const string DefenseBonusKey="DefenseBonus";
	public const string ProductionBonusKey="ProductionBonus";
	public string StorageKey = "StatueState";

	protected override void Start()
	{
		base.Start();
	}

	protected override void OnNewGameState()
	{
		// A new game starts with empty maps, and later reads fill in each missing key at 100.
		DefenseBonusDict = new Dictionary<string,object>();
		ProductionBonusDict = new Dictionary<string,object>();
	}

	private Dictionary<string,object> DefenseBonusDict{
		// When the key is absent, a fresh empty dictionary comes back, so callers that change it
		// write it back through the setter, as BoostStarted and BoostEnded do.
		get { return GetValue<Dictionary<string,object>>(DefenseBonusKey, new Dictionary<string,object>()); }
		set { SetValue(DefenseBonusKey, value);}
	}
	private Dictionary<string,object> ProductionBonusDict{
		get { return GetValue<Dictionary<string,object>>(ProductionBonusKey, new Dictionary<string,object>()); }
		set { SetValue(ProductionBonusKey, value);}
	}

	public RWStatuesDefense StatuesDefense
	{
		get { 
			RWStatuesDefense defensepoints = new RWStatuesDefense();
			foreach(RWStatue s in Statues)
			{
				long statuedef = 0;
				// An inactive statue adds 0. An active one adds at least 100, for example 100 + 25
				// = 125 when its level gives a unit defense boost of 25.
				if(s.building.activateBuilding.IsActivated){
					if(s.BoostType == RWEnums.StatueBoostType.UnitDefense)
					{
						statuedef = 100 + s.Props.UnitDefenseBoost(s.building.CurrentLevel);
					}else{
						statuedef = 100;
					}
				}
				// Every statue is added, even at 0, so the result gets an entry for each statue
				// type in the list.
				defensepoints += new RWStatuesDefense(s.statueType, statuedef);
			}
			return defensepoints;
		}
	}

	public static void SetStatueValues(Opponent defender, Dictionary<RWEnums.StatueType, UILabel> statueLabel)
	{
		RWStatuesDefense enhanceddefense = RWStatuesDefense.Zero;
		RWStatuesDefense boosts = defender.StatueBoosts;
		RWArmy defenders = defender.ArmyDefensePoints;

		foreach(Engine.MapVectorEntry<RWEnums.UnitType> def in defender.ArmyDefensePoints.Entries)
		{
			RWEnums.StatueType st = ResponsibleStatue(def.Currency);
			long boost = boosts.GetValue(st);

			// The boost is a percentage, so 100 or less adds nothing. For example, defense 400 at
			// boost 125 gives 400*125/100 = 500, which adds 100 to that statue; the integer
			// division drops fractions.
			if(boost > 100)
			{
				long defvalue = defenders.GetValue(def.Currency);
				long boostvalue = (defvalue * boost) / 100;
				enhanceddefense += new RWStatuesDefense(st, boostvalue-defvalue);
			}
		}

		foreach(RWEnums.StatueType st in System.Enum.GetValues(typeof(RWEnums.StatueType)))
		{
			// statueLabel needs an entry for every StatueType value, or the indexer throws
			// KeyNotFoundException.
			UILabel label = statueLabel[st];
			label.text = Engine.Formatter.Instance.Display(enhanceddefense.GetValue(st), "N0");
		}
	}

	public static RWEnums.StatueType ResponsibleStatue(RWEnums.UnitType unit)
	{
		string unitname = RWMilitaryState.Instance.GetUnit(unit).name;
		// The first statue whose BoostUnits names the unit wins. When none match, an error is
		// logged and Mars is returned.
		foreach(RWStatue st in Statues)
		{
			foreach(string u in st.Props.BoostUnits)
			{
				if(u == unitname)
					return st.statueType;
			}
		}
		Debug.LogError("Could not find responsible statue for unit "+unitname);
		return RWEnums.StatueType.Mars;
	}

	/// <summary>
	/// All the statues in the game.
	/// </summary>
	public static IEnumerable<RWStatue> Statues
	{
		get { return RWBuildingsManager.Instance.AllStatues; }
	}

	public long DefenseBonus(string unittype)
	{
		Dictionary<string,object> dict = DefenseBonusDict;
		if(dict.ContainsKey(unittype))
			return (long)dict[unittype];
		// A missing entry counts as the neutral 100 and is stored in the dictionary the getter
		// returned.
		dict[unittype] = 100L;
		return 100L;
	}

	public long ProductionBonus(string currency)
	{
		Dictionary<string,object> dict = ProductionBonusDict;
		if(dict.ContainsKey(currency))
			return (long)dict[currency];
		dict[currency] = 100L;
		return 100L;
	}

	public void BoostStarted(RWStatue statue)
	{
		if(statue.BoostType == RWEnums.StatueBoostType.UnitDefense)
		{
			var dict = DefenseBonusDict;
			// Each non-empty unit name gets the boost added on top of its current value, so boosts
			// stack, for example 100 → 120 → 140 with two boosts of 20.
			foreach(string unit in statue.Props.BoostUnits){
				if(!string.IsNullOrEmpty(unit)){
					long def = DefenseBonus(unit);
					def += statue.Props.UnitDefenseBoost(statue.building.CurrentLevel);
					dict[unit]=def;
				}
			}
			// The changed map is written back so the change goes into state.
			DefenseBonusDict = dict;
		}
		else if(statue.BoostType == RWEnums.StatueBoostType.ResourceProduction)
		{
			var dict = ProductionBonusDict;
			string res = statue.Props.BoostResource;
			if(!string.IsNullOrEmpty(res)){
				long prod = ProductionBonus(res);
				prod += statue.Props.ResourceProductionBoost(statue.building.CurrentLevel);
				dict[res]=prod;
			}
			ProductionBonusDict = dict;
		}
	}

	public void BoostEnded(RWStatue statue)
	{
		if(statue.BoostType == RWEnums.StatueBoostType.UnitDefense)
		{
			var dict = DefenseBonusDict;
			foreach(string unit in statue.Props.BoostUnits){
				if(!string.IsNullOrEmpty(unit)){
					long def = DefenseBonus(unit);
					// A value at or below 100 is logged and reset to 100 instead of being lowered,
					// so this path never pushes a bonus below neutral.
					if(def <= 100) {
						Debug.LogError(string.Format("BoostEnded on statue {0} but current defenseBonus = {1}", statue.name, def));
						def = 100L;
					} else {
						def -= statue.Props.UnitDefenseBoost(statue.building.CurrentLevel);
					}
					dict[unit]=def;
				}
			}
			DefenseBonusDict = dict;
		}
		else if(statue.BoostType == RWEnums.StatueBoostType.ResourceProduction)
		{
			var dict = ProductionBonusDict;
			string res = statue.Props.BoostResource;
			if(!string.IsNullOrEmpty(res)){
				long prod = ProductionBonus(res);
				// The same rule as for defense: production at or below 100 is clamped to 100 and
				// not lowered.
				if(prod <= 100) {
					Debug.LogError(string.Format("BoostEnded on statue {0} but current productionBonus = {1}", statue.name, prod));
					prod = 100L;
				} else {
					prod -= statue.Props.ResourceProductionBoost(statue.building.CurrentLevel);
				}
				dict[res]=prod;
			}
			ProductionBonusDict = dict;
		}
	}

	/******* State-specific code **********/
	protected override string GetStorageKey() { return StorageKey; }
	protected override StorageLifecycle GetLifecycle() { return StorageLifecycle.Game; }
}
