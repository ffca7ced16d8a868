using System.Collections;
using System.Collections.Generic;
using IXBERO.Core;

/// <summary>
/// A statue. A boost bought for it raises the statue state's bonuses for the option's time; it is
/// saved with the building and ends after a restart when its time is up. A new boost replaces a
/// running one.
/// </summary>
public class RWStatue : RWBuildingType
{
	public RWEnums.StatueType statueType;
	public string perspectiveSpriteName;

	private double boostEnds = -1;
	private RWStatueProperties props;

	/// <summary>
	/// The running boost, or None.
	/// </summary>
	public RWEnums.StatueBoostType BoostType { get; private set; }

	public RWStatueProperties Props
	{
		get { return props ?? (props = new RWStatueProperties(statueType.ToString())); }
	}

	/// <summary>
	/// A statue demolished while boosted ends its boost.
	/// </summary>
	private void Start()
	{
		building.DemolishCompletedEvent += () =>
		{
			if (BoostType != RWEnums.StatueBoostType.None)
			{
				EndBoost();
			}
		};
	}

	public void StartBoost(RWEnums.StatueBoostType boostType, int option)
	{
		if (BoostType != RWEnums.StatueBoostType.None)
		{
			Scheduler.Instance.StopRoutine(routine);
			EndBoost();
		}
		BoostType = boostType;
		boostEnds = Timing.time + Props.BoostTime(option);
		RWStatueState.Instance.BoostStarted(this);
		building.serializing.Serialize();
		Scheduler.Instance.StartRoutine(routine = Boosting());
	}

	private IEnumerator Boosting()
	{
		yield return boostEnds;
		routine = null;
		EndBoost();
	}

	private void EndBoost()
	{
		RWStatueState.Instance.BoostEnded(this);
		BoostType = RWEnums.StatueBoostType.None;
		building.serializing.Serialize();
	}

	private void OnSerialize(Dictionary<string, object> values)
	{
		values["boost"] = (int)BoostType;
		values["boostEnds"] = boostEnds;
	}

	private void OnDeserialize(Dictionary<string, object> values)
	{
		if (values.ContainsKey("boost"))
		{
			BoostType = (RWEnums.StatueBoostType)(int)values["boost"];
			boostEnds = (double)values["boostEnds"];
		}
	}

	private void OnDeserialized()
	{
		if (BoostType != RWEnums.StatueBoostType.None)
		{
			Scheduler.Instance.StartRoutine(routine = Boosting());
		}
	}
}
