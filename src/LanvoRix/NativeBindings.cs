/*
 * Declares app info and native platform bindings. These cover device facts such as density, form
 * factor, country and OS version, plus calls to open pages and stores, schedule notifications,
 * format currency, show popups and spinners, and send analytics and ad conversions.
 */
namespace LanvoRix
{
    public interface IAppInfo
    {
        string GetApplicationId();
        string GetApplicationUrlScheme();
        string GetApplicationVersion();
        int GetApplicationBuildNumber();
    }

    public interface INativeBindings
    {
        float Density { get; }
        DeviceFormFactor DeviceFormFactor { get; }

        void RateThisApp(string appId, string title, string body);
        bool CanOpenWebpage(string url);
        bool IsAppInstalled(string app);
        void OpenWebpage(string url);
        void ScheduleLocalNotification(int seconds, string description, string action, bool cancelable);
        void CancelLocalNotifications();
        string FormatCurrency(decimal amount, string currencySymbol);
        string[] GetPreferredLanguages();
        string CountryCode { get; }
        string DeviceUUID { get; }
        string Referrer { get; }
        string DeviceOSVersion { get; }
        void ShowSpinner();
        void HideSpinner();

        // ANCHOR_TOP_LEFT     = 0;
        // ANCHOR_TOP_RIGHT    = 1;
        // ANCHOR_BOTTOM_LEFT  = 2;
        // ANCHOR_BOTTOM_RIGHT = 3;
        void ShowPlusOneButton(string appId);
        /// <summary>
        /// The anchor int follows Plus1Anchor's implicit order, so
        /// (int)Plus1Anchor.ANCHOR_BOTTOM_LEFT passes 2.
        /// </summary>
        void ShowPlusOneButton(string appId, int anchor, int x, int y);
        void HidePlusOneButton();
        void AdWordsReportConversion(string conversionId, string label, string value, bool isRepeatable);

        void OpenAppInStore(string appId, string appUrl, string referrer);

        // GoogleAnalytics API methods
        void GoogleAnalyticsInitialize(string trackingId);
        void GoogleAnalyticsSendEvent(string category, string action, string label, long value);
        void GoogleAnalyticsSendView(string screen);
        void GoogleAnalyticsSendPurchase(string orderId, string productId, string name, string category, double euroPrice);
        /// <summary>
        /// Also declared on IGameInterface, which names the same int an offset; here it is
        /// bottomMargin.
        /// </summary>
        bool RepositionAdmobBanner(int bottomMargin);
        void ShowPopup(string title, string message);
        void ShowPopup(string title, string message, string button);
    }
}
