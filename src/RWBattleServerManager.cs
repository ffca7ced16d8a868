using System;
using System.Collections.Generic;
using System.Linq;
using IXBERO.Core;

/// <summary>
/// The battle server's client. Each call is answered through an event: 401 as
/// InvalidAccessTokenEvent, 404 (no empire for the install) as EmpireNotFoundEvent, other
/// failures are logged.
/// </summary>
public class RWBattleServerManager : SingletonMonobehaviour<RWBattleServerManager>
{
	/// <summary>
	/// Logs installs in.
	/// </summary>
	public class OAuthController
	{
		public event Action<AccessToken, string, string> InstallLoginEvent;
		public event Action<int, string, string> InstallLoginFailedEvent;

		/// <summary>
		/// Answers with the token (no refresh token) or the failure's status code.
		/// </summary>
		public void LoginInstall(string installUuid, string installSecret, string scope)
		{
			const string grantType = "install";
			string token;
			DateTime expires;
			int status = BattleServer.Instance.Login(installUuid, installSecret, out token, out expires);
			if (status == 200)
			{
				if (InstallLoginEvent != null) InstallLoginEvent(new AccessToken(token, expires), null, grantType);
			}
			else if (InstallLoginFailedEvent != null)
			{
				InstallLoginFailedEvent(status, status == 404 ? "install not found" : "server unavailable", grantType);
			}
		}
	}

	public readonly OAuthController oAuthController = new OAuthController();

	public event Action<Dictionary<string, Opponent>, List<Opponent>> OpponentsDoneEvent;
	public event Action<string> NewEmpireDoneEvent;
	public event Action<RWEmpireData> SyncEmpireDoneEvent;
	public event Action<Dictionary<string, DefenseLog>, List<AttackOrder>> SyncBattleLogsDoneEvent;
	public event Action EmpireNotFoundEvent;
	public event Action InvalidAccessTokenEvent;
	public event Action<int, int> VersionsEvent;

	private static string TokenOf(AccessToken token)
	{
		return token == null ? null : token.Token;
	}

	private bool Succeeded(int status, string call)
	{
		if (status == 401 && InvalidAccessTokenEvent != null) InvalidAccessTokenEvent();
		else if (status == 404 && EmpireNotFoundEvent != null) EmpireNotFoundEvent();
		else if (status != 200) UnityEngine.Debug.LogWarning("Battle server " + call + " failed: " + status);
		return status == 200;
	}

	/// <summary>
	/// Posts the empire as others will fight it, with its size and population.
	/// </summary>
	public void SyncEmpire(string installUuid, AccessToken token)
	{
		RWEmpireData data;
		int status = BattleServer.Instance.SyncEmpire(installUuid, TokenOf(token), Opponent.Self(), InterfaceManager.Instance.worldmapController.EmpireSize,
			SingletonMonobehaviour<Engine.GameState>.InstanceAs<RWGameState>().Housing, out data);
		if (Succeeded(status, "SyncEmpire") && SyncEmpireDoneEvent != null) SyncEmpireDoneEvent(data);
	}

	public void GetVersions()
	{
		int minimum, current;
		BattleServer.Instance.Versions(out minimum, out current);
		if (VersionsEvent != null) VersionsEvent(minimum, current);
	}

	/// <summary>
	/// Sends the attack orders; answers with the incoming attacks and the orders the server took.
	/// </summary>
	public void SyncBattleLogs(string installUuid, AccessToken token, List<AttackOrder> orders)
	{
		Dictionary<string, DefenseLog> logs;
		List<string> taken;
		int status = BattleServer.Instance.SyncBattleLogs(installUuid, TokenOf(token), orders, out logs, out taken);
		if (Succeeded(status, "SyncBattleLogs") && SyncBattleLogsDoneEvent != null) SyncBattleLogsDoneEvent(logs, orders.Where(o => taken.Contains(o.Uid)).ToList());
	}

	/// <summary>
	/// Tells the opponents let go; answers with new opponents and the let-go ones the server holds.
	/// </summary>
	public void SyncOpponents(string installUuid, AccessToken token, List<Opponent> removed)
	{
		Dictionary<string, Opponent> matches;
		List<Opponent> stillRemoved;
		int status = BattleServer.Instance.Opponents(installUuid, TokenOf(token), removed, out matches, out stillRemoved);
		if (Succeeded(status, "SyncOpponents") && OpponentsDoneEvent != null) OpponentsDoneEvent(matches, stillRemoved);
	}

	public void CreateEmpire(AccessToken token)
	{
		string id;
		int status = BattleServer.Instance.CreateEmpire(TokenOf(token), out id);
		if (Succeeded(status, "CreateEmpire") && NewEmpireDoneEvent != null) NewEmpireDoneEvent(id);
	}
}
