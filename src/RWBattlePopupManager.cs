/*
 * Reports whether the battle manager holds any unseen battle logs, hands the first of them to the
 * map, and can open a battle results popup filled from a given log.
 */
using UnityEngine;

[IXBERO.Core.PersistentManager]
public class RWBattlePopupManager : IXBERO.Core.SingletonMonobehaviour<RWBattlePopupManager>
{
    private RWBattleManager _battleManager
    {
        get
        {
            return RWBattleManager.Instance;
        }
    }

    public bool WantsToShowBattle
    {
        get
        {
            return _battleManager.UnseenBattleLogs.Count > 0;
        }
    }

    public BattleLog GetLogToShowOnMap()
    {
        if (WantsToShowBattle)
        {
            // Index 0 is read without removing the entry, so repeated calls return the same log
            // until the battle manager's list changes.
            return _battleManager.UnseenBattleLogs[0];
        }
        else
        {
            return null;
        }


    }

    private void ShowPopup(BattleLog log)
    {
        Popup popup = PopupManager.Instance.CreatePopup<BattleResultsView>();
        BattleResultsController controller = popup.GetControllerAs<BattleResultsController>();

        // A missing attacking army only logs a warning; the popup is still initialised and shown.
        if (log.AttackingArmyPoints == null)
        {
            Debug.LogWarning("New battle log came in with no attacking army points");
        }

        // The controller gets its log before the popup is displayed.
        controller.Init(log);

        PopupManager.Instance.ShowPopup(popup);
    }
}
