/*
 * Persists a leaderboard entry. ToStorage writes the id, the name and the four scores under fixed
 * keys, and FromStorage reads the same keys back. Votes are never stored or read, so they stay 0.
 */
using System.Collections.Generic;
using IXBERO.Storage;

namespace LanvoRix.QuanoTro
{
	/// <summary>
	/// A leaderboard entry kept in storage (the leaderboard overrides); it has no votes.
	/// </summary>
	public class LeaderboardEntry : IXBERO.Cloud.LeaderboardEntry, IStorable
	{
		/// <summary>
		/// This gives an empty entry that FromStorage can fill.
		/// </summary>
		private LeaderboardEntry() : base(null, null, 0, 0, 0, 0, 0)
		{
		}

		public LeaderboardEntry(string sagid, string username, int primaryScore, int secondaryScore, int tertiaryScore, int quaternaryScore)
			: base(sagid, username, primaryScore, secondaryScore, tertiaryScore, quaternaryScore, 0)
		{
		}

		public void FromStorage(IDictionary<string, object> dict)
		{
			Sagid = (string)dict["sagid"];
			Username = (string)dict["username"];
			// Each score must be stored as a boxed int: another numeric type throws
			// InvalidCastException, and a missing key throws KeyNotFoundException.
			PrimaryScore = (int)dict["primary"];
			SecondaryScore = (int)dict["secondary"];
			TertiaryScore = (int)dict["tertiary"];
			QuaternaryScore = (int)dict["quaternary"];
		}

		public IDictionary<string, object> ToStorage()
		{
			return new Dictionary<string, object>
			{
				{ "sagid", Sagid }, { "username", Username }, { "primary", PrimaryScore },
				{ "secondary", SecondaryScore }, { "tertiary", TertiaryScore }, { "quaternary", QuaternaryScore }
			};
		}
	}
}
