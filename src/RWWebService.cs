using System;
using System.Collections.Generic;
using Engine;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;

/// <summary>
/// The game's web service client. It pulls the server settings, the user's cheater mark, and on first
/// contact the user id and key the server issues, on start and on request, and keeps them in Forever
/// storage, so a restart has them even when the server cannot be reached.
/// </summary>
public class RWWebService : AbstractState<RWWebService>, IWebService
{
	private const string SettingsKey = "settings";
	private const string UserIdKey = "userId";
	private const string UserKeyKey = "userKey";
	private const string IsCheaterKey = "isCheater";

	public event Action PullRequestCompleted;

	/// <summary>
	/// Whether the last contact with the server went through.
	/// </summary>
	public bool IsAvailable { get; private set; }

	public long UserId { get { return GetValue(UserIdKey, 0L); } }
	public string UserKey { get { return GetValue<string>(UserKeyKey, null); } }
	/// <summary>
	/// Whether the server marked this user a cheater in its last reply.
	/// </summary>
	public bool IsCheater { get { return GetValue(IsCheaterKey, false); } }

	/// <summary>
	/// A copy of the settings the server gave last.
	/// </summary>
	public Dictionary<string, string> Settings
	{
		get { return new Dictionary<string, string>(GetValue(SettingsKey, new Dictionary<string, string>())); }
	}

	/// <summary>
	/// The server's setting for key, or null when it has none.
	/// </summary>
	public string GetApiProperty(string key)
	{
		return GetValue(SettingsKey, new Dictionary<string, string>()).Get(key, null);
	}

	public string TapjoyCurrencyIdentifier { get { return GetApiProperty("TapjoyCurrencyIdentifier"); } }
	public int GiftAmount { get { return IntProperty("GiftAmount", 1); } }
	public int GiftLimit { get { return IntProperty("GiftLimit", 5); } }

	private int IntProperty(string key, int defaultValue)
	{
		int value;
		return int.TryParse(GetApiProperty(key), out value) ? value : defaultValue;
	}

	protected override void Start()
	{
		base.Start();
		Pull();
	}

	public void ForcePullRequest()
	{
		Pull();
	}

	private void Pull()
	{
		GameWebServer.Reply reply = GameWebServer.Instance.Pull(UserKey);
		IsAvailable = reply != null;
		if (reply == null)
		{
			Debug.LogWarning("[WebService] server unreachable, keeping the stored settings");
			return;
		}
		SetValue(UserIdKey, reply.UserId);
		SetValue(UserKeyKey, reply.UserKey);
		SetValue(IsCheaterKey, reply.IsCheater);
		SetValue(SettingsKey, reply.Settings);
		Debug.Log(string.Format("[WebService] pulled {0} setting(s) for user {1}", reply.Settings.Count, reply.UserId));
		PullRequestCompleted?.Invoke();
	}

	protected override void OnNewGameState() { }
	protected override string GetStorageKey() { return "WebService"; }
	protected override StorageLifecycle GetLifecycle() { return StorageLifecycle.Forever; }
}
