using System.Collections.Generic;
using IXBERO.Storage;

/// <summary>
/// A player of the battle server, as others see them: id, name, level and battle points.
/// </summary>
public class User : IStorable
{
	public string UID { get; set; }
	public string Name { get; set; }
	public int Level { get; set; }
	public long BattlePoints { get; set; }

	public User()
	{
	}

	public User(string uid, string name, int level)
	{
		UID = uid;
		Name = name;
		Level = level;
	}

	public virtual void FromStorage(IDictionary<string, object> dict)
	{
		UID = (string)dict["uid"];
		Name = (string)dict["name"];
		Level = (int)dict["level"];
		BattlePoints = (long)dict["battlepoints"];
	}

	public virtual IDictionary<string, object> ToStorage()
	{
		return new Dictionary<string, object> { { "uid", UID }, { "name", Name }, { "level", Level }, { "battlepoints", BattlePoints } };
	}
}
