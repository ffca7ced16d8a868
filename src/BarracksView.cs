using System;
using UnityEngine;

/// <summary>
/// The barracks: a button for each unit type (named after the type, its name in "label") that opens
/// the unit's popup; the controller shows the ones the building trains.
/// </summary>
public class BarracksView : PopupView
{
	public static void BuildPrefab(GameObject root)
	{
		BarracksController controller = AddController<BarracksController>(root);
		foreach (RWEnums.UnitType type in Enum.GetValues(typeof(RWEnums.UnitType)))
		{
			AddChild<UILabel>(AddButton(root, type.ToString(), controller, "OpenUnit").gameObject, "label");
		}
		AddButton(root, "closeButton", controller, "Close");
	}
}
