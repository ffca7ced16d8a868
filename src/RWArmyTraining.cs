using Engine;
using IXBERO.Core;

/// <summary>
/// Trains recruited units one after another: the queue is the game state's ArmyTraining (by type,
/// first recruited type first) and the current unit is done at "TrainingDoneAt" (Timing.time), both
/// saved. A trained unit joins the army at home and counts as ever trained.
/// </summary>
public class RWArmyTraining : SingletonMonobehaviour<RWArmyTraining>
{
	private const string DoneAtKey = "TrainingDoneAt";

	private static RWGameState State
	{
		get { return SingletonMonobehaviour<GameState>.InstanceAs<RWGameState>(); }
	}

	private static RWMilitaryUnit Unit(RWEnums.UnitType type)
	{
		return SingletonMonobehaviour<RWMilitaryState>.Instance.GetUnit(type);
	}

	/// <summary>
	/// Pays one unit's training and queues it; when it cannot be recruited a popup says why.
	/// </summary>
	public void Recruit(RWEnums.UnitType type)
	{
		RWMilitaryUnit unit = Unit(type);
		string reason = unit.ReasonCannotRecruit(false);
		if (reason != null)
		{
			GenericPopup.Notification(reason).Show();
			return;
		}
		State.SpendCurrencies(unit.Props.TrainingCost(unit.Level), () =>
		{
			if (State.ArmyTraining.IsEmpty())
			{
				State.SetValue(DoneAtKey, Timing.time + unit.Props.TrainingTime(unit.Level));
			}
			State.SetValue("ArmyTraining", State.ArmyTraining + new RWArmy(type, 1L));
		});
	}

	private void Update()
	{
		while (!State.ArmyTraining.IsEmpty() && Timing.time >= State.GetValue(DoneAtKey, 0.0))
		{
			RWEnums.UnitType type = State.ArmyTraining.Entries.Find(e => e.Value > 0).Currency;
			RWArmy trained = new RWArmy(type, 1L);
			State.SetValue("ArmyTraining", State.ArmyTraining - trained);
			State.Army = State.Army + trained;
			RWGameStats stats = SingletonMonobehaviour<GameStats>.InstanceAs<RWGameStats>();
			stats.SetValue("AllUnitsEverTrained", stats.AllUnitsEverTrainedCount + 1);
			MapVectorEntry<RWEnums.UnitType> next = State.ArmyTraining.Entries.Find(e => e.Value > 0);
			if (next != null)
			{
				RWMilitaryUnit unit = Unit(next.Currency);
				State.SetValue(DoneAtKey, State.GetValue(DoneAtKey, 0.0) + unit.Props.TrainingTime(unit.Level));
			}
		}
	}
}
