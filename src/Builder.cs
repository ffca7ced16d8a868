using System;
using Engine;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// Puts tiles on the empire's grid. Placing shows a building as a Preview tile on the first free
/// cells; it can be moved, and confirming pays its price and makes it Normal, which starts its
/// construction. Each tile saves under its own key.
/// </summary>
public class Builder : MonoBehaviour
{
	public const string TileKeyPrefix = "tile/";

	public Grid grid;

	/// <summary>
	/// The tile being placed, or null.
	/// </summary>
	public GridTile Placing { get; private set; }

	/// <summary>
	/// A copy of prefab in the empire, named as the prefab, saving under key.
	/// </summary>
	public GridTile CreateTile(GameObject prefab, string key)
	{
		GameObject go = Instantiate(prefab, transform);
		go.name = prefab.name;
		go.GetComponent<Serializing>().key = key;
		return go.GetComponent<GridTile>();
	}

	public GridTile StartPlacing(string buildingName)
	{
		return StartPlacing(RWBuilder.Instance.GetPrefab(buildingName));
	}

	/// <summary>
	/// Shows a new tile of prefab as a Preview on the first free cells, instead of any other being
	/// placed; null when no cells are free.
	/// </summary>
	public GridTile StartPlacing(GameObject prefab)
	{
		CancelPlacing();
		GridIndex at = grid.FindFree(prefab.GetComponent<GridTile>().size);
		if (at.IsInvalid)
		{
			Debug.LogWarning("No room for " + prefab.name);
			return null;
		}
		GridTile tile = CreateTile(prefab, TileKeyPrefix + prefab.name + "/" + Guid.NewGuid().ToString("N").Substring(0, 8));
		tile.status = GridTile.Status.Preview;
		grid.Place(tile, at);
		return Placing = tile;
	}

	/// <summary>
	/// Moves the tile being placed to index (u, v) if it fits there.
	/// </summary>
	public bool MovePlacing(int u, int v)
	{
		GridIndex index = new GridIndex(u, v);
		if (Placing == null || !grid.IsFree(index, Placing.size, Placing))
		{
			return false;
		}
		grid.Place(Placing, index);
		return true;
	}

	/// <summary>
	/// Pays the building's price and makes the tile Normal; false when nothing is placed or the
	/// balance falls short (a popup names what is missing).
	/// </summary>
	public bool ConfirmPlacing()
	{
		GridTile tile = Placing;
		if (tile == null)
		{
			return false;
		}
		Building building = tile.GetComponent<Building>();
		SingletonMonobehaviour<GameState>.InstanceAs<RWGameState>().SpendCurrencies(building != null ? building.PurchasePrice : Currencies.Zero, () => Confirm(tile), null, true);
		return Placing == null;
	}

	public void CancelPlacing()
	{
		if (Placing != null)
		{
			DestroyTile(Placing, true);
		}
	}

	/// <summary>
	/// Places a tile of prefab on the first free cells and confirms it unpaid.
	/// </summary>
	public GridTile Build(GameObject prefab)
	{
		GridTile tile = StartPlacing(prefab);
		if (tile != null)
		{
			Confirm(tile);
		}
		return tile;
	}

	private void Confirm(GridTile tile)
	{
		Placing = null;
		tile.status = GridTile.Status.Normal;
		tile.GetComponent<Serializing>().Serialize();
	}

	/// <summary>
	/// Takes the tile off the grid and destroys its object; forget also drops its saved state.
	/// </summary>
	public void DestroyTile(GridTile tile, bool forget)
	{
		if (tile == Placing)
		{
			Placing = null;
		}
		grid.Remove(tile);
		if (forget)
		{
			tile.ForgetOnDestroy();
		}
		Destroy(tile.gameObject);
	}
}
