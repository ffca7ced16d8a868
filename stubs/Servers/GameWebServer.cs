// Stand-in for the game's web service (not the real server): in memory, it keeps the server settings, issues each new install a user id and key on first contact and tells each user whether it is marked a cheater.
using System;
using System.Collections.Generic;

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
	/// The server the game talks to; env GAME_WEB_SERVER_SETTINGS="key=value;..." gives its initial
	/// settings and GAME_WEB_SERVER_CHEATERS="1,2" the user ids it marks as cheaters.
	/// </summary>
	public static GameWebServer Instance { get; private set; } = Seeded(Environment.GetEnvironmentVariable("GAME_WEB_SERVER_SETTINGS"), Environment.GetEnvironmentVariable("GAME_WEB_SERVER_CHEATERS"));

	/// <summary>
	/// Replaces the server with an empty one, as a fresh deployment.
	/// </summary>
	public static void Reset()
	{
		Instance = new GameWebServer();
	}

	private readonly Dictionary<string, string> settings = new Dictionary<string, string>();
	private readonly Dictionary<string, long> users = new Dictionary<string, long>();
	private readonly HashSet<long> cheaters = new HashSet<long>();
	private readonly Random random = new Random();

	private static GameWebServer Seeded(string settings, string cheaters)
	{
		var server = new GameWebServer();
		foreach (string setting in (settings ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
		{
			string[] pair = setting.Split('=', 2);
			server.SetSetting(pair[0].Trim(), pair.Length > 1 ? pair[1].Trim() : "");
		}
		foreach (string id in (cheaters ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
		{
			server.MarkCheater(long.Parse(id));
		}
		return server;
	}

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
