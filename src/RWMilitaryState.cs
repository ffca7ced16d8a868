using System;
using System.Collections.Generic;
using Engine;
using IXBERO.Core;

/// <summary>
/// The player's unit types, the army's defence, and the research of units, which the armor
/// factory starts and finishes.
/// </summary>
public class RWMilitaryState : SingletonMonobehaviour<RWMilitaryState>
{
	public event Action<RWMilitaryUnit> ResearchStartedEvent;
	public event Action<RWMilitaryUnit> ResearchFinishedEvent;

	private readonly Dictionary<RWEnums.UnitType, RWMilitaryUnit> units = new Dictionary<RWEnums.UnitType, RWMilitaryUnit>();
	private RWArmy latestMaxDefense = RWArmy.Zero;

	public RWMilitaryUnit GetUnit(RWEnums.UnitType type)
	{
		RWMilitaryUnit unit;
		if (!units.TryGetValue(type, out unit))
		{
			units[type] = unit = new RWMilitaryUnit(type);
		}
		return unit;
	}

	/// <summary>
	/// The unit being researched, or null.
	/// </summary>
	public RWMilitaryUnit ResearchingUnit { get; private set; }

	/// <summary>
	/// Defence points of the army at home by unit type: count times the type's defence value.
	/// </summary>
	public RWArmy UnitDefenses
	{
		get
		{
			RWArmy defense = RWArmy.Zero;
			SingletonMonobehaviour<GameState>.InstanceAs<RWGameState>().Army.ForAll((type, count) =>
			{
				RWMilitaryUnit unit = GetUnit(type);
				defense += new RWArmy(type, unit.Props.DefenseValue(unit.Level) * count);
			});
			return defense;
		}
	}

	/// <summary>
	/// The highest UnitDefenses of each unit type seen in this session, so armies out marching
	/// still count.
	/// </summary>
	public RWArmy LatestMaxDefense
	{
		get
		{
			RWArmy now = UnitDefenses;
			RWArmy max = RWArmy.Zero;
			foreach (RWEnums.UnitType type in Enum.GetValues(typeof(RWEnums.UnitType)))
			{
				long value = Math.Max(now.GetValue(type), latestMaxDefense.GetValue(type));
				if (value > 0)
				{
					max += new RWArmy(type, value);
				}
			}
			return latestMaxDefense = max;
		}
	}

	public void OnResearchStarted(RWMilitaryUnit unit)
	{
		ResearchingUnit = unit;
		if (ResearchStartedEvent != null)
		{
			ResearchStartedEvent(unit);
		}
	}

	/// <summary>
	/// The unit goes up a level.
	/// </summary>
	public void OnResearchFinished(RWMilitaryUnit unit)
	{
		var state = SingletonMonobehaviour<GameState>.InstanceAs<RWGameState>();
		state.ArmyResearchLevel = state.ArmyResearchLevel + new RWArmy(unit.unitType, 1L);
		ResearchingUnit = null;
		if (ResearchFinishedEvent != null)
		{
			ResearchFinishedEvent(unit);
		}
	}
}
