// Stand-in for the game's web service (not the real server): in memory and in the servers' file (ServerFile), it keeps the server settings, issues each new install a user id and key on first contact and tells each user whether it is marked a cheater.
using System;
using System.Collections.Generic;
using System.Linq;

public class GameWebServer
{
	/// <summary>
	/// The answer to a pull: the caller's identity and the settings.
	/// </summary>
	public class Reply
	{
		public long UserId;
		public string UserKey;
		public bool IsCheater;
		public Dictionary<string, string> Settings;
	}

	private const string KeyCharacters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

	/// <summary>
	/// The server the game talks to, as the servers' file holds it; when the file holds none, env
	/// GAME_WEB_SERVER_SETTINGS="key=value;..." gives its initial settings and
	/// GAME_WEB_SERVER_CHEATERS="1,2" the user ids it marks as cheaters.
	/// </summary>
	public static GameWebServer Instance { get; private set; } = Load();

	static GameWebServer()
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
		Instance = new GameWebServer();
		Instance.Save();
	}

	private static GameWebServer Load()
	{
		var server = new GameWebServer();
		Dictionary<string, object> state = ServerFile.Load("web");
		if (state != null)
		{
			server.settings = (Dictionary<string, string>)state["settings"];
			server.users = (Dictionary<string, long>)state["users"];
			server.cheaters.UnionWith((List<long>)state["cheaters"]);
			return server;
		}
		foreach (string setting in (Environment.GetEnvironmentVariable("GAME_WEB_SERVER_SETTINGS") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
		{
			string[] pair = setting.Split('=', 2);
			server.SetSetting(pair[0].Trim(), pair.Length > 1 ? pair[1].Trim() : "");
		}
		foreach (string id in (Environment.GetEnvironmentVariable("GAME_WEB_SERVER_CHEATERS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
		{
			server.MarkCheater(long.Parse(id));
		}
		return server;
	}

	private void Save()
	{
		ServerFile.Save("web", new Dictionary<string, object> { { "settings", settings }, { "users", users }, { "cheaters", cheaters.ToList() } });
	}

	private Dictionary<string, string> settings = new Dictionary<string, string>();
	private Dictionary<string, long> users = new Dictionary<string, long>();
	private readonly HashSet<long> cheaters = new HashSet<long>();
	private readonly Random random = new Random();

	/// <summary>
	/// While false the server cannot be reached and pulls get no reply.
	/// </summary>
	public bool Online = true;

	/// <summary>
	/// Sets a setting; null removes it.
	/// </summary>
	public void SetSetting(string key, string value)
	{
		if (value == null)
		{
			settings.Remove(key);
		}
		else
		{
			settings[key] = value;
		}
	}

	/// <summary>
	/// Marks the user a cheater in every reply from now on.
	/// </summary>
	public void MarkCheater(long userId)
	{
		cheaters.Add(userId);
	}

	/// <summary>
	/// A caller without a key the server knows is a new install and is issued a new id and key.
	/// Null while offline.
	/// </summary>
	public Reply Pull(string userKey)
	{
		if (!Online)
		{
			return null;
		}
		long id;
		if (userKey == null || !users.TryGetValue(userKey, out id))
		{
			userKey = NewKey();
			users[userKey] = id = users.Count + 1;
		}
		return new Reply { UserId = id, UserKey = userKey, IsCheater = cheaters.Contains(id), Settings = new Dictionary<string, string>(settings) };
	}

	private string NewKey()
	{
		string key;
		do
		{
			var characters = new char[8];
			for (int i = 0; i < characters.Length; i++)
			{
				characters[i] = KeyCharacters[random.Next(KeyCharacters.Length)];
			}
			key = new string(characters);
		}
		while (users.ContainsKey(key));
		return key;
	}
}
