// Stand-in for the NGUI UI kit's Localization (not the real kit): key lookup in the loaded table of the current language.
using System.Collections.Generic;

public static class Localization
{
	static readonly Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>();

	public static string language { get; set; } = "English";

	/// <summary>
	/// Loads the table of one language, replacing what was there.
	/// </summary>
	public static void Set(string languageName, Dictionary<string, string> dictionary)
	{
		tables[languageName] = dictionary;
	}

	/// <summary>
	/// The key's text in the current language when a table holds it, else the key itself.
	/// </summary>
	public static string Get(string key)
	{
		Dictionary<string, string> table;
		string text;
		if (key != null && tables.TryGetValue(language, out table) && table.TryGetValue(key, out text))
		{
			return text;
		}
		return key;
	}
}
