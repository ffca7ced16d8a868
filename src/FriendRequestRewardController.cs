using System.Collections.Generic;
using System.Linq;
using IXBERO.Cloud;
using IXBERO.Scheduling;

/// <summary>
/// Rewards the player once for each player who sent them a friend request; who has rewarded them
/// is kept in the player's social storage.
/// </summary>
public class FriendRequestRewardController
{
	private const string RewardedKey = "FriendRequestRewards";

	private readonly ISSPStorageController storage;
	private readonly IScheduler scheduler;

	public FriendRequestRewardController(ISSPStorageController storage, IScheduler scheduler, IFriendsController friends, IDictionary<string, object> localStorage)
	{
		this.storage = storage;
		this.scheduler = scheduler;
	}

	/// <summary>
	/// The senders of the requests that have not rewarded the player yet; they are marked rewarded.
	/// </summary>
	public ICoroutineTask<IList<IFriend>, MessageErrors?> ClaimFriendRewards(IList<IFriend> allFriendInvites)
	{
		return CoTask<IList<IFriend>, MessageErrors?>.CreateAndStart(DoClaimFriendRewards(allFriendInvites), scheduler);
	}

	private IEnumerator<IYieldStatement> DoClaimFriendRewards(IList<IFriend> invites)
	{
		SSPStorage rewarded = storage.Get(RewardedKey);
		if (rewarded == null)
		{
			yield return CoTask<IList<IFriend>, MessageErrors?>.Return(MessageErrors.PlayernamesNotLoggedIn);
		}
		List<IFriend> claimed = invites.Where(f => !rewarded.IsMarked(f.AccountUuid, double.MinValue)).ToList();
		claimed.ForEach(f => rewarded.Mark(f.AccountUuid));
		yield return CoTask<IList<IFriend>, MessageErrors?>.Return(claimed);
	}
}
