/*
 * Drives one shop entry in one of three modes: offerwall, rewarded video, or a store product
 * bought with real money. Init and ButtonClick test the modes in the same order, so an item that
 * is both offerwall and video is treated as offerwall. Only the product branch reads shopItem. In
 * that branch a static flag lets one purchase run at a time across all instances until the store
 * callback clears it.
 */
using Engine;
using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;
using LanvoRix.Ads;

public class ProductShopItem : ShopItem
{
	/// <summary>
	/// Static, so one purchase in progress blocks the buy button on every ProductShopItem. It is
	/// cleared only inside the PurchaseProduct callback.
	/// </summary>
	private static bool isPurchasing;

	public UISprite iconSprite;

	public UILabel costsLabel;

	public UISprite discountSprite;

	public UISprite saleBanner;

	public UILabel discountLabel;

	/// <summary>
	/// Null when item is not a StoreProduct.
	/// </summary>
	private Engine.StoreProduct shopItem => item as Engine.StoreProduct;

	public override int buttonIndex
	{
		get
		{
			return base.buttonIndex;
		}
		set
		{
			base.buttonIndex = value;
			// Video items keep the icon Init gives them. Other items take a pack icon offset by
			// two, so index 0 shows "diamonds_pack2".
			if (!IsWatchVideoItem())
			{
				iconSprite.spriteName = "diamonds_pack" + (buttonIndex + 2);
			}
		}
	}

	protected override void Init()
	{
		if (IsOfferwallItem())
		{
			title.text = LocalizationFormat.Get("free_gold");
			costsLabel.gameObject.SetActive(value: false);
			discountSprite.gameObject.SetActive(value: false);
			saleBanner.enabled = false;
		}
		else if (IsWatchVideoItem())
		{
			// Falls back to 2 gold when the property is not set.
			long reward = SingletonMonobehaviour<PropertiesManager>.Instance.GetProperty("ads.videoWatchedReward", 2L);
			title.text = SingletonMonobehaviour<SpriteLabelManager>.Instance.FormatCurrencies(RWCurrencies.Gold(reward));
			costsLabel.text = Localization.Get("watch_video");
			costsLabel.gameObject.SetActive(value: true);
			iconSprite.spriteName = "incentivized_video";
			discountSprite.gameObject.SetActive(value: false);
			saleBanner.enabled = false;
		}
		else
		{
			if (shopItem.IsSale())
			{
				// On sale, half the gold amount is shown struck through above the full currencies.
				title.text = $"[s]{shopItem.GetCurrencies().GetValue("Gold") / 2}[/s]\n{SingletonMonobehaviour<SpriteLabelManager>.Instance.FormatCurrencies(shopItem.GetCurrencies())}";
			}
			else
			{
				title.text = SingletonMonobehaviour<SpriteLabelManager>.Instance.FormatCurrencies(shopItem.GetCurrencies());
			}
			costsLabel.text = shopItem.FormattedPrice;
			costsLabel.gameObject.SetActive(value: true);
			discountSprite.gameObject.SetActive(shopItem.quantumDiscount > 0);
			// The label text is set even when the discount badge is hidden.
			discountLabel.text = $"-{shopItem.quantumDiscount}%";
			saleBanner.enabled = shopItem.IsSale();
		}
		iconSprite.MakePixelPerfect();
	}

	public override void ButtonClick()
	{
		if (IsOfferwallItem())
		{
			Singleton<DefaultOfferwallManager>.Instance.ShowOfferwall(Singleton<TapjoyProvider>.Instance.RewardCurrency);
		}
		else if (IsWatchVideoItem())
		{
			Singleton<DefaultVideoManager>.Instance.ShowVideo();
		}
		else
		{
			Store store = SingletonMonobehaviour<RomanWars>.Instance.empire.store;
			if (!isPurchasing)
			{
				isPurchasing = true;
				store.PurchaseProduct(shopItem, delegate(bool success, string error)
				{
					if (success)
					{
						Currencies currencies = shopItem.GetCurrencies();
						// The grant is clamped at zero, but the success popup formats the
						// unclamped currencies.
						SingletonMonobehaviour<GameState>.InstanceAs<RWGameState>().GiveCurrencies(currencies.ClampZero());
						Storage.SaveAll();
						GenericPopup.OKPopup(LocalizationFormat.Get("purchase.success_title"), LocalizationFormat.GetDeep("purchase.success_desc", currencies)).Show();
					}
					else
					{
						if (UnityEngine.Debug.isDebugBuild)
						{
							GenericPopup.OKPopup(LocalizationFormat.Get("purchase.failed_title"), LocalizationFormat.GetDeep("purchase.failed_desc", "purchase.cancelled")).Show();
						}
						if (string.IsNullOrEmpty(error))
						{
							UnityEngine.Debug.LogError("PurchaseProduct action given empty or null error");
						}
						else
						{
							UnityEngine.Debug.LogError($"PurchaseProduction action called with error: {error}");
						}
					}
					// Runs after success and failure alike, so the popup closes and the purchase
					// lock is released either way.
					callingPopupController.Close();
					isPurchasing = false;
				});
			}
		}
	}
}
