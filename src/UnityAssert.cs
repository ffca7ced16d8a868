using UnityEngine;

public static class UnityAssert
{
	/// <summary>
	/// Logs the message as an error when the condition fails; play goes on.
	/// </summary>
	public static void Assert(bool condition, string message)
	{
		if (!condition)
		{
			Debug.LogError("Assertion failed: " + message);
		}
	}
}
