/*
 * Keeps the coroutines each behaviour started through RepeatingAction, so that CancelInvoke can
 * stop all of them together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// InvokeRepeating for delegates: runs an action on a behaviour after a delay and then every
/// interval, until CancelInvoke.
/// </summary>
public static class NoMoreInvoke
{
	private static readonly Dictionary<MonoBehaviour, List<Coroutine>> repeating = new Dictionary<MonoBehaviour, List<Coroutine>>();

	public static void RepeatingAction(MonoBehaviour behaviour, Action action, float delay, float interval)
	{
		List<Coroutine> list;
		if (!repeating.TryGetValue(behaviour, out list))
		{
			repeating[behaviour] = list = new List<Coroutine>();
		}
		list.Add(behaviour.StartCoroutine(Repeat(action, delay, interval)));
	}

	public static void CancelInvoke(MonoBehaviour behaviour)
	{
		List<Coroutine> list;
		if (repeating.TryGetValue(behaviour, out list))
		{
			// The entry is removed before stopping, so a later RepeatingAction call starts a fresh
			// list.
			repeating.Remove(behaviour);
			foreach (Coroutine coroutine in list)
			{
				behaviour.StopCoroutine(coroutine);
			}
		}
	}

	private static IEnumerator Repeat(Action action, float delay, float interval)
	{
		// With a delay of zero or less, the action runs at once, inside the StartCoroutine call.
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
		while (true)
		{
			action();
			// This repeats until stopped: nothing inside the loop ends it, and an exception from
			// the action ends the coroutine.
			yield return new WaitForSeconds(interval);
		}
	}
}
