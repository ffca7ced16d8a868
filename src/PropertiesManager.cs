using System;
using System.Globalization;
using System.IO;
using System.Text.Json;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// The game's tuning values from the data file shipped with the game (Data/properties.json,
/// embedded). A key is a dotted path through its objects: "matchmaking.a" is "a" in "matchmaking".
/// </summary>
public class PropertiesManager : SingletonMonobehaviour<PropertiesManager>
{
	private static JsonDocument data;

	private static JsonElement Root
	{
		get
		{
			if (data == null)
			{
				using (Stream stream = typeof(PropertiesManager).Assembly.GetManifestResourceStream("properties.json"))
				{
					data = JsonDocument.Parse(stream);
				}
			}
			return data.RootElement;
		}
	}

	/// <summary>
	/// The value at key as a T, or defaultValue when the file has none.
	/// serverOverridable marks the values the web service's settings replace when they hold the key.
	/// </summary>
	public T GetProperty<T>(string key, T defaultValue, bool serverOverridable = false)
	{
		RWWebService webService = serverOverridable ? RWWebService.InstanceIfAvailable : null;
		string server = webService != null ? webService.GetApiProperty(key) : null;
		if (server != null)
		{
			try
			{
				return (T)Convert.ChangeType(server, typeof(T), CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				Debug.LogWarning(string.Format("PropertiesManager: the server's {0} is no {1}", key, typeof(T).Name));
			}
		}
		JsonElement element = Root;
		foreach (string part in key.Split('.'))
		{
			if (element.ValueKind != JsonValueKind.Object || !element.TryGetProperty(part, out element))
			{
				return defaultValue;
			}
		}
		return element.Deserialize<T>();
	}

	/// <summary>
	/// The entry at index of a list by level, the nearest one outside it; none for an empty list.
	/// </summary>
	public static T At<T>(T[] values, int index, T none)
	{
		return values.Length == 0 ? none : values[Math.Clamp(index, 0, values.Length - 1)];
	}
}
