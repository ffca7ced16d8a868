/*
 * Builds the registration popup's prefab: BuildPrefab adds a QuanoTroRegisterController, wires the
 * create, terms and close buttons and both inputs' changes to its methods by name, and starts with
 * the tick hidden.
 */
using UnityEngine;

/// <summary>
/// The registration popup's widgets; the tick shows once the terms are accepted.
/// </summary>
public class QuanoTroRegisterView : PopupView
{
	public UILabel infoText;
	public UIInput usernameInput;
	public UIInput passwordInput;
	public UIButton createButton;
	public UISprite tick;

	public void EnableCreateButton(bool enable)
	{
		createButton.isEnabled = enable;
	}

	public static void BuildPrefab(GameObject root)
	{
		QuanoTroRegisterController controller = AddController<QuanoTroRegisterController>(root);
		QuanoTroRegisterView view = root.GetComponent<QuanoTroRegisterView>();
		view.createButton = AddButton(root, "createButton", controller, "OnRegisterButton");
		AddButton(root, "termsButton", controller, "AcceptTOS");
		AddButton(root, "closeButton", controller, "Close");
		// Follows createButton's assignment, so that field gets no duplicate child. It creates
		// tick and both inputs, which the lines below need.
		AddFieldChildren(root, view);
		view.tick.gameObject.SetActive(false);
		view.usernameInput.onChange.Add(new EventDelegate(controller, "OnPlayerNameFieldUpdate"));
		view.passwordInput.onChange.Add(new EventDelegate(controller, "OnPasswordFieldUpdate"));
	}
}
