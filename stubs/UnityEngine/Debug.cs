// Stand-in for the Unity engine's Debug (not the real engine): each log is one line on the console, and an event tests can listen to.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// Raised for each log with its type ("Log", "Warning" or "Error") and message.
		public static event Action<string, string> LogMessageReceived;

		// True when the environment variable UNITY_DEBUG_BUILD is "1".
		public static bool isDebugBuild { get { return Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD") == "1"; } }

		public static void Log(object message)
		{
			Write("Log", message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning", message);
		}

		public static void LogError(object message)
		{
			Write("Error", message);
		}

		static void Write(string type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine("[" + type + "] " + text);
			LogMessageReceived?.Invoke(type, text);
		}
	}
}
