using System.Collections.Generic;
using System.Linq;
using Engine;
using IXBERO.Core;

/// <summary>
/// A unit's values from the data file ("units.&lt;name&gt;"). Stats, training and research values are
/// lists by level, the first for level 1; a level outside 1..MaximumLevel reads as the nearest one.
/// The research entry of a level is the price and time of going from it to the next.
/// </summary>
public class RWUnitProperties : IUnitProperties
{
	private readonly long[] attack;
	private readonly long[] defense;
	private readonly long[] speed;
	private readonly long[] trainingTime;
	private readonly long[] researchTime;
	private readonly Currencies[] trainingCost;
	private readonly Currencies[] researchCost;

	public RWUnitProperties(string unitName)
	{
		var props = SingletonMonobehaviour<PropertiesManager>.Instance;
		string key = "units." + unitName + ".";
		attack = props.GetProperty(key + "attack", new long[0]);
		defense = props.GetProperty(key + "defense", new long[0]);
		speed = props.GetProperty(key + "speed", new long[0]);
		trainingTime = props.GetProperty(key + "trainingTime", new long[0]);
		researchTime = props.GetProperty(key + "researchTime", new long[0]);
		trainingCost = props.GetProperty(key + "trainingCost", new Dictionary<string, long>[0]).Select(c => new Currencies(c)).ToArray();
		researchCost = props.GetProperty(key + "researchCost", new Dictionary<string, long>[0]).Select(c => new Currencies(c)).ToArray();
		MaximumLevel = props.GetProperty(key + "maximumLevel", 1);
		SortingId = props.GetProperty(key + "sortingId", 0);
		UnlockLevel = props.GetProperty(key + "unlockLevel", 1);
		RequisiteBuilding = props.GetProperty(key + "building", string.Empty);
	}

	public int MaximumLevel { get; private set; }

	/// <summary>
	/// Where the unit stands in sorted lists, lowest first.
	/// </summary>
	public int SortingId { get; private set; }

	/// <summary>
	/// The empire level from which the unit can be recruited.
	/// </summary>
	public int UnlockLevel { get; private set; }

	/// <summary>
	/// The name of the military building that trains the unit.
	/// </summary>
	public string RequisiteBuilding { get; private set; }

	public long AttackValue(int level) { return PropertiesManager.At(attack, level - 1, 0L); }

	public long DefenseValue(int level) { return PropertiesManager.At(defense, level - 1, 0L); }

	/// <summary>
	/// Seconds of marching a unit adds to its army.
	/// </summary>
	public long SpeedValue(int level) { return PropertiesManager.At(speed, level - 1, 0L); }

	public Currencies TrainingCost(int level) { return PropertiesManager.At(trainingCost, level - 1, Currencies.Zero); }

	public long TrainingTime(int level) { return PropertiesManager.At(trainingTime, level - 1, 0L); }

	public Currencies ResearchCost(int level) { return PropertiesManager.At(researchCost, level - 1, Currencies.Zero); }

	public long ResearchTime(int level) { return PropertiesManager.At(researchTime, level - 1, 0L); }
}
