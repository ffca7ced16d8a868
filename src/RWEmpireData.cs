using IXBERO.Cloud;

/// <summary>
/// The battle server's answer to an empire sync: the empire's id and its leaderboard scores, signed
/// by the server (empire size, battle points, level, population).
/// </summary>
public class RWEmpireData
{
	/// <summary>
	/// A score record for the leaderboards; the client fills in who posts it.
	/// </summary>
	public class ScoreRecord : IScoreRecord
	{
		public string Username { get; set; }
		public string Sauid { get; set; }
		public string Sagid { get; set; }
		public bool IsCheater { get; set; }
		public string GameUuid { get; set; }
		public string CountryCode { get; set; }
		public string Signature { get; set; }
		public string Data { get; set; }
		public int PrimaryScore { get; set; }
		public int SecondaryScore { get; set; }
		public int TertiaryScore { get; set; }
		public int QuaternaryScore { get; set; }
		public int RankPage { get; set; }
		public int CountryRankPage { get; set; }
		public int Rank { get; set; }
		public int CountryRank { get; set; }
	}

	public string EmpireId { get; set; }
	public ScoreRecord SignedScores { get; set; }

	public bool IsValid
	{
		get { return !string.IsNullOrEmpty(EmpireId) && SignedScores != null && !string.IsNullOrEmpty(SignedScores.Signature); }
	}
}
