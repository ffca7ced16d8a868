using System;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// Shows a button for each unit type the military building trains; a click opens the unit's popup.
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
		foreach (RWEnums.UnitType type in Enum.GetValues(typeof(RWEnums.UnitType)))
		{
			RWMilitaryUnit unit = military.GetUnit(type);
			Transform button = transform.Find(type.ToString());
			button.Find("label").GetComponent<UILabel>().text = unit.LocalName;
			button.gameObject.SetActive(unit.Props.RequisiteBuilding == building);
		}
	}

	/// <summary>
	/// Opens the popup of the clicked button's unit at its info pane.
	/// </summary>
	public void OpenUnit()
	{
		Popup popup = SingletonMonobehaviour<PopupManager>.Instance.CreatePopup<UnitView>();
		popup.GetControllerAs<UnitController>().Init(Enum.Parse<RWEnums.UnitType>(UIButton.current.name));
		popup.Show();
	}
}
