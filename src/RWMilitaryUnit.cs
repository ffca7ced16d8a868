using Engine;
using IXBERO.Core;

/// <summary>
/// A unit type of the player's army: its values and research level, and what keeps it from being
/// recruited or researched (the buildings' counters in the game state, the armor factory's level).
/// </summary>
public class RWMilitaryUnit
{
	/// <summary>
	/// The unit type's lowercase name, e.g. "battering_ram": its text key and sprite name.
	/// </summary>
	public readonly string name;
	public readonly RWEnums.UnitType unitType;
	public readonly int sortingId;

	public RWMilitaryUnit(RWEnums.UnitType type)
	{
		unitType = type;
		name = type.ToString().ToLowerInvariant();
		Props = new RWUnitProperties(name);
		sortingId = Props.SortingId;
	}

	public RWUnitProperties Props { get; private set; }

	private static RWGameState State
	{
		get { return SingletonMonobehaviour<GameState>.InstanceAs<RWGameState>(); }
	}

	private static string ResearchBuilding
	{
		get { return SingletonMonobehaviour<PropertiesManager>.Instance.GetProperty("research.building", "armor_factory"); }
	}

	/// <summary>
	/// The research level, at least 1.
	/// </summary>
	public int Level
	{
		get { return System.Math.Max(1, (int)State.ArmyResearchLevel.GetValue(unitType)); }
	}

	public string LocalName
	{
		get { return Localization.Get(name); }
	}

	/// <summary>
	/// The price of researching the next level.
	/// </summary>
	public Currencies ResearchCost
	{
		get { return Props.ResearchCost(Level); }
	}

	/// <summary>
	/// The empire has reached the unit's unlock level.
	/// </summary>
	public bool Unlocked
	{
		get { return State.Level >= Props.UnlockLevel; }
	}

	public bool RequisiteMilitaryBuildingConstructed
	{
		get { return State.GetValue(Props.RequisiteBuilding + ".built", 0) > 0; }
	}

	/// <summary>
	/// Going from level L to L + 1 takes an armor factory of level L or more.
	/// </summary>
	public bool ArmorFactoryEnoughForUpgrade
	{
		get { return State.GetValue(ResearchBuilding + ".maxlevel", 0) >= Level; }
	}

	public bool CanUpgrade
	{
		get { return ReasonCannotUpgrade(false) == null; }
	}

	/// <summary>
	/// Why the unit cannot be recruited, or null; the price of one unit counts unless ignoreCosts.
	/// </summary>
	public string ReasonCannotRecruit(bool ignoreCosts)
	{
		if (!Unlocked)
		{
			return LocalizationFormat.Get("unit.reason.unlock_level", Props.UnlockLevel);
		}
		if (!RequisiteMilitaryBuildingConstructed)
		{
			return LocalizationFormat.GetDeep("unit.reason.building_missing", Props.RequisiteBuilding);
		}
		return ignoreCosts ? null : Shortage(Props.TrainingCost(Level));
	}

	/// <summary>
	/// Why the next level cannot be researched, or null; its price counts unless ignoreCosts.
	/// </summary>
	public string ReasonCannotUpgrade(bool ignoreCosts)
	{
		if (Level >= Props.MaximumLevel)
		{
			return Localization.Get("object_upgraded_to_maximum_level");
		}
		if (!RequisiteMilitaryBuildingConstructed)
		{
			return LocalizationFormat.GetDeep("unit.reason.building_missing", Props.RequisiteBuilding);
		}
		if (State.GetValue(ResearchBuilding + ".built", 0) == 0)
		{
			return LocalizationFormat.GetDeep("unit.reason.building_missing", ResearchBuilding);
		}
		if (!ArmorFactoryEnoughForUpgrade)
		{
			return LocalizationFormat.GetDeep("unit.reason.building_level", ResearchBuilding, Level);
		}
		if (SingletonMonobehaviour<RWMilitaryState>.Instance.ResearchingUnit != null)
		{
			return LocalizationFormat.GetDeep("unit.reason.researching", SingletonMonobehaviour<RWMilitaryState>.Instance.ResearchingUnit.name);
		}
		return ignoreCosts ? null : Shortage(ResearchCost);
	}

	public override string ToString()
	{
		return name;
	}

	private static string Shortage(Currencies cost)
	{
		Currencies missing = (cost - State.Balance).ClampZero();
		return missing.IsZero ? null : LocalizationFormat.Get("unit.reason.shortage", SingletonMonobehaviour<SpriteLabelManager>.Instance.FormatCurrencies(missing));
	}
}
