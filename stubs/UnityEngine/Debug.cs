// Stand-in for the Unity engine's Debug (not the real engine): each log is one line on the console, and an event tests can listen to.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// Raised for each log with its type ("Log", "Warning" or "Error") and message.
		public static event Action<string, string> LogMessageReceived;

		// True when the environment variable UNITY_DEBUG_BUILD is "1" or "true".
		public static bool isDebugBuild
		{
			get
			{
				string value = Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD");
				return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
			}
		}

		public static void Log(object message)
		{
			Write("Log", message);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Write("Log", string.Format(format, args));
		}

		public static void LogWarning(object message)
		{
			Write("Warning", message);
		}

		public static void LogError(object message)
		{
			Write("Error", message);
		}

		public static void LogException(Exception exception)
		{
			Write("Error", exception);
		}

		static void Write(string type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Out.WriteLine("[" + type + "] " + text);
			Action<string, string> handler = LogMessageReceived;
			if (handler != null) handler(type, text);
		}
	}
}
