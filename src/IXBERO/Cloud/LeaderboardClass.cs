using System.Collections.Generic;

namespace IXBERO.Cloud
{
	/// <summary>
	/// A view of a leaderboard: consecutive records, best first, the first holding rank FirstRank.
	/// Its file is not named Leaderboard.cs because the first commit's Leaderboard.cs holds the
	/// leaderboard interfaces.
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
