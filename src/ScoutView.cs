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

	public static void BuildPrefab(GameObject root)
	{
		ScoutController controller = AddController<ScoutController>(root);
		AddButton(root, "attackButton", controller, "Attack");
		AddButton(root, "closeButton", controller, "Close");
		AddFieldChildren(root, root.GetComponent<ScoutView>());
	}
}
