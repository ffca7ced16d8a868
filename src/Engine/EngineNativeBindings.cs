/*
 * Implements the LanvoRix.INativeBindings contract twice: an editor version that returns fixed
 * values and logs instead of touching a device, and an Android version that reaches Java classes
 * through AndroidJavaClass and AndroidJavaObject. The Android version caches density, preferred
 * languages, country code and device id in fields after the first lookup that returns a usable
 * value. It keeps the ids of cancelable local notifications in persistent storage so that a later
 * cancel call can find them. Most Android members go through the Unity player's current activity,
 * so they need a running activity.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Engine
{
public class NativeEditorBindings : LanvoRix.INativeBindings
{
	public NativeEditorBindings()
	{
	}
	
	/// <summary>
	/// Density 1 means one pixel per density-independent unit, so layout math that multiplies by
	/// Density leaves sizes unchanged.
	/// </summary>
	public float Density { get { return 1f; } }

	public LanvoRix.DeviceFormFactor DeviceFormFactor { get { return LanvoRix.DeviceFormFactor.Desktop; } }

	public void RateThisApp(string appId, string title, string body)
	{
		UnityEngine.Debug.LogWarning("Now showing rate this app: " + title + Environment.NewLine + body + Environment.NewLine + "Not really since this is the editor.");
	}

	public bool CanOpenWebpage(string url)
	{
		// Accepts only the http: and https: prefixes, matched case-sensitively; a null url throws
		// on the StartsWith call.
		return url.StartsWith("http:") || url.StartsWith("https:");
	}

	public void OpenWebpage(string url)
	{
		UnityEngine.Debug.LogWarning("Now showing webpage: " + url + Environment.NewLine + "Not really since this is the editor.");
	}

	public void ScheduleLocalNotification(int seconds, string description, string action, bool cancelable)
	{
		UnityEngine.Debug.LogWarning(string.Format("Not showing local notification {0}s {1} ({2}, {3}) in the editor.", seconds, description, action, cancelable));
	}

	public void CancelLocalNotifications()
	{
		UnityEngine.Debug.LogWarning("No local notifications to cancel in the editor.");
	}

	public string FormatCurrency(decimal amount, string currencySymbol)
	{
		// Puts the symbol first with a space, e.g. amount 9.99 with "$" gives "$ 9.99"; the number
		// uses the current culture's decimal separator.
		return string.Format("{0} {1}", currencySymbol, amount);
	}

	public string[] GetPreferredLanguages()
	{
		// Same single tag that the Android version falls back to.
		return new string[] { "en-US" };
	}

	public bool IsAppInstalled(string app)
	{
		return false;
	}

	public string CountryCode { get { return "US"; } }

	/// <summary>
	/// Fixed values, so anything keyed on device id or OS version sees one identity on every editor
	/// run.
	/// </summary>
	public string DeviceUUID { get { return "UnityEditor"; } }

	public string Referrer { get { return string.Empty; } }

	public string DeviceOSVersion { get { return "0.0"; } }

	/// <summary>
	/// Spinner, +1 button and analytics members are no-ops here.
	/// </summary>
	public void ShowSpinner() { }

	public void HideSpinner() { }

	public void ShowPlusOneButton(string appId) { }

	public void ShowPlusOneButton(string appId, int anchor, int x, int y) { }

	public void HidePlusOneButton() { }

	public void AdWordsReportConversion(string conversionId, string label, string value, bool isRepeatable)
	{
		UnityEngine.Debug.Log(string.Format("AdWordsReportConversion({0}, {1}, {2}, {3})", conversionId, label, value, isRepeatable));
	}
	
	public void OpenAppInStore(string appId, string appUrl, string referrer)
	{
		UnityEngine.Debug.Log(string.Format("Opening {0} in store, or if it fails open {1}", appId, appUrl + referrer));
	}

    public void GoogleAnalyticsSendEvent(string category, string action, string label, long value)
    {
    }

    public void GoogleAnalyticsSendView(string screen)
    {
    }

    public void GoogleAnalyticsInitialize(string trackingId)
    {
    }

    public void GoogleAnalyticsSendPurchase(string orderId, string productId, string name, string category, double euroPrice)
    {
    }

	/// <summary>
	/// Reports success without moving anything.
	/// </summary>
	public bool RepositionAdmobBanner(int bottomMargin)
	{
		return true;
	}

	public void ShowPopup(string title, string message)
	{
		UnityEngine.Debug.LogWarning("Now showing popup: " + title + Environment.NewLine + message + Environment.NewLine + "Not really since this is the editor.");
	}

	public void ShowPopup(string title, string message, string button)
	{
		// The button text appears only in the log, wrapped in brackets.
		UnityEngine.Debug.LogWarning("Now showing popup: " + title + Environment.NewLine + message + Environment.NewLine + "[" + button + "] Not really since this is the editor.");
	}
}

/// <summary>
/// Android implementation; each member builds short-lived Java proxies and releases them through
/// using blocks or explicit Dispose calls.
/// </summary>
public class NativeAndroidBindings : LanvoRix.INativeBindings
{
	/// <summary>
	/// -1 marks "not read yet"; the Density getter replaces it on first access.
	/// </summary>
	private float density = -1f;
	public float Density {
		get {
			if (UnityEngine.Mathf.Approximately(density, -1f)) {
				// Reads DisplayMetrics from the current activity's default display; later accesses
				// return the cached value without crossing into Java.
				using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
					using (AndroidJavaClass metricsClass = new AndroidJavaClass("android.util.DisplayMetrics")) {
						using (AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics")) {
							using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) {
								using (AndroidJavaObject windowManager = activity.Call<AndroidJavaObject>("getWindowManager")) {
									using (AndroidJavaObject display = windowManager.Call<AndroidJavaObject>("getDefaultDisplay")) {
										display.Call("getMetrics", metrics);
										density = metrics.Get<float>("density");
									}
								}
							}
						}
					}
				}
			}
			return density;
		}
	}

	public LanvoRix.DeviceFormFactor DeviceFormFactor {
		get { 
			// Android's baseline is 160 dpi, so density × 160 approximates pixels per inch, and
			// the diagonal in inches picks the form factor. Example: density 2 on 720×1280 gives
			// 320 ppi, sides of 2.25 and 4 inches, diagonal √(5.06+16) ≈ 4.59, so Phone; 6 inches
			// or more gives Tablet.
			float ppi = Density * 160;
			float xinches = Mathf.Pow(Screen.width / ppi, 2);
			float yinches = Mathf.Pow(Screen.height / ppi, 2);
			float inches = Mathf.Sqrt(xinches + yinches);
			return inches < 6 ? LanvoRix.DeviceFormFactor.Phone : LanvoRix.DeviceFormFactor.Tablet;
		}
	}

	public NativeAndroidBindings()
	{
	}
	
	public void RateThisApp(string appId, string title, string body)
	{
		// Opens the store details page through the market: scheme; title and body are not used on
		// Android.
		Application.OpenURL("market://details?id=" + appId);
	}

	public bool CanOpenWebpage(string url)
	{
		// For these social-app schemes the answer is whether the matching package is installed;
		// any other url goes to URLUtil.isValidUrl, which checks only the url's form.
		if (url.StartsWith("fb://"))
			return IsAppInstalled("com.facebook.katana");
		if (url.StartsWith("twitter://"))
			return IsAppInstalled("com.twitter.android");
		
		using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("android.webkit.URLUtil"))
		{
			return androidJavaClass.CallStatic<bool>("isValidUrl", url);
		}
	}

	public bool IsAppInstalled(string bundleIdentifier)
	{
		// Lower-casing both sides makes the comparison with the returned package name ignore case.
		bundleIdentifier = bundleIdentifier.ToLowerInvariant();
		using (var unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (var activity = unity.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				using (var pm = activity.Call<AndroidJavaObject>("getPackageManager"))
				{
					try
					{
						// getPackageInfo throws when the package is not installed; the catch turns
						// that, or any other failure in the call, into false.
						using (var info = pm.Call<AndroidJavaObject>("getPackageInfo", bundleIdentifier, 0))
						{
							string packageName = info.Get<string>("packageName").ToLowerInvariant();
							return packageName == bundleIdentifier;
						}
					}
					catch
					{
						return false;
					}
				}
			}
		}
	}

	public void OpenWebpage(string url)
	{
        // Shows the page in an in-app web view instead of an external browser.
        EtceteraAndroid.showWebView(url);
	}

	public string FormatCurrency(decimal amount, string currencySymbol)
	{
		// The argument is passed to Currency.getInstance as a currency code and its symbol is
		// prepended with no space, e.g. "USD" and 9.99 may give "$9.99"; a code Java does not know
		// makes getInstance throw.
		using (AndroidJavaClass java = new AndroidJavaClass("java.util.Currency"))
		{
			AndroidJavaObject currency = java.CallStatic<AndroidJavaObject>("getInstance", currencySymbol);
			string symbol = currency.Call<string>("getSymbol");
			currency.Dispose();
			return symbol + amount;
		}
	}

	/// <summary>
	/// Storage key under which the ids of cancelable notifications persist.
	/// </summary>
	readonly string NotificationIdsKey = "AndroidLocalNotificationIds";
	/// <summary>
	/// Returns the list stored in the Forever storage root, or stores and returns a new empty list
	/// when the key is missing or holds another type. Callers therefore always get a list held by
	/// storage, and changing it changes the stored data.
	/// </summary>
	List<object> NotificationIds { get {
		Dictionary<string, object> storage = IXBERO.Storage.Storage.Get(IXBERO.Storage.StorageLifecycle.Forever).Root;
		if (storage.ContainsKey(NotificationIdsKey))
		{
			object value = storage[NotificationIdsKey];
			if (value is List<object>)
				return value as List<object>;
			Debug.LogWarning(string.Format("Storage[{0}] is not List<int>, but it is {1}", NotificationIdsKey, value.GetType().Name));
		}
		var activeNotificationIds = new List<object>();
		storage[NotificationIdsKey] = activeNotificationIds;
		return activeNotificationIds;
	} }
	public void ScheduleLocalNotification(int seconds, string description, string action, bool cancelable)
	{
        // The description is passed twice and the action argument is not forwarded; the returned
        // id is what cancelNotification needs later.
        int id = EtceteraAndroid.scheduleNotification((long)seconds, "Battle Empire: Roman Wars", description, description, string.Empty, -1);
		// Only cancelable notifications are recorded, so CancelLocalNotifications leaves the
		// others scheduled; saving right away keeps the ids across an app restart.
		if (cancelable)
		{
			NotificationIds.Add(id);
			IXBERO.Storage.Storage.SaveAll(true);
		}
	}
	public void CancelLocalNotifications()
	{
		foreach (object id in NotificationIds)
		{
			// Ids were added as boxed ints, so the cast unboxes them; the list is then cleared and
			// saved, so a second call cancels nothing.
			EtceteraAndroid.cancelNotification((int)id);
		}
		NotificationIds.Clear();
		IXBERO.Storage.Storage.SaveAll(true);
	}

	/// <summary>
	/// An empty array marks "not read yet".
	/// </summary>
	string[] preferredLanguages = new string[0];
	public string[] GetPreferredLanguages()
	{
		if (preferredLanguages.Length == 0)
		{
			using (AndroidJavaClass java = new AndroidJavaClass("java.util.Locale"))
			{
				AndroidJavaObject locale = java.CallStatic<AndroidJavaObject>("getDefault");
				string language = locale.Call<string>("getLanguage");
				string country = locale.Call<string>("getCountry");
				// Builds a tag such as "fr-FR" from the default locale, or falls back to "en-US"
				// when either part is empty, so the array is filled on the first call and the
				// locale is read only once.
				if (!string.IsNullOrEmpty(language) && !string.IsNullOrEmpty(country))
				{
					string languageKey = language + "-" + country;
					preferredLanguages = new string[] { languageKey };
				}
				else
					preferredLanguages = new string[] { "en-US" };
				locale.Dispose();
			}
		}
		return preferredLanguages;
	}

	string countryCode = string.Empty;
	public string CountryCode {
		get {
			// The country is cached only when non-empty; an empty result makes the lookup repeat
			// on every access.
			if (string.IsNullOrEmpty(countryCode))
			{
				using (AndroidJavaClass java = new AndroidJavaClass("java.util.Locale"))
				{
					AndroidJavaObject locale = java.CallStatic<AndroidJavaObject>("getDefault");
					countryCode = locale.Call<string>("getCountry");
					locale.Dispose();
				}
			}
			return countryCode;
		}
	}

	string deviceuuid = string.Empty;
	public string DeviceUUID {
		get {
			if (string.IsNullOrEmpty(deviceuuid))
			{
				using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
					{
						// Reads Settings.Secure "android_id" through the activity's content
						// resolver; a null or empty result is not cached, so the next access tries
						// again.
						AndroidJavaObject contextResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
						AndroidJavaClass secureClass = new AndroidJavaClass("android.provider.Settings$Secure");
						deviceuuid = secureClass.CallStatic<string>("getString", contextResolver, "android_id");
						secureClass.Dispose();
						contextResolver.Dispose();
					}
				}
			}
			return deviceuuid;
		}
	}

	public string Referrer {
		get { 
			// Not cached: each access asks the Java referrer receiver for its stored parameters as
			// a query string.
			using (AndroidJavaClass receiver = new AndroidJavaClass("com.telvano.ReferrerReceiver")) {
				using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
					AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
					string queryString = receiver.CallStatic<string>("retrieveRefererParamsAsQueryString", activity);
					activity.Dispose();
					return queryString;
				}
			}
		}
	}

	public string DeviceOSVersion {
		get {
			// Returns Build.VERSION.RELEASE, or an empty string after logging when the Java access
			// throws.
			try {
				using (AndroidJavaClass buildVersionClass = new AndroidJavaClass("android.os.Build$VERSION")) {
					return buildVersionClass.GetStatic<string>("RELEASE");
				}
			} catch (Exception e) {
				Debug.LogError("[CIG] Got Exception " + e.Message);
				return string.Empty;
			}
		}
	}

	public void ShowSpinner()
	{
		// Each call creates the Java class proxy anew and invokes its static add or remove method.
		using (AndroidJavaClass spinnerOverlayerClass = new AndroidJavaClass("com.telvano.SpinnerOverlayer")) {
			spinnerOverlayerClass.CallStatic("AddSpinner");
		}
	}
	public void HideSpinner()
	{
		using (AndroidJavaClass spinnerOverlayerClass = new AndroidJavaClass("com.telvano.SpinnerOverlayer")) {
			spinnerOverlayerClass.CallStatic("RemoveSpinner");
		}
	}

	public void ShowPlusOneButton(string appId)
	{
		using (AndroidJavaClass overlayerClass = new AndroidJavaClass("com.telvano.PlusOneOverlayer")) {
			overlayerClass.CallStatic("AddPlusOne", appId);
		}
	}
	public void ShowPlusOneButton(string appId, int anchor, int x, int y)
	{
		using (AndroidJavaClass overlayerClass = new AndroidJavaClass("com.telvano.PlusOneOverlayer")) {
			// This overload also forwards an anchor and an x, y offset to the Java side.
			overlayerClass.CallStatic("AddPlusOne", appId, anchor, x, y);
		}
	}
	public void HidePlusOneButton()
	{
		using (AndroidJavaClass overlayerClass = new AndroidJavaClass("com.telvano.PlusOneOverlayer")) {
			overlayerClass.CallStatic("RemovePlusOne");
		}
	}

	public void AdWordsReportConversion(string conversionId, string label, string value, bool isRepeatable)
	{
		Debug.Log("Calling google conversion id=" + conversionId + " label=" + label + " value=" + value + " repeat=" + isRepeatable);

		// Failures are only logged, so a missing reporter class does not reach the caller.
		try
		{
			using (AndroidJavaClass reporterClass = new AndroidJavaClass("com.telvano.AdWordsReporter"))
			{
				reporterClass.CallStatic("reportWithConversionId", conversionId, label, value, isRepeatable);
			}
		}
		catch (Exception e)
		{
			Debug.LogError("AdWords initialization failed: " + e.Message);
		}
	}

	public void OpenAppInStore(string appId, string appUrl, string referrer)
	{
		// The referrer is appended right after the app id, so it must carry its own separator,
		// e.g. "&referrer=…".
		string uri = string.Format ("market://details?id={0}{1}", appId, referrer);
		Application.OpenURL(uri);
	}

    public void GoogleAnalyticsInitialize(string trackingId)
    {
        // Every analytics member forwards to the Java helper and logs any exception instead of
        // rethrowing it.
        try
        {
            using (AndroidJavaClass helper = new AndroidJavaClass("com.telvano.GoogleAnalyticsHelper"))
            {
                helper.CallStatic("initialize", trackingId);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("GoogleAnalytics initialization failed" + e.Message);
        }
    }

    public void GoogleAnalyticsSendEvent(string category, string action, string label, long value)
    {
        try
        {
            using (AndroidJavaClass helper = new AndroidJavaClass("com.telvano.GoogleAnalyticsHelper"))
            {
                helper.CallStatic("sendEvent", category, action, label, value);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("GoogleAnalytics SendEvent failed" + e.Message);
        }
    }

    public void GoogleAnalyticsSendView(string screen)
    {
        try
        {
            using (AndroidJavaClass helper = new AndroidJavaClass("com.telvano.GoogleAnalyticsHelper"))
            {
                helper.CallStatic("sendView", screen);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("GoogleAnalytics SendView failed" + e.Message);
        }
    }

    public void GoogleAnalyticsSendPurchase(string orderId, string productId, string name, string category, double euroPrice)
    {
        try
        {
            using (AndroidJavaClass helper = new AndroidJavaClass("com.telvano.GoogleAnalyticsHelper"))
            {
                helper.CallStatic("sendPurchase", orderId, productId, name, category, euroPrice);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("GoogleAnalytics SendPurchase failed" + e.Message);
        }
    }

	public bool RepositionAdmobBanner(int bottomMargin)
	{
        // Reports success without moving anything.
        return true;
	}

	public void ShowPopup(string title, string message)
	{
		using (AndroidJavaClass popupClass = new AndroidJavaClass("com.telvano.PopupOverlayer")) {
			popupClass.CallStatic("ShowPopup", title, message);
		}
	}
	public void ShowPopup(string title, string message, string button)
	{
		using (AndroidJavaClass popupClass = new AndroidJavaClass("com.telvano.PopupOverlayer")) {
			// The three-argument form also passes the button text to the Java popup helper.
			popupClass.CallStatic("ShowPopup", title, message, button);
		}
	}
}

}
