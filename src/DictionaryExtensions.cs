using System.Collections.Generic;

public static class DictionaryExtensions
{
	/// <summary>
	/// The value at key, or defaultValue when there is none.
	/// </summary>
	public static V Get<K, V>(this IDictionary<K, V> dictionary, K key, V defaultValue)
	{
		V value;
		return dictionary.TryGetValue(key, out value) ? value : defaultValue;
	}
}
