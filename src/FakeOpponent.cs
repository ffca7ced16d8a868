using System;
using System.Linq;
using Engine;

/// <summary>
/// The tutorial's practice opponent: three archers, a little loot, never synced with the server.
/// </summary>
public class FakeOpponent : Opponent
{
	public const string fake_UID = "fake-opponent";

	public FakeOpponent() : base(fake_UID, "Barbarians", 1, new Currencies("Coins", 100) + new Currencies("Wood", 100), 1,
		new RWArmy(RWEnums.UnitType.Archer, 3), new RWArmy(RWEnums.UnitType.Archer, 9), new RWArmy(RWEnums.UnitType.Archer, 9),
		RWDefense.Zero, RWDefense.Zero, RWStatuesDefense.Zero, DateTime.UtcNow, false)
	{
	}

	public static bool DummyIsKnownToBattleManager
	{
		get { return RWBattleManager.Instance.GetOpponentFromUID(fake_UID) != null; }
	}

	/// <summary>
	/// The world map item the practice opponent sits on, or null.
	/// </summary>
	public static WorldMapItem DummyWorldMapItem
	{
		get
		{
			return InterfaceManager.Instance.worldmapController.worldGrid.Items.FirstOrDefault(i =>
			{
				OpponentContainer container = i.GetComponent<OpponentContainer>();
				return container != null && container.OpponentUID == fake_UID;
			});
		}
	}
}
