using UnityEngine;

/// <summary>
/// The social menu's widgets: the friend code, the badge and a button for each screen.
/// </summary>
public class QuanoTroMenuView : PopupView
{
	public UILabel friendCode;
	public GameObject badge;

	public void SetFriendCode(string code)
	{
		friendCode.text = code;
	}

	public void SetBadgeActive(bool active)
	{
		badge.SetActive(active);
	}

	public static void BuildPrefab(GameObject root)
	{
		QuanoTroMenuController controller = AddController<QuanoTroMenuController>(root);
		string[] buttons = { "ButtonYou", "ButtonFriends", "ButtonGifts", "ButtonMoreGames", "ButtonNewsletter", "ButtonFAQ", "Close" };
		foreach (string method in buttons)
		{
			AddButton(root, method, controller, method);
		}
		AddFieldChildren(root, root.GetComponent<QuanoTroMenuView>());
	}
}
