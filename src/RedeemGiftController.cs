/*
 * Opening the popup subscribes to the gift services' sent and send-failed events and fills the
 * view, and closing it unsubscribes. Redeem starts a coroutine on the scheduler that claims the
 * gifts held, shows the ones claimed in a received-gifts popup and then refreshes. Refresh
 * rebuilds the gift list, the redeem button's state and one button per friend, whose click sends
 * that friend a gift of gold.
 */
using System.Collections.Generic;
using System.Linq;
using IXBERO.Cloud;
using IXBERO.Core;
using IXBERO.Scheduling;

/// <summary>
/// The gifts popup: redeems the gifts received (they show in the received-gifts popup) and sends a
/// gift of gold to a friend who may get one.
/// </summary>
public class RedeemGiftController : PopupController
{
	private RWQuanotroServices quanotro;

	private RedeemGiftView view { get { return (RedeemGiftView)popupView; } }

	protected override void OnPopupOpening(Popup p)
	{
		quanotro = SingletonMonobehaviour<RWQuanotroServices>.Instance;
		// The services instance is kept in a field so that OnPopupClosing unsubscribes from the
		// same one it subscribed to here.
		quanotro.GiftSentEvent += OnGiftSent;
		quanotro.SendGiftFailedEvent += OnSendGiftFailed;
		Refresh();
	}

	protected override void OnPopupClosing(Popup p)
	{
		quanotro.GiftSentEvent -= OnGiftSent;
		quanotro.SendGiftFailedEvent -= OnSendGiftFailed;
	}

	public void Redeem()
	{
		ServiceLocator.Find<IScheduler>().StartCoroutine(CoRedeem());
	}

	private IEnumerator<IYieldStatement> CoRedeem()
	{
		ICoroutineTask<IList<IGift>, MessageErrors?> claim = quanotro.CoClaimGifts(quanotro.Gifts.ToList());
		yield return claim;
		// A failed claim, or one that claims nothing, opens no popup, and Refresh runs either way.
		// AddGift is passed false, so each claimed gift's currencies are given as its row is
		// added.
		if (claim.Error == null && claim.Result.Count > 0)
		{
			Popup popup = PopupManager.Instance.CreatePopup<ReceiveGiftPopupView>();
			foreach (IGift gift in claim.Result)
			{
				popup.GetControllerAs<ReceiveGiftPopupController>().AddGift(gift, false);
			}
			popup.Show();
		}
		Refresh();
	}

	private void Refresh()
	{
		view.gifts.text = string.Join("\n", quanotro.Gifts.Select(g => g.SenderName + ": " + g.Amount + " " + g.Type));
		view.redeemButton.isEnabled = quanotro.Gifts.Count > 0;
		for (int i = 0; i < view.friends.transform.childCount; i++)
		{
			Destroy(view.friends.transform.GetChild(i).gameObject);
		}
		// Unity's Destroy takes effect only at the end of the frame, so the old rows would still
		// be children. Detaching them now lets Reposition lay out only the new rows.
		view.friends.transform.DetachChildren();
		foreach (IFriend friend in quanotro.Friends)
		{
			UIButton row = PopupView.AddChild<UIButton>(view.friends.gameObject, friend.FriendName);
			row.gameObject.AddComponent<UILabel>().text = friend.FriendName;
			row.isEnabled = quanotro.CanSendGift(friend);
			// Each row's click sends to its own friend, because the foreach variable is captured
			// separately on each pass.
			row.onClick.Add(new EventDelegate(() => quanotro.SendGift(new GiftController.Gift("Gold", quanotro.GiftCurrencyAmount), friend)));
		}
		view.friends.Reposition();
	}

	private void OnGiftSent(IGift gift, IFriend friend)
	{
		Refresh();
	}

	private void OnSendGiftFailed(GiftErrors errorcode)
	{
		GenericPopup.Notification(quanotro.LocalizeServerErrorCode(errorcode)).Show();
	}
}
