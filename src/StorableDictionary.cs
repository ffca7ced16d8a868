using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A string-keyed dictionary that Storage keeps with its exact type.
/// </summary>
public class StorableDictionary<T> : Dictionary<string, T>
{
	/// <summary>
	/// The value at key, or the default when there is none.
	/// </summary>
	public T Get(string key)
	{
		T value;
		return TryGetValue(key, out value) ? value : default(T);
	}

	/// <summary>
	/// Removes every entry whose value matches; returns how many went.
	/// </summary>
	public int RemoveByValue(Func<T, bool> predicate)
	{
		List<string> keys = this.Where(pair => predicate(pair.Value)).Select(pair => pair.Key).ToList();
		foreach (string key in keys)
		{
			Remove(key);
		}
		return keys.Count;
	}
}
