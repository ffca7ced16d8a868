using System;
using Engine;
using IXBERO.Core;

/// <summary>
/// The game's prices in gold. A speed-up costs one gold for each started block of seconds left,
/// the block's length coming from the data file ("speedup.*SecondsPerGold").
/// </summary>
public static class RWCurrencies
{
	public static Currencies Gold(long amount)
	{
		return new Currencies("Gold", amount);
	}

	public static Currencies MarchingSpeedupCosts(double secondsLeft)
	{
		return SpeedupCosts(secondsLeft, "speedup.marchingSecondsPerGold");
	}

	public static Currencies BuildingSpeedupCosts(double secondsLeft)
	{
		return SpeedupCosts(secondsLeft, "speedup.buildingSecondsPerGold");
	}

	public static Currencies UnitResearchSpeedupCosts(double secondsLeft)
	{
		return SpeedupCosts(secondsLeft, "speedup.researchSecondsPerGold");
	}

	private static Currencies SpeedupCosts(double secondsLeft, string rateKey)
	{
		long secondsPerGold = Math.Max(1, SingletonMonobehaviour<PropertiesManager>.Instance.GetProperty(rateKey, 60L));
		return Gold((long)Math.Ceiling(Math.Max(0, secondsLeft) / secondsPerGold));
	}
}
