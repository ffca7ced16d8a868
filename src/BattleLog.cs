/*
 * Holds one battle from this player's side and stores it in a storage dictionary. The constructor
 * picks the side by comparing the attacker's UID with the empire id and starts with no loot;
 * setResult fills in the outcome. HandleNecessary books the loot against the game state, and its
 * handled flag is stored too, so a restored log is not booked again.
 */
using System;
using System.Collections.Generic;
using Engine;
using IXBERO.Core;
using IXBERO.Storage;

/// <summary>
/// A fought battle as this player sees it, attacking or defending: who fought with what, whether
/// the attacker won, the loot (taken by the attacker, lost by the defender) and the attacking army's
/// survivors. HandleNecessary books the outcome once.
/// </summary>
public class BattleLog : IStorable
{
	public string Uid { get; private set; }
	public Opponent Attacker { get; private set; }
	public Opponent Defender { get; private set; }
	public RWArmy AttackingArmy { get; private set; }
	public RWArmy AttackingArmyPoints { get; private set; }
	public RWArmy SurvivingArmy { get; private set; }
	public DateTime ExecutedAt { get; private set; }
	public DateTime OrderCreatedAt { get; private set; }
	public long DefensePoints { get; private set; }
	public long AttackPoints { get; private set; }
	public bool IsAttackAction { get; private set; }
	public bool Victory { get; private set; }
	public Currencies Loot { get; private set; }
	public bool SeenBarBattle { get; set; }
	public GridIndex PlaceAttacked { get; set; }
	/// <summary>
	/// Guards HandleNecessary; it is saved with the log.
	/// </summary>
	private bool handled;

	public BattleLog()
	{
	}

	public BattleLog(Opponent attacker, Opponent defender, RWArmy attackingArmy, RWArmy attackingArmyPoints, DateTime executedAt,
		DateTime orderCreatedAt, long defensePoints, long attackPoints, RWArmy survivingArmy)
	{
		Uid = Guid.NewGuid().ToString();
		Attacker = attacker;
		Defender = defender;
		AttackingArmy = attackingArmy;
		AttackingArmyPoints = attackingArmyPoints;
		ExecutedAt = executedAt;
		OrderCreatedAt = orderCreatedAt;
		DefensePoints = defensePoints;
		AttackPoints = attackPoints;
		SurvivingArmy = survivingArmy;
		// The side is fixed here; a restored log reads it from storage instead.
		IsAttackAction = attacker.UID == State.EmpireId;
		// Loot stays zero until setResult supplies it.
		Loot = Currencies.Zero;
	}

	/// <summary>
	/// Casts the GameState singleton to RWGameState on each access.
	/// </summary>
	private static RWGameState State
	{
		get { return SingletonMonobehaviour<GameState>.InstanceAs<RWGameState>(); }
	}

	public bool IsDefenseAction
	{
		get { return !IsAttackAction; }
	}

	public bool ViewingPlayerWon
	{
		// An attacker who won (true, true) and a defender whose attacker lost (false, false) both
		// count as winning.
		get { return IsAttackAction == Victory; }
	}

	public void setResult(bool victory, Currencies loot)
	{
		Victory = victory;
		Loot = loot;
	}

	/// <summary>
	/// The first call gives an attack's loot and counts the battle, or takes a lost defence's loot
	/// from the balance; later calls do nothing.
	/// </summary>
	public void HandleNecessary()
	{
		if (handled)
		{
			return;
		}
		// The flag is set before any booking, so a call that throws while booking still leaves the
		// log handled.
		handled = true;
		if (IsAttackAction)
		{
			State.GiveCurrencies(Loot);
			SingletonMonobehaviour<GameStats>.InstanceAs<RWGameStats>().OnBattleFought(ViewingPlayerWon, false);
		}
		else
		{
			// The defender's balance receives the negated loot whatever Victory is: loot of 50
			// gold gives -50 gold.
			State.GiveCurrencies(Currencies.Zero - Loot);
		}
	}

	/// <summary>
	/// Each cast needs the exact type ToStorage wrote; a tick count boxed as int, not long, would
	/// throw InvalidCastException.
	/// </summary>
	public void FromStorage(IDictionary<string, object> dict)
	{
		Uid = (string)dict["uid"];
		Attacker = (Opponent)dict["attacker"];
		Defender = (Opponent)dict["defender"];
		AttackingArmy = (RWArmy)dict["army"];
		AttackingArmyPoints = (RWArmy)dict["points"];
		SurvivingArmy = (RWArmy)dict["survivors"];
		ExecutedAt = new DateTime((long)dict["executed"], DateTimeKind.Utc);
		OrderCreatedAt = new DateTime((long)dict["created"], DateTimeKind.Utc);
		DefensePoints = (long)dict["defensePoints"];
		AttackPoints = (long)dict["attackPoints"];
		IsAttackAction = (bool)dict["attack"];
		Victory = (bool)dict["victory"];
		Loot = (Currencies)dict["loot"];
		SeenBarBattle = (bool)dict["seen"];
		// The attacked cell is stored as two ints, u and v, and rebuilt here.
		PlaceAttacked = new GridIndex((int)dict["placeU"], (int)dict["placeV"]);
		handled = (bool)dict["handled"];
	}

	public IDictionary<string, object> ToStorage()
	{
		return new Dictionary<string, object> { { "uid", Uid }, { "attacker", Attacker }, { "defender", Defender }, { "army", AttackingArmy },
			{ "points", AttackingArmyPoints }, { "survivors", SurvivingArmy }, { "executed", ExecutedAt.Ticks }, { "created", OrderCreatedAt.Ticks },
			{ "defensePoints", DefensePoints }, { "attackPoints", AttackPoints }, { "attack", IsAttackAction }, { "victory", Victory },
			{ "loot", Loot }, { "seen", SeenBarBattle }, { "placeU", PlaceAttacked.u }, { "placeV", PlaceAttacked.v }, { "handled", handled } };
	}
}
