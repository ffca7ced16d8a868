/*
 * Interstitial contracts: providers answer per InterstitialType whether they can serve, preload
 * and show an ad. They report through the manager set by SetInterstitialManager, passing
 * themselves to each callback.
 */
namespace LanvoRix.Ads
{
    public enum InterstitialType
    {
        /// <summary>
        /// LoadingScreen is 0, the value of an unset InterstitialType field.
        /// </summary>
        LoadingScreen,
        LevelUp,
        InGame
    }

    /// Functions that an interstitialsmanager should implement
    public interface IInterstitialManager
    {
        void OnInterstitialWillAppear(IInterstitialProvider provider);
        void OnInterstitialDidDisappear(IInterstitialProvider provider);
        void OnInterstitialReceived(IInterstitialProvider provider);
        void OnInterstitialRequestFailed(IInterstitialProvider provider);
    }

    /// Functions that an interstitial provider should implement
    public interface IInterstitialProvider
    {
        bool AvailableForInterstitialType(InterstitialType type);
    	bool IsInterstitialReady(InterstitialType type);
        void PreloadInterstitial(InterstitialType type);
        void ShowInterstitial(InterstitialType type);
        bool PullRequestAfterInterstitial(InterstitialType type);
        bool RequireOverlayForInterstitial(InterstitialType type);

        void SetInterstitialManager(IInterstitialManager manager);
    }
}
