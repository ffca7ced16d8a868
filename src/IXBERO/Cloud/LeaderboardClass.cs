using System.Collections.Generic;

namespace IXBERO.Cloud
{
	/// <summary>
	/// A view of a leaderboard: consecutive records, best first, the first holding rank FirstRank.
	/// The leaderboard interfaces are in Leaderboard.cs.
	/// </summary>
	public class Leaderboard
	{
		public int FirstRank { get; private set; }
		public IList<LeaderboardEntry> Records { get; private set; }

		public Leaderboard(int firstRank, IList<LeaderboardEntry> records)
		{
			FirstRank = firstRank;
			Records = records;
		}
	}
}
