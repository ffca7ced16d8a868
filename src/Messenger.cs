/*
 * Routes each message by its static type T to the handlers subscribed for exactly that type, in
 * the order they subscribed.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Delivers published messages to the subscribers of their type.
/// </summary>
public class Messenger
{
	private readonly Dictionary<Type, List<Delegate>> subscribers = new Dictionary<Type, List<Delegate>>();

	public void Subscribe<T>(Action<T> handler)
	{
		List<Delegate> list;
		if (!subscribers.TryGetValue(typeof(T), out list))
		{
			subscribers[typeof(T)] = list = new List<Delegate>();
		}
		list.Add(handler);
	}

	public void Publish<T>(T message)
	{
		List<Delegate> list;
		if (subscribers.TryGetValue(typeof(T), out list))
		{
			// Iterating a copy lets a handler subscribe during delivery without breaking the loop.
			foreach (Action<T> handler in list.ToArray())
			{
				handler(message);
			}
		}
	}
}
