using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Engine;
using IXBERO.Core;

/// <summary>
/// A building's values from the data file ("buildings.&lt;name&gt;"). Levels start at 0; the
/// upgrade lists hold the price and time of leaving each level, so their length is the maximum
/// level. "cityHall" and "xp" are by level, the first for building it.
/// </summary>
public class RWBuildingProperties : IBuildingProperties
{
	private readonly string name;
	private readonly Currencies[] upgradeCost;
	private readonly long[] upgradeTime;
	private readonly int[] cityHall;
	private readonly long[] xp;

	public RWBuildingProperties(string buildingName)
	{
		name = buildingName;
		var props = SingletonMonobehaviour<PropertiesManager>.Instance;
		string key = "buildings." + name + ".";
		Shop = props.GetProperty(key + "shop", string.Empty);
		Size = props.GetProperty(key + "size", new[] { 1, 1 });
		Statue = props.GetProperty<string>(key + "statue", null);
		ConstructionCost = new Currencies(props.GetProperty(key + "cost", new Dictionary<string, long>()));
		ConstructionCostInitial = new Currencies(props.GetProperty(key + "initialCost", props.GetProperty(key + "cost", new Dictionary<string, long>())));
		ConstructionTime = props.GetProperty(key + "time", 0L);
		DemolishTime = props.GetProperty(key + "demolishTime", 0);
		MaxBuild = props.GetProperty(key + "maxBuild", 1);
		GoldAtMax = props.GetProperty(key + "goldAtMax", 0L);
		upgradeCost = props.GetProperty(key + "upgradeCost", new Dictionary<string, long>[0]).Select(c => new Currencies(c)).ToArray();
		upgradeTime = props.GetProperty(key + "upgradeTime", new long[0]);
		cityHall = props.GetProperty(key + "cityHall", new int[0]);
		xp = props.GetProperty(key + "xp", new long[0]);
	}

	/// <summary>
	/// The names of all buildings in the data file, in its order.
	/// </summary>
	public static IEnumerable<string> Names
	{
		get { return SingletonMonobehaviour<PropertiesManager>.Instance.GetProperty("buildings", new Dictionary<string, JsonElement>()).Keys; }
	}

	/// <summary>
	/// The shop list the building is sold in: army, research, defense, commercial, happiness,
	/// decoration, housing or storage; empty for none.
	/// </summary>
	public string Shop { get; private set; }

	/// <summary>
	/// The cells covered along u and v.
	/// </summary>
	public int[] Size { get; private set; }

	/// <summary>
	/// The StatueType of a statue, else null.
	/// </summary>
	public string Statue { get; private set; }

	public string LocalName
	{
		get { return Localization.Get(name); }
	}

	public Currencies ConstructionCost { get; private set; }

	public Currencies ConstructionCostInitial { get; private set; }

	public long ConstructionTime { get; private set; }

	public int DemolishTime { get; private set; }

	public int MaxBuild { get; private set; }

	public long GoldAtMax { get; private set; }

	/// <summary>
	/// Buildings are built at level 0.
	/// </summary>
	public int InitialLevel
	{
		get { return 0; }
	}

	public int MaximumLevel
	{
		get { return upgradeTime.Length; }
	}

	public long ConstructionXP(int level) { return PropertiesManager.At(xp, level, 0L); }

	public int CityHallLevelReq(int level) { return PropertiesManager.At(cityHall, level, 0); }

	/// <summary>
	/// The city hall level needed to build it.
	/// </summary>
	public int CityHallLevelReq() { return CityHallLevelReq(InitialLevel); }

	public Currencies UpgradeCost(int level) { return PropertiesManager.At(upgradeCost, level, Currencies.Zero); }

	public long UpgradeTime(int level) { return PropertiesManager.At(upgradeTime, level, 0L); }
}
