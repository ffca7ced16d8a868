using IXBERO.Core;

/// <summary>
/// The buildings of which the city has one: its city hall.
/// </summary>
public class RWSpecialBuildingsManager : SingletonMonobehaviour<RWSpecialBuildingsManager>
{
	/// <summary>
	/// The built city hall, or null.
	/// </summary>
	public RWBuildingType CityHall
	{
		get
		{
			RWBuilding building = RWBuildingsManager.Instance.GetConstructedBuildingByName("city_hall");
			return building != null ? building.buildingType : null;
		}
	}
}
