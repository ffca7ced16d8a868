using UnityEngine;

/// <summary>
/// The army overview.
/// </summary>
public class MilitaryView : PopupView
{
	public UILabel armyLabel;
	public UILabel trainingLabel;
	public UIButton closeButton;

	public static void BuildPrefab(GameObject root)
	{
		MilitaryController controller = AddController<MilitaryController>(root);
		MilitaryView view = root.GetComponent<MilitaryView>();
		view.closeButton = AddButton(root, "closeButton", controller, "Close");
		AddFieldChildren(root, view);
	}
}
