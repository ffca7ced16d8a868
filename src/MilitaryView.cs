using UnityEngine;

/// <summary>
/// The military: a row a unit type to recruit (copies of unitTemplate in unitGrid, named after the
/// type), the units at home and those in training.
/// </summary>
public class MilitaryView : PopupView
{
	public UIGrid unitGrid;
	public UnitInfo unitTemplate;
	public UILabel armyLabel;
	public UILabel trainingLabel;

	public static void BuildPrefab(GameObject root)
	{
		MilitaryController controller = AddController<MilitaryController>(root);
		MilitaryView view = root.GetComponent<MilitaryView>();
		AddButton(root, "closeButton", controller, "Close");
		view.unitTemplate = AddChild<UnitInfo>(root, "unitTemplate");
		AddFieldChildren(view.unitTemplate.gameObject, view.unitTemplate);
		view.unitTemplate.gameObject.SetActive(false);
		AddFieldChildren(root, view);
	}
}
