/*
 * Moves a walker over empty cells and road tiles, with an option to stay close to buildings. When
 * stickToBuildings is set, FindSpawnLocation picks tiles at random, favouring roads, and looks for
 * empty cells in a ring around each pick. If none is found, it uses any walkable cell and clears
 * the flag. While the flag is set, HasAccessableNeighbour accepts a cell only if one of its eight
 * neighbours can't be walked on. CanWalkAt and GetTargetPreference supply the base movement logic.
 */
using UnityEngine;
using System.Collections.Generic;
using IXBERO.Core;
using System.Xml.Serialization;
using Engine;
using Engine.Enums;

/// <summary>
/// Walking char that is also able to stick to buildings.
/// Should probably be renamed RWBuildingWalker or something since thats what it does.
/// </summary>
public class RWWalker : MovingUnit {

	public bool stickToBuildings = false;

	protected virtual int PreferenceForSpawnTile(GridTile tile)
	{
		// A road tile gets weight 2, and 0 sends the tile to the unweighted list.
		if(tile.GetComponent<Road>() != null)
			return 2;
		return 0;
	}
	
	protected override bool CanWalkAt(Grid grid, GridIndex idx)
	{
		int elementType = grid.TrueGridElementTypeAt(idx);
		if(elementType == GridElementType.Impassable) return false;
		
		GridTile tile = grid[idx];
		// A cell can be walked on when it isn't impassable and is either empty or holds a road.
		return (tile==null || (tile.GetComponent<Road>() != null));
	}
	
	protected override int GetTargetPreference(Grid grid, GridIndex idx, Direction dir)
	{
		GridTile tile = grid[idx];
		if(tile!=null){
			Road rd = tile.GetComponent<Road>();
			// The road's preference gets a random -1, 0 or 1 added, because the integer Range
			// leaves out its upper bound.
			if(rd != null)
				return rd.walkerPreference + UnityEngine.Random.Range(-1,2);
		}
		else {
			// An empty cell of the default type gets a fixed score of 12.
			if(grid.TrueGridElementTypeAt(idx) == GridElementType.Default)
				return 12;
		}
		return 0;
	}
	
	public override GridIndex FindSpawnLocation(Grid grid)
	{
		GridIndex spawnat = GridIndex.Invalid;
		
		if(stickToBuildings){
			// Get all grid tiles
			ICollection<GridTile> tiles = grid.Tiles;
			if(tiles == null)
				throw new System.InvalidOperationException("Could not get all tiles from grid.");
				
			List<GridTile> tilesWithPreference = new List<GridTile>();
			List<GridTile> tilesWithoutPreference = new List<GridTile>();
			foreach(GridTile tile in tiles){
				int prefFactor = PreferenceForSpawnTile(tile);
				if(prefFactor > 0){
					// Weight is given by adding the tile several times, so a road appears twice
					// and is twice as likely to be drawn.
					for(int sidx=0;sidx < prefFactor;sidx++)
						tilesWithPreference.Add(tile);
				}else{
					tilesWithoutPreference.Add(tile);
				}
			}
			
			while(spawnat.IsInvalid && (tilesWithPreference.Count > 0 || tilesWithoutPreference.Count > 0))
			{
				// Get a random building
				GridTile building;
				int idx;
				
				// The weighted list is used up before any unweighted tile is tried.
				if (tilesWithPreference.Count > 0) {
					idx = Random.Range(0, tilesWithPreference.Count);
					building = tilesWithPreference[idx];
				}
				else {
					idx = Random.Range(0, tilesWithoutPreference.Count);
					building = tilesWithoutPreference[idx];
				}
				
				// Find valid walking points near the building
				List<GridIndex> spawnlocations = new List<GridIndex>();
				GridIndex tileindex = building.index;
				GridSize tilesize = building.size;
				GridSize gridsize = grid.Size;
				int u;
				int v;
				
				// North
				v = tileindex.v + 1;
				// The ring runs one cell beyond the footprint. For index (5,5) and size 2x2 the
				// tile covers u 4..5 and v 4..5, the rows v=6 and v=3 cover u 6..3 with corners,
				// and the columns u=6 and u=3 cover v 5..4.
				for(u = tileindex.u+1; u >= tileindex.u-tilesize.u; u--){
					// Only in-bounds cells with no tile at all are taken, so roads beside the
					// building are not used as spawn points.
					if(u >= 0 && u < gridsize.u && v >= 0 && v < gridsize.v){
						if(grid[u,v] == null)
							spawnlocations.Add(new GridIndex(u,v));
					}
				}
				// South
				v = tileindex.v - tilesize.v;
				for(u = tileindex.u+1; u >= tileindex.u-tilesize.u; u--){
					if(u >= 0 && u < gridsize.u && v >= 0 && v < gridsize.v){
						if(grid[u,v] == null)
							spawnlocations.Add(new GridIndex(u,v));
					}
				}
				// West
				u = tileindex.u + 1;
				for(v = tileindex.v; v > tileindex.v-tilesize.v; v--){
					if(u >= 0 && u < gridsize.u && v >= 0 && v < gridsize.v){
						if(grid[u,v] == null)
							spawnlocations.Add(new GridIndex(u,v));
					}
				}
				
				// East
				u = tileindex.u - tilesize.u;
				for(v = tileindex.v; v > tileindex.v-tilesize.v; v--){
					if(u >= 0 && u < gridsize.u && v >= 0 && v < gridsize.v){
						if(grid[u,v] == null)
							spawnlocations.Add(new GridIndex(u,v));
					}
				}
				
				if(spawnlocations.Count > 0)
					spawnat = spawnlocations[Random.Range(0, spawnlocations.Count)];
				
				if(spawnat.IsInvalid){
					// Only the picked entry is removed, so a road's second copy can be drawn
					// again, but each pass makes a list smaller and the loop ends.
					if (tilesWithPreference.Count > 0)
						tilesWithPreference.RemoveAt(idx);
					else
						tilesWithoutPreference.RemoveAt(idx);
				}
			}
		}
		
		// When nothing near a building was found, or the flag is off, every walkable cell in the
		// grid is gathered instead.
		if(spawnat.IsInvalid){
			GridSize gridsize = grid.Size;
			List<GridIndex> walkableCells = new List<GridIndex>();
			for(int v=0; v < gridsize.v; v++)
			{
				for(int u=0;u < gridsize.u; u++)
				{
					GridIndex idx = new GridIndex(u,v);
					if(CanWalkAt(grid, idx))
						walkableCells.Add(idx);
				}
			}
			if(walkableCells.Count > 0)
			{
				spawnat = walkableCells[Random.Range(0, walkableCells.Count)];
				// Clearing the flag lets a walker that spawned away from buildings move without
				// the neighbour rule.
				stickToBuildings = false;
			}
		}
		
		return spawnat;
	}
	
	protected override bool HasAccessableNeighbour(GridIndex index, Direction dir)
	{
		if(index.IsInvalid) return false;
		if(index.u >= _grid.Size.u || index.v >= _grid.Size.v) return false;
		if(!CanWalkAt(_grid, index)) return false;
		
		if(stickToBuildings){
			for(int dv=-1;dv<=1;dv++){
				for(int du=-1;du<=1;du++){
					if(dv==0 && du==0) continue;
					
					GridIndex idx = new GridIndex(index.u+du, index.v+dv);
					// Any neighbour that can't be walked on, such as a building or impassable
					// cell, makes the cell count as next to a building.
					if(idx.IsInvalid) continue;
					if(!CanWalkAt(_grid, idx)) return true;
				}
			}
			return false;
		}
		
		// Without the flag, every walkable in-range cell is accepted.
		return true;
	}
}
