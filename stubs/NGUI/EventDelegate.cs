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

	public void Execute()
	{
		if (callback != null)
		{
			callback();
		}
		else if (target != null)
		{
			MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (method == null)
			{
				Debug.LogError("EventDelegate: no method " + methodName + " on " + target.GetType().Name);
				return;
			}
			method.Invoke(target, null);
		}
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in new List<EventDelegate>(list))
		{
			del.Execute();
		}
	}
}
