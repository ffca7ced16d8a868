using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The world map's cells: a cell's position is its index times elementSize, and items higher up lie
/// further back.
/// </summary>
public class WorldMapGrid : MonoBehaviour
{
	public Vector2 elementSize = new Vector2(100, 100);

	public readonly List<WorldMapItem> Items = new List<WorldMapItem>();

	/// <summary>
	/// The item at index, or null.
	/// </summary>
	public WorldMapItem this[GridIndex index]
	{
		get { return Items.Find(i => i.gridIndex.Equals(index)); }
	}

	/// <summary>
	/// Calls action for every index up to size away from center along u and v, center left out.
	/// </summary>
	public void ForSurroundings(GridIndex center, GridSize size, Action<GridIndex> action)
	{
		for (int u = center.u - size.u; u <= center.u + size.u; u++)
		{
			for (int v = center.v - size.v; v <= center.v + size.v; v++)
			{
				if (u != center.u || v != center.v)
				{
					action(new GridIndex(u, v));
				}
			}
		}
	}

	public Vector3 GetPositionFor(GridIndex index)
	{
		return new Vector3(index.u * elementSize.x, index.v * elementSize.y, 0);
	}

	public float GetZForPosition(Vector3 position)
	{
		return position.y / 100f;
	}
}
