using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The armor factory popup: its title, a button for each unit showing its level (it opens the
/// unit's popup), the running research and the building's upgrade button.
/// </summary>
public class ArmorFactoryView : PopupView
{
	/// <summary>
	/// A button opening the popup of unitType.
	/// </summary>
	public class UnitButton : MonoBehaviour
	{
		public RWEnums.UnitType unitType;
		public UILabel label;

		public void Open()
		{
			GetComponentInParent<ArmorFactoryController>().OpenUnit(unitType);
		}
	}

	public UILabel title;
	public UILabel subtitle;
	public UILabel researchLabel;
	public UIButton upgradeButton;
	public UnitButton[] units;

	public void SetTitle(string text)
	{
		title.text = text;
	}

	public void SetSubtitle(string text)
	{
		subtitle.text = text;
	}

	/// <summary>
	/// Shows the building's upgrade button if upgrade, the running research if research.
	/// </summary>
	public void TurnOnUnitUpgradeElements(bool upgrade, bool research)
	{
		upgradeButton.gameObject.SetActive(upgrade);
		researchLabel.gameObject.SetActive(research);
	}

	public static void BuildPrefab(GameObject root)
	{
		ArmorFactoryController controller = AddController<ArmorFactoryController>(root);
		ArmorFactoryView view = root.GetComponent<ArmorFactoryView>();
		view.units = Enum.GetValues(typeof(RWEnums.UnitType)).Cast<RWEnums.UnitType>().Select(type =>
		{
			UIButton button = AddChild<UIButton>(root, type.ToString());
			UnitButton unit = button.gameObject.AddComponent<UnitButton>();
			unit.unitType = type;
			unit.label = AddChild<UILabel>(button.gameObject, "label");
			button.onClick.Add(new EventDelegate(unit, "Open"));
			return unit;
		}).ToArray();
		view.upgradeButton = AddButton(root, "upgradeButton", controller, "UpgradeBuilding");
		AddButton(root, "closeButton", controller, "Close");
		AddFieldChildren(root, view);
	}
}
