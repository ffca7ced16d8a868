using UnityEngine;

/// <summary>
/// The gifts popup's widgets: the gifts received, a button to redeem them, and a row a friend to
/// send a gift to.
/// </summary>
public class RedeemGiftView : PopupView
{
	public UILabel gifts;
	public UIButton redeemButton;
	public UIGrid friends;

	public static void BuildPrefab(GameObject root)
	{
		RedeemGiftController controller = AddController<RedeemGiftController>(root);
		RedeemGiftView view = root.GetComponent<RedeemGiftView>();
		view.redeemButton = AddButton(root, "redeemButton", controller, "Redeem");
		AddButton(root, "closeButton", controller, "Close");
		AddFieldChildren(root, view);
	}
}
