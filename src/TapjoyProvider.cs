using LanvoRix;
using LanvoRix.Ads;

/// <summary>
/// The Tapjoy offerwall, shown by the AdManager, paying in gold. It makes itself known to the game
/// interface when created.
/// </summary>
public class TapjoyProvider : Singleton<TapjoyProvider>, IOfferwallProvider
{
	private IOfferwallManager manager;

	public TapjoyProvider()
	{
		Singleton<GameInterface>.Instance.AddProvider(this);
		TapjoyPlugin.viewClosed += OnViewClosed;
	}

	public string RewardCurrency
	{
		get { return "Gold"; }
	}

	public bool IsOfferwallAvailable() { return AdManager.Instance.IsOfferwallEnabled; }

	public string OfferwallRewardCurrency() { return RewardCurrency; }

	/// <summary>
	/// The AdManager pulls by itself after the offerwall closes.
	/// </summary>
	public bool PullRequestAfterOfferwall() { return false; }

	public void ShowOfferwall(bool sale)
	{
		manager?.OnOfferwallWillAppear(this);
		AdManager.Instance.ShowOfferwall();
	}

	public void SetOfferwallManager(IOfferwallManager manager) { this.manager = manager; }

	private void OnViewClosed(TapjoyViewType viewType)
	{
		manager?.OnOfferwallDidDisappear(this);
	}

	public override string ToString() { return "Tapjoy"; }
}
