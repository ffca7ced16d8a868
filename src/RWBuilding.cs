using Engine;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// A building of the city: its data, its type and activation components, and its place in the
/// buildings manager, which hears each change of the building count.
/// </summary>
public class RWBuilding : Building
{
	[SelfReference(true)]
	public RWActivateBuilding activateBuilding;

	[SelfReference]
	public RWBuildingType buildingType;

	private RWBuildingProperties props;
	private bool placedNow;

	public override IBuildingProperties Props
	{
		get { return props ?? (props = new RWBuildingProperties(name)); }
	}

	/// <summary>
	/// Being built, upgraded or demolished.
	/// </summary>
	public bool InProgress
	{
		get { return state == BuildingState.Constructing || state == BuildingState.Demolishing || IsUpgrading; }
	}

	/// <summary>
	/// Buildings take no damage in this game, so none is ever under repair.
	/// </summary>
	public bool IsRepairing
	{
		get { return false; }
	}

	/// <summary>
	/// Pays gold for the time left of the construction, upgrade or demolition (a popup names a
	/// shortage) and finishes it at once.
	/// </summary>
	public void RequestSpeedup()
	{
		double left = state == BuildingState.Constructing ? ConstructionTimeLeft : IsUpgrading ? UpgradeTimeLeft : DemolishTimeLeft;
		Currencies cost = RWCurrencies.BuildingSpeedupCosts(left);
		SingletonMonobehaviour<GameState>.InstanceAs<RWGameState>().SpendCurrencies(cost, () =>
		{
			var stats = GameStats.InstanceAs<RWGameStats>();
			stats.IncrementSpeedupsUsedCount();
			stats.AddGoldSpend("dmnd_building", cost);
			FinishConstruction();
			FinishUpgrade();
			FinishDemolishing();
		}, null, true);
	}

	protected override void Awake()
	{
		base.Awake();
		RWBuildingsManager.Instance.Add(this);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		RWBuildingsManager manager = RWBuildingsManager.InstanceIfAvailable;
		if (manager != null)
		{
			manager.Remove(this);
		}
	}

	protected override void OnConstructionStarted()
	{
		base.OnConstructionStarted();
		placedNow = true;
		RWBuildingsManager.Instance.FireBuildingCountChanged();
	}

	/// <summary>
	/// A building placed in this run is, once built, saved and taken up again as a loaded one is
	/// (which tells the manager), so its parts such as its activation start as after a load.
	/// </summary>
	protected override void OnConstructionCompleted(double constructionCompletedTime)
	{
		base.OnConstructionCompleted(constructionCompletedTime);
		if (placedNow)
		{
			serializing.Serialize();
			serializing.Reload();
		}
		else
		{
			RWBuildingsManager.Instance.FireBuildingCountChanged();
		}
	}

	/// <summary>
	/// A click opens the click menu on the building's overlay.
	/// </summary>
	public override void ClickHandler(GameObject target)
	{
		UnusEtSemiClickManager.Instance.OnClick(GetComponent<OverlayController>());
	}

	protected override void OnDemolishStarted()
	{
		base.OnDemolishStarted();
		RWBuildingsManager.Instance.FireBuildingCountChanged();
	}

	protected override void OnDeserialized()
	{
		base.OnDeserialized();
		RWBuildingsManager.Instance.FireBuildingCountChanged();
	}
}
