/*
 * Shows the service's current player name in a logout popup; Logout asks the service to log out
 * and then closes.
 */
using Engine;
using IXBERO.Core;
using UnityEngine;

public class QuanoTroLogoutController : PopupController
{
    protected override void OnPopupOpening(Popup p)
    {
		((QuanoTroLogoutView)popupView).SetPlayerName(SingletonMonobehaviour<RWQuanotroServices>.Instance.PlayerName);
    }

    public void Logout()
    {
        SingletonMonobehaviour<RWQuanotroServices>.Instance.LogoutQuanoTroPlayer();
        Close();
    }
}
