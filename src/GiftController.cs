using System.Collections.Generic;
using System.Linq;
using IXBERO.Cloud;
using IXBERO.Scheduling;

/// <summary>
/// Gifts between friends, sent as messages of type "gift". A player may send one gift a day to each
/// friend and the gift limit in all (the sends are kept in the player's social storage). Inbox lists
/// the gifts received, kept in the local storage until claimed; a gift is claimed once, by reading
/// its message.
/// </summary>
public class GiftController
{
	private const string MessageType = "gift";
	private const string SentKey = "GiftsSent";
	private const string GiftsKey = "gifts";
	private const double Day = 86400;

	/// <summary>
	/// A gift of an amount of a currency; received gifts carry their message's id and sender.
	/// </summary>
	public class Gift : IGift
	{
		public string GiftId { get; private set; }
		public string SenderName { get; private set; }
		public string Type { get; private set; }
		public long Amount { get; private set; }

		private Gift()
		{
		}

		public Gift(string type, long amount)
		{
			Type = type;
			Amount = amount;
		}

		public Gift(IReceivedMessage message)
		{
			GiftId = message.MessageUuid;
			SenderName = (string)message.Data["sender"];
			Type = (string)message.Data["type"];
			Amount = (long)message.Data["amount"];
		}

		public void FromStorage(IDictionary<string, object> dict)
		{
			GiftId = (string)dict["id"];
			SenderName = (string)dict["sender"];
			Type = (string)dict["type"];
			Amount = (long)dict["amount"];
		}

		public IDictionary<string, object> ToStorage()
		{
			return new Dictionary<string, object> { { "id", GiftId }, { "sender", SenderName }, { "type", Type }, { "amount", Amount } };
		}
	}

	private readonly ISSPStorageController storage;
	private readonly IMessageController messages;
	private readonly IScheduler scheduler;
	private readonly IPlayernameController playernames;
	private readonly IDictionary<string, object> localStorage;
	private int giftLimit = 5;

	public GiftController(ISSPStorageController storage, IMessageController messages, IScheduler scheduler, IPlayernameController playernames, IDictionary<string, object> localStorage)
	{
		this.storage = storage;
		this.messages = messages;
		this.scheduler = scheduler;
		this.playernames = playernames;
		this.localStorage = localStorage;
		GiftCurrencyAmount = 1;
	}

	/// <summary>
	/// The amount of gold a gift carries.
	/// </summary>
	public long GiftCurrencyAmount { get; private set; }

	/// <summary>
	/// The gifts received and not yet claimed, as the last Inbox found them.
	/// </summary>
	public List<IGift> Gifts
	{
		get
		{
			if (!localStorage.ContainsKey(GiftsKey))
			{
				localStorage[GiftsKey] = new List<IGift>();
			}
			return (List<IGift>)localStorage[GiftsKey];
		}
	}

	public void SetGiftVariables(long amount, int limit)
	{
		GiftCurrencyAmount = amount;
		giftLimit = limit;
	}

	public bool CanSendGift(IFriend friend)
	{
		return RefusalOf(friend) == null;
	}

	private GiftErrors? RefusalOf(IFriend friend)
	{
		SSPStorage sent = storage.Get(SentKey);
		if (sent == null)
		{
			return GiftErrors.PlayernamesNotLoggedIn;
		}
		if (sent.IsMarked(friend.AccountUuid, Timing.time - Day))
		{
			return GiftErrors.AlreadyClaimed;
		}
		return sent.CountSince(Timing.time - Day) >= giftLimit ? GiftErrors.MaxReached : (GiftErrors?)null;
	}

	public ICoroutineTask<GiftErrors?> SendGift(IGift gift, IFriend friend)
	{
		return CoTask<GiftErrors?>.CreateAndStart(DoSendGift(gift, friend), scheduler);
	}

	private IEnumerator<IYieldStatement> DoSendGift(IGift gift, IFriend friend)
	{
		GiftErrors? refusal = RefusalOf(friend);
		if (refusal != null)
		{
			yield return CoTask<GiftErrors?>.Return(refusal);
		}
		var data = new Dictionary<string, object> { { "sender", playernames.PlayerName }, { "type", gift.Type }, { "amount", gift.Amount } };
		ICoroutineTask<MessageErrors?> send = messages.SendMessage(new Message(friend.AccountUuid, MessageType, data));
		yield return send;
		if (send.Error != null)
		{
			// The error codes line up with GiftErrors.
			yield return CoTask<GiftErrors?>.Return((GiftErrors)send.Error.Value);
		}
		storage.Get(SentKey).Mark(friend.AccountUuid);
	}

	public ICoroutineTask<IList<IGift>, GiftErrors?> Inbox()
	{
		return CoTask<IList<IGift>, GiftErrors?>.CreateAndStart(DoInbox(), scheduler);
	}

	private IEnumerator<IYieldStatement> DoInbox()
	{
		ICoroutineTask<List<IReceivedMessage>, MessageErrors?> inbox = messages.Inbox(MessageType);
		yield return inbox;
		if (inbox.Error != null)
		{
			yield return CoTask<IList<IGift>, GiftErrors?>.Return((GiftErrors)inbox.Error.Value);
		}
		Gifts.Clear();
		Gifts.AddRange(inbox.Result.Select(m => new Gift(m)));
		yield return CoTask<IList<IGift>, GiftErrors?>.Return(Gifts.ToList());
	}

	/// <summary>
	/// Claims the gifts still in the inbox and gives those claimed now; a gift claimed before (here
	/// or on another install) is left out.
	/// </summary>
	public ICoroutineTask<IList<IGift>, MessageErrors?> ClaimGifts(IList<IGift> allGifts)
	{
		return CoTask<IList<IGift>, MessageErrors?>.CreateAndStart(DoClaimGifts(allGifts), scheduler);
	}

	private IEnumerator<IYieldStatement> DoClaimGifts(IList<IGift> allGifts)
	{
		ICoroutineTask<List<IReceivedMessage>, MessageErrors?> inbox = messages.Inbox(MessageType);
		yield return inbox;
		if (inbox.Error != null)
		{
			yield return CoTask<IList<IGift>, MessageErrors?>.Return(inbox.Error);
		}
		var claimed = new List<IGift>();
		foreach (IGift gift in allGifts)
		{
			IReceivedMessage message = inbox.Result.Find(m => m.MessageUuid == gift.GiftId);
			ICoroutineTask<MessageErrors?> read = message == null ? null : messages.MarkAsRead(message);
			if (read != null)
			{
				yield return read;
			}
			if (read != null && read.Error == null)
			{
				claimed.Add(gift);
			}
			if (read == null || read.Error == null || read.Error == MessageErrors.ConcurrencyError)
			{
				Gifts.RemoveAll(g => g.GiftId == gift.GiftId);
			}
		}
		yield return CoTask<IList<IGift>, MessageErrors?>.Return(claimed);
	}
}
