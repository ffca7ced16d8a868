using System.Collections.Generic;
using System.Linq;
using BERW;
using IXBERO.Cloud;
using IXBERO.Core;
using RWEnums;
using UnityEngine;

namespace BrareVo
{
	/// <summary>
	/// The leaderboard popup: the global or country top (with the stored overrides' scores), or the
	/// player and their friends ranked among themselves (those not on the board last), each friend's
	/// row showing their other games.
	/// In namespace BrareVo so that QuanoTroMenuController binds to it, not to the cloud one.
	/// </summary>
	public class LeaderboardController : PopupController
	{
		/// <summary>
		/// The tab shown on opening; None means the global rankings.
		/// </summary>
		public LeaderboardTab InitialTabOverride;

		private LeaderboardView view { get { return (LeaderboardView)popupView; } }

		protected override void OnPopupOpening(Popup p)
		{
			Show(InitialTabOverride == LeaderboardTab.None ? LeaderboardTab.GlobalRankings : InitialTabOverride);
		}

		public void ShowFriends()
		{
			Show(LeaderboardTab.FriendRankings);
		}

		public void ShowGlobal()
		{
			Show(LeaderboardTab.GlobalRankings);
		}

		public void ShowCountry()
		{
			Show(LeaderboardTab.CountryRankings);
		}

		private void Show(LeaderboardTab tab)
		{
			RWQuanotroServices quanotro = SingletonMonobehaviour<RWQuanotroServices>.Instance;
			for (int i = 0; i < view.grid.transform.childCount; i++)
			{
				Destroy(view.grid.transform.GetChild(i).gameObject);
			}
			view.grid.transform.DetachChildren();

			Leaderboard board = tab == LeaderboardTab.CountryRankings ? quanotro.GetCountryTop() : quanotro.GetGlobalTop();
			List<LeaderboardEntry> overrides = LeaderboardOverride.GetLeaderboardOverrides(false);
			List<LeaderboardEntry> entries = board.Records.Select(e => overrides.FirstOrDefault(o => o.Sagid == e.Sagid) ?? e).OrderByDescending(e => e.PrimaryScore).ToList();
			int firstRank = board.FirstRank;
			List<string> unranked = new List<string>();
			if (tab == LeaderboardTab.FriendRankings)
			{
				List<string> names = quanotro.Friends.Select(f => f.FriendName).Concat(new[] { quanotro.PlayerName }).ToList();
				entries = entries.Concat(quanotro.GetGlobalLocal().Records).GroupBy(e => e.Sagid).Select(g => g.First())
					.Where(e => names.Contains(e.Username)).OrderByDescending(e => e.PrimaryScore).ToList();
				unranked = names.Where(name => !entries.Any(e => e.Username == name)).ToList();
				firstRank = 1;
			}
			for (int i = 0; i < entries.Count; i++)
			{
				AddRow(entries[i].Username, string.Format("{0}. {1} {2}", firstRank + i, entries[i].Username, entries[i].PrimaryScore), tab);
			}
			unranked.ForEach(name => AddRow(name, "-. " + name, tab));
			view.grid.Reposition();
		}

		/// <summary>
		/// A row; a friend's row on the friends tab also shows their other games.
		/// </summary>
		private void AddRow(string name, string text, LeaderboardTab tab)
		{
			GameObject row = NGUITools.AddChild(view.grid.gameObject, view.rowTemplate);
			row.name = name;
			row.GetComponent<UILabel>().text = text;
			IFriend friend = SingletonMonobehaviour<RWQuanotroServices>.Instance.Friends.FirstOrDefault(f => f.FriendName == name);
			if (tab == LeaderboardTab.FriendRankings && friend != null)
			{
				row.GetComponent<OtherGamesComparator>().Initialise(friend);
			}
		}
	}
}
