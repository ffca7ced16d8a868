/*
 * RefreshLists runs a task on the given scheduler. The task first refreshes the friend lists and
 * then reads the gift inbox. An error from either step is turned into an InboxErrors value, and a
 * run that succeeds returns an Inbox built from the gifts read.
 */
using System.Collections.Generic;
using IXBERO.Cloud;
using IXBERO.Scheduling;

/// <summary>
/// Refreshes the friend lists, then the gift inbox.
/// </summary>
public class SSPInboxController
{
	private readonly IScheduler scheduler;
	private readonly IFriendsController friends;
	private readonly GiftController gifts;

	public SSPInboxController(IScheduler scheduler, IFriendsController friends, GiftController gifts)
	{
		this.scheduler = scheduler;
		this.friends = friends;
		this.gifts = gifts;
	}

	public ICoroutineTask<Inbox, InboxErrors?> RefreshLists()
	{
		return CoTask<Inbox, InboxErrors?>.CreateAndStart(DoRefreshLists(), scheduler);
	}

	private IEnumerator<IYieldStatement> DoRefreshLists()
	{
		ICoroutineTask<FriendErrors?> lists = friends.RefreshLists();
		yield return lists;
		if (lists.Error != null)
		{
			// NoInternet stays NoInternet, and a lost refresh token becomes
			// PlayernamesNotLoggedIn. Any other friend error becomes GeneralError.
			yield return CoTask<Inbox, InboxErrors?>.Return(lists.Error == FriendErrors.NoInternet ? InboxErrors.NoInternet
				: lists.Error == FriendErrors.LostRefreshToken ? InboxErrors.PlayernamesNotLoggedIn : InboxErrors.GeneralError);
		}
		ICoroutineTask<IList<IGift>, GiftErrors?> inbox = gifts.Inbox();
		yield return inbox;
		if (inbox.Error != null)
		{
			// The gift errors are mapped the same way: NoInternet and PlayernamesNotLoggedIn carry
			// over, and anything else becomes GeneralError.
			yield return CoTask<Inbox, InboxErrors?>.Return(inbox.Error == GiftErrors.NoInternet ? InboxErrors.NoInternet
				: inbox.Error == GiftErrors.PlayernamesNotLoggedIn ? InboxErrors.PlayernamesNotLoggedIn : InboxErrors.GeneralError);
		}
		yield return CoTask<Inbox, InboxErrors?>.Return(new Inbox(inbox.Result));
	}
}
