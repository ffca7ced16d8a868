using Engine;

/// <summary>
/// Counters of battles, speed-ups, gold spent, defence logs and trained units.
/// </summary>
public class RWGameStats : GameStats
{
	public long BattlesFought { get { return GetValue("BattlesFought", 0L); } }

	public long AttacksWon { get { return GetValue("AttacksWon", 0L); } }

	public long DefensesWon { get { return GetValue("DefensesWon", 0L); } }

	public long AllUnitsEverTrainedCount { get { return GetValue("AllUnitsEverTrained", 0L); } }

	public void OnBattleFought(bool won, bool isDefense)
	{
		Increment("BattlesFought");
		if (won)
		{
			Increment(isDefense ? "DefensesWon" : "AttacksWon");
		}
	}

	public void IncrementSpeedupsUsedCount()
	{
		Increment("SpeedupsUsed");
	}

	/// <summary>
	/// Counts the gold spent under the reason and in the total.
	/// </summary>
	public void AddGoldSpend(string reason, Currencies spent)
	{
		long gold = spent.GetValue("Gold");
		Increment("GoldSpent." + reason, gold);
		Increment("GoldSpent", gold);
	}

	public void IncrementReceivedDefenseLogCount(int count)
	{
		Increment("DefenseLogsReceived", count);
	}

	public void IncrementProcessedDefenseLogCount()
	{
		Increment("DefenseLogsProcessed");
	}

	public void IncrementDroppedDefenseLogCount(string reason, int count)
	{
		Increment("DefenseLogsDropped." + reason, count);
	}
}
