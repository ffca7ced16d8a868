using System;
using UnityEngine;

/// <summary>
/// The island's achievement counters.
/// </summary>
public class CIGAchievementManager : MonoBehaviour
{
	/// <summary>
	/// One achievement's progress.
	/// </summary>
	[Serializable]
	public class Counter
	{
		public string name;
		public int value;

		public void Add(int amount)
		{
			value += amount;
			Debug.Log(string.Format("[Achievements] {0}: {1}", name, value));
		}
	}

	public Counter WatchVideoAds = new Counter { name = "WatchVideoAds" };
}
