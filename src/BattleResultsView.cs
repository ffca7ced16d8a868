/*
 * Declares the battle results popup's four labels and builds its prefab: a BattleResultsController
 * and an ok button wired to Close.
 */
using UnityEngine;

/// <summary>
/// A battle's outcome.
/// </summary>
public class BattleResultsView : PopupView
{
	public UILabel titleLabel;
	public UILabel opponentLabel;
	public UILabel lootLabel;
	public UILabel lossesLabel;

	public static void BuildPrefab(GameObject root)
	{
		BattleResultsController controller = AddController<BattleResultsController>(root);
		AddButton(root, "okButton", controller, "Close");
		AddFieldChildren(root, root.GetComponent<BattleResultsView>());
	}
}
