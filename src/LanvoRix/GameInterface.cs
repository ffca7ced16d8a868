using System;
using System.Collections.Generic;

namespace LanvoRix
{
    public enum DeviceFormFactor
    {
        Desktop,
        Tablet,
        Phone
    }

    public enum Plus1Anchor
    {
        ANCHOR_TOP_LEFT,
        ANCHOR_TOP_RIGHT,
        ANCHOR_BOTTOM_LEFT,
        ANCHOR_BOTTOM_RIGHT
    }

    /// <summary>
    /// Builds a T from its data dictionary plus a separate analytics dictionary.
    /// </summary>
    public delegate T ItemFactory<T>(IDictionary<string, object> data, IDictionary<string, object> analytics);

    /// Game interface for unity scripts called from java. This a little bit similar to the
    /// unity side engine facade. Just for the communication the other way around (java code
    /// calls into unity)
    public interface IGameInterface
    {
        // Get service "providers" of a specified type
        IEnumerable<T> GetProviders<T>() where T : class;
        
        /// <summary>
        /// Same type as INativeBindings.DeviceFormFactor; Desktop is the default value.
        /// </summary>
        DeviceFormFactor GetDeviceFormFactor();
        
        /// Move the admob banner to the appropiate position.
        /// If no offset is needed, the offset value is 0.
        /// @param offset: Vertical distance between footer and end of the window
        bool RepositionAdmobBanner(int offset);

        void TrackScreenView(string screen);
        void TrackVideoWatched(string provider);

        /// <summary>
        /// The handler gets the pause flag: true on pause, false on resume.
        /// </summary>
        void RegisterOnApplicationPauseHandler(Action<bool> action);
        /// <summary>
        /// GetTotalMinutesPlayed counts minutes, so values can be large over long play.
        /// </summary>
        long GetUserId();
        long GetTotalMinutesPlayed();

        /// Set for starting, pausing and stopping audio

        void MuteAudio();
        /// <summary>
        /// Pairs with MuteAudio; call it after the overlay or ad that muted the sound closes.
        /// </summary>
        void RestoreAudio();

        /// Currently to check if the device has internet
        bool IsWebServiceAvailable();

        /// Sets the handler to be called when a pull request is complete
        void RegisterPullRequestCompletedHandler(Action action);

        /// Set of current key-value pairs from the Server
        Dictionary<string, string> GetServerSettings();

        /// Forces call of the pull request. he will download the server settings and calls on
        /// completion the callback from RegisterPullRequestCompletedHandler
        void ForcePullRequest();

        /// <summary>
        /// The bool result tells whether the popup was shown.
        /// </summary>
        bool ShowAdInfoPopup();

        /// <summary>
        /// Pair every Show with a Hide, as interstitials that require an overlay rely on it.
        /// </summary>
        void ShowFullscreenOverlay();
        void HideFullscreenOverlay();

        /// <summary>
        /// Pairs with TrackVideoWatched, which records the provider.
        /// </summary>
        void AddVideoWatched();

        /// <summary>
        /// Also on INativeBindings.CountryCode; both give the device country.
        /// </summary>
        string GetCountryCode();

        INativeBindings GetNativeBindings();
    }
}
