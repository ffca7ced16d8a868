// Stand-in for the Etcetera Android plug-in (not the real plug-in): web views and local notifications on no device; calls are logged.
using UnityEngine;

public static class EtceteraAndroid
{
	static int lastNotificationId;

	public static void showWebView(string url)
	{
		Debug.Log(string.Format("[Etcetera] showWebView {0}", url));
	}

	/// <summary>
	/// Gives each scheduled notification a new id.
	/// </summary>
	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, int requestCode)
	{
		int id = ++lastNotificationId;
		Debug.Log(string.Format("[Etcetera] scheduleNotification #{0} in {1}s: {2}", id, secondsFromNow, subtitle));
		return id;
	}

	public static void cancelNotification(int notificationId)
	{
		Debug.Log(string.Format("[Etcetera] cancelNotification #{0}", notificationId));
	}
}
