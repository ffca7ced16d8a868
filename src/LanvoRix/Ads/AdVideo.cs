namespace LanvoRix.Ads
{   
    public interface IVideoManager
    {
        /// <summary>
        /// Called whenever the provider's IsVideoAvailable result flips.
        /// </summary>
        void OnVideoAvailabilityChanged(IVideoProvider provider, bool available);
        void OnVideoWillAppear(IVideoProvider provider);
        /// <summary>
        /// fullView false means the video was skipped, so reward may not apply.
        /// </summary>
        void OnVideoCompleted(IVideoProvider provider, bool fullView, string reward);
        void OnVideoFailed(IVideoProvider provider);
    }

    public interface IVideoProvider
    {
        /// Indicates the priority of the video provider
        /// High number equals high priority (video is requested ...)
        int VideoWeight();
        /// <summary>
        /// When several providers have a video available, the one with the highest VideoWeight is
        /// picked.
        /// </summary>
        bool IsVideoAvailable();
        /// <summary>
        /// Names the currency of the reward string sent to OnVideoCompleted.
        /// </summary>
        string VideoRewardCurrency();
        void ShowVideo();

        void SetVideoManager(IVideoManager manager);
    }
}
