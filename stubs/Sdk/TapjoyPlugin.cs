// Stand-in for the Tapjoy offerwall SDK (not the real SDK): the offerwall has no offers and closes at once; calls are logged.
using System;
using UnityEngine;

public enum TapjoyViewType
{
	OFFERWALL_AD,
}

public static class TapjoyPlugin
{
	public static event Action<TapjoyViewType> viewClosed;

	public static void RequestTapjoyConnect(string appId, string secretKey)
	{
		Debug.Log(string.Format("[Tapjoy] RequestTapjoyConnect {0}", appId));
	}

	public static void SetUserID(string userId)
	{
		Debug.Log(string.Format("[Tapjoy] SetUserID {0}", userId));
	}

	/// <summary>
	/// The offerwall opens with no offers and is closed straight away.
	/// </summary>
	public static void ShowOffersWithCurrencyID(string currencyId, bool enableCurrencySelector)
	{
		Debug.Log(string.Format("[Tapjoy] ShowOffersWithCurrencyID {0}: no offers", currencyId));
		viewClosed?.Invoke(TapjoyViewType.OFFERWALL_AD);
	}
}
