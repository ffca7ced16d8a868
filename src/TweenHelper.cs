using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Short feedback animations.
/// </summary>
public static class TweenHelper
{
	private static readonly HashSet<GameObject> flashing = new HashSet<GameObject>();

	/// <summary>
	/// Scales the object by scale for duration seconds, then back; a flash already running is left
	/// alone. The easing method does not apply to this two-step flash.
	/// </summary>
	public static void FlashScale(GameObject go, float scale, float duration, UITweener.Method method)
	{
		if (flashing.Add(go))
		{
			Scheduler.Instance.StartRoutine(Flash(go, scale, Timing.time + duration));
		}
	}

	private static IEnumerator Flash(GameObject go, float scale, double until)
	{
		Vector3 original = go.transform.localScale;
		go.transform.localScale = original * scale;
		yield return until;
		flashing.Remove(go);
		if (go != null)
		{
			go.transform.localScale = original;
		}
	}
}
