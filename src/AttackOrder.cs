/*
 * Records an attack order and saves and restores it through a storage dictionary. The march is
 * kept as a start on Timing's clock plus a duration in seconds, so the time left is recomputed on
 * each read and survives a reload.
 */
using System;
using System.Collections.Generic;
using IXBERO.Storage;

/// <summary>
/// An army sent at an opponent: it marches for the army's marching time from its creation
/// (Timing.time), unless sped up, and is then resolved by the battle manager.
/// </summary>
public class AttackOrder : IStorable
{
	public string Uid { get; private set; }
	public Opponent Opponent { get; private set; }
	public RWArmy AttackArmy { get; private set; }
	public RWArmy AttackPoints { get; private set; }
	public DateTime OrderCreatedAt { get; private set; }
	public bool SpeedUpMarching { get; set; }
	/// <summary>
	/// marchStartedAt is on Timing.time's clock, unlike the wall-clock OrderCreatedAt.
	/// </summary>
	private double marchStartedAt;
	private double marchDuration;

	public AttackOrder()
	{
	}

	public AttackOrder(Opponent opponent, RWArmy army, RWArmy attackPoints)
	{
		Uid = Guid.NewGuid().ToString();
		Opponent = opponent;
		AttackArmy = army;
		AttackPoints = attackPoints;
		OrderCreatedAt = DateTime.UtcNow;
		marchStartedAt = Timing.time;
		// The march length is taken once, when the order is created.
		marchDuration = army.MarchingTime.TotalSeconds;
	}

	public TimeSpan MarchingTimeLeft
	{
		// Started at 100 with a 60 s march, at Timing.time 130 this gives 30 s; at 170 it is
		// clamped to zero, not -10.
		get { return SpeedUpMarching ? TimeSpan.Zero : TimeSpan.FromSeconds(Math.Max(0, marchStartedAt + marchDuration - Timing.time)); }
	}

	public bool ArmyHasArrived
	{
		get { return MarchingTimeLeft <= TimeSpan.Zero; }
	}

	public void FromStorage(IDictionary<string, object> dict)
	{
		Uid = (string)dict["uid"];
		Opponent = (Opponent)dict["opponent"];
		AttackArmy = (RWArmy)dict["army"];
		AttackPoints = (RWArmy)dict["points"];
		OrderCreatedAt = new DateTime((long)dict["created"], DateTimeKind.Utc);
		SpeedUpMarching = (bool)dict["speedup"];
		marchStartedAt = (double)dict["start"];
		marchDuration = (double)dict["duration"];
	}

	public IDictionary<string, object> ToStorage()
	{
		return new Dictionary<string, object> { { "uid", Uid }, { "opponent", Opponent }, { "army", AttackArmy }, { "points", AttackPoints },
			{ "created", OrderCreatedAt.Ticks }, { "speedup", SpeedUpMarching }, { "start", marchStartedAt }, { "duration", marchDuration } };
	}
}
