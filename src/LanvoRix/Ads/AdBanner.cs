/*
 * Banner contracts: a provider receives its manager through SetBannerManager, and each manager
 * callback takes the provider, so the manager can tell which one reported.
 */
namespace LanvoRix.Ads
{
    public interface IBannerManager
    {
        void OnBannerShown(IBannerProvider provider);
        void OnBannerFailed(IBannerProvider provider);
    }

    // Functions that a banner provider should implement
    public interface IBannerProvider
    {
        bool IsBannerAvailable();
        void ShowBanner(int bottomMargin);
        void HideBanner();

        void SetBannerManager(IBannerManager manager);
    }
}
