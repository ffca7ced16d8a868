using UnityEngine;

/// <summary>
/// What a scout found about an opponent, with the button that goes on to choosing the attacking units.
/// </summary>
public class ScoutView : PopupView
{
	public UILabel nameLabel;
	public UILabel levelLabel;
	public UILabel defenseLabel;
	public UILabel armyLabel;
	public UILabel lootLabel;
	public UIButton attackButton;
	public UIButton closeButton;

	public static void BuildPrefab(GameObject root)
	{
		ScoutController controller = AddController<ScoutController>(root);
		ScoutView view = root.GetComponent<ScoutView>();
		view.attackButton = AddButton(root, "attackButton", controller, "Attack");
		view.closeButton = AddButton(root, "closeButton", controller, "Close");
		AddFieldChildren(root, view);
	}
}
