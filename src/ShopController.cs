/*
 * Runs the building store popup: it records which shop categories hold unseen content, builds
 * per-category building prefab lists from the RWBuilder singleton, and opens ShopItemsView popups
 * given an item prefab, an item array, a page size and a title. The static openers (gold, shield
 * and the generic OpenStore) work without an open shop, reading prefabs from the controller on the
 * ShopView popup prefab. The instance openers close this popup before showing the next one. The
 * unviewed-category list is cached statically as the same object that sits in game-lifecycle
 * storage, so every add or remove also changes what storage holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXBERO.Core;
using IXBERO.Storage;

using Engine;

using UnityEngine;
using Object = UnityEngine.Object;
using LanvoRix;
using LanvoRix.Ads;
using Random = System.Random;

// Handles the "building store"
public class ShopController : PopupController 
{
	public const string UnviewedCategoriesKey = "ShopController.UnviewedCategories";
	public const string CategoryHousing = "housing";
	public const string CategoryCommercial = "commercial";
	public const string CategoryStorage = "storage";
	public const string CategoryHappiness = "happiness";
	public const string CategoryMilitary = "military";
	public const string CategoryDecorations = "decorations";
	/// <summary>
	/// Indexed by the integer value of each ShopType; the static constructor fills six entries, and
	/// any other shop type stays null, which the category helpers treat as having no category.
	/// </summary>
	public static readonly string[] ShopTypeToString = new string[Enum.GetValues(typeof(RWEnums.ShopType)).Length];
	/// <summary>
	/// Raised with the whole list, and only when a category's unviewed state actually changes.
	/// </summary>
	public static event Action<List<object>> UnviewedCategoriesChangedEvent = null;
	public GameObject housingCategoryGO;

	public GameObject badgeRoot_housing;
	public UILabel badgeNumber_housing;

	public GameObject badgeRoot_commercial;
	public UILabel badgeNumber_commercial;

	public GameObject badgeRoot_storage;
	public UILabel badgeNumber_storage;

	public GameObject badgeRoot_happiness;
	public UILabel badgeNumber_happiness;

	public GameObject badgeRoot_military;
	public UILabel badgeNumber_military;

	public GameObject badgeRoot_decorations;

	public GameObject BuildingItemPrefab;
	public GameObject ProductItemPrefab;
	public GameObject ShieldItemPrefab;
	
	public ShieldProduct[] shieldProducts;
	public GameObject goldSaleBadge;

	/// <summary>
	/// When set, OpenBuildingShop and OpenUnitUpgrade ignore any request for a different shop type.
	/// </summary>
	public RWEnums.ShopType? OnlyShopAllowed;

	static ShopController()
	{
		ShopTypeToString[(int)RWEnums.ShopType.Housing] = CategoryHousing;
		ShopTypeToString[(int)RWEnums.ShopType.Commercial] = CategoryCommercial;
		ShopTypeToString[(int)RWEnums.ShopType.Storage] = CategoryStorage;
		ShopTypeToString[(int)RWEnums.ShopType.Happiness] = CategoryHappiness;
		ShopTypeToString[(int)RWEnums.ShopType.Army] = CategoryMilitary;
		ShopTypeToString[(int)RWEnums.ShopType.Decoration] = CategoryDecorations;
	}

	/// <summary>
	/// Yields null both when the key is absent and when the stored value is not a
	/// List&lt;object&gt;.
	/// </summary>
	private static List<object> StoredUnviewedCategories
	{
		get
		{
			if (Storage.Get(StorageLifecycle.Game).Root.ContainsKey(UnviewedCategoriesKey))
				return Storage.Get(StorageLifecycle.Game).Root[UnviewedCategoriesKey] as List<object>;
			return null;
		}

		set
		{
			Storage.Get(StorageLifecycle.Game).Root[UnviewedCategoriesKey] = value;
		}
	}

	private static List<object> _cachedUnviewedCategories;
	/// <summary>
	/// Loaded lazily. If storage has no list, a new empty one is created and written back, so later
	/// edits land in the stored list.
	/// </summary>
	public static List<object> UnviewedCategories
	{
		get
		{
			if(_cachedUnviewedCategories == null)
			{
				_cachedUnviewedCategories = StoredUnviewedCategories;
				if(_cachedUnviewedCategories == null)
				{
					_cachedUnviewedCategories = new List<object>();
					StoredUnviewedCategories = _cachedUnviewedCategories;
				}
			}
			return _cachedUnviewedCategories;
		}
	}

	/// <summary>
	/// Returns false only for shop types without a category string, and true otherwise, even when
	/// nothing changed. Marking Housing unviewed twice adds it once and raises the event once.
	/// </summary>
	public static bool SetCategoryUnviewed(RWEnums.ShopType shoptype, bool flag)
	{
		string sCategory = ShopTypeToString[(int)shoptype];
		if (sCategory == null) return false;

		if(flag != UnviewedCategories.Contains(sCategory))
		{
			if (flag)
				UnviewedCategories.Add(sCategory);
			else
				UnviewedCategories.Remove(sCategory);
		
			// notify
			if (UnviewedCategoriesChangedEvent != null)
				UnviewedCategoriesChangedEvent(UnviewedCategories);
		}
		
		return true;
	}

	public static bool IsCategoryUnviewed(RWEnums.ShopType shoptype)
	{
		string sCategory = ShopTypeToString[(int)shoptype];
		if (sCategory == null) return false;

		return UnviewedCategories.Contains(sCategory);
	}

	private static Dictionary<RWEnums.ShopType, GameObject[]> _typeToButtonListMap;
	/// <summary>
	/// Built and cached on first access. If no RWBuilder exists at that moment, the empty map is
	/// cached and not rebuilt.
	/// </summary>
	public static Dictionary<RWEnums.ShopType, GameObject[]> TypeToButtonListMap
	{
		get
		{
			if (_typeToButtonListMap == null)
			{
				_typeToButtonListMap = new Dictionary<RWEnums.ShopType, GameObject[]>();
				RWBuilder instance = SingletonMonobehaviour<RWBuilder>.InstanceIfAvailable;
				
				if (instance != null)
				{
					// Army gets a new array joining army, research and defense prefabs in that
					// order; the other entries reference the builder's own arrays.
					_typeToButtonListMap[RWEnums.ShopType.Army] = instance.armyPrefabs.Concat(instance.researchPrefabs).Concat(instance.defensePrefabs).ToArray();
					_typeToButtonListMap[RWEnums.ShopType.Commercial] = instance.commercialPrefabs;
					_typeToButtonListMap[RWEnums.ShopType.Happiness] = instance.happinessPrefabs;
					_typeToButtonListMap[RWEnums.ShopType.Decoration] = instance.decorationPrefabs;
					_typeToButtonListMap[RWEnums.ShopType.Housing] = instance.housingPrefabs;
					_typeToButtonListMap[RWEnums.ShopType.Storage] = instance.storagePrefabs;

					// Sorts ascending by required city hall level and breaks ties by name,
					// ascending.
					var comp = new Comparison<GameObject>((go1, go2) =>
					{
						var p1 = (RWBuildingProperties)go1.GetComponent<RWBuilding>().Props;
						var p2 = (RWBuildingProperties)go2.GetComponent<RWBuilding>().Props;

						var dLevel = p1.CityHallLevelReq() - p2.CityHallLevelReq();
						if (dLevel == 0)
						{
							return go1.name.CompareTo(go2.name);
						}
						return dLevel;
					});
					// If exactly one building has zero GoldAtMax, the raw difference decides:
					// GoldAtMax 0 against 500 gives -500, so the zero one sorts first. Otherwise
					// it sorts by level ascending with names descending.
					var comp2 = new Comparison<GameObject>((go1, go2) =>
					{
						var p1 = (RWBuildingProperties)go1.GetComponent<RWBuilding>().Props;
						var p2 = (RWBuildingProperties)go2.GetComponent<RWBuilding>().Props;

						//first sort index gold @ max so xbuilding should be last
						if (p1.GoldAtMax == 0 ^ p2.GoldAtMax == 0)
						{
							return (int)(p1.GoldAtMax - p2.GoldAtMax);
						}

						var dLevel = p1.CityHallLevelReq() - p2.CityHallLevelReq();
						if(dLevel == 0)
						{
							return -go1.name.CompareTo(go2.name);
						}
						return dLevel;
					});

					// Array.Sort works in place, so the builder's own arrays for the non-Army
					// types are reordered as well.
					foreach (var kvp in _typeToButtonListMap)
					{
						var list = kvp.Value;
						if (kvp.Key == RWEnums.ShopType.Storage)
						{
							Array.Sort(list, comp2);
						}
						else
							Array.Sort(list, comp);
					}
				}
			}

			return _typeToButtonListMap;
		}
	}

	private static bool ShopButtonDoesAbsolutelyFuckAll = false;
	/// <summary>
	/// Opens nothing when the flag is set, or when there is no /Empire object carrying an
	/// IsometricEmpire.
	/// </summary>
	public static void OpenGoldStore(bool fromshop = false)
	{
		if (ShopButtonDoesAbsolutelyFuckAll) return;

		GameObject shopPrefab = SingletonMonobehaviour<PopupManager>.Instance.GetPopupPrefab<ShopView>();
		ShopController ret = shopPrefab.GetComponent< Popup >().GetControllerAs<ShopController>();

		GameObject e = GameObject.Find("/Empire");
		if (e != null)
		{
			IsometricEmpire empire = e.GetComponent<IsometricEmpire>();
			if (empire != null)
			{
				List<StoreProduct> products = new List<StoreProduct>();
				// The offerwall entry goes in first when the offerwall can pay out the reward
				// currency.
				if (DefaultOfferwallManager.Instance.IsAvailable(TapjoyProvider.Instance.RewardCurrency))
				{
					products.Add(ShopItem.OfferwallProduct());
				}
				StoreProduct lowest = null;
				foreach (var item in empire.store.Products)
				{
					// Keeps only products whose sale flag equals the current gold-sale state and
					// that have currencies, while tracking the one with the smallest gold amount.
					if (item.IsSale() == SingletonMonobehaviour<RWSaleManager>.Instance.CurrentSale.Gold && item.GetCurrencies() != null)
					{
						products.Add(item);
						if (lowest == null || item.GetCurrencies().GetValue("Gold") < lowest.GetCurrencies().GetValue("Gold"))
						{
							lowest = item;
						}
					}
				}

				// Sorted ascending by gold amount, with the difference cast to int.
				products.Sort((p1, p2) =>
				{
					var g1 = p1.GetCurrencies().GetValue("Gold");
					var g2 = p2.GetCurrencies().GetValue("Gold");
					return (int)(g1 - g2);
				});

				// Discount compares each price with the lowest pack scaled by gold. Lowest 100
				// gold at 1.00 and an item of 500 gold at 4.00 give ratio 5, price 5.00, 400/5 =
				// 80, so the discount is 20. Zero-gold items and the lowest pack itself are
				// skipped.
				foreach (var item in products)
				{
					var v = item.GetCurrencies().GetValue("Gold");
					if (v == 0 || item == lowest)
						continue;
					var ratio = (decimal)v / (decimal)lowest.GetCurrencies().GetValue("Gold");
					var price = ratio * lowest.EuroPrice;
					item.quantumDiscount = 100 - (long)Math.Round((item.EuroPrice * 100) / price);
				}

				// Added after sorting and discounting, so the video entry sits last and gets no
				// discount.
				if (DefaultVideoManager.Instance.VideoAvailable)
				{
					products.Add(ShopItem.WatchVideoProduct());
				}

				// Gold store pages hold 6 items; fromshop is passed on to the items view.
				OpenStore(ret.ProductItemPrefab, products.ToArray(), 6, Localization.Get("shop.diamond_store"), fromshop);
			}
		}
	}
	/// <summary>
	/// Shield store shows 4 per page and is never flagged as opened from the shop.
	/// </summary>
	public static void OpenShieldStore()
	{
		GameObject shopPrefab = SingletonMonobehaviour<PopupManager>.Instance.GetPopupPrefab<ShopView>();
		ShopController ret = shopPrefab.GetComponent< Popup >().GetControllerAs<ShopController>();
		
		OpenStore(ret.ShieldItemPrefab, ret.shieldProducts, 4, Localization.Get("shop.shield_store.info"), false);
	}

	/// <summary>
	/// Init and the from-shop flag are applied before ShowPopup, so the view is populated when it
	/// appears.
	/// </summary>
	public static void OpenStore(GameObject buttonPrefab, object[] shopItemObjects, int itemsPerPage, string shopTitle, bool fromshop)
	{
		Popup shopItemsView = SingletonMonobehaviour<PopupManager>.Instance.CreatePopup<ShopItemsView>();
		ShopItemsController shopItemsController = shopItemsView.GetControllerAs<ShopItemsController>();
		shopItemsController.Init(buttonPrefab, shopItemObjects, itemsPerPage, shopTitle);
		shopItemsController.SetFromShop(fromshop);
		SingletonMonobehaviour<PopupManager>.Instance.ShowPopup(shopItemsView);
	}

	/// <summary>
	/// Reads the last character of each name as a level digit. Levels 1 and 6 appear while not
	/// maxed. Any other level appears when the name with that digit swapped for the one below is
	/// maxed, and it is either level 9 or not itself maxed. Replace swaps every occurrence of that
	/// digit in the name.
	/// </summary>
	private GameObject[] _storageBuildings
	{
		get
		{
			List<GameObject> buildings = new List<GameObject>();
			foreach (var building in TypeToButtonListMap[RWEnums.ShopType.Storage])
			{
				int level = building.name[building.name.Length-1] - '0';
				if (level == 1 || level == 6)
				{
					if (!BuildingMaxed(building.name))
					{
						buildings.Add(building);
					}
				}
				else if(level == 9 || !BuildingMaxed(building.name))
				{
					var previousLevelName = building.name;
					previousLevelName = previousLevelName.Replace(level.ToString()[0], (level-1).ToString()[0]);
					if(BuildingMaxed(previousLevelName))
						buildings.Add(building);
				}
			}

			return buildings.ToArray();
		}
	}

	/// <summary>
	/// Each category badge shows when its category is in the unviewed list; the gold badge follows
	/// the current gold sale.
	/// </summary>
	protected override void OnPopupOpening(Popup p)
	{
		base.OnPopupOpening(p);
		badgeRoot_housing.SetActive(UnviewedCategories.Contains(CategoryHousing));
		badgeRoot_commercial.SetActive(UnviewedCategories.Contains(CategoryCommercial));
		badgeRoot_storage.SetActive(UnviewedCategories.Contains(CategoryStorage));
		badgeRoot_happiness.SetActive(UnviewedCategories.Contains(CategoryHappiness));
		badgeRoot_military.SetActive(UnviewedCategories.Contains(CategoryMilitary));
		badgeRoot_decorations.SetActive(UnviewedCategories.Contains(CategoryDecorations));

		goldSaleBadge.SetActive(SingletonMonobehaviour<RWSaleManager>.Instance.CurrentSale.Gold);
	}

	/// <summary>
	/// Clears the category's unviewed mark before opening. The title key is
	/// "shop.&lt;ShopType&gt;.info", and storage uses the filtered progression list rather than the
	/// full one.
	/// </summary>
	public void OpenBuildingShop(RWEnums.ShopType shopType)
	{
		if(OnlyShopAllowed != null && OnlyShopAllowed != shopType)
		{
			return;
		}
		SetCategoryUnviewed(shopType, false);
		
		string hashKey = string.Format("shop.{0}.info", shopType.ToString());
		if(shopType == RWEnums.ShopType.Storage)
		{
			OpenShopItemsMenu(BuildingItemPrefab, _storageBuildings, 6, Localization.Get(hashKey)    );
		}
		else
		{
			OpenShopItemsMenu(BuildingItemPrefab, TypeToButtonListMap[shopType], 6, Localization.Get(hashKey));
		}
	}

	public void OpenShieldMenu()
	{
		OpenShopItemsMenu(ShieldItemPrefab, shieldProducts, 4, Localization.Get("shop.shield_store.info"));
	}

	/// <summary>
	/// Closes this shop before showing the new popup, and always marks the items view as opened
	/// from the shop.
	/// </summary>
	public void OpenShopItemsMenu(GameObject buttonPrefab, object[] shopItemObjects, int itemsPerPage, string shopTitle)
	{
		//Close this menu
		Close();
		
		//Create new menu
		Popup shopItemsView = SingletonMonobehaviour<PopupManager>.Instance.CreatePopup<ShopItemsView>();
		ShopItemsController shopItemsController = shopItemsView.GetControllerAs<ShopItemsController>();
		//Setup new view
		shopItemsController.Init(buttonPrefab, shopItemObjects, itemsPerPage, shopTitle);
		shopItemsController.SetFromShop(true);
		
		//Show new menu
		SingletonMonobehaviour<PopupManager>.Instance.ShowPopup(shopItemsView);
	}

	/// <summary>
	/// With a constructed armor factory, its building type initialises the popup and the
	/// unit-upgrade display is shown. Otherwise a plain armor factory view opens with the upgrade
	/// elements off and an empty subtitle. The shop closes afterwards in both cases.
	/// </summary>
	public void OpenUnitUpgrade()
	{
		if(OnlyShopAllowed != null && OnlyShopAllowed != RWEnums.ShopType.ArmorFactory)
		{
			return;
		}
		var af = SingletonMonobehaviour<RWBuildingsManager>.Instance.GetConstructedBuildingByName("armor_factory");
		if (af != null)
		{
			var afView = SingletonMonobehaviour<PopupManager>.Instance.CreatePopup<ArmorFactoryView>();
			var afController = afView.GetControllerAs<ArmorFactoryController>();
			af.buildingType.InitPopup(afController, false);
			afController.OnDisplayUnitUpgrade();
			SingletonMonobehaviour<PopupManager>.Instance.ShowPopup(afView);
		}
		else
		{
			var popup = SingletonMonobehaviour<PopupManager>.Instance.CreatePopup<ArmorFactoryView>();
			var view = popup.GetViewAs<ArmorFactoryView>();
			var controller = popup.GetControllerAs<ArmorFactoryController>();
			controller.UpdateInfoElements();
			view.TurnOnUnitUpgradeElements(false, false);
			view.SetTitle(Localization.Get("armor_factory"));
			view.SetSubtitle(string.Empty);
			SingletonMonobehaviour<PopupManager>.Instance.ShowPopup(popup);
		}
		Close();
	}

	/// <summary>
	/// Maxed means the built count equals MaxBuild exactly, so a count above the maximum returns
	/// false.
	/// </summary>
	bool BuildingMaxed(string buildingName)
	{
		int builtCount = SingletonMonobehaviour<RWBuildingsManager>.Instance.CountBuildings(buildingName);
		var props = new RWBuildingProperties(buildingName);
		int maxCount = props.MaxBuild;

		return (builtCount == maxCount);
	}
}
