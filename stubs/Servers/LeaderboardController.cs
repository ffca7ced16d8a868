// Stand-in for the social platform's leaderboard client (not the real SDK): posts the install's scores and fetches the top and local views of the global and country boards, with install access tokens; in namespace IXBERO.Storage, which RWQuanotroServices imports and QuanoTroMenuController does not, so each binds to its own LeaderboardController.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using IXBERO.Cloud;
using IXBERO.Scheduling;

namespace IXBERO.Storage
{
	public class LeaderboardController : ILeaderboardController
	{
		/// <summary>
		/// A local view shows this many entries above and below the install's.
		/// </summary>
		private const int LocalPadding = 5;
		private const int VotesPerDay = 5;

		private readonly IScheduler scheduler;
		private readonly IPlayernameController playernames;
		private readonly string board;
		private readonly string country;
		private readonly int topSize;
		private Leaderboard globalTop = new Leaderboard(1, new List<LeaderboardEntry>());
		private Leaderboard globalLocal = new Leaderboard(1, new List<LeaderboardEntry>());
		private Leaderboard countryTop = new Leaderboard(1, new List<LeaderboardEntry>());
		private Leaderboard countryLocal = new Leaderboard(1, new List<LeaderboardEntry>());
		private int votesLeft;
		private DateTime votesResetAt = DateTime.MinValue;

		public event Action LoginLostEvent;

		public LeaderboardController(IScheduler scheduler, IPlayernameController playernames, string board, string country, int topSize, int refreshSeconds, string gameId, int buildNumber)
		{
			this.scheduler = scheduler;
			this.playernames = playernames;
			this.board = board;
			this.country = country;
			this.topSize = topSize;
		}

		public Leaderboard GetGlobalTop() { return globalTop; }
		public Leaderboard GetGlobalLocal() { return globalLocal; }
		public Leaderboard GetCountryTop() { return countryTop; }
		public Leaderboard GetCountryLocal() { return countryLocal; }

		/// <summary>
		/// The install's rank as of the last update, 0 when it is not on the board.
		/// </summary>
		public int GlobalRank { get { return RankIn(globalLocal); } }
		public int CountryRank { get { return RankIn(countryLocal); } }
		public bool InGlobalTop { get { return GlobalRank > 0 && GlobalRank <= topSize; } }
		public bool InCountryTop { get { return CountryRank > 0 && CountryRank <= topSize; } }

		public int VotesLeft { get { RenewVotes(); return votesLeft; } }
		public DateTime VotesResetAt { get { RenewVotes(); return votesResetAt; } }

		private void RenewVotes()
		{
			if (DateTime.UtcNow >= votesResetAt)
			{
				votesLeft = VotesPerDay;
				votesResetAt = DateTime.UtcNow.AddDays(1);
			}
		}

		public bool IsLoggedIn { get { return playernames.IsPlayerLoggedIn; } }

		public void LogOut()
		{
			playernames.LogOutPlayer();
		}

		public ICoroutineTask<LeaderboardErrors?> Login(string username, string password, string installUuid)
		{
			ICoroutineTask<PlayernameErrors?> link = playernames.LinkToPlayerName(username, password);
			return SocialPlatform.Answer<LeaderboardErrors?>(scheduler, () =>
				link.Error == null ? (LeaderboardErrors?)null
				: link.Error == PlayernameErrors.PlayernameNotFound ? LeaderboardErrors.PlayernameNotFound
				: link.Error == PlayernameErrors.IncorrectPassword ? LeaderboardErrors.IncorrectPassword
				: link.Error == PlayernameErrors.NoInternet ? LeaderboardErrors.NoInternet : LeaderboardErrors.GeneralError);
		}

		/// <summary>
		/// The hex SHA-256 of the record's fields and the secret.
		/// </summary>
		public string SignRecord(IScoreRecord record, string leaderboardSecret)
		{
			string text = string.Join("|", record.Username, record.Sagid, record.CountryCode, record.PrimaryScore, record.SecondaryScore,
				record.TertiaryScore, record.QuaternaryScore, leaderboardSecret);
			return string.Concat(SHA256.HashData(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
		}

		/// <summary>
		/// One of the day's votes for another install's entry; refused when none are left.
		/// </summary>
		public ICoroutineTask<LeaderboardErrors?> Vote(string installUuid, bool upVote)
		{
			return SocialPlatform.Answer<LeaderboardErrors?>(scheduler, () =>
			{
				if (VotesLeft == 0)
				{
					return LeaderboardErrors.GeneralError;
				}
				LeaderboardErrors? error = WithToken(token => SocialPlatform.Vote(token, board, installUuid, upVote));
				if (error == null)
				{
					votesLeft--;
				}
				return error;
			});
		}

		/// <summary>
		/// Posts the record as the install's entry, then updates the views.
		/// </summary>
		public IYieldStatement UpdateScore(IScoreRecord record)
		{
			var entry = new LeaderboardEntry(record.Sagid, record.Username, record.PrimaryScore, record.SecondaryScore, record.TertiaryScore, record.QuaternaryScore, 0);
			string entryCountry = string.IsNullOrEmpty(record.CountryCode) ? country : record.CountryCode;
			return SocialPlatform.Answer<LeaderboardErrors?>(scheduler, () =>
				WithToken(token => SocialPlatform.PostScore(token, board, entry, entryCountry, record.IsCheater) ?? Fetch(token)));
		}

		public IYieldStatement UpdateLeaderboards()
		{
			return SocialPlatform.Answer<LeaderboardErrors?>(scheduler, () => WithToken(Fetch));
		}

		private LeaderboardErrors? Fetch(string token)
		{
			List<LeaderboardEntry> global, local;
			LeaderboardErrors? error = SocialPlatform.Ranking(token, board, country, out local);
			error = SocialPlatform.Ranking(token, board, null, out global) ?? error;
			if (error == null)
			{
				globalTop = new Leaderboard(1, global.Take(topSize).ToList());
				globalLocal = Around(global);
				countryTop = new Leaderboard(1, local.Take(topSize).ToList());
				countryLocal = Around(local);
			}
			return error;
		}

		private Leaderboard Around(List<LeaderboardEntry> ranking)
		{
			int index = ranking.FindIndex(e => e.Sagid == playernames.InstallUuid);
			if (index < 0)
			{
				return new Leaderboard(1, new List<LeaderboardEntry>());
			}
			int first = Math.Max(0, index - LocalPadding);
			return new Leaderboard(first + 1, ranking.Skip(first).Take(index + LocalPadding + 1 - first).ToList());
		}

		private int RankIn(Leaderboard local)
		{
			int index = local.Records.ToList().FindIndex(e => e.Sagid == playernames.InstallUuid);
			return index < 0 ? 0 : local.FirstRank + index;
		}

		private LeaderboardErrors? WithToken(Func<string, LeaderboardErrors?> call)
		{
			return SocialPlatform.WithToken(playernames.RequestInstallAccessToken("leaderboards"),
				LeaderboardErrors.NoInternet, LeaderboardErrors.GeneralError, LeaderboardErrors.GeneralError, call);
		}
	}
}
