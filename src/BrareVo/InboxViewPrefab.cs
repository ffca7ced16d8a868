using System.Reflection;
using UnityEngine;

namespace BrareVo
{
	/// <summary>
	/// Builds InboxView's prefab: the tab, clear and close buttons, the grid, loader, badges and bottom
	/// lines, and the row templates, which are kept beside the prefab (as prefab assets are) so that
	/// each row is a new copy.
	/// </summary>
	public static class InboxViewPrefab
	{
		public static void BuildPrefab(GameObject root)
		{
			SSPInboxPopupController controller = PopupView.AddController<SSPInboxPopupController>(root);
			InboxView view = root.GetComponent<InboxView>();
			PopupView.AddButton(root, "invitesTab", view, "OnInvitesClicked");
			PopupView.AddButton(root, "newsTab", view, "OnNewsClicked");
			PopupView.AddButton(root, "closeButton", controller, "Close");
			Set(view, "clearButton", PopupView.AddButton(root, "clearButton", view, "OnClearClicked").gameObject);

			FriendRequest request = Template<FriendRequest>(root, "FriendRequest");
			request.acceptButton = PopupView.AddButton(request.gameObject, "acceptButton", request, "OnAccept");
			request.blockButton = PopupView.AddButton(request.gameObject, "blockButton", request, "OnBlock");
			PopupView.AddFieldChildren(request.gameObject, request);
			Set(view, "friendRequestPrefab", request.gameObject);

			FriendAccepted accepted = Template<FriendAccepted>(root, "FriendAccepted");
			PopupView.AddFieldChildren(accepted.gameObject, accepted);
			Set(view, "friendRequestAcceptedPrefab", accepted.gameObject);

			InboxMessage message = Template<InboxMessage>(root, "InboxMessage");
			message.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(message, "OnOpen"));
			PopupView.AddFieldChildren(message.gameObject, message);
			Set(view, "messagePrefab", message.gameObject);

			PopupView.AddFieldChildren(root, view);
		}

		private static T Template<T>(GameObject root, string name) where T : Component
		{
			return PopupView.AddChild<T>(root.transform.parent.gameObject, "InboxView." + name);
		}

		private static void Set(InboxView view, string field, object value)
		{
			typeof(InboxView).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(view, value);
		}
	}
}
