// Stand-in for the NGUI UI kit's EventDelegate (not the real kit): a callback that buttons and inputs run, either a delegate or a method of a target behaviour (which Instantiate re-points at the copy, as a prefab's wiring is).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	[NonSerialized] Callback callback;

	public EventDelegate()
	{
	}

	public EventDelegate(Callback call)
	{
		callback = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate del in new List<EventDelegate>(list))
		{
			if (del.callback != null) del.callback();
			else if (del.target != null) del.target.GetType().GetMethod(del.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(del.target, null);
		}
	}
}
