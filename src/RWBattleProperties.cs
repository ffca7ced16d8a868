using IXBERO.Core;

/// <summary>
/// Loot percentages from the data file ("battle.*"), which the server's settings may override.
/// </summary>
public class RWBattleProperties
{
	public static readonly RWBattleProperties Instance = new RWBattleProperties();

	/// <summary>
	/// The percentage of a beaten opponent's possessions an attack takes.
	/// </summary>
	public long LootGainPercentages
	{
		get { return SingletonMonobehaviour<PropertiesManager>.Instance.GetProperty("battle.lootGainPercentage", 25L, true); }
	}

	/// <summary>
	/// The percentage of possessions a lost defence loses, before the session's divisor.
	/// </summary>
	public long LootLosePercentages
	{
		get { return SingletonMonobehaviour<PropertiesManager>.Instance.GetProperty("battle.lootLosePercentage", 20L, true); }
	}
}
