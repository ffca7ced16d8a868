using System;
using UnityEngine;

/// <summary>
/// The super barracks: an adder for each unit type with its count and plus and minus buttons.
/// </summary>
public class SuperBarracksView : PopupView
{
	public static void BuildPrefab(GameObject root)
	{
		SuperBarracksController controller = AddController<SuperBarracksController>(root);
		controller.unitsList = AddChild<Transform>(root, "unitsList").gameObject;
		foreach (RWEnums.UnitType type in Enum.GetValues(typeof(RWEnums.UnitType)))
		{
			UnitAdder adder = AddChild<UnitAdder>(controller.unitsList, type.ToString());
			adder.unitType = type;
			adder._label = AddChild<UILabel>(adder.gameObject, "label");
			AddButton(adder.gameObject, "plus", adder, "PlusOne");
			AddButton(adder.gameObject, "minus", adder, "MinOne");
		}
		AddButton(root, "closeButton", controller, "Close");
	}
}
