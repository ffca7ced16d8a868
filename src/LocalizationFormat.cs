/// <summary>
/// Localized texts with arguments filled in by string.Format, numbers in the Formatter's culture.
/// </summary>
public static class LocalizationFormat
{
	public static string Get(string key, params object[] args)
	{
		string text = Localization.Get(key);
		return args.Length == 0 ? text : string.Format(Engine.Formatter.Instance.Culture, text, args);
	}

	/// <summary>
	/// As Get, but string arguments are localization keys themselves and are localized first.
	/// </summary>
	public static string GetDeep(string key, params object[] args)
	{
		object[] localized = new object[args.Length];
		for (int i = 0; i < args.Length; i++)
		{
			string s = args[i] as string;
			localized[i] = s != null ? Localization.Get(s) : args[i];
		}
		return Get(key, localized);
	}
}
