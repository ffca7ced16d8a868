/*
 * Gathers behind one interface the host-platform calls the engine uses: store and web links, local
 * notifications, device facts, a spinner, a social button and analytics reporting.
 */
using LanvoRix;

namespace Engine
{
public interface INativeBindings
{
	void RateThisApp(string appId, string title, string body);
	
	bool CanOpenWebpage(string url);
	bool IsAppInstalled(string app);
	void OpenWebpage(string url);

	void ScheduleLocalNotification(int seconds, string description, string action, bool cancelable);
	void CancelLocalNotifications();

	float Density { get; }
	DeviceFormFactor DeviceFormFactor { get; }
	string FormatCurrency(decimal amount, string currencySymbol);
	string[] GetPreferredLanguages();
	string CountryCode { get; }
	string DeviceUUID { get; }
	string Referrer { get; }
	string DeviceOSVersion { get; }

	void ShowSpinner();
	void HideSpinner();

	void ShowPlusOneButton(string appId);
	void HidePlusOneButton();

	/// <summary>
	/// The value here is a string, unlike the long value of GoogleAnalyticsSendEvent, so callers
	/// format it themselves.
	/// </summary>
	void AdWordsReportConversion(string conversionId, string label, string value, bool isRepeatable);
	void OpenAppInStore(string appId, string appUrl, string referrer);

    void GoogleAnalyticsSendEvent(string category, string action, string label, long value);
    void GoogleAnalyticsSendView(string screen);
}

}
