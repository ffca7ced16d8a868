// Stand-in for the game's web service (not the real server): in memory, it keeps the server settings and issues each new install a user id and key on first contact.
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

	private class User
	{
		public long Id;
		public bool IsCheater;
	}

	private const string KeyCharacters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

	/// <summary>
	/// The server the game talks to.
	/// </summary>
	public static GameWebServer Instance { get; private set; } = new GameWebServer();

	/// <summary>
	/// Replaces the server with an empty one, as a fresh deployment.
	/// </summary>
	public static void Reset()
	{
		Instance = new GameWebServer();
	}

	private readonly Dictionary<string, string> settings = new Dictionary<string, string>();
	private readonly Dictionary<string, User> users = new Dictionary<string, User>();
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

	public void SetCheater(long userId, bool isCheater)
	{
		users.Values.First(u => u.Id == userId).IsCheater = isCheater;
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
		User user;
		if (userKey == null || !users.TryGetValue(userKey, out user))
		{
			userKey = NewKey();
			user = new User { Id = users.Count + 1 };
			users[userKey] = user;
		}
		return new Reply { UserId = user.Id, UserKey = userKey, IsCheater = user.IsCheater, Settings = new Dictionary<string, string>(settings) };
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
