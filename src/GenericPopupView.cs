/*
 * Holds the widgets GenericPopup fills in; BuildPrefab assembles a prefab by adding a
 * GenericPopupController and two buttons, each given that controller and the name of its OK or
 * Cancel method.
 */
using UnityEngine;

/// <summary>
/// GenericPopup's widgets.
/// </summary>
[RequireComponent(typeof(GenericPopup))]
public class GenericPopupView : PopupView
{
	public UILabel title;
	public UILabel body;
	/// <summary>
	/// CustomPopup hides this icon when given no sprite name, and resizes it only for a positive
	/// size.
	/// </summary>
	public UISprite icon;
	public UIButton okButton;
	public UIButton cancelButton;

	public static void BuildPrefab(GameObject root)
	{
		GenericPopupController controller = AddController<GenericPopupController>(root);
		GenericPopupView view = root.GetComponent<GenericPopupView>();
		view.okButton = AddButton(root, "okButton", controller, "OK");
		view.cancelButton = AddButton(root, "cancelButton", controller, "Cancel");
		AddFieldChildren(root, view);
	}
}
