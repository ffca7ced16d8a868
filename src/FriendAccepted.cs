using IXBERO.Cloud;
using UnityEngine;

/// <summary>
/// An inbox row for a player who became a friend since the inbox was last shown.
/// </summary>
public class FriendAccepted : MonoBehaviour
{
	public UILabel friendName;

	public void SetData(IFriend friend)
	{
		name = friend.FriendName;
		friendName.text = friend.FriendName;
	}
}
