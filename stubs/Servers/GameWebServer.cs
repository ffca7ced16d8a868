// Stand-in for the game's web service (not the real server): in memory and in the servers' file (ServerFile), it keeps the server settings and issues each new install a user id and key on first contact.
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
		public Dictionary<string, string> Settings;
	}

	private const string KeyCharacters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

	/// <summary>
	/// The server the game talks to, as the servers' file holds it.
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
		}
		return server;
	}

	private void Save()
	{
		ServerFile.Save("web", new Dictionary<string, object> { { "settings", settings }, { "users", users } });
	}

	private Dictionary<string, string> settings = new Dictionary<string, string>();
	private Dictionary<string, long> users = new Dictionary<string, long>();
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
		return new Reply { UserId = id, UserKey = userKey, Settings = new Dictionary<string, string>(settings) };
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
