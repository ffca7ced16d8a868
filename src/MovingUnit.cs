using System.Collections;
using System.Collections.Generic;
using Engine;
using Engine.Enums;
using UnityEngine;

/// <summary>
/// Something walking about the empire's grid: it appears where FindSpawnLocation says (or goes if
/// nowhere) and steps a cell at a time to an accessible neighbour, picked at random weighted by
/// its preference.
/// </summary>
public abstract class MovingUnit : MonoBehaviour
{
	/// <summary>
	/// Seconds a step takes.
	/// </summary>
	public float stepSeconds = 1f;

	protected Grid _grid;

	public GridIndex Index { get; private set; }

	protected abstract bool CanWalkAt(Grid grid, GridIndex idx);

	protected abstract int GetTargetPreference(Grid grid, GridIndex idx, Direction dir);

	public abstract GridIndex FindSpawnLocation(Grid grid);

	/// <summary>
	/// Whether the cell reached by going dir can be stepped on.
	/// </summary>
	protected virtual bool HasAccessableNeighbour(GridIndex index, Direction dir)
	{
		return !index.IsInvalid && CanWalkAt(_grid, index);
	}

	protected virtual void Start()
	{
		_grid = IsometricEmpire.Current(this).grid;
		Index = FindSpawnLocation(_grid);
		if (Index.IsInvalid)
		{
			Destroy(gameObject);
			return;
		}
		StartCoroutine(Walk());
	}

	private IEnumerator Walk()
	{
		while (true)
		{
			transform.localPosition = new Vector3((Index.u - Index.v) * _grid.elementSize.x / 2f, (Index.u + Index.v) * _grid.elementSize.y / 2f);
			yield return new WaitForSeconds(stepSeconds);
			var steps = new List<GridIndex>();
			for (Direction dir = Direction.North; dir <= Direction.West; dir++)
			{
				GridIndex next = Neighbour(Index, dir);
				if (HasAccessableNeighbour(next, dir))
				{
					for (int i = Mathf.Max(1, GetTargetPreference(_grid, next, dir)); i > 0; i--)
					{
						steps.Add(next);
					}
				}
			}
			if (steps.Count > 0)
			{
				Index = steps[Random.Range(0, steps.Count)];
			}
		}
	}

	private static GridIndex Neighbour(GridIndex index, Direction dir)
	{
		switch (dir)
		{
		case Direction.North: return new GridIndex(index.u, index.v + 1);
		case Direction.South: return new GridIndex(index.u, index.v - 1);
		case Direction.West: return new GridIndex(index.u + 1, index.v);
		default: return new GridIndex(index.u - 1, index.v);
		}
	}
}
