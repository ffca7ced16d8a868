using UnityEngine;

/// <summary>
/// A shop page: its title, the columns of items and, when opened from the shop, a button back to it.
/// </summary>
public class ShopItemsView : PopupView
{
	public UILabel shopTitle;
	public RecyclerView RecyclerView;
	public UIButton mainMenuButton;

	public void ShowMainMenuButton(bool show)
	{
		mainMenuButton.gameObject.SetActive(show);
	}

	public static void BuildPrefab(GameObject root)
	{
		ShopItemsController controller = AddController<ShopItemsController>(root);
		ShopItemsView view = root.GetComponent<ShopItemsView>();
		view.mainMenuButton = AddButton(root, "mainMenuButton", controller, "OpenMainMenu");
		AddButton(root, "closeButton", controller, "Close");
		AddFieldChildren(root, view);
		view.RecyclerView.rows = controller.numRows;
	}
}
