// Stand-in for the Unity engine's Application, Screen and SleepTimeout (not the real engine): URLs and level loads are logged, saved data goes to a folder from the environment.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		// $UNITY_PERSISTENT_DATA_PATH when set, else GameStandIn under the user's local data
		// folder; created if missing, read afresh on each call.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GameStandIn");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// Raised when the game quits, after OnApplicationQuit.
		public static event Action quitting;

		internal static void RaiseQuitting()
		{
			if (quitting != null) quitting();
		}

		public static void OpenURL(string url)
		{
			Debug.Log("[Application] OpenURL " + url);
		}

		public static void LoadLevelAdditive(string name)
		{
			Debug.Log("[Application] LoadLevelAdditive " + name);
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;

		public static int height { get; set; } = 720;

		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		internal const int SystemSetting = -2;
	}
}
