/*
 * Declares the friends contract: friend records with per-game data, and a controller whose invite,
 * accept, block and refresh calls run as coroutine tasks reporting a nullable FriendErrors, with
 * events announcing new invites and friends.
 */
using System;
using System.Collections.Generic;
using IXBERO.Scheduling;

namespace IXBERO.Cloud
{
    public interface IFriend
    {
        string AccountUuid { get; }
        string FriendName { get; }
        IGameInfo GameData(string gameUuid);
        IList<string> GameUuids { get; }
    }

    public interface IFriendsController
    {
        event Action<IList<IFriend>> NewInviteEvent;
        event Action<IList<IFriend>> NewFriendEvent;

        /// <summary>
        /// Takes a function rather than a dictionary, so the info can be produced afresh each time
        /// the implementation calls it; UpdateInfo takes one snapshot.
        /// </summary>
        void StartUpdateLoop(Func<IDictionary<string, System.Object>> getJsonInfo);
        ICoroutineTask<FriendErrors?> UpdateInfo(IDictionary<string, System.Object> jsonInfo);

        ICoroutineTask<FriendErrors?> Invite(string friendName);
        void MarkFriendKnown(string friend);
        void UnmarkFriendKnown(string friend);
        
        ICoroutineTask<FriendErrors?> Accept(IFriend friend);
        ICoroutineTask<FriendErrors?> Block(IFriend friend);
        ICoroutineTask<FriendErrors?> Unblock(string friendName);
        ICoroutineTask<FriendErrors?> RemoveInvite(IFriend friend);

        ICoroutineTask<FriendErrors?> RemoveAllInvites();

        ICoroutineTask<FriendErrors?> RefreshLists();

        IEnumerable<string> BlockedPlayernames { get; }
        IEnumerable<IFriend> Invites { get; }
        IEnumerable<string> KnownFriends { get; }
        IEnumerable<IFriend> Friends { get; }
        IEnumerable<string> Invited { get; }
    }

    public interface IGameInfo
    {
        IDictionary<string, System.Object> Data { get; }
        string Name { get; }
    }

    /// <summary>
    /// Values are explicit and skip 2, so a FriendErrors cast from 2 has no named member.
    /// </summary>
    public enum FriendErrors
    {
        NoInternet = 0,
        GeneralError = 1,
        LostRefreshToken = 3
    }

}
