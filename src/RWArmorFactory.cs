using System.Collections;
using System.Collections.Generic;
using Engine;
using IXBERO.Core;

/// <summary>
/// The building where units are researched, one at a time for the unit's research time. A running
/// research is saved with the building and goes on after a restart; one due meanwhile ends at once.
/// </summary>
public class RWArmorFactory : RWBuildingType
{
	private RWEnums.UnitType researching;
	private double researchDone = -1;
	private IEnumerator wait;

	public RWMilitaryUnit ResearchingUnit
	{
		get { return researchDone < 0 ? null : SingletonMonobehaviour<RWMilitaryState>.Instance.GetUnit(researching); }
	}

	public bool IsResearching
	{
		get { return ResearchingUnit != null; }
	}

	/// <summary>
	/// Researching, or the building being built or upgraded.
	/// </summary>
	public bool IsBusy
	{
		get { return IsResearching || !building.IsConstructed || building.IsUpgrading; }
	}

	/// <summary>
	/// Seconds until the research ends; 0 when none runs.
	/// </summary>
	public double ResearchTimeRemaining
	{
		get { return IsResearching ? System.Math.Max(0, researchDone - Timing.time) : 0; }
	}

	public void StartResearching(RWMilitaryUnit unit)
	{
		researching = unit.unitType;
		researchDone = Timing.time + unit.Props.ResearchTime(unit.Level);
		building.serializing.Serialize();
		Research();
	}

	/// <summary>
	/// Pays gold for the research time left (a popup names a shortage) and ends the research now.
	/// </summary>
	public void RequestSpeedup()
	{
		Currencies cost = RWCurrencies.UnitResearchSpeedupCosts(ResearchTimeRemaining);
		SingletonMonobehaviour<GameState>.InstanceAs<RWGameState>().SpendCurrencies(cost, () =>
		{
			var stats = GameStats.InstanceAs<RWGameStats>();
			stats.IncrementSpeedupsUsedCount();
			stats.AddGoldSpend("dmnd_research", cost);
			AudioManager.Instance.PlaySpeedup(building);
			Scheduler.Instance.StopRoutine(wait);
		}, null, true);
	}

	private void Research()
	{
		SingletonMonobehaviour<RWMilitaryState>.Instance.OnResearchStarted(ResearchingUnit);
		Scheduler.Instance.StartRoutine(routine = Researching());
	}

	private IEnumerator Researching()
	{
		yield return wait = Wait(researchDone);
		wait = routine = null;
		RWMilitaryUnit unit = ResearchingUnit;
		researchDone = -1;
		building.serializing.Serialize();
		SingletonMonobehaviour<RWMilitaryState>.Instance.OnResearchFinished(unit);
	}

	private static IEnumerator Wait(double until)
	{
		yield return until;
	}

	private void OnSerialize(Dictionary<string, object> values)
	{
		if (IsResearching)
		{
			values["research"] = (int)researching;
			values["researchDone"] = researchDone;
		}
	}

	private void OnDeserialize(Dictionary<string, object> values)
	{
		if (values.ContainsKey("researchDone"))
		{
			researching = (RWEnums.UnitType)(int)values["research"];
			researchDone = (double)values["researchDone"];
		}
	}

	private void OnDeserialized()
	{
		if (IsResearching)
		{
			Research();
		}
	}
}
