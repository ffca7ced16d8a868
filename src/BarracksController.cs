using System;
using System.Linq;
using IXBERO.Core;

/// <summary>
/// Lists the unit types the barracks trains, one a line.
/// </summary>
public class BarracksController : PopupController
{
	protected override void OnPopupOpening(Popup p)
	{
		RWMilitaryState military = SingletonMonobehaviour<RWMilitaryState>.Instance;
		((BarracksView)bar).unitsLabel.text = string.Join("\n", Enum.GetValues(typeof(RWEnums.UnitType)).Cast<RWEnums.UnitType>()
			.Select(military.GetUnit).Where(u => u.Props.RequisiteBuilding == "barracks").Select(u => u.LocalName));
	}
}
