namespace IXBERO.Cloud
{
	/// <summary>
	/// An install's line on a leaderboard: its player's name and four scores, the first ranking first.
	/// </summary>
	public class LeaderboardEntry
	{
		public string Sagid { get; protected set; }
		public string Username { get; protected set; }
		public int PrimaryScore { get; protected set; }
		public int SecondaryScore { get; protected set; }
		public int TertiaryScore { get; protected set; }
		public int QuaternaryScore { get; protected set; }
		public int Votes { get; protected set; }

		public LeaderboardEntry(string sagid, string username, int primaryScore, int secondaryScore, int tertiaryScore, int quaternaryScore, int votes)
		{
			Sagid = sagid;
			Username = username;
			PrimaryScore = primaryScore;
			SecondaryScore = secondaryScore;
			TertiaryScore = tertiaryScore;
			QuaternaryScore = quaternaryScore;
			Votes = votes;
		}
	}
}
