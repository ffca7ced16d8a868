using Engine;
using IXBERO.Cloud;
using IXBERO.Core;

/// <summary>
/// Lists the rewards received, gifts and friend-request rewards (a gift's worth of gold each), and
/// gives each as it is added unless it was given already.
/// </summary>
public class ReceiveGiftPopupController : PopupController
{
	public void AddGift(IGift gift, bool given)
	{
		Add(gift.SenderName, new Currencies(gift.Type, gift.Amount), given);
	}

	public void AddRewardingFriend(IFriend friend, bool given)
	{
		Add(friend.FriendName, RWCurrencies.Gold(SingletonMonobehaviour<RWQuanotroServices>.Instance.GiftCurrencyAmount), given);
	}

	private void Add(string from, Currencies reward, bool given)
	{
		if (!given)
		{
			SingletonMonobehaviour<GameState>.InstanceAs<RWGameState>().GiveCurrencies(reward);
		}
		((ReceiveGiftPopupView)popupView).AddRow(from + ": " + reward);
	}
}
