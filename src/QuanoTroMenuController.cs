/*
 * Runs a hub menu popup that shows the player's friend code and routes its buttons to the account,
 * leaderboard, gifts, cross-selling, inbox and FAQ screens. On opening it takes the service
 * singleton, subscribes one handler to four service events (news inbox, friends refresh, login and
 * logout) and calls that handler once for the current state. Closing and destroying the popup
 * remove the same four subscriptions. The handler closes the menu once the player is no longer
 * logged in. It also lights a badge when any invites, gifts or unread news exist.
 */
using System.Linq;
using Engine;
using IXBERO.Cloud;
using IXBERO.Core;
using LanvoRix;
using BrareVo;
using UnityEngine;

public class QuanoTroMenuController : PopupController
{
    private string faqUrl = "http://www.faq.example/frequently-asked-questions/";

	private RWQuanotroServices _quanotro;
    
    #region Accessors
    
    protected PopupManager popupManager { get { return SingletonMonobehaviour<PopupManager>.Instance; } }

    protected QuanoTroMenuView view { get { return popupView as QuanoTroMenuView; } }
    #endregion

    #region Events

	protected override void OnPopupOpening(Popup p)
    {
		RWWebService webService = SingletonMonobehaviour<RWWebService>.InstanceIfAvailable;
		// InstanceIfAvailable may give null, and in that case an empty friend code is shown
		// instead.
		string friendcode = webService == null ? string.Empty : webService.UserKey;

        view.SetFriendCode(friendcode);

		_quanotro = SingletonMonobehaviour<RWQuanotroServices>.Instance;
		if (_quanotro != null)
		{
			_quanotro.NewsInboxChangedEvent += OnSSPStatusChanged;
			_quanotro.FriendsRefreshedEvent += OnSSPStatusChanged;
			_quanotro.LoggedInEvent += OnSSPStatusChanged;
			_quanotro.LoggedOutEvent += OnSSPStatusChanged;
		}
		// Immediately get state
		OnSSPStatusChanged();
	}

    protected override void OnPopupClosing(Popup p)
	{
		base.OnPopupClosing(p);

		if (_quanotro != null)
		{
			_quanotro.NewsInboxChangedEvent -= OnSSPStatusChanged;
			_quanotro.FriendsRefreshedEvent -= OnSSPStatusChanged;
			_quanotro.LoggedInEvent -= OnSSPStatusChanged;
			_quanotro.LoggedOutEvent -= OnSSPStatusChanged;
		}
	}

    void OnDestroy()
	{
		if (_quanotro != null)
		{
			_quanotro.NewsInboxChangedEvent -= OnSSPStatusChanged;
			_quanotro.FriendsRefreshedEvent -= OnSSPStatusChanged;
			_quanotro.LoggedInEvent -= OnSSPStatusChanged;
			_quanotro.LoggedOutEvent -= OnSSPStatusChanged;
		}
    }
    
    public void ButtonYou()
    {
        // Accounts that are linked and have refresh tokens get the logout popup, all others get
        // the login popup; FindOpenPopup stops a second copy of either from opening.
        if (_quanotro.IsLinkedAndHasRefreshTokens())
        {
            if (popupManager.FindOpenPopup<QuanoTroLogoutController>() == null)
            {
                Popup popup = popupManager.CreatePopup<QuanoTroLogoutView>();
                SingletonMonobehaviour<PopupManager>.Instance.ShowPopup(popup);
            }
        }
        else
        {
            if (popupManager.FindOpenPopup<QuanoTroLoginController>() == null)
            {
                Popup popup = popupManager.CreatePopup<QuanoTroLoginView>();
                SingletonMonobehaviour<PopupManager>.Instance.ShowPopup(popup);
            }
        }
    }

    public void ButtonFriends()
    {
        Popup popup = popupManager.CreatePopup<LeaderboardView>();
        // The leaderboard's starting tab is overridden before ShowPopup, so it opens on friend
        // rankings.
        popup.GetControllerAs<LeaderboardController>().InitialTabOverride = RWEnums.LeaderboardTab.FriendRankings;
        SingletonMonobehaviour<PopupManager>.Instance.ShowPopup(popup);
    }

    public void ButtonGifts()
    {
        if (popupManager.FindOpenPopup<RedeemGiftController>() == null)
        {
            Popup popup = popupManager.CreatePopup<RedeemGiftView>();
            SingletonMonobehaviour<PopupManager>.Instance.ShowPopup(popup);
        }
    }

    public void ButtonMoreGames()
    {
        // When no cross-selling component is available, this falls back to a localized OK notice
        // plus an error log.
        IngameCrossSellingPopup popup = SingletonMonobehaviour<IngameCrossSellingPopup>.InstanceIfAvailable;
        if (popup != null)
            popup.OpenCrossSelling();
        else
        {
			GenericPopup.OKPopup(Localization.Get("quanotro.ss"), Localization.Get("quanotro.coming")).Show();
            Debug.LogError("ButtonMoreGames Unable to find xsellPopup");
        }
    }

    public void ButtonNewsletter()
    {
        Popup popup = popupManager.CreatePopup<BrareVo.InboxView>();
        SingletonMonobehaviour<PopupManager>.Instance.ShowPopup(popup);
    }

    public void ButtonFAQ()
    {
        LanvoRix.INativeBindings nativeBindings = Singleton<MultiplatformManager>.Instance.NativeBindings;
        nativeBindings.OpenWebpage(faqUrl);
    }

    #endregion

    private void OnSSPStatusChanged()
    {
        // This guard is needed because OnPopupOpening calls the handler even when no service
        // instance was found.
        if (_quanotro == null)
        { 
            Debug.LogError("Could not find RWQuanoTroServices!");
            return;
        }

        // Close is requested, but the method carries on, so the badge below is still set on the
        // view.
        if (!_quanotro.IsPlayerLoggedIn)
            this.Close();

        // Invites is turned into a list only to count it; the badge lights when any of the three
        // counts is above zero.
        bool hasInvites = _quanotro.Invites.ToList().Count > 0;
        bool hasGifts = _quanotro.Gifts.Count > 0;
        bool hasUnreadNews = _quanotro.UnreadNewsMessagesCount > 0;
        bool badge = hasInvites || hasGifts || hasUnreadNews;

        view.SetBadgeActive(badge);
    }
}
