using UnityEngine;

namespace BERW
{
	/// <summary>
	/// Builds QuanoTroGiftSelectView's prefab: its controller and a close button.
	/// </summary>
	public static class QuanoTroGiftSelectViewPrefab
	{
		public static void BuildPrefab(GameObject root)
		{
			PopupView.AddButton(root, "closeButton", PopupView.AddController<QuanoTroGiftSelectController>(root), "Close");
		}
	}
}
