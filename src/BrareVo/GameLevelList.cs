using System.Collections.Generic;
using IXBERO.Cloud;
using LanvoRix.CrossSelling;

namespace BrareVo
{
	/// <summary>
	/// A friend's levels in the games they play, as those games last told the platform ("level").
	/// </summary>
	public class GameLevelList
	{
		private readonly Dictionary<string, int> levels = new Dictionary<string, int>();

		public GameLevelList(IFriend friend, CrossSellLoader loader)
		{
			foreach (string game in friend.GameUuids)
			{
				object level;
				levels[game] = friend.GameData(game).Data.TryGetValue("level", out level) ? System.Convert.ToInt32(level) : 0;
			}
		}

		/// <summary>
		/// 0 when the friend does not play the game or gave no level.
		/// </summary>
		public int LevelIn(CrossSellItem item)
		{
			return levels.Get(item.GameUuid, 0);
		}
	}
}
