/*
 * Declares a popup controller and its empty view type; the controller exposes its view cast to
 * QuanoTroGiftSelectView and passes popup opening to the base class unchanged.
 */
using BERW;
using IXBERO.Cloud;
using IXBERO.Core;
using IXBERO.Scheduling;
using LanvoRix;
using Engine;
using IXBERO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BERW
{
    public class QuanoTroGiftSelectController : PopupController
    {
        private QuanoTroGiftSelectView giftSelectView
        {
            get { return popupView as QuanoTroGiftSelectView; }
        }

        protected override void OnPopupOpening(Popup p)
        {
            base.OnPopupOpening(p);
        }
    }

    public class QuanoTroGiftSelectView : PopupView
    {
    }
}
