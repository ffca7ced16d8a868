using System;
using IXBERO.Core;

/// <summary>
/// The armor factory popup's logic: the units' levels, the running research, the unit popups and
/// the building's upgrade. Without a factory (RegisterSource not called) it shows the units only.
/// </summary>
public class ArmorFactoryController : PopupController
{
	[NonSerialized] private RWArmorFactory factory;

	private ArmorFactoryView view { get { return (ArmorFactoryView)popupView; } }

	/// <summary>
	/// Takes the factory shown and shows it.
	/// </summary>
	public void RegisterSource(RWArmorFactory source)
	{
		factory = source;
		OnDisplayUnitUpgrade();
	}

	public void OnDisplayUnitUpgrade()
	{
		UpdateInfoElements();
		view.SetTitle(Localization.Get(factory.building.name));
		view.SetSubtitle(LocalizationFormat.GetDeep("level", factory.building.CurrentLevel));
		view.TurnOnUnitUpgradeElements(!factory.IsBusy && factory.building.CanUpgrade, factory.IsResearching);
	}

	/// <summary>
	/// Each unit's name and level, and the unit being researched.
	/// </summary>
	public void UpdateInfoElements()
	{
		RWMilitaryState military = SingletonMonobehaviour<RWMilitaryState>.Instance;
		foreach (ArmorFactoryView.UnitButton button in view.units)
		{
			RWMilitaryUnit unit = military.GetUnit(button.unitType);
			button.label.text = unit.LocalName + " " + LocalizationFormat.GetDeep("level", unit.Level);
		}
		view.researchLabel.text = military.ResearchingUnit == null ? string.Empty : LocalizationFormat.GetDeep("armor_factory.researching", military.ResearchingUnit.name);
	}

	/// <summary>
	/// Opens the unit's popup at its upgrade pane.
	/// </summary>
	public void OpenUnit(RWEnums.UnitType unitType)
	{
		Popup popup = SingletonMonobehaviour<PopupManager>.Instance.CreatePopup<UnitView>();
		popup.GetControllerAs<UnitController>().Init(unitType, true);
		popup.Show();
	}

	public void UpgradeBuilding()
	{
		Close();
		RWCreateBuildingPopup.CreatePopup(factory, true);
	}
}
