// Stand-in for the social platform's player-name client (not the real SDK): registers the install, creates and links player names and hands out access tokens; the install's uuid, secret, player and refresh token are kept in Forever storage.
using System;
using System.Collections.Generic;
using IXBERO.Cloud;
using IXBERO.Scheduling;
using IXBERO.Storage;

public class PlayernameController : IPlayernameController
{
	private const string StorageKey = "PlayernameController";

	private class IssuedToken : IAccessToken
	{
		public string Scope { get; set; }
		public DateTime Expires { get; set; }
		public string Token { get; set; }
		public bool HasExpired { get { return DateTime.UtcNow >= Expires; } }
	}

	private readonly IScheduler scheduler;
	private readonly Dictionary<string, object> store = Storage.Get(StorageLifecycle.Forever).GetDictionary(StorageKey);

	public event Action LogoutEvent;

	public PlayernameController(IScheduler scheduler, string gameId, int buildNumber)
	{
		this.scheduler = scheduler;
	}

	public string PlayerName { get { return this["playerName"]; } }
	public string PlayerUuid { get { return this["playerUuid"]; } }
	public string InstallUuid { get { return this["installUuid"]; } }
	public string InstallSecret { get { return this["installSecret"]; } }
	public bool IsLinkedToPlayerName { get { return PlayerUuid != string.Empty; } }
	public bool IsPlayerLoggedIn { get { return this["refreshToken"] != string.Empty; } }
	public bool IsInstallRegistered { get { return InstallUuid != string.Empty; } }

	private string this[string key]
	{
		get { return (string)store.Get(key, string.Empty); }
		set { store[key] = value; }
	}

	public bool IsValidPlayername(string playername)
	{
		return SocialPlatform.IsValidName(playername);
	}

	public bool IsValidPassword(string password)
	{
		return SocialPlatform.IsValidPassword(password);
	}

	/// <summary>
	/// Gives the install a new identity; a player linked before is logged out.
	/// </summary>
	public ICoroutineTask<PlayernameErrors?> RegisterInstall()
	{
		return SocialPlatform.Answer<PlayernameErrors?>(scheduler, () =>
		{
			string uuid, secret;
			PlayernameErrors? error = SocialPlatform.RegisterInstall(out uuid, out secret);
			if (error == null)
			{
				LogOutPlayer();
				this["installUuid"] = uuid;
				this["installSecret"] = secret;
			}
			return error;
		});
	}

	public ICoroutineTask<PlayernameErrors?> CreatePlayerName(string playername, string password)
	{
		return SignIn(playername, password, true);
	}

	public ICoroutineTask<PlayernameErrors?> LinkToPlayerName(string playername, string password)
	{
		return SignIn(playername, password, false);
	}

	private ICoroutineTask<PlayernameErrors?> SignIn(string playername, string password, bool create)
	{
		return SocialPlatform.Answer<PlayernameErrors?>(scheduler, () =>
		{
			SocialPlatform.Account player;
			string refreshToken;
			PlayernameErrors? error = SocialPlatform.SignIn(InstallUuid, InstallSecret, playername, password, create, out player, out refreshToken);
			if (error == null)
			{
				SocialPlatform.Revoke(this["refreshToken"]);
				this["playerName"] = player.Name;
				this["playerUuid"] = player.Uuid;
				this["refreshToken"] = refreshToken;
			}
			return error;
		});
	}

	public ICoroutineTask<IAccessToken, PlayernameErrors?> RequestPlayerAccessToken(string resourceName)
	{
		return RequestToken(resourceName, true);
	}

	public ICoroutineTask<IAccessToken, PlayernameErrors?> RequestInstallAccessToken(string resourceName)
	{
		return RequestToken(resourceName, false);
	}

	/// <summary>
	/// A refresh token the platform no longer takes ends the player session (the name stays linked).
	/// </summary>
	private ICoroutineTask<IAccessToken, PlayernameErrors?> RequestToken(string scope, bool forPlayer)
	{
		return SocialPlatform.Answer<IAccessToken, PlayernameErrors?>(scheduler, (out IAccessToken token) =>
		{
			token = null;
			if (forPlayer && !IsPlayerLoggedIn)
			{
				return PlayernameErrors.LostValidRefreshToken;
			}
			string value;
			DateTime expires;
			PlayernameErrors? error = SocialPlatform.AccessToken(InstallUuid, InstallSecret, forPlayer ? this["refreshToken"] : null, out value, out expires);
			if (error == PlayernameErrors.LostValidRefreshToken)
			{
				EndSession();
			}
			if (error == null)
			{
				token = new IssuedToken { Scope = scope, Token = value, Expires = expires };
			}
			return error;
		});
	}

	/// <summary>
	/// Forgets the install and its player.
	/// </summary>
	public void ClearInstall()
	{
		LogOutPlayer();
		store.Clear();
	}

	/// <summary>
	/// Ends the player session and unlinks the name; the name is kept to fill in the next login.
	/// </summary>
	public void LogOutPlayer()
	{
		this["playerUuid"] = string.Empty;
		EndSession();
	}

	private void EndSession()
	{
		bool wasLoggedIn = IsPlayerLoggedIn;
		SocialPlatform.Revoke(this["refreshToken"]);
		this["refreshToken"] = string.Empty;
		if (wasLoggedIn && LogoutEvent != null)
		{
			LogoutEvent();
		}
	}
}
