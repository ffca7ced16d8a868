/*
 * Holds one reported attack on this empire and saves and loads it as a storage dictionary under
 * fixed keys. ToStorage and FromStorage must use the same keys, and both times are stored as
 * ticks.
 */
using System;
using System.Collections.Generic;
using IXBERO.Storage;

/// <summary>
/// An attack another empire made on this one, as the battle server reports it; the battle manager
/// fights it out.
/// </summary>
public class DefenseLog : IStorable
{
	public string Uid { get; private set; }
	public Opponent Opponent { get; private set; }
	public RWArmy AttackArmy { get; private set; }
	public RWArmy AttackPoints { get; private set; }
	public DateTime OrderCreatedAt { get; private set; }
	public DateTime ExcutedAt { get; set; }

	/// <summary>
	/// Left empty for storage to fill through FromStorage.
	/// </summary>
	public DefenseLog()
	{
	}

	public DefenseLog(string uid, Opponent opponent, RWArmy army, RWArmy attackPoints, DateTime orderCreatedAt, DateTime excutedAt)
	{
		Uid = uid;
		Opponent = opponent;
		AttackArmy = army;
		AttackPoints = attackPoints;
		OrderCreatedAt = orderCreatedAt;
		ExcutedAt = excutedAt;
	}

	public void FromStorage(IDictionary<string, object> dict)
	{
		Uid = (string)dict["uid"];
		Opponent = (Opponent)dict["opponent"];
		AttackArmy = (RWArmy)dict["army"];
		AttackPoints = (RWArmy)dict["points"];
		// Only ticks are stored, so both times come back with Kind Utc whatever kind they had when
		// saved. A missing key throws.
		OrderCreatedAt = new DateTime((long)dict["created"], DateTimeKind.Utc);
		ExcutedAt = new DateTime((long)dict["executed"], DateTimeKind.Utc);
	}

	public IDictionary<string, object> ToStorage()
	{
		return new Dictionary<string, object> { { "uid", Uid }, { "opponent", Opponent }, { "army", AttackArmy }, { "points", AttackPoints },
			{ "created", OrderCreatedAt.Ticks }, { "executed", ExcutedAt.Ticks } };
	}
}
