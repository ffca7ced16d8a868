/*
 * Builds the login popup's prefab: BuildPrefab adds a QuanoTroLoginController and wires the
 * buttons and input changes to its methods by name. EnableLoginButton toggles the login button.
 */
using UnityEngine;

/// <summary>
/// The login popup's widgets.
/// </summary>
public class QuanoTroLoginView : PopupView
{
	public UILabel infoText;
	public UIInput usernameInput;
	public UIInput passwordInput;
	public UIButton loginButton;

	public void EnableLoginButton(bool enable)
	{
		loginButton.isEnabled = enable;
	}

	public static void BuildPrefab(GameObject root)
	{
		QuanoTroLoginController controller = AddController<QuanoTroLoginController>(root);
		QuanoTroLoginView view = root.GetComponent<QuanoTroLoginView>();
		view.loginButton = AddButton(root, "loginButton", controller, "OnLoginButton");
		AddButton(root, "registerButton", controller, "OnRegisterButton");
		AddButton(root, "closeButton", controller, "Close");
		// Runs after loginButton is set, so that field gets no second child. It must precede the
		// onChange wiring, which needs the inputs created here.
		AddFieldChildren(root, view);
		view.usernameInput.onChange.Add(new EventDelegate(controller, "OnPlayerNameFieldUpdate"));
		view.passwordInput.onChange.Add(new EventDelegate(controller, "OnPasswordFieldUpdate"));
	}
}
