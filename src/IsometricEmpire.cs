using System.Collections.Generic;
using System.Linq;
using Engine;
using UnityEngine;

/// <summary>
/// The city ("/Empire"): its grid, its builder, its store and the icons of the building levels. At start it
/// puts back every saved tile, or on a new game the data file's first buildings ("newGame.buildings").
/// </summary>
public class IsometricEmpire : MonoBehaviour
{
	public const string FoundedKey = "Empire.founded";

	public Builder builder;
	public Grid grid;
	public Store store;
	/// <summary>
	/// The icon of each building level, by level.
	/// </summary>
	public GameObject[] upgradeLevelIcons = new GameObject[0];

	/// <summary>
	/// The empire the component's object stands in.
	/// </summary>
	public static IsometricEmpire Current(Component component)
	{
		return component.GetComponentInParent<IsometricEmpire>();
	}

	private void Start()
	{
		foreach (KeyValuePair<string, object> saved in Serializing.Saved.Where(s => s.Key.StartsWith(Builder.TileKeyPrefix)).ToList())
		{
			var values = (Dictionary<string, object>)saved.Value;
			GameObject prefab = RWBuilder.Instance.GetPrefab((string)values["prefab"]);
			grid.Place(builder.CreateTile(prefab, saved.Key), new GridIndex((int)values["u"], (int)values["v"]));
		}
		foreach (Serializing tile in GetComponentsInChildren<Serializing>())
		{
			tile.Reload();
		}
		GameState state = GameState.Instance;
		if (!state.GetValue(FoundedKey, false))
		{
			state.SetValue(FoundedKey, true);
			foreach (string name in PropertiesManager.Instance.GetProperty("newGame.buildings", new string[0]))
			{
				builder.Build(RWBuilder.Instance.GetPrefab(name));
			}
		}
	}
}
