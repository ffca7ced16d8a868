/*
 * Builds, once in Awake, a prefab for every building the data file names, plus a road tile and
 * shared placeholder icons, all under an inactive container so none of their components run on the
 * prefabs. Each building's extra components follow its properties: its statue or shop picks the
 * RWBuildingType subclass, that subclass decides whether it gets a boost option, and its maximum
 * level and activation rule add upgrade and lock components. The finished prefabs fill the
 * per-shop arrays and serve GetPrefab, and Start then adds four live walkers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// Builds in code, under an inactive "Prefabs" object, a prefab for each building of the data file
/// and a road tile, with placeholder sprites; lists the buildings by shop, gives the empire its
/// level icons and, at start, sends a few walkers about the city.
/// </summary>
public class RWBuilder : SingletonMonobehaviour<RWBuilder>
{
	public GameObject[] armyPrefabs;
	public GameObject[] researchPrefabs;
	public GameObject[] defensePrefabs;
	public GameObject[] commercialPrefabs;
	public GameObject[] happinessPrefabs;
	public GameObject[] decorationPrefabs;
	public GameObject[] housingPrefabs;
	public GameObject[] storagePrefabs;

	private readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
	private Transform container;

	protected override void Awake()
	{
		base.Awake();
		GameObject prefabRoot = new GameObject("Prefabs");
		// Inactive, so the components added below to the prefabs never run Awake, Start or Update;
		// only copies placed under an active parent come alive.
		prefabRoot.SetActive(false);
		prefabRoot.transform.SetParent(transform, false);
		container = prefabRoot.transform;

		// Shared by every building as its construction site; its four frames are each a 64-pixel
		// square at 32 pixels a unit.
		GameObject site = Placeholder("construction", 2);
		site.AddComponent<BoxCollider2D>();
		site.AddComponent<ConstructionDude>().sprites = Enumerable.Range(0, 4).Select(frame => Sprite.Create(new Rect(0, 0, 64, 64), new Vector2(0.5f, 0f), 32)).ToArray();
		GameObject upgradeIcon = Placeholder("upgrade icon", 1);
		GameObject demolishIcon = Placeholder("demolish icon", 1);
		GameObject lockIcon = Placeholder("lock icon", 1);
		foreach (string name in RWBuildingProperties.Names)
		{
			RWBuildingProperties props = new RWBuildingProperties(name);
			// The square's side is the footprint's sum, so a 2 by 3 building gets a 5-unit,
			// 160-pixel square.
			GameObject go = Placeholder(name, props.Size[0] + props.Size[1]);
			GridTile tile = go.AddComponent<GridTile>();
			tile.gridSizeU = props.Size[0];
			tile.gridSizeV = props.Size[1];
			go.AddComponent<BoxCollider2D>();
			RWBuilding building = go.AddComponent<RWBuilding>();
			building.ConstructionPrefab = site;
			building.UpgradeIconPrefab = upgradeIcon;
			building.DemolishIconPrefab = demolishIcon;
			// A statue wins over its shop; otherwise the army, research and storage shops each
			// pick their subclass, and any other shop gets the plain type.
			RWBuildingType type = (RWBuildingType)go.AddComponent(props.Statue != null ? typeof(RWStatue)
				: props.Shop == "army" ? typeof(RWMilitary) : props.Shop == "research" ? typeof(RWArmorFactory)
				: props.Shop == "storage" ? typeof(RWStorage) : typeof(RWBuildingType));
			if (props.Statue != null)
			{
				((RWStatue)type).statueType = Enum.Parse<RWEnums.StatueType>(props.Statue);
				((RWStatue)type).perspectiveSpriteName = name;
			}
			go.AddComponent<OverlayController>();
			if (type is RWStatue || type is RWStorage || type is RWArmorFactory || type is RWMilitary)
			{
				go.AddComponent<UnemiBoost>();
			}
			// A maximum level of 0 gives the building no upgrade option.
			if (props.MaximumLevel > 0)
			{
				go.AddComponent<UnemiUpgrade>();
			}
			if (new RWActivateProperties(name).Building != null)
			{
				go.AddComponent<RWActivateBuilding>().iconLockPrefab = lockIcon;
			}
			SelfReference.Resolve(go);
			prefabs[name] = go;
		}
		GameObject road = Placeholder("road", 1);
		road.AddComponent<GridTile>();
		road.AddComponent<BoxCollider2D>();
		road.AddComponent<Serializing>();
		// The road's Road component and its overlay controller sit on the same object and are
		// linked here.
		road.AddComponent<Road>().overlay = road.AddComponent<RoadOverlayController>();
		SelfReference.Resolve(road);
		prefabs["road"] = road;
		armyPrefabs = InShop("army");
		researchPrefabs = InShop("research");
		defensePrefabs = InShop("defense");
		commercialPrefabs = InShop("commercial");
		happinessPrefabs = InShop("happiness");
		decorationPrefabs = InShop("decoration");
		housingPrefabs = InShop("housing");
		storagePrefabs = InShop("storage");
		// One icon per level, from 0 up to the highest maximum level of any building: a highest of
		// 5 gives six icons, "level 0" to "level 5".
		int levels = 1 + prefabs.Values.Where(p => p != road).Max(p => p.GetComponent<RWBuilding>().Props.MaximumLevel);
		GetComponent<IsometricEmpire>().upgradeLevelIcons = Enumerable.Range(0, levels).Select(level => Placeholder("level " + level, 1)).ToArray();
	}

	/// <summary>
	/// Four walkers, every other one keeping beside the buildings, each finding its own spawn.
	/// </summary>
	private void Start()
	{
		for (int i = 0; i < 4; i++)
		{
			GameObject walker = Placeholder("walker " + i, 1);
			// Moved under this object, out of the inactive container, so the walkers are live.
			walker.transform.SetParent(transform, false);
			walker.AddComponent<RWWalker>().stickToBuildings = i % 2 == 0;
		}
	}

	/// <summary>
	/// The prefab of the building of that name.
	/// </summary>
	public GameObject GetPrefab(string buildingName)
	{
		// Throws KeyNotFoundException for a name not built in Awake; "road" is a key too.
		return prefabs[buildingName];
	}

	private GameObject[] InShop(string shop)
	{
		// The road has no RWBuilding, so it appears in no shop.
		return prefabs.Values.Where(p => p.GetComponent<RWBuilding>() != null && ((RWBuildingProperties)p.GetComponent<RWBuilding>().Props).Shop == shop).ToArray();
	}

	/// <summary>
	/// A plain object showing a blank square sprite of 32 pixels a unit of size.
	/// </summary>
	private GameObject Placeholder(string name, int size)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(container, false);
		go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Rect(0, 0, 32 * size, 32 * size), new Vector2(0.5f, 0f), 32);
		return go;
	}
}
