/*
 * Checks where a city walker appears on the grid, and checks that the walkers a started game
 * creates move over cells holding no tile. Both tests start a game and step one zero-length frame
 * so the city exists before any walker is queried.
 */
using System;
using System.Linq;
using Engine;
using UnityEngine;
using Xunit;

public class CityWalkerTests : GameTest
{
	[Fact]
	public void AWalkerSpawnsBesideABuildingPreferringRoadsElseOnAnyWalkableCellElseNowhere()
	{
		Engine.Grid grid = StartGame().empire.grid;
		FrameLoop.Step(0f);
		RWWalker walker = new GameObject("walker").AddComponent<RWWalker>();
		walker.stickToBuildings = true;
		grid.Place(new GameObject("road").AddComponent<Road>().GetComponent<GridTile>(), new GridIndex(10, 10));
		for (int i = 0; i < 10; i++)
		{
			GridIndex at = walker.FindSpawnLocation(grid);
			// Chebyshev distance 1 from the road at (10,10) means one of the eight neighbouring
			// cells. The check runs over ten draws because the choice may vary.
			Assert.Equal(1, Math.Max(Math.Abs(at.u - 10), Math.Abs(at.v - 10)));
		}
		foreach (GridTile tile in grid.Tiles.ToList())
		{
			grid.Remove(tile);
		}
		grid.elementTypes = Enumerable.Repeat(GridElementType.Impassable, grid.sizeU * grid.sizeV).ToArray();
		// Cells are stored row by row, so index 20 * sizeU + 5 is u = 5, v = 20. It is the only
		// walkable cell left, and after spawning there the walker is expected to have dropped
		// stickToBuildings.
		grid.elementTypes[20 * grid.sizeU + 5] = GridElementType.Default;
		GridIndex spawn = walker.FindSpawnLocation(grid);
		Assert.Equal((5, 20, false), (spawn.u, spawn.v, walker.stickToBuildings));
		grid.elementTypes[20 * grid.sizeU + 5] = GridElementType.Impassable;
		Assert.True(walker.FindSpawnLocation(grid).IsInvalid);
	}

	[Fact]
	public void TheCityStartsWithWalkersSomeBesideItsBuildingsThatStepOverFreeCells()
	{
		Engine.Grid grid = StartGame().empire.grid;
		FrameLoop.Step(0f);
		RWWalker[] walkers = grid.GetComponentsInChildren<RWWalker>();
		GridIndex[] spawns = walkers.Select(w => w.Index).ToArray();
		Assert.Equal(new[] { true, false, true, false }, walkers.Select(w => w.stickToBuildings));
		FrameLoop.Run(3f);
		Assert.All(walkers, w => Assert.Null(grid[w.Index]));
		Assert.NotEqual(spawns, walkers.Select(w => w.Index));
	}
}
