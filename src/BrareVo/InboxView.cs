/*
 * Renders the inbox popup's list and tab chrome, driven by SSPInboxPopupController. The controller
 * pushes data through the two SetData overloads and then calls Refresh, which clears the grid and
 * rebuilds it for the selected tab: invite rows from the stored friend names, or news rows from
 * the stored messages. SwitchToTab toggles the bottom-line and clear-button objects for the tab,
 * records it and refreshes. Button handlers forward to the controller, and the badge setters show
 * a count or hide the badge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BERW;
using Engine;
using IXBERO.Cloud;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;


namespace BrareVo
{
    public class InboxView : PopupView
    {
        /// <summary>
        /// None builds no rows in Refresh; SwitchToTab does not accept it and logs an error, though
        /// it still stores the tab and refreshes.
        /// </summary>
        public enum Tab
        {
            None,
            News,
            Gifts,
            Invites
        };

        [SerializeField]
        private GameObject friendRequestPrefab;

        [SerializeField]
        private GameObject friendRequestAcceptedPrefab;

        [SerializeField]
        private GameObject messagePrefab;

        [SerializeField]
        private UIGrid requestsGrid;

        [SerializeField]
        private GameObject loader;

        [SerializeField] private GameObject newsBadgeParent;
        [SerializeField] private UILabel newsBadgeLabel;

        [SerializeField] private GameObject invitesBadgeParent;
        [SerializeField] private UILabel invitesBadgeLabel;

        [SerializeField] private GameObject friendsBottomLine;
        [SerializeField] private GameObject localBottomLine;
        [SerializeField] private GameObject globalBottomLineLeft;
        [SerializeField] private GameObject globalBottomLineRight;
        [SerializeField] private GameObject clearButton;

        /// <summary>
        /// Set by SwitchToTab and read by Refresh; it starts as None, so a Refresh before any
        /// SwitchToTab leaves the grid empty.
        /// </summary>
        private Tab _selectedTab;
        /// <summary>
        /// Names of friends and pending invites shown on the Invites tab; SetData replaces the list
        /// reference rather than copying it.
        /// </summary>
        private IList<String> _newFriends = new List<String>();
        private IList<INewsMessage> _messages = new List<INewsMessage>();

        public SSPInboxPopupController controller
        {
            get { return popupController as SSPInboxPopupController; }
        }

        public void SwitchToTab(Tab tab)
        {
            switch (tab)
            {
                case Tab.News:
                    friendsBottomLine.SetActive(false);
                    globalBottomLineLeft.SetActive(true);
                    globalBottomLineRight.SetActive(false);
                    localBottomLine.SetActive(true);
                    clearButton.SetActive(false);

                    break;
                case Tab.Gifts:
                    friendsBottomLine.SetActive(true);
                    globalBottomLineLeft.SetActive(false);
                    globalBottomLineRight.SetActive(false);
                    localBottomLine.SetActive(true);
                    clearButton.SetActive(false);

                    break;
                case Tab.Invites:
                    friendsBottomLine.SetActive(true);
                    globalBottomLineLeft.SetActive(false);
                    globalBottomLineRight.SetActive(true);
                    localBottomLine.SetActive(false);
                    clearButton.SetActive(true);

                    break;
                default:
                    Debug.LogError("Trying to switch to unsupported tab: " + tab);
                    break;
            }
            // Set after the switch even when the tab was rejected, so Refresh always runs for the
            // value passed in.
            _selectedTab = tab;
            Refresh();
        }

        public void OnInvitesClicked()
        {
            controller.OnInvitesClicked();
        }

        public void OnNewsClicked()
        {
            controller.OnNewsClicked();
        }

        public void OnClearClicked()
        {
            controller.ClearList();
        }

        /// <summary>
        /// Only stores the list reference; nothing is shown until Refresh runs.
        /// </summary>
        public void SetData(IList<String> friends)
        {
            _newFriends = friends;
        }

        public void SetData(IList<INewsMessage> messages)
        {
            _messages = messages;
        }


        public void Refresh()
        {
            // Destroy is deferred to the end of the frame, so this loop only marks the children,
            // and DetachChildren removes them from the grid at once so Reposition does not lay
            // them out.
            for(var i = 0; i < requestsGrid.transform.childCount; i++)
            {
                Destroy(requestsGrid.transform.GetChild(i).gameObject);
            }
            requestsGrid.transform.DetachChildren();

            switch (_selectedTab)
            {
                case Tab.Invites:
                    AddInvites();
                    break;
                case Tab.News:
                    AddNews();
                    break;
                case Tab.None:
                    break;
                default:
                    Debug.LogError(string.Format("Invalid or unsupported tab selected ({0}).", _selectedTab));
                    break;
            }

            requestsGrid.Reposition();
            requestsGrid.enabled = true;
        }

        public void SetLoaderActive(bool active)
        {
            if (loader != null)
            {
                loader.SetActive(active);
            }
        }

        /// <summary>
        /// A count of zero or less hides the badge; a positive count shows it formatted with "N0".
        /// </summary>
        public void SetInvitesBadge(int count)
        {
            if (count > 0)
            {
                invitesBadgeParent.SetActive(true);
                invitesBadgeLabel.text = Formatter.Instance.Display(count, "N0");
            }
            else
            {
                invitesBadgeParent.SetActive(false);
            }
        }

        /// <summary>
        /// Same rule as SetInvitesBadge, applied to the news badge.
        /// </summary>
        public void SetNewsBadge(int count)
        {
            if (count > 0)
            {
                newsBadgeParent.SetActive(true);
                newsBadgeLabel.text = Formatter.Instance.Display(count, "N0");
            }
            else
            {
                newsBadgeParent.SetActive(false);
            }
        }

        /// <summary>
        /// A name found in Friends becomes an accepted row; otherwise it is looked up in Invites
        /// and becomes a pending request row that is handed the controller; a name in neither list
        /// is logged and skipped. Example: names [A, B], with B in Friends and A in Invites, give a
        /// request row for A and then an accepted row for B.
        /// </summary>
        private void AddInvites()
        {
            foreach (var friendName in _newFriends)
            {
                // Friends is checked first, so a name present in both lists is shown as accepted.
                var friend = SingletonMonobehaviour<RWQuanotroServices>.Instance.Friends.ToList().Find(f => f.FriendName == friendName);
                bool accepted = friend != null;
                if (friend == null)
                {
                    friend = SingletonMonobehaviour<RWQuanotroServices>.Instance.Invites.ToList().Find(f => f.FriendName == friendName);
                }
                
                if (friend == null)
                {
                    Debug.LogError("Unable to find new friend " + friendName);
                    continue;
                }

                if (accepted)
                {
                    GameObject request = NGUITools.AddChild(requestsGrid.gameObject, friendRequestAcceptedPrefab);
                    request.GetComponent<FriendAccepted>().SetData(friend);
                }
                else
                {
                    GameObject request = NGUITools.AddChild(requestsGrid.gameObject, friendRequestPrefab);
                    request.GetComponent<FriendRequest>().SetData(controller, friend);
                }
            }
        }

        private void AddNews()
        {
            // Each row receives its position in _messages, counting from 0, together with the
            // click callback.
            var i = 0;
            foreach (var message in _messages)
            {
                var messageLine = NGUITools.AddChild(requestsGrid.gameObject, messagePrefab);
                messageLine.GetComponent<InboxMessage>().Initialize(i++, message, OnMessageClicked);    
            }
        }

        /// <summary>
        /// Marks the message read through the controller, which also updates the news badge, before
        /// opening the message popup.
        /// </summary>
        private void OnMessageClicked(INewsMessage message)
        {
            controller.MarkMessageRead(message);
            InboxMessagePopup.Display(message.Header, message.Message);
        }

    }
}
