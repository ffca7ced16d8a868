using BERW;
using UnityEngine;

/// <summary>
/// The leaderboard popup's widgets: a tab button each for friends, global and country rankings, the
/// rows' grid, and the row template (kept beside the prefab): a label and the friend's other games.
/// </summary>
public class LeaderboardView : PopupView
{
	public UIGrid grid;
	public GameObject rowTemplate;

	public static void BuildPrefab(GameObject root)
	{
		BrareVo.LeaderboardController controller = AddController<BrareVo.LeaderboardController>(root);
		LeaderboardView view = root.GetComponent<LeaderboardView>();
		AddButton(root, "friendsTab", controller, "ShowFriends");
		AddButton(root, "globalTab", controller, "ShowGlobal");
		AddButton(root, "countryTab", controller, "ShowCountry");
		AddButton(root, "closeButton", controller, "Close");
		view.rowTemplate = AddChild<UILabel>(root.transform.parent.gameObject, "LeaderboardView.row").gameObject;
		OtherGamesComparator games = view.rowTemplate.AddComponent<OtherGamesComparator>();
		AddFieldChildren(view.rowTemplate, games);
		GameObject icon = view.rowTemplate.transform.Find("friendGameIconTemplate").gameObject;
		icon.AddComponent<UILabel>();
		icon.AddComponent<FriendGameIcon>();
		icon.SetActive(false);
		AddFieldChildren(root, view);
	}
}
