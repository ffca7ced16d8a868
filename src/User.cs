using System.Collections.Generic;
using IXBERO.Storage;

/// <summary>
/// A player of the battle server, as others see them: id, name, level and battle points.
/// </summary>
public class User : IStorable
{
	private const string UIDKey = "uid";
	private const string NameKey = "name";
	private const string LevelKey = "level";
	private const string BattlePointsKey = "battlepoints";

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
		UID = (string)dict[UIDKey];
		Name = (string)dict[NameKey];
		Level = (int)dict[LevelKey];
		BattlePoints = (long)dict[BattlePointsKey];
	}

	public virtual IDictionary<string, object> ToStorage()
	{
		return new Dictionary<string, object> { { UIDKey, UID }, { NameKey, Name }, { LevelKey, Level }, { BattlePointsKey, BattlePoints } };
	}
}
