// Stand-in for the social platform's per-player storage client (not the real SDK): each player's named stores, kept in the Forever storage RWQuanotroServices hands it.
using System.Collections.Generic;
using IXBERO.Cloud;
using IXBERO.Scheduling;

public class SSPStorageController : ISSPStorageController
{
	private readonly IPlayernameController playernames;
	private readonly IDictionary<string, object> store;

	public SSPStorageController(IMessageController messages, IPlayernameController playernames, IScheduler scheduler, IDictionary<string, object> store)
	{
		this.playernames = playernames;
		this.store = store;
	}

	/// <summary>
	/// The linked player's store of that name, or null while no player is linked.
	/// </summary>
	public SSPStorage Get(string key)
	{
		if (!playernames.IsLinkedToPlayerName)
		{
			return null;
		}
		string id = playernames.PlayerUuid + "." + key;
		if (!store.ContainsKey(id))
		{
			store[id] = new Dictionary<string, object>();
		}
		return new SSPStorage((IDictionary<string, object>)store[id]);
	}
}
