using System.Collections.Generic;
using UnityEngine;

namespace Engine
{
	/// <summary>
	/// The city's isometric grid: the ground of each cell and the tiles standing on them. A tile at
	/// index (u, v) of size (su, sv) covers the cells u-su+1..u and v-sv+1..v.
	/// </summary>
	public class Grid : MonoBehaviour
	{
		public int sizeU = 24;
		public int sizeV = 24;
		/// <summary>
		/// The ground by cell (v * sizeU + u); none means every cell is GridElementType.Default.
		/// </summary>
		public int[] elementTypes;
		public Vector2 elementSize = new Vector2(2f, 1f);
		/// <summary>
		/// The depth behind every tile, where flat tiles such as roads lie.
		/// </summary>
		public float zFar = 100f;

		private readonly List<GridTile> tiles = new List<GridTile>();
		private GridTile[,] cells;

		public GridSize Size
		{
			get { return new GridSize(sizeU, sizeV); }
		}

		public ICollection<GridTile> Tiles
		{
			get { return tiles; }
		}

		private GridTile[,] Cells
		{
			get { return cells ?? (cells = new GridTile[sizeU, sizeV]); }
		}

		/// <summary>
		/// The tile on the cell; null for a free cell or one outside the grid.
		/// </summary>
		public GridTile this[int u, int v]
		{
			get { return Contains(u, v) ? Cells[u, v] : null; }
		}

		public GridTile this[GridIndex index]
		{
			get { return this[index.u, index.v]; }
		}

		/// <summary>
		/// The ground of the cell whatever stands on it; cells outside the grid are impassable.
		/// </summary>
		public int TrueGridElementTypeAt(GridIndex index)
		{
			if (!Contains(index.u, index.v))
			{
				return GridElementType.Impassable;
			}
			return elementTypes == null ? GridElementType.Default : elementTypes[index.v * sizeU + index.u];
		}

		private bool Contains(int u, int v)
		{
			return u >= 0 && v >= 0 && u < sizeU && v < sizeV;
		}

		/// <summary>
		/// Whether a tile of that size fits at index on passable cells holding nothing but ignored.
		/// </summary>
		public bool IsFree(GridIndex index, GridSize size, GridTile ignored)
		{
			for (int u = index.u - size.u + 1; u <= index.u; u++)
			{
				for (int v = index.v - size.v + 1; v <= index.v; v++)
				{
					GridTile tile = this[u, v];
					if ((tile != null && tile != ignored) || TrueGridElementTypeAt(new GridIndex(u, v)) == GridElementType.Impassable)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// The first index, row by row from (0, 0), where a tile of that size fits; Invalid if none.
		/// </summary>
		public GridIndex FindFree(GridSize size)
		{
			for (int v = size.v - 1; v < sizeV; v++)
			{
				for (int u = size.u - 1; u < sizeU; u++)
				{
					if (IsFree(new GridIndex(u, v), size, null))
					{
						return new GridIndex(u, v);
					}
				}
			}
			return GridIndex.Invalid;
		}

		/// <summary>
		/// Puts the tile on its cells at index and its object at their place, and tells it
		/// OnGridTileMoved(oldIndex), Invalid for a tile that stood nowhere.
		/// </summary>
		public void Place(GridTile tile, GridIndex index)
		{
			GridIndex oldIndex = tile.index;
			Remove(tile);
			tile.grid = this;
			tile.index = index;
			tiles.Add(tile);
			Mark(tile, tile);
			tile.transform.localPosition = new Vector3((index.u - index.v) * elementSize.x / 2f, (index.u + index.v) * elementSize.y / 2f, (index.u + index.v) * zFar / (sizeU + sizeV + 2));
			tile.SendMessage("OnGridTileMoved", oldIndex, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// Takes the tile off its cells; its index becomes Invalid.
		/// </summary>
		public void Remove(GridTile tile)
		{
			if (tiles.Remove(tile))
			{
				Mark(tile, null);
				tile.index = GridIndex.Invalid;
			}
		}

		private void Mark(GridTile tile, GridTile value)
		{
			for (int u = tile.index.u - tile.size.u + 1; u <= tile.index.u; u++)
			{
				for (int v = tile.index.v - tile.size.v + 1; v <= tile.index.v; v++)
				{
					Cells[u, v] = value;
				}
			}
		}
	}
}
