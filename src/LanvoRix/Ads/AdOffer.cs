/*
 * Offerwall contracts: a provider names its reward currency and reports to the manager set by
 * SetOfferwallManager, passing itself to each callback; earned rewards arrive as strings.
 */
namespace LanvoRix.Ads
{
    public interface IOfferwallManager
    {
        void OnOfferwallWillAppear(IOfferwallProvider provider);
        void OnOfferwallDidDisappear(IOfferwallProvider provider);
        void OnOfferwallFailed(IOfferwallProvider provider);
        void OnOfferwallRewardEarned(IOfferwallProvider provider, string reward);
    }

    public interface IOfferwallProvider
    {
        bool IsOfferwallAvailable();
        string OfferwallRewardCurrency();
        bool PullRequestAfterOfferwall();
        void ShowOfferwall(bool sale);

        void SetOfferwallManager(IOfferwallManager manager);
    }
}
