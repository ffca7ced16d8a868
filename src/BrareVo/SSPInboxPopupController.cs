/*
 * Drives the inbox popup: on opening it subscribes to the RWQuanotroServices inbox and
 * friend-request events, shows the native spinner and asks the service to refresh, while the view
 * shows the default tab until results arrive. A successful refresh claims gifts and friend rewards
 * in scheduled coroutines, fills the view with invite names and news messages, updates both badges
 * and records new friends as known. Failures show a notification that closes the popup. The
 * spinner flag keeps native show and hide calls paired, and closing or destroying removes every
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BERW;
using IXBERO.Cloud;
using IXBERO.Core;
using IXBERO.Scheduling;
using LanvoRix;
using UnityEngine;
using Engine;
using Object = UnityEngine.Object;


namespace BrareVo
{
    public class SSPInboxPopupController : PopupController
    {
        [SerializeField]
        private InboxView.Tab defaultTab = InboxView.Tab.News;

        private RWQuanotroServices _quanotro;

        /// <summary>
        /// Tracks whether this controller has shown the native spinner, so repeated Show or Hide
        /// calls reach the native side only once each.
        /// </summary>
        private bool _spinnerIsVisable;

        /// <summary>
        /// Names in Friends not yet in KnownFriends. Example: Friends {B, C} with KnownFriends {C}
        /// gives [B].
        /// </summary>
        private IList<String> NewFriends
        {
            get
            {
                var newFriends = new List<string>();
                foreach (IFriend friend in _quanotro.Friends)
                {
                    if (!_quanotro.KnownFriends.ToList().Contains(friend.FriendName))
                    {
                        newFriends.Add(friend.FriendName);
                    }
                }
                return newFriends;
            }
        }

        /// <summary>
        /// Pending invite names followed by new friend names; InboxView.AddInvites later tells them
        /// apart by looking each name up in Friends. Example: Invites {A}, Friends {B, C} and
        /// KnownFriends {C} give [A, B], so the invites badge shows 2.
        /// </summary>
        private IList<String> AllInvites
        {
            get
            {
                var allInvites = new List<string>();
                foreach (IFriend invite in _quanotro.Invites)
                {
                        allInvites.Add(invite.FriendName);
                }
                allInvites.AddRange(NewFriends);
                return allInvites;
            }
        }

        protected InboxView view
        {
            get { return popupView as InboxView; }
        }

        protected override void OnPopupOpening(Popup p)
        {
            base.OnPopupOpening(p);

            _quanotro = RWQuanotroServices.Instance;
            if (_quanotro != null)
            {
                _quanotro.InboxRefreshedEvent += OnInboxRefreshed;
                _quanotro.InboxRefreshFailedEvent += OnInboxRefreshFailed;
                _quanotro.FriendRequestProcessedEvent += OnFriendRequestProcessed;
                _quanotro.FriendRequestProcessFailedEvent += OnFriendRequestProcessFailed;
            }

            ShowControllerSpinner();
            // The view is switched after the request starts, so it shows whatever data it already
            // holds until OnInboxRefreshed replaces it.
            _quanotro.RefreshInbox();
            view.SwitchToTab(defaultTab);
        }

        protected override void OnPopupClosing(Popup p)
        {
            // Unsubscribing here and again in OnDestroy is harmless, since removing a handler that
            // is not attached does nothing.
            base.OnPopupClosing(p);

            if (_quanotro != null)
            {
                _quanotro.InboxRefreshedEvent -= OnInboxRefreshed;
                _quanotro.InboxRefreshFailedEvent -= OnInboxRefreshFailed;
                _quanotro.FriendRequestProcessedEvent -= OnFriendRequestProcessed;
                _quanotro.FriendRequestProcessFailedEvent -= OnFriendRequestProcessFailed;
            }
            HideControllerSpinner();
        }

        private void OnDestroy()
        {
            if (_quanotro != null)
            {
                _quanotro.InboxRefreshedEvent -= OnInboxRefreshed;
                _quanotro.InboxRefreshFailedEvent -= OnInboxRefreshFailed;
                _quanotro.FriendRequestProcessedEvent -= OnFriendRequestProcessed;
                _quanotro.FriendRequestProcessFailedEvent -= OnFriendRequestProcessFailed;
            }
            HideControllerSpinner();
        }

        public void RespondToFriendRequest(IFriend request, bool hasAccepted)
        {
            // The spinner is hidden again in OnFriendRequestProcessed or
            // OnFriendRequestProcessFailed.
            ShowControllerSpinner();

            // Declining blocks the requester rather than only dismissing the request.
            if (hasAccepted)
            {
                RWQuanotroServices.Instance.Accept(request);
            }
            else
            {
                RWQuanotroServices.Instance.Block(request);
            }
        }

        public void OnInvitesClicked()
        {
            view.SwitchToTab(InboxView.Tab.Invites);
        }

        public void OnNewsClicked()
        {
            view.SwitchToTab(InboxView.Tab.News);
            view.SetLoaderActive(false);
        }

        public void ClearList()
        {
            // The view list is emptied directly, but the badge is recounted from AllInvites, which
            // still includes any new friends not yet marked known.
            _quanotro.RemoveAllInvites();
            view.SetData(new List<String>());
            view.Refresh();
            view.SetInvitesBadge(AllInvites.Count);
        }

        public void MarkMessageRead(INewsMessage message)
        {
            _quanotro.MarkAsRead(message);
            view.SetNewsBadge(_quanotro.UnreadNewsMessagesCount);
        }

        private void HideControllerSpinner()
        {
            if (_spinnerIsVisable)
            {
                Singleton<MultiplatformManager>.Instance.NativeBindings.HideSpinner();
                _spinnerIsVisable = false;
            }
        }

        private void ShowControllerSpinner()
        {
            if (!_spinnerIsVisable)
            {
                Singleton<MultiplatformManager>.Instance.NativeBindings.ShowSpinner();
                _spinnerIsVisable = true;
            }
        }

        private void OnFriendRequestProcessed(IFriend friend, bool accepted)
        {
            // Only the badge is updated here; the list rows stay as they are until the next
            // refresh.
            view.SetInvitesBadge(AllInvites.Count);
            HideControllerSpinner();
        }

        private void OnFriendRequestProcessFailed(FriendErrors errorcode)
        {
            // Closing the notification also closes the inbox popup.
            GenericPopup.Notification(_quanotro.LocalizeServerErrorCode(errorcode), String.Empty, () => Close()).Show();           
            
            HideControllerSpinner();
            Debug.LogWarning("Inbox call failed: " + errorcode);
        }


        private void OnInboxRefreshed(Inbox newInbox)
        {
            // Gift claiming only starts here; its popup appears once the coroutine's call
            // finishes.
            ClaimGifts(newInbox.gifts);

            // Invite data and badge must be set before MarkNewFriendsAsSeen, because afterwards
            // NewFriends is empty and new friends would drop out of both.
            view.SetData(AllInvites);
            view.SetInvitesBadge(AllInvites.Count);

            MarkNewFriendsAsSeen();
            ClaimFriendRewards();

            view.SetNewsBadge(_quanotro.UnreadNewsMessagesCount);
            view.SetData(_quanotro.NewsInbox);

            view.Refresh();
            HideControllerSpinner();
        }

        private void OnInboxRefreshFailed(InboxErrors errorcode)
        {
            GenericPopup.Notification(_quanotro.LocalizeServerErrorCode(errorcode), String.Empty, () => Close()).Show();            

            HideControllerSpinner();
            Debug.LogWarning("Inbox call failed: " + errorcode);
        }

        private void ClaimFriendRewards()
        {
            CoTask<MessageErrors?>.CreateAndStart(CoClaimFriendRewards(), ServiceLocator.Find<IScheduler>());
        }

        /// <summary>
        /// Claims rewards for every pending invite and, if any friends come back, shows one gift
        /// popup listing each of them.
        /// </summary>
        private IEnumerator<IYieldStatement> CoClaimFriendRewards()
        {
            var quanotro = RWQuanotroServices.InstanceIfAvailable;
            if (quanotro == null)
            {
                Debug.LogError("Could not find quanotro services!");
                yield break;
            }
            IList<IFriend> invites = quanotro.Invites.ToList();
            var claimFriendRewardCall = quanotro.CoClaimFriendRewards(invites);
            yield return claimFriendRewardCall;
            if (claimFriendRewardCall.Error != null)
            {
                yield return CoTask<MessageErrors?>.Return(claimFriendRewardCall.Error);
            }

            IList<IFriend> claimedFriends = claimFriendRewardCall.Result;
            if (claimedFriends.Count > 0)
            {
                var popup = SingletonMonobehaviour<PopupManager>.Instance.CreatePopup<ReceiveGiftPopupView>();

                foreach (IFriend friend in claimedFriends)
                {
                    popup.GetControllerAs<ReceiveGiftPopupController>().AddRewardingFriend(friend, false);
                }

                SingletonMonobehaviour<PopupManager>.Instance.ShowPopup(popup);
            }
        }


        private void HideLoader()
        {
            view.SetLoaderActive(false);
        }

        private void MarkNewFriendsAsSeen()
        {
            // Taken once before marking, since each MarkFriendKnown shrinks what NewFriends would
            // return.
            IList<String> newFriendNames = NewFriends;

            foreach (var friendName in newFriendNames)
            {
                _quanotro.MarkFriendKnown(friendName);
            }

            // Known names no longer in Friends are collected first and unmarked afterwards, so
            // KnownFriends is not changed while it is enumerated; such a name counts as new again
            // if the friendship returns.
            var formerFriends = new List<string>();
            foreach (var friendName in _quanotro.KnownFriends)
            {
                if (_quanotro.Friends.ToList().Find(friend => friend.FriendName == friendName) == null)
                    formerFriends.Add(friendName);
            }

            foreach (var friendName in formerFriends)
            {
                _quanotro.UnmarkFriendKnown(friendName);
            }
        }
        
        private void ClaimGifts(IList<IGift> gifts)
        {
            ServiceLocator.Find<IScheduler>().StartCoroutine(CoClaimGifts(gifts));
        }

        /// <summary>
        /// Gifts returned by the claim call go into a single gift popup; a failed call is only
        /// logged.
        /// </summary>
        private IEnumerator<IYieldStatement> CoClaimGifts(IList<IGift> gifts)
        {
            var giftsCall = _quanotro.CoClaimGifts(gifts);
            yield return giftsCall;
            if (giftsCall.Error == null)
            {
                IList<IGift> newGifts = giftsCall.Result;
                if (newGifts.Count > 0)
                {
                    var popup = SingletonMonobehaviour<PopupManager>.Instance.CreatePopup<ReceiveGiftPopupView>();

                    foreach (IGift gift in newGifts)
                    {
                        popup.GetControllerAs<ReceiveGiftPopupController>().AddGift(gift, false);
                    }

                    SingletonMonobehaviour<PopupManager>.Instance.ShowPopup(popup);
                }
                else
                {
                    Debug.Log("No gifts this time");
                }
            }
            else
            {
                Debug.LogError("Could not claim gifts: " + giftsCall.Error);
            }
        }
    }
}
