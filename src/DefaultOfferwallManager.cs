/*
 * Looks among the game interface's offerwall providers for the first that pays in the asked
 * currency and can show now. It shows that provider's offerwall after registering itself as its
 * manager, so the callbacks here, which only log, reach it.
 */
using System.Linq;
using LanvoRix;
using LanvoRix.Ads;
using UnityEngine;

/// <summary>
/// Shows the offerwall of a provider that pays in the asked currency and can show now; the
/// providers are those the game interface knows.
/// </summary>
public class DefaultOfferwallManager : Singleton<DefaultOfferwallManager>, IOfferwallManager
{
	public bool IsAvailable(string currency)
	{
		return Provider(currency) != null;
	}

	public void ShowOfferwall(string currency)
	{
		IOfferwallProvider provider = Provider(currency);
		if (provider == null)
		{
			Debug.LogWarning("[Offerwall] none available for " + currency);
			return;
		}
		// Registers before showing, so the appear, close, fail and reward callbacks come back
		// here.
		provider.SetOfferwallManager(this);
		provider.ShowOfferwall(false);
	}

	/// <summary>
	/// List order decides the pick when several providers fit. IsAvailable and ShowOfferwall each
	/// search again, so their answers can differ.
	/// </summary>
	private IOfferwallProvider Provider(string currency)
	{
		return Singleton<GameInterface>.Instance.GetProviders<IOfferwallProvider>()
			.FirstOrDefault(p => p.OfferwallRewardCurrency() == currency && p.IsOfferwallAvailable());
	}

	public void OnOfferwallWillAppear(IOfferwallProvider provider)
	{
		Debug.Log("[Offerwall] opening " + provider);
	}

	public void OnOfferwallDidDisappear(IOfferwallProvider provider)
	{
		Debug.Log("[Offerwall] closed " + provider);
	}

	public void OnOfferwallFailed(IOfferwallProvider provider)
	{
		Debug.LogWarning("[Offerwall] failed at " + provider);
	}

	public void OnOfferwallRewardEarned(IOfferwallProvider provider, string reward)
	{
		Debug.Log(string.Format("[Offerwall] {0} earned {1} {2}", provider, reward, provider.OfferwallRewardCurrency()));
	}
}
