// Stand-in for the servers' own disks (not a real server's storage): the in-memory servers keep their state in one file, servers.sav, in the persistent data folder beside the game's saves (a fresh data folder is a fresh server), in the game's storage format. Each server takes its state from the file at first use, writes it when the game quits and then takes it back from the file, as after a restart.
using System.Collections.Generic;
using System.IO;
using IXBERO.Storage;
using UnityEngine;

public static class ServerFile
{
	private static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "servers.sav"); }
	}

	/// <summary>
	/// The server's state in the file; null when the file holds none.
	/// </summary>
	public static Dictionary<string, object> Load(string server)
	{
		return (Dictionary<string, object>)Servers().Get(server, null);
	}

	/// <summary>
	/// Writes the server's state into the file; null forgets it.
	/// </summary>
	public static void Save(string server, Dictionary<string, object> state)
	{
		Dictionary<string, object> servers = Servers();
		servers[server] = state;
		using (var writer = new BinaryWriter(File.Create(FilePath)))
		{
			Storage.Write(writer, servers);
		}
	}

	private static Dictionary<string, object> Servers()
	{
		if (!File.Exists(FilePath))
		{
			return new Dictionary<string, object>();
		}
		using (var reader = new BinaryReader(File.OpenRead(FilePath)))
		{
			return (Dictionary<string, object>)Storage.Read(reader);
		}
	}
}
