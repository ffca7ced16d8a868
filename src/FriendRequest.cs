using BrareVo;
using IXBERO.Cloud;
using UnityEngine;

/// <summary>
/// An inbox row for a waiting friend request, with accept and block buttons; answering disables
/// both.
/// </summary>
public class FriendRequest : MonoBehaviour
{
	public UILabel friendName;
	public UIButton acceptButton;
	public UIButton blockButton;

	private SSPInboxPopupController controller;
	private IFriend friend;

	public void SetData(SSPInboxPopupController controller, IFriend friend)
	{
		this.controller = controller;
		this.friend = friend;
		name = friend.FriendName;
		friendName.text = friend.FriendName;
	}

	public void OnAccept()
	{
		Answer(true);
	}

	public void OnBlock()
	{
		Answer(false);
	}

	private void Answer(bool accept)
	{
		acceptButton.isEnabled = blockButton.isEnabled = false;
		controller.RespondToFriendRequest(friend, accept);
	}
}
