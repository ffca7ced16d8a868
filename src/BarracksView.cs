using UnityEngine;

/// <summary>
/// The barracks: the units it trains.
/// </summary>
public class BarracksView : PopupView
{
	public UILabel unitsLabel;

	public static void BuildPrefab(GameObject root)
	{
		BarracksController controller = AddController<BarracksController>(root);
		AddButton(root, "closeButton", controller, "Close");
		AddFieldChildren(root, root.GetComponent<BarracksView>());
	}
}
