using IXBERO.Core;
using UnityEngine;

/// <summary>
/// The social button: a click opens the social menu, or the login popup while no player is logged
/// in (the menu closes itself then), unless one is open.
/// </summary>
public class SocialMenuButton : MonoBehaviour
{
	private void OnClick()
	{
		PopupManager popups = PopupManager.Instance;
		if (popups.FindOpenPopup<QuanoTroMenuController>() != null || popups.FindOpenPopup<QuanoTroLoginController>() != null)
		{
			return;
		}
		if (SingletonMonobehaviour<RWQuanotroServices>.Instance.IsLinkedAndHasRefreshTokens())
		{
			popups.CreatePopup<QuanoTroMenuView>().Show();
		}
		else
		{
			popups.CreatePopup<QuanoTroLoginView>().Show();
		}
	}
}
