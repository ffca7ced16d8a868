using UnityEngine;

/// <summary>
/// The received-gifts popup's widgets: a row a reward and an OK button.
/// </summary>
public class ReceiveGiftPopupView : PopupView
{
	public UIGrid grid;

	public void AddRow(string text)
	{
		AddChild<UILabel>(grid.gameObject, "row" + grid.transform.childCount).text = text;
		grid.Reposition();
	}

	public static void BuildPrefab(GameObject root)
	{
		ReceiveGiftPopupController controller = AddController<ReceiveGiftPopupController>(root);
		AddButton(root, "okButton", controller, "Close");
		AddFieldChildren(root, root.GetComponent<ReceiveGiftPopupView>());
	}
}
