// Stand-in for the social platform's friends client (not the real SDK): each call takes a player access token and brings the install's copy of the lists up to date; the friends already seen (known) are kept per player in the Forever storage RWQuanotroServices hands it.
using System;
using System.Collections.Generic;
using System.Linq;
using IXBERO.Cloud;
using IXBERO.Scheduling;

public class FriendsController : IFriendsController
{
	private const double UpdateLoopSeconds = 1800;

	private readonly IPlayernameController playernames;
	private readonly IScheduler scheduler;
	private readonly IDictionary<string, object> store;
	private readonly string gameId;
	private List<IFriend> invites = new List<IFriend>();
	private List<IFriend> friends = new List<IFriend>();
	private List<string> invited = new List<string>();
	private List<string> blocked = new List<string>();

	public event Action<IList<IFriend>> NewInviteEvent;
	public event Action<IList<IFriend>> NewFriendEvent;

	public FriendsController(IPlayernameController playernames, IScheduler scheduler, IDictionary<string, object> store, string gameId, int buildNumber)
	{
		this.playernames = playernames;
		this.scheduler = scheduler;
		this.store = store;
		this.gameId = gameId;
	}

	public IEnumerable<IFriend> Invites { get { return invites; } }
	public IEnumerable<IFriend> Friends { get { return friends; } }
	public IEnumerable<string> Invited { get { return invited; } }
	public IEnumerable<string> BlockedPlayernames { get { return blocked; } }

	/// <summary>
	/// The names of the player's friends marked known, kept across runs.
	/// </summary>
	public IEnumerable<string> KnownFriends { get { return Known; } }

	private List<string> Known
	{
		get
		{
			string key = "known." + playernames.PlayerUuid;
			if (!store.ContainsKey(key))
			{
				store[key] = new List<string>();
			}
			return (List<string>)store[key];
		}
	}

	public void MarkFriendKnown(string friend)
	{
		if (!Known.Contains(friend))
		{
			Known.Add(friend);
		}
	}

	public void UnmarkFriendKnown(string friend)
	{
		Known.Remove(friend);
	}

	public void StartUpdateLoop(Func<IDictionary<string, object>> getJsonInfo)
	{
		Scheduler.Instance.StartRoutine(UpdateLoop(getJsonInfo));
	}

	private System.Collections.IEnumerator UpdateLoop(Func<IDictionary<string, object>> getJsonInfo)
	{
		while (true)
		{
			UpdateInfo(getJsonInfo());
			yield return Timing.time + UpdateLoopSeconds;
		}
	}

	public ICoroutineTask<FriendErrors?> UpdateInfo(IDictionary<string, object> jsonInfo)
	{
		return Call(token => SocialPlatform.UpdateInfo(token, gameId, jsonInfo));
	}

	public ICoroutineTask<FriendErrors?> Invite(string friendName)
	{
		return Call(token => SocialPlatform.Invite(token, friendName));
	}

	public ICoroutineTask<FriendErrors?> Accept(IFriend friend)
	{
		return Call(token => SocialPlatform.Answer(token, friend.AccountUuid, true));
	}

	public ICoroutineTask<FriendErrors?> Block(IFriend friend)
	{
		return Call(token => SocialPlatform.Answer(token, friend.AccountUuid, false));
	}

	public ICoroutineTask<FriendErrors?> Unblock(string friendName)
	{
		return Call(token => SocialPlatform.Unblock(token, friendName));
	}

	public ICoroutineTask<FriendErrors?> RemoveInvite(IFriend friend)
	{
		return Call(token => SocialPlatform.RemoveInvites(token, friend.AccountUuid));
	}

	public ICoroutineTask<FriendErrors?> RemoveAllInvites()
	{
		return Call(token => SocialPlatform.RemoveInvites(token, null));
	}

	public ICoroutineTask<FriendErrors?> RefreshLists()
	{
		return Call(token => null);
	}

	/// <summary>
	/// Runs call with a player access token, then fetches the lists.
	/// </summary>
	private ICoroutineTask<FriendErrors?> Call(Func<string, FriendErrors?> call)
	{
		return SocialPlatform.Answer<FriendErrors?>(scheduler, () => SocialPlatform.WithToken(playernames.RequestPlayerAccessToken("friends"),
			FriendErrors.NoInternet, FriendErrors.LostRefreshToken, FriendErrors.GeneralError, token => call(token) ?? Fetch(token)));
	}

	private FriendErrors? Fetch(string token)
	{
		List<IFriend> newInvites, newFriends;
		List<string> newInvited, newBlocked;
		FriendErrors? error = SocialPlatform.Lists(token, out newInvites, out newFriends, out newInvited, out newBlocked);
		if (error != null)
		{
			return error;
		}
		invited = newInvited;
		blocked = newBlocked;
		Announce(NewInviteEvent, newInvites, invites);
		Announce(NewFriendEvent, newFriends, friends);
		invites = newInvites;
		friends = newFriends;
		return null;
	}

	private static void Announce(Action<IList<IFriend>> handler, List<IFriend> now, List<IFriend> before)
	{
		List<IFriend> added = now.Where(f => !before.Any(b => b.AccountUuid == f.AccountUuid)).ToList();
		if (added.Count > 0 && handler != null)
		{
			handler(added);
		}
	}
}
