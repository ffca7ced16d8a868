using BrareVo;
using IXBERO.Cloud;
using LanvoRix.CrossSelling;
using UnityEngine;

/// <summary>
/// One of a friend's other games: its name and the friend's level in it, "-" when they do not play it.
/// </summary>
[RequireComponent(typeof(UILabel))]
public class FriendGameIcon : MonoBehaviour
{
	public void Init(CrossSellItem item, GameLevelList levels, IFriend friend)
	{
		int level = levels.LevelIn(item);
		name = item.Name;
		GetComponent<UILabel>().text = item.Name + ": " + (level > 0 ? level.ToString() : "-");
	}
}
