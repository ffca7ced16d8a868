// Stand-in for the battle server (not the real server): in memory and in the servers' file (ServerFile), it logs installs of the social platform in, keeps one empire an install plus computer-run empires (players of the social platform on its leaderboard), matches opponents, passes attacks on as defence logs, signs scores and names the minimum build.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Engine;
using IXBERO.Storage;

public class BattleServer
{
	private class Empire : IStorable
	{
		public string Id;
		public string Install;
		public Opponent Snapshot;
		/// <summary>
		/// Opponents the empire let go, by id, kept for the cooldown.
		/// </summary>
		public readonly Dictionary<string, Opponent> Removed = new Dictionary<string, Opponent>();
		public readonly List<DefenseLog> Incoming = new List<DefenseLog>();
		public readonly HashSet<string> Orders = new HashSet<string>();

		public IDictionary<string, object> ToStorage()
		{
			return new Dictionary<string, object> { { "id", Id }, { "install", Install }, { "snapshot", Snapshot }, { "removed", Removed }, { "incoming", Incoming }, { "orders", Orders.ToList() } };
		}

		public void FromStorage(IDictionary<string, object> dict)
		{
			Id = (string)dict["id"];
			Install = (string)dict["install"];
			Snapshot = (Opponent)dict["snapshot"];
			foreach (KeyValuePair<string, Opponent> removed in (Dictionary<string, Opponent>)dict["removed"])
			{
				Removed[removed.Key] = removed.Value;
			}
			Incoming.AddRange((List<DefenseLog>)dict["incoming"]);
			Orders.UnionWith((List<string>)dict["orders"]);
		}
	}

	public const int OpponentsPerSync = 6;
	public static readonly TimeSpan RemovedCooldown = TimeSpan.FromHours(72);
	private static readonly string[] Names = { "Carthage", "Gaul", "Dacia", "Parthia", "Britannia", "Germania" };

	/// <summary>
	/// The server the game talks to, as the servers' file holds it; when the file holds none, env
	/// BATTLE_SERVER_EMPIRES=n starts it with n computer-run empires (levels 1 to n).
	/// </summary>
	public static BattleServer Instance { get; private set; } = Load();

	static BattleServer()
	{
		UnityEngine.Application.quitting += () =>
		{
			Instance.Save();
			Instance = Load();
		};
	}

	/// <summary>
	/// Replaces the server with an empty one, as a fresh deployment.
	/// </summary>
	public static void Reset()
	{
		Instance = new BattleServer();
		Instance.Save();
	}

	public int MinimumBuild = 90;
	public int CurrentBuild = 97;
	private Dictionary<string, Empire> empires = new Dictionary<string, Empire>();
	private readonly Dictionary<string, KeyValuePair<string, DateTime>> tokens = new Dictionary<string, KeyValuePair<string, DateTime>>();
	private string secret = Guid.NewGuid().ToString("N");

	private void Save()
	{
		ServerFile.Save("battle", new Dictionary<string, object> { { "empires", empires }, { "secret", secret },
			{ "tokens", tokens.ToDictionary(t => t.Key, t => new List<object> { t.Value.Key, t.Value.Value }) } });
	}

	private static BattleServer Load()
	{
		Dictionary<string, object> state = ServerFile.Load("battle");
		var server = new BattleServer();
		if (state != null)
		{
			server.empires = (Dictionary<string, Empire>)state["empires"];
			server.secret = (string)state["secret"];
			foreach (KeyValuePair<string, List<object>> token in (Dictionary<string, List<object>>)state["tokens"])
			{
				server.tokens[token.Key] = new KeyValuePair<string, DateTime>((string)token.Value[0], (DateTime)token.Value[1]);
			}
			return server;
		}
		int n;
		int.TryParse(Environment.GetEnvironmentVariable("BATTLE_SERVER_EMPIRES"), out n);
		for (int i = 1; i <= n; i++)
		{
			server.AddEmpire(Names[(i - 1) % Names.Length], i, new RWArmy(RWEnums.UnitType.Archer, 2 * i, RWEnums.UnitType.Swordsman, i));
		}
		return server;
	}

	/// <summary>
	/// Adds a computer-run empire with the army at home; it strikes back at whoever attacks it. It
	/// is a player of the social platform under its id, scoring its capital and level on the game's
	/// board. Returns its id.
	/// </summary>
	public string AddEmpire(string name, int level, RWArmy army, bool cheater = false)
	{
		string id = Guid.NewGuid().ToString();
		RWArmy defense = RWArmy.Zero;
		army.ForAll((type, n) => defense += new RWArmy(type, Unit(type).DefenseValue(1) * n));
		empires[id] = new Empire { Id = id, Snapshot = new Opponent(id, name, level, new Currencies("Coins", 200 * level) + new Currencies("Wood", 100 * level),
			level, army, defense, defense, RWDefense.Zero, RWDefense.Zero, RWStatuesDefense.Zero, DateTime.UtcNow, cheater) };
		SocialPlatform.AddPlayer(id, name, RWQuanotroServices.leaderboardName, new IXBERO.Cloud.LeaderboardEntry(id, name, 1, 0, level, 0, 0), cheater);
		return id;
	}

	/// <summary>
	/// One empire attacks another: the target gets a defence log on its next battle-log sync.
	/// </summary>
	public void Attack(string attackerId, string targetId, RWArmy army)
	{
		RWArmy points = RWArmy.Zero;
		army.ForAll((type, n) => points += new RWArmy(type, Unit(type).AttackValue(1) * n));
		empires[targetId].Incoming.Add(new DefenseLog(Guid.NewGuid().ToString(), Copy(empires[attackerId].Snapshot), army, points, DateTime.UtcNow, DateTime.UtcNow));
	}

	private static RWUnitProperties Unit(RWEnums.UnitType type)
	{
		return new RWUnitProperties(type.ToString().ToLowerInvariant());
	}

	private static T Copy<T>(T value) where T : IStorable
	{
		T copy = (T)Activator.CreateInstance(value.GetType(), true);
		copy.FromStorage(value.ToStorage());
		return copy;
	}

	/// <summary>
	/// 200 with an hour's token for an install the social platform knows, 404 for one it does not,
	/// 503 while it is offline.
	/// </summary>
	public int Login(string install, string installSecret, out string token, out DateTime expires)
	{
		string platformToken;
		IXBERO.Cloud.PlayernameErrors? error = SocialPlatform.AccessToken(install, installSecret, null, out platformToken, out expires);
		token = null;
		if (error != null)
		{
			return error == IXBERO.Cloud.PlayernameErrors.NoInternet ? 503 : 404;
		}
		token = Guid.NewGuid().ToString("N");
		expires = DateTime.UtcNow.AddHours(1);
		tokens[token] = new KeyValuePair<string, DateTime>(install, expires);
		return 200;
	}

	/// <summary>
	/// 401 for a token that is unknown, expired or not the install's; 404 when the install has no
	/// empire; else 200 with the empire.
	/// </summary>
	private int Authorize(string install, string token, out Empire empire)
	{
		empire = null;
		KeyValuePair<string, DateTime> grant;
		if (token == null || !tokens.TryGetValue(token, out grant) || grant.Value <= DateTime.UtcNow || (install != null && grant.Key != install))
		{
			return 401;
		}
		empire = empires.Values.FirstOrDefault(e => e.Install == grant.Key);
		return empire == null ? 404 : 200;
	}

	/// <summary>
	/// A new empire for the token's install, replacing one it had; its id is the install's id.
	/// </summary>
	public int CreateEmpire(string token, out string id)
	{
		Empire old;
		int status = Authorize(null, token, out old);
		id = null;
		if (status == 401)
		{
			return status;
		}
		id = tokens[token].Key;
		empires[id] = new Empire { Id = id, Install = id };
		return 200;
	}

	/// <summary>
	/// Keeps the empire's state as others will fight it and answers with its signed scores: empire
	/// size plus the capital, battle points, level and population.
	/// </summary>
	public int SyncEmpire(string install, string token, Opponent self, int empireSize, int population, out RWEmpireData data)
	{
		Empire empire;
		int status = Authorize(install, token, out empire);
		data = null;
		if (status != 200)
		{
			return status;
		}
		empire.Snapshot = Copy(self);
		empire.Snapshot.UID = empire.Id;
		var scores = new RWEmpireData.ScoreRecord { PrimaryScore = empireSize + 1, SecondaryScore = (int)self.BattlePoints, TertiaryScore = self.Level,
			QuaternaryScore = population, IsCheater = self.IsCheater };
		string text = string.Join("|", empire.Id, scores.PrimaryScore, scores.SecondaryScore, scores.TertiaryScore, scores.QuaternaryScore, secret);
		scores.Signature = string.Concat(SHA256.HashData(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
		data = new RWEmpireData { EmpireId = empire.Id, SignedScores = scores };
		return 200;
	}

	/// <summary>
	/// Notes the opponents the empire let go and answers with those it still holds as let go (then
	/// forgets the ones past the cooldown) and up to OpponentsPerSync other empires, nearest in level
	/// first, leaving out the ones let go.
	/// </summary>
	public int Opponents(string install, string token, List<Opponent> removed, out Dictionary<string, Opponent> matches, out List<Opponent> stillRemoved)
	{
		Empire empire;
		int status = Authorize(install, token, out empire);
		matches = null;
		stillRemoved = null;
		if (status != 200)
		{
			return status;
		}
		foreach (Opponent op in removed)
		{
			empire.Removed[op.UID] = Copy(op);
		}
		stillRemoved = empire.Removed.Values.Select(o => Copy(o)).ToList();
		foreach (Opponent op in stillRemoved.Where(o => o.RemovedAt + RemovedCooldown <= DateTime.UtcNow))
		{
			empire.Removed.Remove(op.UID);
		}
		int level = empire.Snapshot == null ? 1 : empire.Snapshot.Level;
		matches = empires.Values.Where(e => e != empire && e.Snapshot != null && !empire.Removed.ContainsKey(e.Id))
			.OrderBy(e => Math.Abs(e.Snapshot.Level - level)).Take(OpponentsPerSync).ToDictionary(e => e.Id, e => Copy(e.Snapshot));
		return 200;
	}

	/// <summary>
	/// Takes the empire's attack orders (each once; none before its first empire sync): the attacked
	/// empire gets a defence log, and a computer-run one strikes back with its army. Answers with the
	/// order ids taken and the attacks on this empire since the last sync.
	/// </summary>
	public int SyncBattleLogs(string install, string token, List<AttackOrder> orders, out Dictionary<string, DefenseLog> logs, out List<string> taken)
	{
		Empire empire;
		int status = Authorize(install, token, out empire);
		logs = null;
		taken = null;
		if (status != 200)
		{
			return status;
		}
		foreach (AttackOrder order in orders.Where(o => empire.Snapshot != null && empire.Orders.Add(o.Uid)))
		{
			Empire target = empires.Get(order.Opponent.UID, null);
			if (target != null)
			{
				target.Incoming.Add(new DefenseLog(Guid.NewGuid().ToString(), Copy(empire.Snapshot), order.AttackArmy, order.AttackPoints, order.OrderCreatedAt, DateTime.UtcNow));
				if (target.Install == null)
				{
					Attack(target.Id, empire.Id, target.Snapshot.Army);
				}
			}
		}
		taken = empire.Snapshot == null ? new List<string>() : orders.Select(o => o.Uid).ToList();
		logs = empire.Incoming.ToDictionary(l => l.Uid, l => Copy(l));
		empire.Incoming.Clear();
		return 200;
	}

	public void Versions(out int minimumBuild, out int currentBuild)
	{
		minimumBuild = MinimumBuild;
		currentBuild = CurrentBuild;
	}
}
