using System;
using System.Linq;
using Engine;
using UnityEngine;

/// <summary>
/// The world map, built in Awake: a 5x5 grid ("Grid") with the player's city ("Self22") in the middle
/// and four opponent slots two cells from it ("Opponent20", "Opponent02", "Opponent42", "Opponent24"),
/// and the bar battle ("Battles"). Claimed slots become the empire's land.
/// </summary>
public class WorldMapInterfaceController : MonoBehaviour
{
	public WorldMapGrid worldGrid;
	public WorldMapItem ownCity;

	public event Action WorldMapOpenedEvent;

	private bool claimsRestored;

	private void Awake()
	{
		worldGrid = PopupView.AddChild<WorldMapGrid>(gameObject, "Grid");
		PopupView.AddChild<SexyBattlesOverlay>(gameObject, "Battles");
		ownCity = AddItem(WorldMapItem.ItemType.Self, 2, 2);
		AddItem(WorldMapItem.ItemType.Opponent, 2, 0);
		AddItem(WorldMapItem.ItemType.Opponent, 0, 2);
		AddItem(WorldMapItem.ItemType.Opponent, 4, 2);
		AddItem(WorldMapItem.ItemType.Opponent, 2, 4);
	}

	private WorldMapItem AddItem(WorldMapItem.ItemType type, int u, int v)
	{
		GameObject go = new GameObject(type.ToString() + u + v);
		WorldMapItem item = go.AddComponent<WorldMapItem>();
		item.itemType = type;
		item.gridIndex = new GridIndex(u, v);
		item.WorldMap = this;
		if (type == WorldMapItem.ItemType.Opponent)
		{
			go.AddComponent<WorldMapOpponentOverlayController>();
			go.AddComponent<UnemiScoutOpponent>();
			go.AddComponent<UnemiBribeOpponent>();
			go.AddComponent<UnemiClaimCheat>();
		}
		else
		{
			go.AddComponent<OverlayController>();
			go.AddComponent<UnemiMilitary>();
		}
		SelfReference.Resolve(go);
		item.UpdateTransform(worldGrid);
		worldGrid.Items.Add(item);
		return item;
	}

	/// <summary>
	/// Slots claimed in an earlier run are the empire's land again once the items are restored.
	/// </summary>
	private void Update()
	{
		if (!claimsRestored)
		{
			claimsRestored = true;
			foreach (WorldMapItem item in worldGrid.Items.Where(i => i.IsClaimed))
			{
				item.itemType = WorldMapItem.ItemType.Empire;
			}
		}
	}

	/// <summary>
	/// The claimed land, the city left out.
	/// </summary>
	public int EmpireSize
	{
		get { return worldGrid.Items.Count(i => i.IsClaimed); }
	}

	public void FireWorldMapOpenedEvent()
	{
		if (WorldMapOpenedEvent != null)
		{
			WorldMapOpenedEvent();
		}
	}

	/// <summary>
	/// Where an attack on the player comes from and lands: the slot holding the attacker, else a
	/// random held slot (or null); and the player's land nearest to it (the city when there is no slot).
	/// </summary>
	public Engine.Tuple<WorldMapItem, WorldMapItem> FindBattleSite(string uid)
	{
		var held = worldGrid.Items.Where(i => i.itemType == WorldMapItem.ItemType.Opponent && i.GetComponent<OpponentContainer>().OpponentUID != null).ToList();
		WorldMapItem site = held.FirstOrDefault(i => i.GetComponent<OpponentContainer>().OpponentUID == uid)
			?? (held.Count > 0 ? held[UnityEngine.Random.Range(0, held.Count)] : null);
		WorldMapItem point = site == null ? ownCity : worldGrid.Items.Where(i => i.itemType == WorldMapItem.ItemType.Empire || i.itemType == WorldMapItem.ItemType.Self)
			.OrderBy(i => Math.Abs(i.gridIndex.u - site.gridIndex.u) + Math.Abs(i.gridIndex.v - site.gridIndex.v)).First();
		return Engine.Tuple.Create(site, point);
	}

	/// <summary>
	/// The slot's opponent is let go (unless an army marches on it) and the slot becomes the empire's
	/// land, saved.
	/// </summary>
	public void ClaimWorldMapItem(WorldMapItem item)
	{
		OpponentContainer container = item.GetComponent<OpponentContainer>();
		if (container.HasOpponent)
		{
			RWBattleManager.Instance.ReleaseOpponent(container.CurrentOpponent);
		}
		container.SetOpponent(null);
		item.itemType = WorldMapItem.ItemType.Empire;
		item.IsClaimed = true;
	}
}
