using UnityEngine;

/// <summary>
/// The barracks: the units it trains.
/// </summary>
public class BarracksView : PopupView
{
	public UILabel unitsLabel;
	public UIButton closeButton;

	public static void BuildPrefab(GameObject root)
	{
		BarracksController controller = AddController<BarracksController>(root);
		BarracksView view = root.GetComponent<BarracksView>();
		view.closeButton = AddButton(root, "closeButton", controller, "Close");
		AddFieldChildren(root, view);
	}
}
