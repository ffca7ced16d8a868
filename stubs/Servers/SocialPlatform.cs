// Stand-in for the social platform's servers (not the real service): one platform shared by every install in the process, in memory and in the servers' file (ServerFile), with installs and their tokens, player names, friends, messages, leaderboards and the cross-sell catalogue; its clients answer at once.
using System;
using System.Collections.Generic;
using System.Linq;
using IXBERO.Cloud;
using IXBERO.Scheduling;
using LanvoRix.CrossSelling;

public static class SocialPlatform
{
	public class Account
	{
		public string Uuid;
		public string Name;
		public string Password;
		/// <summary>
		/// The players whose friend requests wait for this one's answer, oldest first.
		/// </summary>
		public readonly List<Account> Invites = new List<Account>();
		public readonly List<Account> Friends = new List<Account>();
		public readonly List<Account> Blocked = new List<Account>();
		/// <summary>
		/// What the player's games last told about them, by game id.
		/// </summary>
		public readonly Dictionary<string, IDictionary<string, object>> Games = new Dictionary<string, IDictionary<string, object>>();
	}

	/// <summary>
	/// A player as another player's lists show them: a copy taken when the lists were fetched.
	/// </summary>
	private class Friend : IFriend
	{
		public string AccountUuid { get; private set; }
		public string FriendName { get; private set; }
		public IList<string> GameUuids { get; private set; }
		private readonly Dictionary<string, IDictionary<string, object>> games;

		public Friend(Account account)
		{
			AccountUuid = account.Uuid;
			FriendName = account.Name;
			games = account.Games.ToDictionary(g => g.Key, g => (IDictionary<string, object>)new Dictionary<string, object>(g.Value));
			GameUuids = games.Keys.ToList();
		}

		public IGameInfo GameData(string gameUuid)
		{
			CrossSellItem game = Games.Find(g => g.GameUuid == gameUuid);
			return games.ContainsKey(gameUuid) ? new GameInfo { Name = game == null ? gameUuid : game.Name, Data = games[gameUuid] } : null;
		}
	}

	private class GameInfo : IGameInfo
	{
		public IDictionary<string, object> Data { get; set; }
		public string Name { get; set; }
	}

	/// <summary>
	/// A message as the platform keeps it; inboxes get copies, so a copy's Version tells whether the
	/// message changed since.
	/// </summary>
	private class Post : IReceivedMessage
	{
		public string MessageUuid { get; set; }
		public string FromInstallUuid { get; set; }
		public string FromAccountUuid { get; set; }
		public int Version { get; set; }
		public IDictionary<string, object> Data { get; set; }
		public string MessageType { get; set; }
		public DateTime CreatedAt { get; set; }
		public Account To;
		public bool Read;

		public Post Copy()
		{
			Post copy = (Post)MemberwiseClone();
			copy.Data = new Dictionary<string, object>(Data);
			return copy;
		}
	}

	private class Grant
	{
		public string Install;
		public Account Player;
		public DateTime Expires;
	}

	private class Score
	{
		public LeaderboardEntry Entry;
		public string Country;
	}

	public delegate TError Call<TResult, TError>(out TResult result);

	/// <summary>
	/// While false no call reaches the platform: the clients answer NoInternet.
	/// </summary>
	public static bool Online;
	/// <summary>
	/// The games of the cross-sell catalogue.
	/// </summary>
	public static List<CrossSellItem> Games { get; private set; }
	private static Dictionary<string, string> installs;
	private static List<Account> accounts;
	private static Dictionary<string, Grant> grants;
	private static List<Post> posts;
	private static Dictionary<string, List<Score>> boards;

	static SocialPlatform()
	{
		Clear();
		Load();
		UnityEngine.Application.quitting += () =>
		{
			Save();
			Load();
		};
		// The battle server runs beside the platform from its start, so its computer-run empires
		// are players here before any install asks for a leaderboard.
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(BattleServer).TypeHandle);
	}

	/// <summary>
	/// Empties the platform, as a fresh deployment, and brings it online.
	/// </summary>
	public static void Reset()
	{
		Clear();
		Save();
	}

	private static void Clear()
	{
		Online = true;
		installs = new Dictionary<string, string>();
		accounts = new List<Account>();
		grants = new Dictionary<string, Grant>();
		posts = new List<Post>();
		boards = new Dictionary<string, List<Score>>();
		Games = new List<CrossSellItem>
		{
			new CrossSellItem("YOUR_QUANOTRO_GAME_ID", "This game", GameInterface.ApplicationId),
			new CrossSellItem("other-game-a", "Other game A", "other.game.a"),
			new CrossSellItem("other-game-b", "Other game B", "other.game.b")
		};
	}

	/// <summary>
	/// Writes the platform into the servers' file: accounts, grants, messages and scores as rows of
	/// values, players by uuid.
	/// </summary>
	private static void Save()
	{
		ServerFile.Save("social", new Dictionary<string, object>
		{
			{ "installs", installs },
			{ "accounts", accounts.Select(a => new List<object> { a.Uuid, a.Name, a.Password, Uuids(a.Invites), Uuids(a.Friends), Uuids(a.Blocked), a.Games }).ToList() },
			{ "grants", grants.ToDictionary(g => g.Key, g => new List<object> { g.Value.Install, g.Value.Player == null ? null : g.Value.Player.Uuid, g.Value.Expires }) },
			{ "posts", posts.Select(p => new List<object> { p.MessageUuid, p.FromInstallUuid, p.FromAccountUuid, p.Version, p.Data, p.MessageType, p.CreatedAt, p.To.Uuid, p.Read }).ToList() },
			{ "boards", boards.ToDictionary(b => b.Key, b => b.Value.Select(s => new List<object> { s.Country, s.Entry.Sagid, s.Entry.Username, s.Entry.PrimaryScore,
				s.Entry.SecondaryScore, s.Entry.TertiaryScore, s.Entry.QuaternaryScore, s.Entry.Votes }).ToList()) }
		});
	}

	/// <summary>
	/// Takes the platform back from the servers' file, when it holds one.
	/// </summary>
	private static void Load()
	{
		Dictionary<string, object> state = ServerFile.Load("social");
		if (state == null)
		{
			return;
		}
		installs = (Dictionary<string, string>)state["installs"];
		var rows = (List<List<object>>)state["accounts"];
		accounts = rows.Select(r => new Account { Uuid = (string)r[0], Name = (string)r[1], Password = (string)r[2] }).ToList();
		for (int i = 0; i < rows.Count; i++)
		{
			accounts[i].Invites.AddRange(((List<string>)rows[i][3]).Select(ByUuid));
			accounts[i].Friends.AddRange(((List<string>)rows[i][4]).Select(ByUuid));
			accounts[i].Blocked.AddRange(((List<string>)rows[i][5]).Select(ByUuid));
			foreach (KeyValuePair<string, IDictionary<string, object>> game in (Dictionary<string, IDictionary<string, object>>)rows[i][6])
			{
				accounts[i].Games[game.Key] = game.Value;
			}
		}
		grants = ((Dictionary<string, List<object>>)state["grants"]).ToDictionary(g => g.Key, g => new Grant { Install = (string)g.Value[0], Player = ByUuid((string)g.Value[1]), Expires = (DateTime)g.Value[2] });
		posts = ((List<List<object>>)state["posts"]).Select(p => new Post { MessageUuid = (string)p[0], FromInstallUuid = (string)p[1], FromAccountUuid = (string)p[2], Version = (int)p[3],
			Data = (IDictionary<string, object>)p[4], MessageType = (string)p[5], CreatedAt = (DateTime)p[6], To = ByUuid((string)p[7]), Read = (bool)p[8] }).ToList();
		boards = ((Dictionary<string, List<List<object>>>)state["boards"]).ToDictionary(b => b.Key, b => b.Value.Select(s => new Score { Country = (string)s[0],
			Entry = new LeaderboardEntry((string)s[1], (string)s[2], (int)s[3], (int)s[4], (int)s[5], (int)s[6], (int)s[7]) }).ToList());
	}

	private static List<string> Uuids(List<Account> players)
	{
		return players.Select(a => a.Uuid).ToList();
	}

	private static Account ByUuid(string uuid)
	{
		return accounts.Find(a => a.Uuid == uuid);
	}

	/// <summary>
	/// 3 to 16 letters, digits, spaces, '_', '-' or '.', not starting or ending with a space.
	/// </summary>
	public static bool IsValidName(string name)
	{
		return name != null && name.Length >= 3 && name.Length <= 16 && name.Trim() == name
			&& name.All(c => char.IsLetterOrDigit(c) || " _-.".IndexOf(c) >= 0);
	}

	/// <summary>
	/// 6 to 32 characters, no white space or control characters.
	/// </summary>
	public static bool IsValidPassword(string password)
	{
		return password != null && password.Length >= 6 && password.Length <= 32 && !password.Any(c => char.IsWhiteSpace(c) || char.IsControl(c));
	}

	public static Account FindAccount(string name)
	{
		return accounts.Find(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
	}

	/// <summary>
	/// A task that answers at once with call's error (none when null).
	/// </summary>
	public static ICoroutineTask<TError> Answer<TError>(IScheduler scheduler, Func<TError> call)
	{
		return CoTask<TError>.CreateAndStart(Once(() => CoTask<TError>.Return(call())), scheduler);
	}

	/// <summary>
	/// A task that answers at once with call's result, or its error when that is not null.
	/// </summary>
	public static ICoroutineTask<TResult, TError> Answer<TResult, TError>(IScheduler scheduler, Call<TResult, TError> call)
	{
		return CoTask<TResult, TError>.CreateAndStart(Once(() =>
		{
			TResult result;
			TError error = call(out result);
			return error == null ? CoTask<TResult, TError>.Return(result) : CoTask<TResult, TError>.Return(error);
		}), scheduler);
	}

	/// <summary>
	/// Runs call with the token, or answers the token's error: offline, lost or other.
	/// </summary>
	public static TError? WithToken<TError>(ICoroutineTask<IAccessToken, PlayernameErrors?> token, TError offline, TError lost, TError other, Func<string, TError?> call) where TError : struct
	{
		return token.Error == null ? call(token.Result.Token)
			: token.Error == PlayernameErrors.NoInternet ? offline : token.Error == PlayernameErrors.LostValidRefreshToken ? lost : other;
	}

	private static IEnumerator<IYieldStatement> Once(Func<IYieldStatement> answer)
	{
		yield return answer();
	}

	public static PlayernameErrors? RegisterInstall(out string uuid, out string secret)
	{
		uuid = secret = null;
		if (!Online)
		{
			return PlayernameErrors.NoInternet;
		}
		uuid = Guid.NewGuid().ToString();
		installs[uuid] = secret = Guid.NewGuid().ToString("N");
		return null;
	}

	/// <summary>
	/// A player another service runs (a battle server's computer-run empire): an install and an
	/// account under its id, and its entry on the board (of no country) unless it cheats.
	/// </summary>
	public static void AddPlayer(string id, string name, string board, LeaderboardEntry entry, bool cheater)
	{
		installs[id] = Guid.NewGuid().ToString("N");
		accounts.Add(new Account { Uuid = id, Name = name });
		if (!cheater)
		{
			Board(board).Add(new Score { Entry = entry });
		}
	}

	/// <summary>
	/// Creates a player name (create) or checks one's password, and gives the install a refresh token
	/// for that player.
	/// </summary>
	public static PlayernameErrors? SignIn(string install, string secret, string name, string password, bool create, out Account player, out string refreshToken)
	{
		player = null;
		refreshToken = null;
		if (!Online)
		{
			return PlayernameErrors.NoInternet;
		}
		if (installs.Get(install, null) != secret || !IsValidName(name) || !IsValidPassword(password))
		{
			return PlayernameErrors.GeneralError;
		}
		player = FindAccount(name);
		if (create)
		{
			if (player != null)
			{
				return PlayernameErrors.DuplicatePlayername;
			}
			player = new Account { Uuid = Guid.NewGuid().ToString(), Name = name, Password = password };
			accounts.Add(player);
			Deliver(null, null, player, "news", new Dictionary<string, object> { { "header", "Welcome, " + name }, { "message", "Invite your friends and send them gifts." } });
		}
		else if (player == null)
		{
			return PlayernameErrors.PlayernameNotFound;
		}
		else if (player.Password != password)
		{
			return PlayernameErrors.IncorrectPassword;
		}
		refreshToken = Issue(install, player, DateTime.MaxValue);
		return null;
	}

	/// <summary>
	/// An access token for an hour: for the install, or with a refresh token the install holds, for
	/// its player.
	/// </summary>
	public static PlayernameErrors? AccessToken(string install, string secret, string refreshToken, out string token, out DateTime expires)
	{
		token = null;
		expires = DateTime.UtcNow.AddHours(1);
		Grant refresh = null;
		if (!Online)
		{
			return PlayernameErrors.NoInternet;
		}
		if (refreshToken != null && (!grants.TryGetValue(refreshToken, out refresh) || refresh.Install != install))
		{
			return PlayernameErrors.LostValidRefreshToken;
		}
		if (installs.Get(install, null) != secret)
		{
			return PlayernameErrors.GeneralError;
		}
		token = Issue(install, refresh == null ? null : refresh.Player, expires);
		return null;
	}

	public static void Revoke(string token)
	{
		grants.Remove(token);
	}

	private static string Issue(string install, Account player, DateTime expires)
	{
		string token = Guid.NewGuid().ToString("N");
		grants[token] = new Grant { Install = install, Player = player, Expires = expires };
		return token;
	}

	private static Grant Check(string token)
	{
		Grant grant;
		return grants.TryGetValue(token, out grant) && grant.Expires > DateTime.UtcNow ? grant : null;
	}

	#region Friends

	/// <summary>
	/// Inviting a player who invited this one makes them friends; an invite to a player who blocked
	/// this one is dropped unseen; inviting a friend again does nothing.
	/// </summary>
	public static FriendErrors? Invite(string token, string name)
	{
		return AsPlayer(token, me =>
		{
			Account other = FindAccount(name);
			if (other == null || other == me)
			{
				return false;
			}
			if (me.Invites.Remove(other))
			{
				MakeFriends(me, other);
			}
			else if (!me.Friends.Contains(other) && !other.Blocked.Contains(me) && !other.Invites.Contains(me))
			{
				other.Invites.Add(me);
			}
			return true;
		});
	}

	/// <summary>
	/// Accepts (makes friends) or blocks a waiting friend request.
	/// </summary>
	public static FriendErrors? Answer(string token, string accountUuid, bool accept)
	{
		return AsPlayer(token, me =>
		{
			Account other = me.Invites.Find(a => a.Uuid == accountUuid);
			if (other == null)
			{
				return false;
			}
			me.Invites.Remove(other);
			if (accept)
			{
				MakeFriends(me, other);
			}
			else
			{
				me.Blocked.Add(other);
			}
			return true;
		});
	}

	public static FriendErrors? Unblock(string token, string name)
	{
		return AsPlayer(token, me => me.Blocked.RemoveAll(a => a.Name == name) > 0);
	}

	/// <summary>
	/// Declines a waiting friend request, or all of them when accountUuid is null.
	/// </summary>
	public static FriendErrors? RemoveInvites(string token, string accountUuid)
	{
		return AsPlayer(token, me => me.Invites.RemoveAll(a => accountUuid == null || a.Uuid == accountUuid) > 0 || accountUuid == null);
	}

	public static FriendErrors? UpdateInfo(string token, string gameId, IDictionary<string, object> info)
	{
		return AsPlayer(token, me =>
		{
			me.Games[gameId] = new Dictionary<string, object>(info);
			return true;
		});
	}

	/// <summary>
	/// The player's waiting requests, friends, the names they invited who did not answer yet, and
	/// the names they blocked.
	/// </summary>
	public static FriendErrors? Lists(string token, out List<IFriend> invites, out List<IFriend> friends, out List<string> invited, out List<string> blocked)
	{
		Account player = null;
		FriendErrors? error = AsPlayer(token, me => (player = me) != null);
		invites = error != null ? null : player.Invites.Select(a => (IFriend)new Friend(a)).ToList();
		friends = error != null ? null : player.Friends.Select(a => (IFriend)new Friend(a)).ToList();
		invited = error != null ? null : accounts.Where(a => a.Invites.Contains(player)).Select(a => a.Name).ToList();
		blocked = error != null ? null : player.Blocked.Select(a => a.Name).ToList();
		return error;
	}

	private static void MakeFriends(Account a, Account b)
	{
		b.Invites.Remove(a);
		a.Friends.Add(b);
		b.Friends.Add(a);
	}

	private static FriendErrors? AsPlayer(string token, Func<Account, bool> call)
	{
		Grant grant = Check(token);
		if (!Online)
		{
			return FriendErrors.NoInternet;
		}
		if (grant == null || grant.Player == null)
		{
			return FriendErrors.LostRefreshToken;
		}
		return call(grant.Player) ? (FriendErrors?)null : FriendErrors.GeneralError;
	}

	#endregion

	#region Messages

	/// <summary>
	/// Sends a message of the install's player to another player.
	/// </summary>
	public static MessageErrors? Send(string token, Message message)
	{
		return AsReader(token, (me, install) =>
		{
			Account to = accounts.Find(a => a.Uuid == message.ToAccountUuid);
			if (to == null)
			{
				return MessageErrors.GeneralError;
			}
			Deliver(install, me, to, message.MessageType, message.Data);
			return null;
		});
	}

	/// <summary>
	/// The player's unread messages (of one type, unless type is null), oldest first.
	/// </summary>
	public static MessageErrors? Inbox(string token, string type, out List<IReceivedMessage> messages)
	{
		List<IReceivedMessage> found = null;
		MessageErrors? error = AsReader(token, (me, install) =>
		{
			found = posts.Where(p => p.To == me && !p.Read && (type == null || p.MessageType == type)).Select(p => (IReceivedMessage)p.Copy()).ToList();
			return null;
		});
		messages = found;
		return error;
	}

	/// <summary>
	/// Changes the player's message (marks it read, or merges data into it); a copy older than the
	/// message is refused with ConcurrencyError.
	/// </summary>
	public static MessageErrors? Update(string token, IReceivedMessage message, IDictionary<string, object> data, bool read)
	{
		return AsReader(token, (me, install) =>
		{
			Post post = posts.Find(p => p.MessageUuid == message.MessageUuid && p.To == me);
			if (post == null)
			{
				return MessageErrors.GeneralError;
			}
			if (post.Version != message.Version)
			{
				return MessageErrors.ConcurrencyError;
			}
			post.Read |= read;
			foreach (KeyValuePair<string, object> pair in data ?? new Dictionary<string, object>())
			{
				post.Data[pair.Key] = pair.Value;
			}
			post.Version++;
			return null;
		});
	}

	public static MessageErrors? Get(string token, IReceivedMessage message, out IReceivedMessage current)
	{
		Post found = null;
		MessageErrors? error = AsReader(token, (me, install) =>
		{
			found = posts.Find(p => p.MessageUuid == message.MessageUuid && p.To == me);
			return found == null ? MessageErrors.GeneralError : (MessageErrors?)null;
		});
		current = found == null ? null : found.Copy();
		return error;
	}

	private static void Deliver(string install, Account from, Account to, string type, IDictionary<string, object> data)
	{
		posts.Add(new Post
		{
			MessageUuid = Guid.NewGuid().ToString(), FromInstallUuid = install, FromAccountUuid = from == null ? null : from.Uuid,
			To = to, MessageType = type, Data = new Dictionary<string, object>(data), CreatedAt = DateTime.UtcNow
		});
	}

	private static MessageErrors? AsReader(string token, Func<Account, string, MessageErrors?> call)
	{
		Grant grant = Check(token);
		if (!Online)
		{
			return MessageErrors.NoInternet;
		}
		if (grant == null || grant.Player == null)
		{
			return MessageErrors.PlayernamesNotLoggedIn;
		}
		return call(grant.Player, grant.Install);
	}

	#endregion

	#region Leaderboards

	/// <summary>
	/// Sets the install's entry on the board (an install token's); cheaters are taken off it.
	/// </summary>
	public static LeaderboardErrors? PostScore(string token, string board, LeaderboardEntry entry, string country, bool cheater)
	{
		return AsInstall(token, () =>
		{
			List<Score> scores = Board(board);
			Score old = scores.Find(s => s.Entry.Sagid == entry.Sagid);
			scores.Remove(old);
			if (!cheater)
			{
				int votes = old == null ? 0 : old.Entry.Votes;
				scores.Add(new Score { Country = country, Entry = new LeaderboardEntry(entry.Sagid, entry.Username, entry.PrimaryScore, entry.SecondaryScore, entry.TertiaryScore, entry.QuaternaryScore, votes) });
			}
			return true;
		});
	}

	/// <summary>
	/// The board's entries (of one country, unless country is null), best first.
	/// </summary>
	public static LeaderboardErrors? Ranking(string token, string board, string country, out List<LeaderboardEntry> entries)
	{
		List<LeaderboardEntry> found = null;
		LeaderboardErrors? error = AsInstall(token, () =>
		{
			found = Board(board).Where(s => country == null || s.Country == country).Select(s => s.Entry)
				.OrderByDescending(e => e.PrimaryScore).ThenByDescending(e => e.SecondaryScore).ThenByDescending(e => e.TertiaryScore)
				.ThenByDescending(e => e.QuaternaryScore).ThenBy(e => e.Username, StringComparer.OrdinalIgnoreCase).ToList();
			return true;
		});
		entries = found;
		return error;
	}

	/// <summary>
	/// Adds a vote, up or down, to another install's entry.
	/// </summary>
	public static LeaderboardErrors? Vote(string token, string board, string sagid, bool up)
	{
		return AsInstall(token, () =>
		{
			Score score = Board(board).Find(s => s.Entry.Sagid == sagid);
			if (score == null || sagid == grants[token].Install)
			{
				return false;
			}
			LeaderboardEntry e = score.Entry;
			score.Entry = new LeaderboardEntry(e.Sagid, e.Username, e.PrimaryScore, e.SecondaryScore, e.TertiaryScore, e.QuaternaryScore, e.Votes + (up ? 1 : -1));
			return true;
		});
	}

	private static List<Score> Board(string board)
	{
		List<Score> scores;
		if (!boards.TryGetValue(board, out scores))
		{
			boards[board] = scores = new List<Score>();
		}
		return scores;
	}

	private static LeaderboardErrors? AsInstall(string token, Func<bool> call)
	{
		if (!Online)
		{
			return LeaderboardErrors.NoInternet;
		}
		return Check(token) != null && call() ? (LeaderboardErrors?)null : LeaderboardErrors.GeneralError;
	}

	#endregion
}
