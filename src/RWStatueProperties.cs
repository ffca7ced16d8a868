using IXBERO.Core;

/// <summary>
/// A statue's boosts from the data file ("statues.&lt;StatueType&gt;"): the resource and units it
/// boosts, the boosts by building level and the gold price of each boost option by level. The
/// options' times are shared by all statues ("statues.boostTimes").
/// </summary>
public class RWStatueProperties
{
	private readonly long[] unitDefenseBoost;
	private readonly long[] resourceProductionBoost;
	private readonly long[][] boostCosts;
	private readonly long[] boostTimes;

	public RWStatueProperties(string statueType)
	{
		var props = SingletonMonobehaviour<PropertiesManager>.Instance;
		string key = "statues." + statueType + ".";
		BoostResource = props.GetProperty(key + "boostResource", string.Empty);
		BoostUnits = props.GetProperty(key + "boostUnits", new string[0]);
		unitDefenseBoost = props.GetProperty(key + "unitDefenseBoost", new long[0]);
		resourceProductionBoost = props.GetProperty(key + "resourceProductionBoost", new long[0]);
		boostCosts = props.GetProperty(key + "boostCosts", new long[0][]);
		boostTimes = props.GetProperty("statues.boostTimes", new long[0]);
	}

	public string BoostResource { get; private set; }

	/// <summary>
	/// The names of the units whose defence it boosts.
	/// </summary>
	public string[] BoostUnits { get; private set; }

	/// <summary>
	/// Percent added to the units' defence at the building level.
	/// </summary>
	public long UnitDefenseBoost(int level) { return PropertiesManager.At(unitDefenseBoost, level, 0L); }

	/// <summary>
	/// Percent added to the resource's production at the building level.
	/// </summary>
	public long ResourceProductionBoost(int level) { return PropertiesManager.At(resourceProductionBoost, level, 0L); }

	/// <summary>
	/// Seconds a boost of that option lasts.
	/// </summary>
	public long BoostTime(int option) { return PropertiesManager.At(boostTimes, option, 0L); }

	public long BoostCosts(int level, int option) { return PropertiesManager.At(PropertiesManager.At(boostCosts, level, new long[0]), option, 0L); }
}
