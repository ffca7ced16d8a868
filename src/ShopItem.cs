using System;
using Engine;
using UnityEngine;

/// <summary>
/// One slot of a shop page showing its item: a building prefab, whose click starts placing it,
/// or a store product (a shield's click buys it; ProductShopItem shows the other products).
/// </summary>
public class ShopItem : MonoBehaviour
{
	public const string OfferwallId = "offerwall";
	public const string WatchVideoId = "watch_video";

	public UILabel title;

	/// <summary>
	/// The item shown.
	/// </summary>
	[NonSerialized] public object item;
	[NonSerialized] public PopupController callingPopupController;

	public virtual int buttonIndex { get; set; }

	public static StoreProduct OfferwallProduct()
	{
		return new StoreProduct(OfferwallId, 0, 0m, Currencies.Zero, false);
	}

	public static StoreProduct WatchVideoProduct()
	{
		return new StoreProduct(WatchVideoId, 0, 0m, Currencies.Zero, false);
	}

	public bool IsOfferwallItem()
	{
		return item is StoreProduct && ((StoreProduct)item).id == OfferwallId;
	}

	public bool IsWatchVideoItem()
	{
		return item is StoreProduct && ((StoreProduct)item).id == WatchVideoId;
	}

	public void Init(object source, PopupController controller)
	{
		item = source;
		callingPopupController = controller;
		buttonIndex = source is StoreProduct ? ((StoreProduct)source).index : 0;
		Init();
	}

	protected virtual void Init()
	{
		StoreProduct product = item as StoreProduct;
		title.text = product == null ? Localization.Get(((GameObject)item).name) : Localization.Get(product.id) + "\n" + product.FormattedPrice;
	}

	public virtual void ButtonClick()
	{
		callingPopupController.Close();
		ShieldProduct shield = item as ShieldProduct;
		if (shield == null)
		{
			RomanWars.Instance.empire.builder.StartPlacing((GameObject)item);
			return;
		}
		RomanWars.Instance.empire.store.PurchaseProduct(shield, (paid, error) =>
		{
			if (paid)
			{
				shield.Activate();
			}
			else
			{
				Debug.LogError("Shield purchase failed: " + error);
			}
		});
	}
}
