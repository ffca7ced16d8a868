using System.Linq;
using UnityEngine;

/// <summary>
/// The building shop: a button for each building category, the unit upgrade, the gold store and the
/// shield store, with the category badges. Its controller holds the templates of the page items.
/// </summary>
public class ShopView : PopupView
{
	/// <summary>
	/// A shop button opening its shopType.
	/// </summary>
	public class CategoryButton : MonoBehaviour
	{
		public RWEnums.ShopType shopType;

		public void Open()
		{
			ShopController shop = GetComponentInParent<ShopController>();
			if (shopType != RWEnums.ShopType.DiamondStore)
			{
				shop.OpenBuildingShop(shopType);
				return;
			}
			shop.Close();
			ShopController.OpenGoldStore(true);
		}
	}

	public static void BuildPrefab(GameObject root)
	{
		ShopController controller = AddController<ShopController>(root);
		foreach (RWEnums.ShopType type in new[] { RWEnums.ShopType.Housing, RWEnums.ShopType.Commercial, RWEnums.ShopType.Storage,
			RWEnums.ShopType.Happiness, RWEnums.ShopType.Army, RWEnums.ShopType.Decoration, RWEnums.ShopType.DiamondStore })
		{
			UIButton button = AddChild<UIButton>(root, type.ToString());
			CategoryButton category = button.gameObject.AddComponent<CategoryButton>();
			category.shopType = type;
			button.onClick.Add(new EventDelegate(category, "Open"));
		}
		controller.housingCategoryGO = root.transform.Find("Housing").gameObject;
		AddButton(root, "ArmorFactory", controller, "OpenUnitUpgrade");
		AddButton(root, "ShieldStore", controller, "OpenShieldMenu");
		AddButton(root, "closeButton", controller, "Close");
		controller.BuildingItemPrefab = ItemTemplate<ShopItem>(root, "BuildingItem");
		controller.ProductItemPrefab = ItemTemplate<ProductShopItem>(root, "ProductItem");
		controller.ShieldItemPrefab = ItemTemplate<ShopItem>(root, "ShieldItem");
		ProductShopItem product = controller.ProductItemPrefab.GetComponent<ProductShopItem>();
		product.discountLabel.transform.parent = product.discountSprite.transform;
		controller.shieldProducts = RomanWars.Instance.empire.store.Products.OfType<ShieldProduct>().ToArray();
		AddFieldChildren(root, controller);
	}

	/// <summary>
	/// An item template beside the popup's prefab, as a prefab of its own.
	/// </summary>
	private static GameObject ItemTemplate<T>(GameObject root, string name) where T : ShopItem
	{
		GameObject item = new GameObject(name);
		item.transform.parent = root.transform.parent;
		item.AddComponent<UIWidget>().SetDimensions(200, 150);
		AddFieldChildren(item, item.AddComponent<T>());
		return item;
	}
}
