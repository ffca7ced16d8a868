using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using IXBERO.Core;

/// <summary>
/// The city's buildings, those still being placed left out. BuildingCountChangedEvent fires when
/// one is placed, built, demolished or goes.
/// </summary>
public class RWBuildingsManager : SingletonMonobehaviour<RWBuildingsManager>
{
	public event Action BuildingCountChangedEvent;

	private readonly List<RWBuilding> buildings = new List<RWBuilding>();

	private IEnumerable<RWBuilding> Placed
	{
		get { return buildings.Where(b => b.state != BuildingState.Preview); }
	}

	public IEnumerable<T> BuildingsByType<T>() where T : RWBuildingType
	{
		return Placed.Select(b => b.buildingType as T).Where(t => t != null);
	}

	public IEnumerable<RWStatue> AllStatues
	{
		get { return BuildingsByType<RWStatue>(); }
	}

	/// <summary>
	/// A built building of that name, or null.
	/// </summary>
	public RWBuilding GetConstructedBuildingByName(string name)
	{
		return Placed.FirstOrDefault(b => b.name == name && b.IsConstructed);
	}

	/// <summary>
	/// The buildings of that name, those under construction included.
	/// </summary>
	public int CountBuildings(string name)
	{
		return Placed.Count(b => b.name == name);
	}

	public RWArmorFactory GetArmorFactory()
	{
		return BuildingsByType<RWArmorFactory>().FirstOrDefault();
	}

	internal void Add(RWBuilding building)
	{
		buildings.Add(building);
	}

	internal void Remove(RWBuilding building)
	{
		if (buildings.Remove(building) && building.state != BuildingState.Preview)
		{
			FireBuildingCountChanged();
		}
	}

	internal void FireBuildingCountChanged()
	{
		if (BuildingCountChangedEvent != null)
		{
			BuildingCountChangedEvent();
		}
	}
}
