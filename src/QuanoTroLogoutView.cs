using UnityEngine;

/// <summary>
/// The logout popup's widgets: the logged-in name and the logout button.
/// </summary>
public class QuanoTroLogoutView : PopupView
{
	public UILabel playerName;

	public void SetPlayerName(string name)
	{
		playerName.text = name;
	}

	public static void BuildPrefab(GameObject root)
	{
		QuanoTroLogoutController controller = AddController<QuanoTroLogoutController>(root);
		AddButton(root, "logoutButton", controller, "Logout");
		AddButton(root, "closeButton", controller, "Close");
		AddFieldChildren(root, root.GetComponent<QuanoTroLogoutView>());
	}
}
