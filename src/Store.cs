using System;
using System.Collections;
using System.Collections.Generic;
using Engine;
using UnityEngine;

/// <summary>
/// The products sold for money, from the data file's "store" (gold packs, regular and sale, and
/// shields), and their purchase through the platform's billing.
/// </summary>
public class Store : MonoBehaviour
{
	public List<StoreProduct> Products { get; private set; }

	private void Awake()
	{
		Products = new List<StoreProduct>();
		Add("gold", (id, i, v) => new StoreProduct(id, i, v["price"], RWCurrencies.Gold((long)v["gold"]), false));
		Add("goldSale", (id, i, v) => new StoreProduct(id, i, v["price"], RWCurrencies.Gold((long)v["gold"]), true));
		Add("shields", (id, i, v) => new ShieldProduct(id, i, v["price"], (long)v["hours"] * 3600));
	}

	private void Add(string group, Func<string, int, Dictionary<string, decimal>, StoreProduct> make)
	{
		int index = 0;
		foreach (var entry in PropertiesManager.Instance.GetProperty("store." + group, new Dictionary<string, Dictionary<string, decimal>>()))
		{
			Products.Add(make(entry.Key, index++, entry.Value));
		}
	}

	/// <summary>
	/// Buys product; done hears, once the billing answers, whether it was paid and else the error.
	/// </summary>
	public void PurchaseProduct(StoreProduct product, Action<bool, string> done)
	{
		StartCoroutine(Purchasing(BillingServer.Buy(product.id), done));
	}

	private IEnumerator Purchasing(BillingServer.Purchase purchase, Action<bool, string> done)
	{
		while (!purchase.Answered)
		{
			yield return null;
		}
		done(purchase.Paid, purchase.Error);
	}
}
