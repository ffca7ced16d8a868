using UnityEngine;

/// <summary>
/// A storage building's popup: its name and level, the research link and a close button.
/// </summary>
public class StorageView : PopupView
{
	public static void BuildPrefab(GameObject root)
	{
		StorageController controller = AddController<StorageController>(root);
		AddButton(root, "researchLink", controller, "OnResearchLink");
		AddButton(root, "closeButton", controller, "Close");
		AddFieldChildren(root, controller);
	}
}
