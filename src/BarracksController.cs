using System;
using System.Linq;
using IXBERO.Core;

/// <summary>
/// Lists the unit types the military building trains, one a line.
/// </summary>
public class BarracksController : PopupController
{
	private string building = "barracks";

	private void RegisterSource(RWBuildingType source)
	{
		building = source.building.name;
	}

	protected override void OnPopupOpening(Popup p)
	{
		RWMilitaryState military = SingletonMonobehaviour<RWMilitaryState>.Instance;
		((BarracksView)bar).unitsLabel.text = string.Join("\n", Enum.GetValues(typeof(RWEnums.UnitType)).Cast<RWEnums.UnitType>()
			.Select(military.GetUnit).Where(u => u.Props.RequisiteBuilding == building).Select(u => u.LocalName));
	}
}
