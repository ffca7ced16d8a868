using UnityEngine;

/// <summary>
/// Choosing the attacking units: a slider row per unit type at home (copies of sliderTemplate in
/// unitGrid, named after the type), the attack strength against the opponent's defence, and launch.
/// </summary>
public class SelectUnitsView : PopupView
{
	public SortedUnitGrid unitGrid;
	public UnitSlider sliderTemplate;
	public UILabel attackStrengthLabel;
	public UILabel defenseStrengthLabel;
	public UIButton launchAttackButton;

	public void selectionChanged()
	{
		((SelectUnitsController)popupController).OnSelectionChanged();
	}

	public static void BuildPrefab(GameObject root)
	{
		SelectUnitsController controller = AddController<SelectUnitsController>(root);
		SelectUnitsView view = root.GetComponent<SelectUnitsView>();
		view.launchAttackButton = AddButton(root, "launchAttackButton", controller, "LaunchAttack");
		AddButton(root, "closeButton", controller, "Close");
		UnitSlider template = view.sliderTemplate = AddChild<UnitSlider>(root, "sliderTemplate");
		template.view = view;
		AddFieldChildren(template.gameObject, template);
		template.slider.value = 0f;
		template.slider.onChange.Add(new EventDelegate(template, "SliderChanged"));
		template.gameObject.SetActive(false);
		AddFieldChildren(root, view);
	}
}
